/*
 * Fills the generated DICOM information object from an XML string. Parse builds an empty object
 * and hands the string to the base class through the constructor. Fill then walks the patient,
 * study, series, equipment and instance sections in turn. Each section method first assigns the
 * inherited prefix field and then reads through the base helpers GetAttribute, ParseInt and
 * ParseDateTime, so prefix is state shared by every read. The object's current numeric and date
 * values are passed along to those reads.
 */
using System;

using TaskQueue.Utils;

namespace TaskQueue.Database.Tables
{
  public class DicomInformationFiller : XmlUtils<TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation>
  {
    public static TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation Parse(string xmlString)
    {
      TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation infos = new TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation();
      // The filler serves this one Fill call and is then dropped; the caller gets the new object.
      new DicomInformationFiller(xmlString).Fill(infos);
      return infos;
    }

    public DicomInformationFiller(string xmlString )
      : base(xmlString)
    { }

    /// <summary>
    /// Section order matters through prefix: each method resets it, and image fields are read from
    /// inside FillInstance after the instance fields.
    /// </summary>
    public override void Fill(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformation infos)
    {
      FillPatient(infos.Patient);
      FillStudy(infos.Study);
      FillSeries(infos.Series);
      FillEquipement(infos.Equipement);
      FillInstance(infos.Instance);
    }

    private void FillPatient(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformationPatient Patient)
    {
      prefix = "//patient";
      Patient.Name.Family = GetAttribute("name", "name", "family");
      Patient.Name.Given = GetAttribute("name", "name", "given");
      Patient.Name.Middle = GetAttribute("name", "name", "middle");
      Patient.Name.Prefix = GetAttribute("name", "name", "prefix");
      Patient.Name.Suffix = GetAttribute("name", "name", "suffix");
      // A missing birthday falls back to the literal 01/01/1900, parsed with the current culture.
      // For example, a null BirthDay becomes 1 January 1900 under either day-first or month-first
      // cultures, is passed to ParseDateTime, and is stored back as a culture-formatted short date
      // string.
      DateTime dt = DateTime.Parse(Patient.BirthDay ?? "01/01/1900");
      dt = ParseDateTime("date", "birthdate", dt);
      Patient.BirthDay = dt.ToShortDateString();
      Patient.Sex.Value = GetAttribute("string", "sex", "value");
      Patient.Sex.Meaning = GetAttribute("string", "sex", "meaning");
    }

    private void FillStudy(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformationStudy Study)
    {
      prefix = "//study";
      Study.Uid = GetAttribute("string", "uid", "value");
      Study.Date = ParseDateTime("datetime", "date", Study.Date);
    }

    private void FillSeries(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformationSeries Series)
    {
      prefix = "//series";
      Series.Uid = GetAttribute("string", "uid", "value");
      Series.Modality.Value = GetAttribute("string", "modality", "value");
      Series.Modality.Meaning = GetAttribute("string", "modality", "meaning");
      // The integer result is narrowed to byte; in an unchecked context a value above 255 keeps
      // only its low bits, so 300 becomes 44.
      Series.Number.Value = (byte)ParseInt("number", "number", "value", Series.Number.Value);
      Series.Date = ParseDateTime("datetime", "date", Series.Date);
    }

    private void FillEquipement(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformationEquipement Equipement)
    {
      prefix = "//equipment";
      Equipement.ModelName = GetAttribute("string", "modelname", "value");
    }

    private void FillImage(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformationInstanceImage Image)
    {
      prefix = "//instance/image";
      // Same narrowing for ushort fields: in an unchecked context 65536 frames or rows would
      // become 0.
      Image.NumberOfFrames.Value = (ushort)ParseInt("number", "numberofframes", "value", Image.NumberOfFrames.Value);
      Image.SamplesPerPixel.Value = (byte)ParseInt("number", "samplesperpixel", "value", Image.SamplesPerPixel.Value);
      Image.PhotometricInterpretation = GetAttribute("string", "photometricinterpretation", "value");
      Image.Rows.Value = (ushort)ParseInt("number", "rows", "value", Image.Rows.Value);
      Image.Columns.Value = (ushort)ParseInt("number", "columns", "value", Image.Columns.Value);
      Image.BitsStored.Value = (byte)ParseInt("number", "bitsstored", "value", Image.BitsStored.Value);
    }

    private void FillInstance(TaskQueueDatabase.tabletypeInfoTableInfoDicomInformationInstance Instance)
    {
      prefix = "//instance";
      Instance.Uid = GetAttribute("string", "uid", "value");
      Instance.Class.Value = GetAttribute("string", "class", "value");
      Instance.Class.Meaning = GetAttribute("string", "class", "meaning");
      Instance.Transfersyntax.Value = GetAttribute("string", "transfersyntax", "value");
      Instance.Transfersyntax.Meaning = GetAttribute("string", "transfersyntax", "meaning");
      Instance.Date = ParseDateTime("datetime", "date", Instance.Date);
      Instance.Number.Value = (ushort)ParseInt("number", "number", "value", Instance.Number.Value);
      // Called last because it replaces the prefix with the image path, which any later instance
      // read would then use.
      FillImage(Instance.Image);
    }
  }
}
