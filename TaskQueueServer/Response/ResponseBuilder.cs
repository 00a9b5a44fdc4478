/*
 * Wraps a response payload in a trophy root element and returns the result as UTF-8 XML text.
 * Serialize builds the container carrying the caller's type attribute, serializes the payload
 * separately through XmlDocumentCreator, and nests the payload's root element inside the
 * container's root. DocToUtf8Xml then writes the document to memory and reads it back as a string.
 * Any failure is logged to the console and rethrown.
 */
namespace TaskQueue.Response
{

    using System;
    using System.Xml;
    using System.Text;
    using System.IO;
  
    public class ResponseBuilder<T>
    {
        private static XmlDocument CreateContainer(string type)
        {
            return XmlDocumentCreator<trophy>.Create(new trophy { Type = type });
        }

        public static string Serialize(string type, T t)
        {
            string xml = string.Empty;
            try
            {
                XmlDocument doc = CreateContainer(type);
                // Assigning InnerXml makes the payload's root element the only child of the trophy
                // element. The container root has only attributes, so nothing else is lost.
                doc.DocumentElement.InnerXml = XmlDocumentCreator<T>.Create(t).DocumentElement.OuterXml;
                xml = DocToUtf8Xml(doc);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Console.WriteLine("ResponseBuilder.Serialize");
                Console.WriteLine(ex.Message);
                // No response is made: the caller answers the failure, not an empty reply.
                throw;
            }

            return xml;
        }

        private static string DocToUtf8Xml(XmlDocument resp)
        {
            string xmlDoc = string.Empty;
            Byte[] data = null;

            Encoding utf8 = Encoding.GetEncoding("UTF-8");

            using (MemoryStream ms = new MemoryStream())
            {
                // The writer has to be disposed before ToArray so that its buffered text reaches
                // the stream. The StreamReader used below skips the byte-order mark that this
                // UTF-8 encoding writes, so the returned string starts with the markup.
                using (TextWriter tw = new StreamWriter(ms, utf8))
                {
                    resp.Save(tw);
                }
                ms.Close();
                data = ms.ToArray();
            }

            using (MemoryStream ms = new MemoryStream(data, false))
            {
                using (TextReader tw = new StreamReader(ms, utf8))
                {
                    xmlDoc = tw.ReadToEnd();
                }
            }

            return xmlDoc;
        }
    }
}
