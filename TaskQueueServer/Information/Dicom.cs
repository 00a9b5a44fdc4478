/*
 * Scans a DICOM file's tags into a dictionary, then builds a fixed XML tree from chosen tags:
 * patient, study, series, equipment and instance, with a nested image section. ReadTags walks the
 * data set element by element and stops at the pixel data. It uses ReadLength for each header and
 * SkipUndefined for sequences of undefined length. DumpXml then looks each tag up by group and
 * element. A missing tag leaves its element in place with no value, so every section and keyed
 * element is always present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace TaskQueue.Information
{
    /// <summary>
    /// Reads the header of a DICOM file (Part 10, little endian, explicit or implicit VR) into the
    /// XML that DicomInformationFiller parses: sections patient, study, series, equipment and
    /// instance/image, each value an element whose key attribute names it.
    /// </summary>
    public static class Dicom
    {
        /// <summary>
        /// Transfer syntax UID of implicit VR little endian; any other value in (0002,0010) keeps
        /// explicit VR.
        /// </summary>
        const string ImplicitLittleEndian = "1.2.840.10008.1.2";

        public static string DumpXml(string fileName)
        {
            Dictionary<uint, string> tags = ReadTags(fileName);
            Func<ushort, ushort, string> tag = (g, e) =>
            {
                string value;
                // Keys combine group and element as in ReadTags: (0010,0010) becomes 0x00100010.
                return tags.TryGetValue((uint)(g << 16 | e), out value) ? value : null;
            };

            var xml = new XmlDocument();
            XmlElement root = xml.CreateElement("dicom");
            xml.AppendChild(root);

            XmlElement patient = Section(root, "patient");
            // Person names split on '^' in the order family, given, middle, prefix, suffix.
            // 'Family^Given' sets only the first two, and a missing name leaves one empty family
            // attribute.
            string[] name = (tag(0x0010, 0x0010) ?? "").Split('^');
            XmlElement patientName = Value(patient, "name", "name", null);
            string[] parts = { "family", "given", "middle", "prefix", "suffix" };
            for (int i = 0; i < parts.Length && i < name.Length; i++)
                patientName.SetAttribute(parts[i], name[i].Trim());
            Date(patient, "date", "birthdate", tag(0x0010, 0x0030), null);
            Value(patient, "string", "sex", tag(0x0010, 0x0040));

            XmlElement study = Section(root, "study");
            Value(study, "string", "uid", tag(0x0020, 0x000D));
            Date(study, "datetime", "date", tag(0x0008, 0x0020), tag(0x0008, 0x0030));

            XmlElement series = Section(root, "series");
            Value(series, "string", "uid", tag(0x0020, 0x000E));
            Value(series, "string", "modality", tag(0x0008, 0x0060));
            Value(series, "number", "number", tag(0x0020, 0x0011));
            Date(series, "datetime", "date", tag(0x0008, 0x0021), tag(0x0008, 0x0031));

            XmlElement equipment = Section(root, "equipment");
            Value(equipment, "string", "modelname", tag(0x0008, 0x1090));

            XmlElement instance = Section(root, "instance");
            Value(instance, "string", "uid", tag(0x0008, 0x0018));
            Value(instance, "string", "class", tag(0x0008, 0x0016));
            Value(instance, "string", "transfersyntax", tag(0x0002, 0x0010));
            Date(instance, "datetime", "date", tag(0x0008, 0x0023), tag(0x0008, 0x0033));
            Value(instance, "number", "number", tag(0x0020, 0x0013));

            XmlElement image = Section(instance, "image");
            // An absent frame count is reported as 1.
            Value(image, "number", "numberofframes", tag(0x0028, 0x0008) ?? "1");
            Value(image, "number", "samplesperpixel", tag(0x0028, 0x0002));
            Value(image, "string", "photometricinterpretation", tag(0x0028, 0x0004));
            Value(image, "number", "rows", tag(0x0028, 0x0010));
            Value(image, "number", "columns", tag(0x0028, 0x0011));
            Value(image, "number", "bitsstored", tag(0x0028, 0x0101));

            return xml.OuterXml;
        }

        static XmlElement Section(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        static XmlElement Value(XmlElement parent, string type, string key, string value)
        {
            XmlElement element = Section(parent, type);
            element.SetAttribute("key", key);
            // The element is created even without a value, so readers always find each key.
            if (value != null) element.SetAttribute("value", value);
            return element;
        }

        /// <summary>DA is yyyyMMdd, TM is HHmmss with optional fraction.</summary>
        static void Date(XmlElement parent, string type, string key, string date, string time)
        {
            XmlElement element = Value(parent, type, key, null);
            // Shorter or absent strings leave the attributes out. Characters past the first eight
            // of a date or six of a time, such as a fraction, are ignored.
            if (date != null && date.Length >= 8)
            {
                element.SetAttribute("year", date.Substring(0, 4));
                element.SetAttribute("month", date.Substring(4, 2));
                element.SetAttribute("day", date.Substring(6, 2));
            }
            if (time != null && time.Length >= 6)
            {
                element.SetAttribute("hour", time.Substring(0, 2));
                element.SetAttribute("minute", time.Substring(2, 2));
                element.SetAttribute("seconde", time.Substring(4, 2));
            }
        }

        /// <summary>
        /// The text and number values of the top-level data set, up to the pixel data, keyed by
        /// group &lt;&lt; 16 | element.
        /// </summary>
        static Dictionary<uint, string> ReadTags(string fileName)
        {
            var tags = new Dictionary<uint, string>();
            using (var reader = new BinaryReader(File.OpenRead(fileName), Encoding.ASCII))
            {
                Stream stream = reader.BaseStream;
                bool part10 = false;
                // A Part 10 file has a 128-byte preamble followed by DICM. Without it the data set
                // is read from offset 0 as implicit VR.
                if (stream.Length >= 132)
                {
                    stream.Position = 128;
                    part10 = Encoding.ASCII.GetString(reader.ReadBytes(4)) == "DICM";
                }
                stream.Position = part10 ? 132 : 0;
                // File meta information (group 0002) is always explicit VR, so a Part 10 file
                // starts explicit.
                bool explicitVr = part10;
                while (stream.Position + 8 <= stream.Length)
                {
                    ushort group = reader.ReadUInt16();
                    ushort element = reader.ReadUInt16();
                    // On leaving group 0002, the transfer syntax already read decides the VR mode;
                    // a missing syntax keeps explicit VR.
                    if (group != 0x0002 && part10)
                    {
                        string syntax;
                        explicitVr = !tags.TryGetValue(0x00020010, out syntax) || syntax != ImplicitLittleEndian;
                    }
                    // Stops at pixel data before reading its length.
                    if (group == 0x7FE0) break;
                    string vr;
                    uint length = ReadLength(reader, explicitVr, out vr);

                    // Undefined-length elements (sequences) are skipped, not stored.
                    if (length == 0xFFFFFFFF)
                    {
                        SkipUndefined(reader, explicitVr);
                        continue;
                    }
                    byte[] bytes = reader.ReadBytes((int)length);
                    uint key = (uint)(group << 16 | element);
                    // Binary US values become decimal text. Under implicit VR there is no VR, so a
                    // 2-byte value in group 0028 is taken as US and any other value as text. A
                    // repeated tag keeps the last value.
                    if (vr == "US" || (vr == null && length == 2 && group == 0x0028))
                        tags[key] = BitConverter.ToUInt16(bytes, 0).ToString();
                    else if (vr == null || IsText(vr))
                        tags[key] = Encoding.UTF8.GetString(bytes).TrimEnd('\0', ' ');
                }
            }
            return tags;
        }

        static bool IsText(string vr)
        {
            return Array.IndexOf(new[] { "AE", "AS", "CS", "DA", "DS", "DT", "IS", "LO", "LT", "PN", "SH", "ST", "TM", "UI", "UT" }, vr) >= 0;
        }

        /// <summary>The length of an element after its tag; vr is null under implicit VR.</summary>
        static uint ReadLength(BinaryReader reader, bool explicitVr, out string vr)
        {
            vr = null;
            if (!explicitVr) return reader.ReadUInt32();
            vr = Encoding.ASCII.GetString(reader.ReadBytes(2));
            // These VRs carry two reserved bytes and a 4-byte length; all others have a 2-byte
            // length.
            if (vr != "OB" && vr != "OW" && vr != "OF" && vr != "SQ" && vr != "UT" && vr != "UN") return reader.ReadUInt16();
            reader.ReadUInt16();
            return reader.ReadUInt32();
        }

        /// <summary>Skips a sequence or item of undefined length, up to its delimiter.</summary>
        static void SkipUndefined(BinaryReader reader, bool explicitVr)
        {
            int depth = 1;
            Stream stream = reader.BaseStream;
            while (depth > 0 && stream.Position + 8 <= stream.Length)
            {
                ushort group = reader.ReadUInt16();
                ushort element = reader.ReadUInt16();
                string vr;
                // Item and delimiter tags (group FFFE) have no VR, so they are read with a 4-byte
                // length.
                uint length = ReadLength(reader, explicitVr && group != 0xFFFE, out vr);
                // Delimiters close one level. An undefined sequence holding one undefined item
                // goes to depth 1, then 2 at the item, 1 at its delimiter and 0 at the sequence
                // delimiter.
                if (group == 0xFFFE && (element == 0xE0DD || element == 0xE00D)) { depth--; continue; }

                // Defined-length elements and items are skipped whole by seeking.
                if (length == 0xFFFFFFFF) depth++;
                else stream.Position += length;
            }
        }
    }
}
