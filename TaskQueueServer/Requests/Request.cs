using System;
using System.Collections.Generic;
using System.Xml;
using TaskQueue.Response;

namespace TaskQueue.Requests
{
	#region classes RequestCollection

	public class RequestCollection : List<IRequest>, IRequest
	{
		#region IRequest Implementation

		/// <summary>
		/// Concatenates the responses in list order. An empty collection returns an empty string.
		/// </summary>
		public string Process(string message)
		{
			string ret = string.Empty;

			foreach (IRequest request in this)
				ret += request.Process(message);

			return ret;
		}

		#endregion
	}

	#endregion

	#region abstract class TaskRequestBase

	public abstract class TaskRequestBase : IRequest
	{
		private string response = "Ko";
		private bool processed;

		public TaskQueue.Database.TaskQueueSchema Schema
		{
			get { return TaskQueue.Services.TaskQueueStorage.TaskQueueSchema; }
		}

		#region IRequest Implementation

		/// <summary>
		/// Only an empty message is accepted; null also throws. The command runs at most once, and
		/// later calls return the cached response.
		/// </summary>
		public virtual string Process(string message)
		{
			if (message != string.Empty)
			{
				throw new ArgumentException("use of message is deprecated");
			}

			if (!processed)
			{
				processed = true;
				try
				{
					// A null delegate, meaning no handler for the command, throws here and leaves
					// "Ko" as the response.
					response = ProcessCommand();
				}
				catch { /* response is already set to Ko */ }
			}

			return response;
		}

		#endregion

		#region Abstract members

		protected abstract ProcessCommand ProcessCommand { get; }

		#endregion

		protected TaskRequestBase() { }

		/// <summary>
		/// Get ONE task id from an xml document represented as string
		/// If there is no task, return a Guid.Empty object
		/// </summary>
		/// <param name="xmlResp"></param>
		/// <returns></returns>
		public static Guid GetSingleTaskId(string xmlResp)
		{
			Guid taskId = Guid.Empty;

			try
			{
				// Indexing throws on an empty list. That failure and any other end as Guid.Empty.
				taskId = GetTasksIds(xmlResp)[0];
			}
			catch { /* taskId is no assigned */ }

			return taskId;
		}

		/// <summary>
		/// Return a List of ta task id from an xml document represented as string
		/// If there is no task, return a empty list
		/// </summary>
		/// <param name="xmlResp"></param>
		/// <returns></returns>
		public static List< Guid > GetTasksIds( string xmlResp )
		{
			var ret = new List< Guid >();

			try
			{
				// remove namespaces for use with xpath
				xmlResp = xmlResp.Replace("xmlns=\"trophy\"", string.Empty);

				var doc = new XmlDocument();
				// Without a resolver, external resources are not fetched while parsing.
				doc.XmlResolver = null;
				doc.LoadXml( xmlResp );

				foreach ( XmlNode task in doc.SelectNodes("//Task") )
				{
					// A Task without a TaskId, or with a malformed one, throws and ends the loop.
					// Ids parsed before it are still returned.
					string member = task.Attributes["TaskId"].InnerText;

					ret.Add( new Guid( member ) );
				}
			}
			catch
			{ }

			return ret;
		}
	}

	#endregion
}
