using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace TaskQueue.Common.Utils
{
  /// <summary>
  /// Consided to be a singelton
  /// </summary>
  public class TraceLog
  {
		// One flag a thread: a write on one thread says nothing of the others.
		[ThreadStatic] static bool isTracing;
		/// <summary>
		/// Gets a value indicating whether this instance is tracing.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is tracing; otherwise, <c>false</c>.
		/// </value>
		public static bool IsTracing {
			get { return isTracing; }
		}

    public static void WriteInformation( int eventId, int priority, string title, string message )
    {
      Write( TraceEventType.Information, eventId, priority, title, message );
    }
    /// <summary>
    /// Write a warning to the trace system
    /// </summary>
    /// <param name="eventId">the TaskQueueEventId</param>
    /// <param name="priority">the trace system priority</param>
    /// <param name="title">what area</param>
    /// <param name="message">message to write</param>
    public static void WriteWarning( int eventId, int priority, string title, string message )
    {
      Write( TraceEventType.Warning, eventId, priority, title, message );
    }
    /// <summary>
    /// Write a error to the trace system
    /// </summary>
    /// <param name="eventId">the TaskQueueEventId</param>
    /// <param name="priority">the trace system priority</param>
    /// <param name="title">what area</param>
    /// <param name="message">message to write</param>
    public static void WriteError( int eventId, int priority, string title, string message )
    {
      Write( TraceEventType.Error, eventId, priority, title, message );
    }
    /// <summary>
    /// Write a critical to the trace system
    /// </summary>
    /// <param name="eventId">the TaskQueueEventId</param>
    /// <param name="priority">the trace system priority</param>
    /// <param name="title">what area</param>
    /// <param name="message">message to write</param>
    public static void WriteCritical( int eventId, int priority, string title, string message )
    {
      Write( TraceEventType.Critical, eventId, priority, title, message );
    }
    /// <summary>
    /// Write a verbose to the trace system
    /// </summary>
    /// <param name="eventId">the TaskQueueEventId</param>
    /// <param name="priority">the trace system priority</param>
    /// <param name="title">what area</param>
    /// <param name="message">message to write</param>
    public static void WriteVerbose( int eventId, int priority, string title, string message )
    {
      Write( TraceEventType.Verbose, eventId, priority, title, message );
    }
    /// <summary>
    /// Write to the trace system
    /// </summary>
    /// <param name="eventType">the written trace event type</param>
    /// <param name="eventId">the TaskQueueEventId</param>
    /// <param name="priority">the trace system priority</param>
    /// <param name="title">what area</param>
    /// <param name="message">message to write</param>
    public static void Write( TraceEventType eventType, int eventId, int priority, string title, string message )
    {
			// The flag is set around the write so EnsureDirectory, reached through the listener
			// file path, throws instead of logging back into TraceLog. It belongs to the writing
			// thread alone.
			isTracing = true;
      try
      {
        if ( Logger.IsLoggingEnabled() )
        {
          LogEntry entry = new LogEntry();
          entry.EventId    = eventId;
          entry.Priority   = priority;
          entry.Severity   = eventType;
          entry.Title      = title;
          entry.Message    = message;

          // Check that the current log entry is about to be 
          // accept and the framework dont internaly deny it
          if ( Logger.ShouldLog( entry ) )
          {
            Logger.Write(entry);
          }
        }
			}
			finally
			{
				isTracing = false;
      }
    }
  }


  [ConfigurationElementType( typeof( CustomTraceListenerData ) )]
  public class CsvTraceListener : CustomTraceListener
  {
    private static UTF8Encoding Utf8NoBom = new UTF8Encoding(false);

    /// <summary>
    /// The list of custom configuration attributes supported by the CSV Trace Listener. 
    /// </summary>
    /// <returns>A string array that contains the list of custom attribute names.</returns>
    protected override string[] GetSupportedAttributes()
    {
      return new string[] { "formatter", "fileName" };
    }

    /// <summary>
    /// Processes trace data by formatting it using the supplied formatter and writing it to the configured csv file.
    /// </summary>
    /// <param name="eventCache">Context information that is provided by <see cref="T:System.Diagnostics.TraceListener"/>.</param>
    /// <param name="source">The name of the trace source that delivered the trace data.</param>
    /// <param name="eventType">The type of event.</param>
    /// <param name="id">The id of the event.</param>
    /// <param name="data">The trace data to process.</param>
    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
    {
      if (data is LogEntry)
      {
        if ( Formatter != null )
        {
          // convert log to csv - ready format
          WriteLine( EnsureCsvContent( Formatter.Format( data as LogEntry ) ) );
          return;
        }
        // Without a formatter the entry goes to the base listener.
        base.TraceData(eventCache, source, eventType, id, data);
      }
    }

    private static string EnsureCsvContent(string message)
    {
      // The semicolon will create errors 
      // becouse we add semicolon to every line
      // we convert it to a secure character
      // so Excel and othe csv readers can understand the format
      message = message.Replace(";", " - ");

      // replace the special marker
      // for ';' as CSV separator
      message = message.Replace("#@#", ";");

      // we exctract the original string
      // and refield it without the NewLine
      // char in the text
      message = message.Replace("\r", " ");
      message = message.Replace("\n", " ");

      // Repeat until no double spaces remain, because a single Replace pass leaves runs such as "
      // " partly collapsed.
      while (message.Contains("  "))
        message = message.Replace("  ", " ");

      // Removes the space left between adjacent tags after line breaks were turned into spaces.
      message = message.Replace("> <", "><");

      return message;
    }

    /// <summary>
    /// Open every write time - un protected
    /// </summary>
    /// <returns></returns>
    private TextWriter Writer
    {
      get
      {
				// open the stream to write to the current log file
				// and allow the directory to be delete it also 
				System.IO.Stream file = File.Open( FileName, FileMode.Append, FileAccess.Write, FileShare.Read );
				// create a writer
				TextWriter writer = new StreamWriter(  file, Utf8NoBom );
        return writer;
      }
    }

	/// <summary>
	/// One static lock for all listener instances, so writes from any listener to the append stream
	/// are serialized.
	/// </summary>
	static object syncWriter = new object();
    /// <summary>
    /// Specialized CSV version logging to a file
    /// </summary>
    /// <param name="message">message to write to the file</param>
    public override void Write( string message )
    {
			// only allow one flusher at a time
			// because we want to avoid a file lock - it's too 
			// hard to reopen the file every time 
			// when a lock occure.
      lock ( syncWriter )
      {
        // Disposing the writer flushes and closes the file after every message.
        using ( TextWriter writer = Writer )
        {
          writer.Write( message );
        }
      }
    }

    public override void WriteLine( string message )
    {
      // appen a new line
      // so the date is at next row and ordlyned in the csv
      StringBuilder builder = new StringBuilder();
      builder.AppendLine( message );
      Write( builder.ToString() ); // Let Write take the control
    }

    /// <summary>
    /// Make the file name safe
    /// </summary>
    /// <value>The name of the file.</value>
    private string FileName
    {
      get
      {
        // Throws NullReferenceException when the fileName attribute is not configured.
        string filename = this.Attributes[ "fileName" ];
        filename = filename.Replace( "{Prefix}", TaskQueuePath.TraceLogPath );
        // The date is resolved on each write, so entries after midnight go to the next day's file.
        filename = filename.Replace( "{Date}", DateTime.Now.ToString( "yyyy-MM-dd" ) );

        FileInfo fi = new FileInfo( filename );
        filename = fi.FullName;
        return filename;
      }
    }
  }
}
