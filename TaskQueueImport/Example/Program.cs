// Waits with QueueWatcher until the task queue answers, then prints its status, its pending
// tasks and the status of each. Run it from its build folder, where the command templates are.
using System;
using System.Threading;
using System.Xml;

using TaskQueue.Monitor;
using TaskQueueImport.Commands;

static class Program
{
    static int Main()
    {
        var ready = new ManualResetEvent(false);
        var watcher = new QueueWatcher((sender, e) => ready.Set());
        watcher.WatchQueueAsync();
        if (!ready.WaitOne(TimeSpan.FromSeconds(30)))
        {
            watcher.StopDaemon = true;
            Console.WriteLine("The task queue does not answer.");
            return 1;
        }

        Console.WriteLine("Queue status: {0}", TaskQueueManagement.Status);
        var pending = new XmlDocument();
        pending.LoadXml(TaskQueueMonitor.PendingTasks);
        foreach (XmlElement listed in pending.GetElementsByTagName("Task"))
        {
            var task = new TaskQueueImport.Data.Task { Uid = new Guid(listed.GetAttribute("Uid")) };
            var status = new XmlDocument();
            status.LoadXml(TaskQueueMonitor.GetTaskStatus(task));
            var row = (XmlElement)status.DocumentElement.FirstChild;
            Console.WriteLine("{0} {1,-14} {2}", task.Uid, row.GetAttribute("Type"), row.GetAttribute("Status"));
        }
        return 0;
    }
}
