/*
 * Response container element whose version and type attributes wrap a payload; only the string
 * form of the version is serialized.
 */
namespace TaskQueue.Response
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    using TaskQueue.Utils;
    
    /// <remarks/>
    [Serializable()]
    public class trophy {

        private Version version = new Version("1.0");
        private string type = string.Empty;

        public trophy() {
        }

        [XmlIgnore]
        public System.Version Version {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// XML form of Version: new Version("1.0") reads back as "1.0". The setter parses through
        /// new Version(value), so a malformed attribute throws during deserialization.
        /// </summary>
        [XmlAttribute("version")]
        public string VersionString {
            get { return Version.ToString(); }
            set { Version = new Version(value); }
        }

        [XmlAttribute("type")]
        public string Type {
            get { return type; }
            set { type = value; }
        }
    }
}
