using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DiscoveryLib
{
    /// <summary>
    /// The wire format. Every datagram is UTF-8 text, one item a line:
    ///   line 1: the request, DISCOVERY, SAVE or REBOOT, or INFO for a device's reply;
    ///   line 2 of SAVE and REBOOT: the MAC of the device meant, as 12 hex digits;
    ///   then, in SAVE and INFO, one line "name=value" for each string and number field of
    ///   DiscoveryInfo, by its field name. In SAVE, -1 or an empty value leaves that field as it is.
    /// The devices listen on DEVICE_PORT and reply to the sender.
    /// </summary>
    public class DiscoveryPacket
    {
        public const Int32 DEVICE_PORT = 50000;

        public const String INFO = "INFO";

        private static readonly FieldInfo[] m_arrFields = typeof(DiscoveryInfo).GetFields()
            .Where(field => field.FieldType != typeof(byte[])).ToArray();

        public static byte[] Build(REQUEST_TYPE request, byte[] mac = null, DiscoveryInfo info = null)
        {
            StringBuilder text = new StringBuilder(request.ToString()).Append('\n');
            if (mac != null)
            {
                text.Append(BitConverter.ToString(mac).Replace("-", "")).Append('\n');
            }

            if (info != null)
            {
                foreach (FieldInfo field in m_arrFields)
                {
                    text.Append(field.Name).Append('=').Append(field.GetValue(info)).Append('\n');
                }
            }

            return Encoding.UTF8.GetBytes(text.ToString());
        }

        /// <summary>
        /// A device's reply as a record with every string field filled, or null for any other
        /// datagram.
        /// </summary>
        public static DiscoveryInfo Parse(byte[] data)
        {
            String[] lines = Encoding.UTF8.GetString(data).Split('\n');
            if (lines[0] != INFO)
            {
                return null;
            }

            DiscoveryInfo info = new DiscoveryInfo();
            foreach (FieldInfo field in m_arrFields.Where(field => field.FieldType == typeof(String)))
            {
                field.SetValue(info, String.Empty);
            }

            foreach (String line in lines.Skip(1).Where(line => line.Contains("=")))
            {
                String name = line.Substring(0, line.IndexOf('='));
                String value = line.Substring(name.Length + 1);
                FieldInfo field = m_arrFields.FirstOrDefault(item => item.Name == name);
                Int32 number;
                if (field != null && field.FieldType == typeof(String))
                {
                    field.SetValue(info, value);
                }
                else if (field != null && Int32.TryParse(value, out number))
                {
                    field.SetValue(info, number);
                }
            }

            String hex = new String(info.sMacAddr.Where(Uri.IsHexDigit).ToArray());
            info.cMAC = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            return info;
        }
    }
}
