/*
 * Prepares the shared environment for the "Monitor" collection: it makes the test assembly's
 * folder the current directory, walks up to the folder holding TaskQueue.slnx to find the
 * repository root, and points CommonProgramFiles(x86) at the server build's CommonFiles folder.
 * Unless the controller already sees a server instance, it starts TaskQueueServer/start.sh with
 * bash and polls port 54321 until a connection succeeds or about 20 seconds pass. Dispose kills
 * only a server this fixture started itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace TaskQueue.Monitor.Tests
{
    /// <summary>
    /// The server as a user starts it (TaskQueueServer/start.sh, a process named TaskQueueServer
    /// that the monitor finds), and the monitor's working folder: its command templates and native
    /// libraries beside the test assembly.
    /// </summary>
    public class MonitorFixture : IDisposable
    {
        readonly Process server;

        public MonitorFixture()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "TaskQueue.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Root = root;
            string common = Path.Combine(root, "TaskQueueServer", "bin", "Debug", "net48", "CommonFiles");
            // Set on this process, so the server started below with UseShellExecute false inherits
            // it.
            Environment.SetEnvironmentVariable("CommonProgramFiles(x86)", common);
            if (!TaskQueueController.IsServerInstanceRunning)
            {
                server = Process.Start(new ProcessStartInfo("bash", Path.Combine(root, "TaskQueueServer", "start.sh")) { UseShellExecute = false });
                // 100 tries 200 ms apart allow about 20 seconds; the constructor returns even if
                // the port never opens.
                for (int i = 0; i < 100 && !Listening(); i++) Thread.Sleep(200);
            }
        }

        public string Root { get; private set; }

        static bool Listening()
        {
            try
            {
                using (new TcpClient("localhost", 54321)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (server != null && !server.HasExited) server.Kill();
        }
    }

    [CollectionDefinition("Monitor")]
    public class MonitorCollection : ICollectionFixture<MonitorFixture>
    {
    }
}
