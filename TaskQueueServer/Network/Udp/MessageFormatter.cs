/*
 * Writes a UTF-8 text header of uppercase hexadecimal digits into a memory stream. The header
 * holds the message id as eight digits, then the message number and the total count as four digits
 * each. For example, id 1, number 2 and count 3 give "0000000100020003", sixteen bytes in all.
 */
namespace TaskQueue.Network.Udp {

    using System;
    using System.IO;

	public static class MessageFormatter {
		public static void Write (MemoryStream ms,uint messageId,ushort messageNumber,ushort totalMessageCount) {
			System.Text.StringBuilder header = new System.Text.StringBuilder();
            header.Append(ToHexaString(messageId));
            header.Append(ToHexaString(messageNumber));
            header.Append(ToHexaString(totalMessageCount));

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(header.ToString());

            ms.Write(bytes, 0, bytes.Length);
		}

        /// <summary>
        /// The bytes are placed high byte first, so the digits read in normal order whatever the
        /// machine's byte order. BitConverter gives "1A-2B" for 0x1A2B, and removing the dashes
        /// leaves "1A2B".
        /// </summary>
        public static string ToHexaString(ushort val) {
            byte valLow = (byte)(val & 0xff);
            byte valHi = (byte)((val >> 8) & 0xff);

            byte[] bytes = new byte[] { valHi, valLow };
            return BitConverter.ToString(bytes).Replace("-","");
        }

        public static string ToHexaString(uint val){
            byte val0 = (byte)(val & 0xffU);
            byte val1 = (byte)((val >> 8) & 0xffU);
            byte val2 = (byte)((val >> 16) & 0xffU);
            byte val3 = (byte)((val >> 24) & 0xffU);

            byte[] bytes = new byte[] { val3, val2, val1, val0 };
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
