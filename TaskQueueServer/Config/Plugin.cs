/*
 * Reads the TaskQueueConfig/Plugins configuration section as a Volumizer object. Create, as an
 * IConfigurationSectionHandler, deserializes the section's Volumizer child element, and the static
 * property fetches the section from ConfigurationManager and casts it.
 */
using System;
using System.Configuration;
using System.Xml;

namespace TaskQueue.Config
{
	public class Plugin:IConfigurationSectionHandler
	{
		public static Volumizer Volumizer
		{
			get { return (Volumizer) ConfigurationManager.GetSection("TaskQueueConfig/Plugins"); }
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			Volumizer ret = null;

			try
			{
				// A section without a Volumizer child makes SelectSingleNode return null, so
				// reading OuterXml throws and the error is wrapped below.
				var outerXml = section.SelectSingleNode("Volumizer").OuterXml;

				ret = Utils.DataSerializer<Volumizer>.ParseXml(new System.IO.StringReader(outerXml));
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				// The section's callers need its value: the cause goes to them.
				throw new ConfigurationErrorsException(e.Message, e, section);
			}

			return ret;
		}
	}
}
