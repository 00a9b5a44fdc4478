/*
 * Root element of a database command. Its version and type are serialized as attributes. Version
 * is exposed through VersionString, which is written as text and parsed back with new Version.
 * TypeString offers the command type as a lowercase name.
 */
namespace TaskQueueDatabase
{
    using System;
    using System.Xml.Serialization;


    [Serializable()]
    public class trophy
    {
        [XmlAttribute("version")]
        public string VersionString
        {
            get { return Version.ToString(); }
            set { Version = new Version(value); }
        }

        [XmlIgnore]
        public Version Version
        {
            get { return version; }
            set { version = value; }
        }

        [XmlAttribute("type")]
        public CommandType Type
        {
            get { return type; }
            set { type = value; }
        }

        [XmlIgnore]
        public string TypeString
        {
            // The getter lowercases the enum name, and the setter parses case-insensitively, so
            // the lowercase form reads back to the same value. An unknown name throws from
            // Enum.Parse.
            get { return Type.ToString().ToLower(); }
            set { Type = (CommandType)Enum.Parse(typeof(CommandType), value, true); }
        }

        private Version version = new Version("1.0");
        private CommandType type;

        #region Constructor
        public trophy()
        {
        }
        #endregion
    }
}
