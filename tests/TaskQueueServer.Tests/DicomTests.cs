/*
 * Checks that the values Dicom.DumpXml reads from a file written by DicomFile are the ones
 * DicomInformationFiller.Parse turns into patient, study, series, equipment and image fields. The
 * theory runs once with an explicit VR file and once with an implicit VR file.
 */
using System;
using System.IO;
using TaskQueue.Database.Tables;
using TaskQueue.Information;
using TaskQueueDatabase;
using Xunit;

namespace TaskQueue.Tests
{
    public class DicomTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DumpXmlGivesTheValuesTheFillerParses(bool explicitVr)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dcm");
            // The caret-separated name is expected back split into its family, given, middle and
            // prefix parts.
            DicomFile.Write(file, "Doe^Jane^M^Dr", explicitVr);

            tabletypeInfoTableInfoDicomInformation info = DicomInformationFiller.Parse(Dicom.DumpXml(file));

            Assert.Equal("Doe", info.Patient.Name.Family);
            Assert.Equal("Jane", info.Patient.Name.Given);
            Assert.Equal("M", info.Patient.Name.Middle);
            Assert.Equal("Dr", info.Patient.Name.Prefix);
            // The birth date is compared as a short date string, so the expected text follows the
            // current culture.
            Assert.Equal(new DateTime(1980, 1, 2).ToShortDateString(), info.Patient.BirthDay);
            Assert.Equal("F", info.Patient.Sex.Value);
            // The study date and time elements combine into one value, and the expected value has
            // no fraction of a second although the written time has one.
            Assert.Equal(new DateTime(2024, 3, 15, 10, 15, 30), info.Study.Date);
            Assert.Equal("IO", info.Series.Modality.Value);
            Assert.Equal(7, info.Series.Number.Value);
            Assert.Equal("Model 9000", info.Equipement.ModelName);
            Assert.Equal(480, info.Instance.Image.Rows.Value);
            Assert.Equal(640, info.Instance.Image.Columns.Value);
            Assert.Equal(1, info.Instance.Image.SamplesPerPixel.Value);
        }
    }
}
