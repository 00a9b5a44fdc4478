/*
 * Describes the script part of a TaskInfo file as serializable classes. Script holds a Taskqueue,
 * which holds a Plugin with a SourceDirectory and an Output, and their values are XML attributes.
 * TaskInfoRequest reads SourceDirectory.Path as the scan folder and Output.Root as the publication
 * destination. For version 2 files it overwrites Path with the folder that holds the TaskInfo
 * file.
 */
using System;
using System.Xml.Serialization;

namespace TaskQueue.Requests
{
	[Serializable]
	public class SourceDirectory
	{
		/// <summary>
		/// Starts empty, so a missing attribute reads as an empty string.
		/// </summary>
		private string path = string.Empty;

		[XmlAttribute]
		public string Path
		{
			get { return path; }
			set { path = value; }
		}
	}

	[Serializable]
	public class Output
	{
		/// <summary>
		/// Each field starts empty, so an attribute missing from the XML reads as an empty string.
		/// </summary>
		private string root = string.Empty;
		private string subDir = string.Empty;
		private string fileName = string.Empty;

		[XmlAttribute]
		public string Root
		{
			get { return root; }
			set { root = value; }
		}

		[XmlAttribute]
		public string SubDir
		{
			get { return subDir; }
			set { subDir = value; }
		}

		[XmlAttribute]
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
	}

	[Serializable]
	public class Plugin
	{
		/// <summary>
		/// Nested objects are created up front, so the chain Plugin.SourceDirectory.Path can be
		/// read without null checks unless a setter assigns null.
		/// </summary>
		private SourceDirectory sourceDirectory = new SourceDirectory();
		public SourceDirectory SourceDirectory
		{
			get { return sourceDirectory; }
			set { sourceDirectory = value; }
		}

		private Output output = new Output();
		public Output Output
		{
			get { return output; }
			set { output = value; }
		}
	}

	[Serializable]
	public class Taskqueue
	{
		private Plugin plugin = new Plugin();
		public Plugin Plugin
		{
			get { return plugin; }
			set { plugin = value; }
		}
	}

	[Serializable]
	public class Script
	{
		private Taskqueue taskQueue = new Taskqueue();
		public Taskqueue TaskQueue
		{
			get { return taskQueue; }
			set { taskQueue = value; }
		}
	}
}
