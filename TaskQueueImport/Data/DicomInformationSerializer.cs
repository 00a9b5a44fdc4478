/*
 * Gives DicomInformation a DataSerializer, plus a static entry that parses an XML dump through
 * DicomInformationFiller.
 */
using TaskQueue.Utils;

namespace TaskQueueImport.Data
{
  public class DicomInformationSerializer : DataSerializer<DicomInformation>
  {
    public static DicomInformation FromXmlDump(string xmlString)
    {
      return DicomInformationFiller.Parse(xmlString);
    }
    public DicomInformationSerializer()
    { }
  }
}
