/*
 * Response payload that holds one task identifier, which XmlSerializer writes as a TaskId
 * attribute.
 */
namespace TaskQueue.Response
{

    using System;
    using System.Xml.Serialization;


    [Serializable]
    public class Task
    {
        private Guid taskId = new Guid();

        public Task()
        {
        }

        [XmlAttribute]
        public Guid TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }
    }
}
