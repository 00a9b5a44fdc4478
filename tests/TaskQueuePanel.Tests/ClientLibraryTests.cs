/*
 * Checks library helpers the monitor relies on, each test standing on its own: parsing a DICOM
 * dump into typed values and copying a patient, number parsing that ignores the thread culture
 * through a small XmlUtils subclass, a table serializer that keeps the previous file when a save
 * fails, an empty reply for a zero native handle, and a queue watcher started twice. The class
 * joins the "Monitor" collection, so it shares MonitorFixture with the other tests there and xUnit
 * runs them one after another rather than in parallel.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using TaskQueue.Monitor;
using TaskQueue.Utils;
using TaskQueueImport.Data;
using Xunit;

namespace TaskQueue.Monitor.Tests
{
    /// <summary>The rules of the client library (TaskQueueImport) under the monitor's jobs.</summary>
    [Collection("Monitor")]
    public class ClientLibraryTests
    {
        [Fact]
        public void ADicomDumpGivesItsPatientAndImageValues()
        {
            // The dump holds only an image element with two numeric keys, and the samplesperpixel
            // value is read back as 3 through Instance.Image.
            DicomInformation info = DicomInformationFiller.Parse(
                "<dicom><instance><image><number key=\"numberofframes\" value=\"1\"/><number key=\"samplesperpixel\" value=\"3\"/></image></instance></dicom>");
            Assert.Equal(3, info.Instance.Image.SamplesPerPixel.Value);

            var copy = new Patient();
            // Copy is called on a fresh Patient, so the assertion shows Family is carried over
            // from the source object.
            copy.Copy(new Patient { Family = "Doe" });
            Assert.Equal("Doe", copy.Family);
        }

        /// <summary>
        /// Fills a one-element array from the x attribute of a value element, with -1 as
        /// ParseDouble's second argument, so a result of 2.5 shows the attribute itself was read.
        /// </summary>
        class Reader : XmlUtils<double[]>
        {
            public Reader(string xml) : base(xml) { }
            public override void Fill(double[] values) { values[0] = ParseDouble("/value/@x", -1); }
        }

        [Fact]
        public void ANumberWithADotIsReadTheSameWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture writes decimals with a comma, so a culture-sensitive parse of "2.5"
            // would not give 2.5; the finally block puts the thread's culture back so later tests
            // are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var values = new double[1];
                new Reader("<value x=\"2.5\"/>").Fill(values);
                Assert.Equal(2.5, values[0]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        public class Table
        {
            public string Name { get; set; }
        }

        [Fact]
        public void AFailedSaveKeepsTheLastGoodTable()
        {
            // A GUID file name keeps this file apart from any other run in the shared temp folder.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Assert.True(SafeTableSerializer<Table>.SaveXml(file, new Table { Name = "good" }));

            // U+0001 is not allowed in XML 1.0 text, so this save is expected to return false, and
            // the load afterwards must still find the earlier "good" content.
            Assert.False(SafeTableSerializer<Table>.SaveXml(file, new Table { Name = "bad\u0001" }));
            Assert.Equal("good", SafeTableSerializer<Table>.LoadXml(file).Name);
        }

        [Fact]
        public void ANativeReplyWithoutTextReadsEmpty()
        {
            // A zero native pointer must read as an empty string.
            Assert.Equal(string.Empty, new TaskQueueImport.TaskQueueXml(IntPtr.Zero).Xml);
        }

        [Fact]
        public void AWatcherAskedTwiceAtOnceReportsTheQueueOnce()
        {
            int ready = 0;
            for (int i = 0; i < 20; i++)
            {
                // Each of the 20 watchers has WatchQueueAsync called twice in a row while one
                // counter is shared across all callbacks; after two seconds exactly 20 reports are
                // expected, one per watcher.
                var watcher = new QueueWatcher((sender, args) => Interlocked.Increment(ref ready));
                watcher.WatchQueueAsync();
                watcher.WatchQueueAsync();
            }
            Thread.Sleep(2000);

            Assert.Equal(20, ready);
        }
    }
}
