/*
 * Defines the plugin settings as XML types in the "trophy" namespace: a Volumizer holds one Conf,
 * and that Conf holds the application-data path and the executable path as FilePath objects.
 */
using System.Xml.Serialization;

namespace TaskQueue.Config
{
	[XmlType(TypeName="Conf", Namespace = "trophy")]
	public class Conf
	{
		/// <summary>
		/// Both paths are created up front, so reading .Path never meets a null object when the
		/// element is absent.
		/// </summary>
		private FilePath appDataPath=new FilePath();
		private FilePath exePath=new FilePath();

		public FilePath AppDataPath
		{
			get { return appDataPath; }
			set { appDataPath = value; }
		}

		public FilePath ExePath
		{
			get { return exePath; }
			set { exePath = value; }
		}
	}

	[XmlType(TypeName="Volumizer", Namespace = "trophy")]
	public class Volumizer
	{
		private Conf conf=new Conf();

		public Conf Conf
		{
			get { return conf; }
			set { conf = value; }
		}
	}
}
