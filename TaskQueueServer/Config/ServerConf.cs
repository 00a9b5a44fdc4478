/*
 * Holds XML-serializable settings: FilePath carries one path and ServerConf one flag, each written
 * as an XML attribute rather than a child element.
 */
using System.Xml.Serialization;

namespace TaskQueue.Config
{
	public class FilePath
	{
		/// <summary>
		/// Starts empty, so a missing attribute reads as an empty path, not null.
		/// </summary>
		private string path = string.Empty;

		[XmlAttribute]
		public string Path
		{
			get { return path; }
			set { path = value; }
		}
	}
	public class ServerConf
	{
		private bool activateAutoKill;

		[XmlAttribute]
		public bool ActivateAutoKill
		{
			get { return activateAutoKill; }
			set { activateAutoKill = value; }
		}
	}
}
