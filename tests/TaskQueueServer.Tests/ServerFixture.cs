using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using TaskQueue.Services;
using TaskQueueDatabase;
using Xunit;

namespace TaskQueue.Tests
{
    /// <summary>
    /// One TaskQueueService for the tests that need the running server, started as Main starts it,
    /// with its plugin folder (holding the TaskProcess stand-in) under a temporary
    /// CommonProgramFiles and on the PATH, as start.sh does. The task runner is suspended so that the
    /// tests' tasks keep the status they are given.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string CommonFiles = Path.Combine(Path.GetTempPath(), "tq-tests-common-files");
        public static readonly string PluginsDirectory = Path.Combine(CommonFiles, "Contoso", "Services", "TaskQueue", "Plugins");

        public TaskQueueService Service { get; private set; }

        readonly List<Guid> created = new List<Guid>();

        public ServerFixture()
        {
            Directory.CreateDirectory(PluginsDirectory);
            string host = Path.Combine(PluginsDirectory, "TaskProcess.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaskProcess.exe"), host, true);
            System.Diagnostics.Process.Start("chmod", "+x " + host).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", PluginsDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("TASKPROCESS_STEP_MS", "20");
            Environment.SetEnvironmentVariable("CommonProgramFiles(x86)", CommonFiles);
            Environment.SetEnvironmentVariable("CommonProgramFiles", CommonFiles);
            Service = new TaskQueueService();
            Service.Start();
            Service.Suspend();
            TaskQueueStorage.TaskQueueSchema.TaskCreated += (schema, args) => created.Add(args.TaskId);
        }

        /// <summary>
        /// Leaves the tasks made so far Deleted: a test that resumes the runner then waits for its own
        /// tasks only, and the next load of the database purges them.
        /// </summary>
        public void DeleteCreatedTasks()
        {
            foreach (Guid taskId in created)
                TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(taskId, taskstatusenum.Deleted, 0);
            created.Clear();
        }

        public void Dispose()
        {
            DeleteCreatedTasks();
            Service.Dispose();
        }

        /// <summary>Sends one request to the command port and returns the whole reply.</summary>
        public static string Send(string xml)
        {
            using (var client = new TcpClient("localhost", 54321))
            using (NetworkStream stream = client.GetStream())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                stream.Write(bytes, 0, bytes.Length);
                client.Client.Shutdown(SocketShutdown.Send);
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>A request of the command schema: each string is one Commands block of Command elements.</summary>
        public static string Request(params string[] commandBlocks)
        {
            var xml = new StringBuilder("<?xml version=\"1.0\"?><trophy xmlns=\"trophy\" version=\"1.0\" type=\"taskqueue\"><TaskQueueCommands>");
            foreach (string block in commandBlocks)
                xml.Append("<Commands>").Append(block).Append("</Commands>");
            return xml.Append("</TaskQueueCommands></trophy>").ToString();
        }

        public static string Command(string command, string inner = "")
        {
            return string.Format("<Command><TaskQueue Command=\"{0}\">{1}</TaskQueue></Command>", command, inner);
        }

        public static string TaskCommand(string command, Guid taskId)
        {
            return Command(command, string.Format("<Task TaskId=\"{0}\"/>", taskId));
        }

        public static string Send(string command, Guid taskId)
        {
            return Send(Request(TaskCommand(command, taskId)));
        }

        /// <summary>The reply as a document without its namespace, for XPath.</summary>
        public static XmlDocument Xml(string reply)
        {
            var doc = new XmlDocument();
            doc.LoadXml(reply.Replace("xmlns=\"trophy\"", ""));
            return doc;
        }

        /// <summary>A plugin task made through the schema's own calls, with the given status.</summary>
        public static tabletypeTaskTableTask PluginTask(taskstatusenum status = taskstatusenum.Waiting)
        {
            var param = new pluginparamtype { Item = new pluginparamtypePublication() };
            tabletypeTaskTableTask task = TaskQueueStorage.TaskQueueSchema.CreateTaskPublication(param, taskpriorityenum.Medium);
            SetStatus(task, status);
            return task;
        }

        /// <summary>Changes a status as the runner does; an Error sticks once the task used its two attempts.</summary>
        public static void SetStatus(tabletypeTaskTableTask task, taskstatusenum status)
        {
            if (status == taskstatusenum.Error) task.NbAttempts = 2;
            TaskQueueStorage.TaskQueueSchema.ChangeTaskStatus(task.Key, status, 0);
        }

        public static tabletypeTaskTableTask Macro(params tabletypeTaskTableTask[] parents)
        {
            var keys = new List<Guid>();
            foreach (tabletypeTaskTableTask parent in parents) keys.Add(parent.Key);
            return TaskQueueStorage.TaskQueueSchema.CreateMacroTask(keys, taskpriorityenum.High);
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
