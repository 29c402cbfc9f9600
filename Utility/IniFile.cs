using System;
using System.Collections.Generic;
using System.IO;

namespace Utility
{
    /// <summary>
    /// Reads an INI file: "[section]" lines, "key=value" lines below them, and ";" comments.
    /// Section and key names match without regard to case.
    /// </summary>
    public class IniFile
    {
        private List<String> m_listSections = new List<String>();

        private Dictionary<String, String> m_dicValues = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);

        public IniFile(String path)
        {
            String section = String.Empty;
            foreach (String line in File.ReadAllLines(path))
            {
                String text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    section = text.Substring(1, text.Length - 2).Trim();
                    m_listSections.Add(section);
                }
                else if (!text.StartsWith(";") && text.Contains("="))
                {
                    Int32 index = text.IndexOf('=');
                    String key = section + "\n" + text.Substring(0, index).Trim();
                    // As with the Windows profile API, the first of two equal keys is the one read.
                    if (!m_dicValues.ContainsKey(key))
                    {
                        m_dicValues.Add(key, text.Substring(index + 1).Trim());
                    }
                }
            }
        }

        /// <summary>
        /// The value of the key in the section, or "" where either is absent.
        /// </summary>
        public String IniReadValue(String section, String key)
        {
            String value;
            return m_dicValues.TryGetValue(section + "\n" + key, out value) ? value : String.Empty;
        }

        public String[] IniGetSectionNames()
        {
            return m_listSections.ToArray();
        }
    }
}
