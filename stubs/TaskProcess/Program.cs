// Stand-in for the plugin host TaskProcess.exe, which loads an imaging plugin and runs one task.
// The imaging itself is not rebuilt. It takes the arguments GenericTask passes
// (-L <Plugin>.dll -s <XML-RPC url> --id <task uid> -D Key=Value ...), reports its progress to the
// queue over XML-RPC in ten steps (TASKPROCESS_STEP_MS apart, 200 ms by default), asks
// KeepProgressing before each step and exits with 2 when told to stop, then writes
// <Plugin>.txt into its output folder (PluginOutputPath or OutputDirectory), naming the plugin,
// the task and its inputs, and exits with 0. An input folder that does not exist ends it with 3.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

static class Program
{
    static int Main(string[] args)
    {
        string plugin = null, url = null, id = null;
        var values = new List<KeyValuePair<string, string>>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "-L": plugin = args[i + 1]; break;
                case "-s": url = args[i + 1]; break;
                case "--id": id = args[i + 1]; break;
                case "-D":
                    int equal = args[i + 1].IndexOf('=');
                    if (equal > 0) values.Add(new KeyValuePair<string, string>(args[i + 1].Substring(0, equal), args[i + 1].Substring(equal + 1)));
                    break;
            }
        }
        if (plugin == null || url == null || id == null)
        {
            Console.Error.WriteLine("usage: TaskProcess -L <Plugin>.dll -s <url> --id <task> [-D Key=Value]...");
            return 1;
        }
        string output = null;
        foreach (var value in values)
            if (value.Key == "PluginOutputPath" || value.Key == "OutputDirectory") output = value.Value;
        if (output == null)
        {
            Console.Error.WriteLine("no output folder");
            return 1;
        }

        foreach (var value in values)
        {
            if ((value.Key.StartsWith("InputDirectory") || value.Key == "SourceDirectory-Path") && !Directory.Exists(value.Value))
            {
                Console.Error.WriteLine("input folder not found: " + value.Value);
                return 3;
            }
        }

        int stepMs;
        if (!int.TryParse(Environment.GetEnvironmentVariable("TASKPROCESS_STEP_MS"), out stepMs)) stepMs = 200;
        for (int step = 0; step <= 10; step++)
        {
            if (!(bool)Call(url, "TaskQueue.Progress.KeepProgressing", id)) return 2;
            Call(url, "TaskQueue.Progress.TaskProgress", id, step / 10.0);
            if (step < 10) Thread.Sleep(stepMs);
        }

        Directory.CreateDirectory(output);
        var text = new StringBuilder();
        text.AppendLine("Plugin=" + plugin).AppendLine("Task=" + id);
        foreach (var value in values) text.AppendLine(value.Key + "=" + value.Value);
        File.WriteAllText(Path.Combine(output, Path.GetFileNameWithoutExtension(plugin) + ".txt"), text.ToString());
        return 0;
    }

    /// <summary>One XML-RPC call: a string and an optional double go out, the returned value comes back.</summary>
    static object Call(string url, string method, string id, double? progress = null)
    {
        var body = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>").Append(method)
            .Append("</methodName><params><param><value><string>").Append(SecurityElement.Escape(id)).Append("</string></value></param>");
        if (progress.HasValue)
            body.Append("<param><value><double>").Append(progress.Value.ToString("R", CultureInfo.InvariantCulture)).Append("</double></value></param>");
        body.Append("</params></methodCall>");

        // A plain HTTP/1.0 POST on a socket: the HTTP client classes leave a pool thread behind,
        // which can hold the process up to a minute after Main returns under Mono.
        var uri = new Uri(url);
        byte[] content = Encoding.UTF8.GetBytes(body.ToString());
        byte[] head = Encoding.ASCII.GetBytes(string.Format("POST {0} HTTP/1.0\r\nHost: {1}\r\nContent-Type: text/xml\r\nContent-Length: {2}\r\n\r\n",
            uri.PathAndQuery, uri.Authority, content.Length));
        using (var client = new TcpClient(uri.Host, uri.Port))
        using (NetworkStream stream = client.GetStream())
        {
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
            string response = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            var reply = new XmlDocument();
            reply.LoadXml(response.Substring(response.IndexOf("\r\n\r\n") + 4));
            XmlNode fault = reply.SelectSingleNode("/methodResponse/fault");
            if (fault != null) throw new InvalidOperationException(fault.InnerText);
            XmlNode value = reply.SelectSingleNode("/methodResponse/params/param/value/*");
            if (value == null) return null;
            if (value.Name == "boolean") return value.InnerText.Trim() == "1";
            return value.InnerText;
        }
    }
}
