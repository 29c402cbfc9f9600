using System;
using System.Text;
using Utility;

namespace DiscoveryApp
{
    class HexConvert
    {
        /// <summary>
        /// Each byte becomes two uppercase hex digits plus a trailing space. For example, "AB"
        /// becomes "41 42 ".
        /// </summary>
        public static string ConvertToHexString(string text)
        {
            byte[] array = Encoding.Default.GetBytes(text);
            string text2 = string.Empty;
            byte[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                byte b = array2[i];
                text2 += string.Format("{0:X2} ", b);
            }
            return text2;
        }

        public static string ConvertFromHexString(string text)
        {
            // The input is split on spaces. Each token must be valid hex and at most FF, or it
            // throws. Both directions use Encoding.Default, so output is only guaranteed to
            // round-trip on machines with the same code page.
            string[] texts = Common.SplitString(text, ' ');
            byte[] buffers = new byte[texts.Length];
            for (int i = 0; i < texts.Length; ++i )
            {
                buffers[i] = Convert.ToByte(Convert.ToUInt32(texts[i], 16));
            }
            return Encoding.Default.GetString(buffers);
        }
    }
}
