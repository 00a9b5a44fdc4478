/*
 * Exposes the DICOM information parser through the serializer type, turning an XML dump into a
 * filled information object.
 */
using TaskQueue.Utils;
using TaskQueueDatabase;

namespace TaskQueue.Database.Tables
{
  public class DicomInformationSerializer : DataSerializer< tabletypeInfoTableInfoDicomInformation >
  {
    public static tabletypeInfoTableInfoDicomInformation FromXmlDump(string xmlString)
    {
      return DicomInformationFiller.Parse(xmlString);
    }
  }
}
