/*
 * Defines the request and response messages for a test exchange, shaped for XML serialization.
 * Version and Command are hidden from the serializer and are written instead as string attributes
 * through companion properties that convert on get and set. The two serializer classes bind the
 * shared DataSerializer base to each message type.
 */
namespace TaskQueue.Network.Tcp.Request.Specialized {

	using System;

	[Serializable()]
	public class RequestTest {
        /// <summary>
        /// The version is left at its default of 1.0.
        /// </summary>
        public static RequestTest FromCommand(RequestCommand command) {
            RequestTest result = new RequestTest();
            result.Command = command;

            return result;
        }
        public RequestTest() {
        }

        /// <summary>
        /// Defaults to 1.0, which serializes as the attribute text "1.0".
        /// </summary>
        private System.Version version = new System.Version(1, 0);
        [System.Xml.Serialization.XmlIgnore()]
        public System.Version Version {
            get {
                return this.version;
            }
            set {
                this.version = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute("Version")]
        public string VersionStr {
            get {
                return this.version.ToString();
            }
            set {
                // System.Version needs at least major.minor, so an attribute such as "1" or "abc"
                // throws during deserialization.
                this.version = new System.Version(value);
            }
        }

		private RequestCommand command = RequestCommand.Unkown;
        [System.Xml.Serialization.XmlIgnore()]
		public RequestCommand Command {
			get{
				return command;
			}
			set{
				command = value;
			}
		}

        [System.Xml.Serialization.XmlAttribute("Command")]
        public string CommandStr
        {
            get
            {
                return command.ToString();
            }
            set
            {
                // Parses the attribute text into the command field, passing Unkown as the default.
                Utils.EnumHelper<RequestCommand>.Parse(value, out this.command, RequestCommand.Unkown);
            }
        }
	}

    [Serializable()]
    public class ResponseTest
    {
        public ResponseTest()
        {
        }

        private System.Version version = new System.Version(1, 0);
        [System.Xml.Serialization.XmlIgnore()]
        public System.Version Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute("Version")]
        public string VersionStr
        {
            get
            {
                return this.version.ToString();
            }
            set
            {
                this.version = new System.Version(value);
            }
        }

        /// <summary>
        /// Has no XmlAttribute mark, so the serializer writes it as a child element rather than an
        /// attribute.
        /// </summary>
        private string message = string.Empty;
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }
    }

	public class RequestTestSerializer : TaskQueue.Utils.DataSerializer<RequestTest>
	{
	}

    public class ResponseTestSerializer : TaskQueue.Utils.DataSerializer<ResponseTest>
    {
    }
}
