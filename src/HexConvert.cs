/*
 * Converts text to and from space-separated two-digit hex bytes in the system default encoding;
 * the other classes use the reverse direction to read embedded resources.
 */
using System;
using System.Text;
using Utility;

namespace DiscoveryApp
{
    class HexConvert
    {
        public static string ConvertToHexString(string text)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            string hexString = string.Empty;
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte gives two uppercase digits and a space, so AB gives 41 42 with a
                // trailing space.
                hexString += string.Format("{0:X2} ", bytes[i]);
            }
            return hexString;
        }

        public static string ConvertFromHexString(string text)
        {
            string[] texts = Common.SplitString(text, ' ');
            byte[] buffers = new byte[texts.Length];
            for (int i = 0; i < texts.Length; ++i )
            {
                // A token above FF makes Convert.ToByte throw OverflowException.
                buffers[i] = Convert.ToByte(Convert.ToUInt32(texts[i], 16));
            }
            return Encoding.Default.GetString(buffers);
        }
    }
}
