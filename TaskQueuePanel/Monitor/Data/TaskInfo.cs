/*
 * Holds one task's display data (id, patient name, date, type, status, progress, error code and
 * priority), with each field serialized as an XML attribute. TaskInfoCollection and TaskInfos wrap
 * a list of them so a whole set can be serialized. Clone copies every field, and Changed compares
 * only the status and the error code, so callers can tell which updates matter.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TaskQueueImport.Data;

namespace TaskQueue.Monitor.Data
{
    [Serializable]
    public class TaskInfo
    {
        Guid guid=Guid.Empty;
        string patientName = string.Empty;
        /// <summary>
        /// Defaults to the creation time, not to an empty date.
        /// </summary>
        DateTime date=DateTime.Now;
        string type=string.Empty;
        TaskStatus taskStatus;
        double progress;
        int errorCode;
        /// <summary>
        /// Priority starts at Medium, while status, progress and error code start at their zero
        /// values.
        /// </summary>
        TaskPriority priorityLevel = TaskPriority.Medium;

        public TaskInfo()
        { }

        public TaskInfo Clone()
        {
            // Every field is a value type or an immutable string, so the copy shares nothing that
            // can change.
            return new TaskInfo() { Guid=this.Guid,PatientName=this.PatientName,Date=this.Date,type=this.type,TaskStatus=this.TaskStatus,Progress=this.Progress,ErrorCode=this.ErrorCode,priorityLevel=this.PriorityLevel};
        }

        /// <summary>
        /// TRUE: TaskInfo is different from this;
        /// </summary>
        public bool Changed(TaskInfo ti)
        {
            bool retVal = false;

            // Progress, name, date, type and priority are not compared, so a task whose progress
            // alone moved reports false; ti must not be null.
            retVal |= ti.TaskStatus != this.TaskStatus;
            retVal |= ti.ErrorCode != this.ErrorCode;

            return retVal;
        }

        [XmlAttribute]
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }
        [XmlAttribute]
        public string PatientName
        {
            get { return patientName; }
            set { patientName = value; }
        }
        [XmlAttribute]
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        [XmlAttribute]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        [XmlAttribute]
        public TaskStatus TaskStatus
        {
            get { return taskStatus; }
            set { taskStatus = value; }
        }
        [XmlAttribute]
        public double Progress
        {
            get { return progress; }
            set { progress = value; }
        }
        [XmlAttribute]
        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
        [XmlAttribute]
        public TaskPriority PriorityLevel
        {
            get { return priorityLevel; }
            set { priorityLevel = value; }
        }
    }

    [Serializable]
    public class TaskInfoCollection : List<TaskInfo>
    {

    }

    [Serializable]
    public class TaskInfos
    {
        /// <summary>
        /// Starts as an empty list, so Infos is null only when a caller sets it to null.
        /// </summary>
        TaskInfoCollection infos = new TaskInfoCollection();

        public TaskInfos()
        { 
        }

        public TaskInfoCollection Infos
        {
            get { return infos; }
            set { infos = value; }
        }
    }
}
