/*
 * Builds minimal DICOM Part 10 files for the tests. Write puts down a zeroed 128-byte preamble and
 * the DICM prefix, then a fixed list of elements, each written through Element. Text pads every
 * string value to an even byte count. The transfer syntax element is always explicit VR, and every
 * other element follows the explicitVr flag, so one call gives either an explicit or an implicit
 * little endian body.
 */
using System;
using System.IO;
using System.Text;

namespace TaskQueue.Tests
{
    /// <summary>Writes small DICOM files (Part 10, little endian) for the tests.</summary>
    public static class DicomFile
    {
        public static void Write(string path, string patientName, bool explicitVr)
        {
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(new byte[128]);
                writer.Write(Encoding.ASCII.GetBytes("DICM"));
                // These are the standard explicit and implicit VR little endian transfer syntax
                // UIDs, chosen to match how the body below is encoded.
                string syntax = explicitVr ? "1.2.840.10008.1.2.1" : "1.2.840.10008.1.2";
                // The file meta element is written in explicit VR whatever the flag, as Part 10
                // requires for group 0002.
                Element(writer, 0x0002, 0x0010, "UI", Text(syntax, true), true);
                Element(writer, 0x0008, 0x0020, "DA", Text("20240315", false), explicitVr);
                Element(writer, 0x0008, 0x0030, "TM", Text("101530.25", false), explicitVr);
                Element(writer, 0x0008, 0x0060, "CS", Text("IO", false), explicitVr);
                Element(writer, 0x0008, 0x1090, "LO", Text("Model 9000", false), explicitVr);
                Element(writer, 0x0010, 0x0010, "PN", Text(patientName, false), explicitVr);
                Element(writer, 0x0010, 0x0030, "DA", Text("19800102", false), explicitVr);
                Element(writer, 0x0010, 0x0040, "CS", Text("F", false), explicitVr);
                // The sequence passes undefinedLength, so its empty value is ignored and Element
                // writes one item holding a nested CS element instead.
                Element(writer, 0x0018, 0x1030, "SQ", new byte[0], explicitVr, true);
                Element(writer, 0x0020, 0x0011, "IS", Text("7", false), explicitVr);
                Element(writer, 0x0028, 0x0002, "US", BitConverter.GetBytes((ushort)1), explicitVr);
                Element(writer, 0x0028, 0x0010, "US", BitConverter.GetBytes((ushort)480), explicitVr);
                Element(writer, 0x0028, 0x0011, "US", BitConverter.GetBytes((ushort)640), explicitVr);
                Element(writer, 0x7FE0, 0x0010, "OW", new byte[16], explicitVr);
            }
        }

        static byte[] Text(string value, bool uid)
        {
            // An odd length gets one pad byte: NUL for a UID, a space for other text. For example,
            // "F" becomes two bytes and the 17-character implicit syntax UID becomes 18.
            if (value.Length % 2 == 1) value += uid ? "\0" : " ";
            return Encoding.ASCII.GetBytes(value);
        }

        /// <summary>An element; an undefined-length sequence gets one empty item and its delimiter.</summary>
        static void Element(BinaryWriter writer, ushort group, ushort element, string vr, byte[] value, bool explicitVr, bool undefinedLength = false)
        {
            writer.Write(group);
            writer.Write(element);
            bool longForm = vr == "OB" || vr == "OW" || vr == "SQ" || vr == "UN";
            if (explicitVr)
            {
                writer.Write(Encoding.ASCII.GetBytes(vr));
                if (longForm) writer.Write((ushort)0);
            }
            if (undefinedLength)
            {
                // 0xFFFFFFFF is a uint literal, so this writes a 4-byte undefined length. The
                // item, its nested element and then the item and sequence delimiters, each with
                // zero length, follow, and nothing else is written for this element.
                writer.Write(0xFFFFFFFF);
                writer.Write((ushort)0xFFFE); writer.Write((ushort)0xE000); writer.Write(0xFFFFFFFF);
                Element(writer, 0x0018, 0x0015, "CS", Text("SKULL", false), explicitVr);
                writer.Write((ushort)0xFFFE); writer.Write((ushort)0xE00D); writer.Write(0u);
                writer.Write((ushort)0xFFFE); writer.Write((ushort)0xE0DD); writer.Write(0u);
                return;
            }
            // Explicit VRs other than OB, OW, SQ and UN get a 16-bit length, and everything else
            // gets a 32-bit one. For example, "IO" in explicit VR takes 2+2 tag, 2 VR, 2 length
            // and 2 value bytes.
            if (explicitVr && !longForm) writer.Write((ushort)value.Length);
            else writer.Write((uint)value.Length);
            writer.Write(value);
        }
    }
}
