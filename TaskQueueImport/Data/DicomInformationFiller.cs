/*
 * Turns an XML dump of DICOM-style fields into a DicomInformation object through XPath lookups
 * inherited from XmlUtils. Parse starts from DicomInformation.Empty. The constructor loads the
 * XML, which throws on malformed text. Fill then fills patient, study, series, equipment and
 * instance in turn. Each section method sets the shared prefix field before its lookups, and every
 * path is built from that prefix. A missing attribute gives null for strings, while numbers and
 * dates keep the value they already held.
 */
using TaskQueue.Utils;

namespace TaskQueueImport.Data
{
  public class DicomInformationFiller : XmlUtils<DicomInformation>
  {
    public static DicomInformation Parse(string xmlString)
    {
      DicomInformation infos = DicomInformation.Empty;
      new DicomInformationFiller(xmlString).Fill(infos);
      return infos;
    }

    public DicomInformationFiller(string xmlString)
      :base(xmlString)
    { }
    public override void Fill(DicomInformation infos)
    {
      FillPatient(infos.Patient);
      FillStudy(infos.Study);
      FillSeries(infos.Series);
      FillEquipement(infos.Equipement);
      FillInstance(infos.Instance);
    }
    private void FillPatient(Patient Patient)
    {
      prefix = "//patient";
      // This builds the XPath "//patient/name[@key='name']/@family", and the four lines below
      // differ only in the attribute.
      Patient.Name.Family = GetAttribute("name", "name", "family");
      Patient.Name.Given = GetAttribute("name", "name", "given");
      Patient.Name.Middle = GetAttribute("name", "name", "middle");
      Patient.Name.Prefix = GetAttribute("name", "name", "prefix");
      Patient.Name.Suffix = GetAttribute("name", "name", "suffix");
      // The date comes from the year, month, day, hour, minute and seconde attributes of
      // "//patient/date[@key='birthdate']".
      Patient.BirthDay = ParseDateTime("date", "birthdate", Patient.BirthDay);
      Patient.Sex.Value = GetAttribute("string", "sex", "value");
      Patient.Sex.Meaning = GetAttribute("string", "sex", "meaning");
    }
    private void FillStudy(Study Study)
    {
      prefix = "//study";
      // Study, series and instance all query the key 'uid'. Only the prefix tells them apart, and
      // "//" matches the first such element anywhere in the document.
      Study.Uid = GetAttribute("string", "uid", "value");
      Study.Date = ParseDateTime("datetime", "date", Study.Date);
    }
    private void FillSeries(Series Series)
    {
      prefix = "//series";
      Series.Uid = GetAttribute("string", "uid", "value");
      Series.Modality.Value = GetAttribute("string", "modality", "value");
      Series.Modality.Meaning = GetAttribute("string", "modality", "meaning");
      Series.Number.Value = ParseInt("number", "number", "value", Series.Number.Value);
      Series.Date = ParseDateTime("datetime", "date", Series.Date);
    }
    private void FillEquipement(Equipement Equipement)
    {
      prefix = "//equipment";
      Equipement.ModelName = GetAttribute("string", "modelname", "value");
    }
    /// <summary>
    /// Fill does not call this method. FillInstance calls it as its last step.
    /// </summary>
    private void FillImage(Image Image)
    {
      prefix = "//instance/image";
      Image.NumberOfFrames.Value = ParseInt("number", "numberofframes", "value", Image.NumberOfFrames.Value);
      Image.SamplesPerPixel.Value = ParseInt("number", "samplesperpixel", "value", Image.SamplesPerPixel.Value);
      Image.PhotometricInterpretation = GetAttribute("string", "photometricinterpretation", "value");
      Image.Rows.Value = ParseInt("number", "rows", "value", Image.Rows.Value);
      Image.Columns.Value = ParseInt("number", "columns", "value", Image.Columns.Value);
      Image.BitsStored.Value = ParseInt("number", "bitsstored", "value", Image.BitsStored.Value);
    }
    private void FillInstance(Instance Instance)
    {
      prefix = "//instance";
      // The path "//instance/string[@key='uid']" matches only direct string children of instance,
      // so the values nested under image are not picked up here.
      Instance.Uid = GetAttribute("string", "uid", "value");
      Instance.Class.Value = GetAttribute("string", "class", "value");
      Instance.Class.Meaning = GetAttribute("string", "class", "meaning");
      Instance.Transfersyntax.Value = GetAttribute("string", "transfersyntax", "value");
      Instance.Transfersyntax.Meaning = GetAttribute("string", "transfersyntax", "meaning");
      Instance.Date = ParseDateTime("datetime", "date", Instance.Date);
      Instance.Number.Value = ParseInt("number", "number", "value", Instance.Number.Value);
      // FillImage changes prefix to "//instance/image". Any instance lookup added after this call
      // would therefore query the image element instead.
      FillImage(Instance.Image);
    }
  }
}
