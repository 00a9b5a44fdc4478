/*
 * Serializes a value into an XmlDocument while DataSerializer<T>.Xmlns is set to "trophy". That
 * setting is static state shared by every caller of DataSerializer<T>. Create therefore changes it
 * only under DataSerializer<T>.SyncRoot and restores the previous value in a finally block, even
 * when serialization throws.
 */
namespace TaskQueue.Response
{
    using System.Xml;

    using TaskQueue.Utils;

    public class XmlDocumentCreator<T>
    {
        public static XmlDocument Create(T t)
        {
            return Create(t, "trophy");
        }

        private static XmlDocument Create(T t, string xmlns)
        {
            XmlDocument doc = null;
            lock(DataSerializer<T>.SyncRoot)
            {
                string prevXmlns = DataSerializer<T>.Xmlns;
                DataSerializer<T>.Xmlns = xmlns;
                try
                {
                    doc = new XmlDocument();
                    doc.LoadXml(DataSerializer<T>.ToXml(t));
                }
                finally
                {
                    DataSerializer<T>.Xmlns = prevXmlns;
                }
            }

            return doc;
        }

    }
}
