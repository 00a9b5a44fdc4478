// Stand-in for Microsoft Enterprise Library Logging, which no package registry serves.
// Only the members that TraceLog.cs uses. Trace listeners come from the program's configuration
// (<system.diagnostics><trace><listeners>); Logger hands each entry to every CustomTraceListener
// there. A listener's "formatter" attribute is the template its TextFormatter fills in.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType) { ConfigurationType = configurationType; }
        public Type ConfigurationType { get; private set; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class CustomTraceListenerData
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public LogEntry() { TimeStamp = DateTime.Now; }
        public DateTime TimeStamp { get; set; }
        public int EventId { get; set; }
        public int Priority { get; set; }
        public TraceEventType Severity { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public static class Logger
    {
        static TraceListeners.CustomTraceListener[] Listeners
        {
            get { lock (Trace.Listeners) return Trace.Listeners.OfType<TraceListeners.CustomTraceListener>().ToArray(); }
        }

        public static bool IsLoggingEnabled() { return Listeners.Length > 0; }

        /// <summary>
        /// Any non-null entry passes; Enterprise Library's ShouldLog also applies the configured
        /// filters.
        /// </summary>
        public static bool ShouldLog(LogEntry entry) { return entry != null; }

        public static void Write(LogEntry entry)
        {
            // Every CustomTraceListener in Trace.Listeners gets each entry; Enterprise Library
            // routes entries by category through its logging configuration.
            foreach (var listener in Listeners)
            {
                listener.TraceData(new TraceEventCache(), "General", entry.Severity, entry.EventId, entry);
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry entry);
    }

    /// <summary>Fills {timestamp}, {severity}, {eventid}, {priority}, {title} and {message} in a template.</summary>
    public class TextFormatter : ILogFormatter
    {
        readonly string template;

        public TextFormatter(string template) { this.template = template; }

        public string Format(LogEntry entry)
        {
            return new StringBuilder(template)
                .Replace("{timestamp}", entry.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                .Replace("{severity}", entry.Severity.ToString())
                .Replace("{eventid}", entry.EventId.ToString())
                .Replace("{priority}", entry.Priority.ToString())
                .Replace("{title}", entry.Title)
                .Replace("{message}", entry.Message)
                .ToString();
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public abstract class CustomTraceListener : TraceListener
    {
        public Formatters.ILogFormatter Formatter
        {
            get
            {
                // Builds a TextFormatter from a template attribute on each read; in Enterprise
                // Library the formatter comes from the logging configuration.
                string template = Attributes["formatter"];
                return template == null ? null : new Formatters.TextFormatter(template);
            }
        }
    }
}
