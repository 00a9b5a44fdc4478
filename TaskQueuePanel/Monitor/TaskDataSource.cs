/*
 * Loads tasks from an XML string by deserializing its /trophy/TasksList element with
 * DataSerializer, and serves them newest first.
 */
using System;
using System.Xml;
using TaskQueue.Utils;
using System.Windows.Forms;

using TaskQueueImport.Data;

namespace TaskQueue.Monitor
{
    public class TaskDataSource
    {
        TasksList tasks;

        public TaskDataSource(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Without that element, OuterXml on the null result throws.
            XmlNode tasksListNode = doc.SelectSingleNode("/trophy/TasksList");
            
            tasks = DataSerializer<TasksList>.ParseXml(tasksListNode.OuterXml); 
        }

        public void Sort()
        {
            tasks.Tasks.Sort(
                delegate(Task t1, Task t2)
                {
                    // Comparing t2 with t1 reverses the order, giving the newest date first.
                    return t2.Date.CompareTo(t1.Date);
                });
        }

        public TasksList Tasks
        {
            // A fresh empty list when none was parsed.
            get { return tasks == null ? new TasksList() : tasks; }
        }

        public TaskCollection Source
        {
            // Sorts the stored list in place on every read.
            get { Sort(); return Tasks.Tasks; }
        }
    }
}
