/*
 * Reads the TaskQueueConfig/General configuration section as a ServerConf object. Create, as an
 * IConfigurationSectionHandler, deserializes the section's ServerConf child element, and the
 * static property fetches the section from ConfigurationManager and casts it.
 */
using System;
using System.Configuration;
using System.Xml;

namespace TaskQueue.Config
{
	public class Server : IConfigurationSectionHandler
	{
		public static ServerConf ServerConf
		{
			get { return (ServerConf)ConfigurationManager.GetSection("TaskQueueConfig/General"); }
		}


		public object Create( object parent, object configContext, XmlNode section )
		{
			ServerConf ret = null;

			try
			{
				// A section without a ServerConf child makes SelectSingleNode return null, so
				// reading OuterXml throws and the error is wrapped below.
				var outerXml = section.SelectSingleNode("ServerConf").OuterXml;

				ret = Utils.DataSerializer< ServerConf >.ParseXml( new System.IO.StringReader( outerXml ) );
			}
			catch ( Exception e )
			{
				Console.WriteLine( e.Message );
				// The section's callers need its value: the cause goes to them.
				throw new ConfigurationErrorsException( e.Message, e, section );
			}

			return ret;
		}
	}
}
