/*
 * Rewrites the vendor ID, product ID and description of discovered devices from a table keyed by
 * product name. The constructor decodes an embedded hex resource into a temporary INI file, turns
 * each section into a field map, and deletes the file. Process then applies the map whose section
 * name equals the device's product name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Utility;
using DiscoveryLib;

namespace DiscoveryApp
{
    class NeutralTransform
    {
        private IniFile m_iniCtrl;
        /// <summary>
        /// Section name, which is matched against the product name, to a Dictionary&lt;string,
        /// string&gt; of fields, stored as object and cast back in Process.
        /// </summary>
        private Dictionary<string, object> m_dicInfoMapping = new Dictionary<string, object>();

        public NeutralTransform()
        {
            LoadAlterInfo();
        }

        /// <summary>
        /// An exception is logged and leaves whatever sections were added before it.
        /// </summary>
        private void LoadAlterInfo()
        {
            try
            {
                string iniFilePath = Directory.GetCurrentDirectory() + @"\NeutralMap.ini";
                string text = HexConvert.ConvertFromHexString(Encoding.Default.GetString(Properties.Resources.NeutralMap));
                File.WriteAllText(iniFilePath, text);
                if (!File.Exists(iniFilePath))
                {
                    return;
                }
                File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) | FileAttributes.Hidden);
                m_iniCtrl = new IniFile(iniFilePath);

                //
                // get and set the product name and replacement info mapping
                //
                foreach (string section in m_iniCtrl.IniGetSectionNames())
                {
                    Dictionary<string, string> pairInfo = new Dictionary<string, string>();
                    
                    string strName = m_iniCtrl.IniReadValue(section, "name");
                    // name is always stored, even when empty, but Process never reads it.
                    pairInfo.Add("name", strName);

                    string strVID = m_iniCtrl.IniReadValue(section, "vid");
                    if (!string.IsNullOrEmpty(strVID))
                    {
                        pairInfo.Add("vid", strVID);
                    }

                    string strPID = m_iniCtrl.IniReadValue(section, "pid");
                    if (!string.IsNullOrEmpty(strPID))
                    {
                        pairInfo.Add("pid", strPID);
                    }

                    string strDesc = m_iniCtrl.IniReadValue(section, "description");
                    if (!string.IsNullOrEmpty(strDesc))
                    {
                        pairInfo.Add("description", strDesc);
                    }

                    PrintLog.Log("name={0}, vid={1}, pid={2}, desc={3}", strName, strVID, strPID, strDesc);
                    // With a repeated section name the first one read is kept.
                    if (!m_dicInfoMapping.ContainsKey(section))
                    {
                        m_dicInfoMapping.Add(section, pairInfo);
                    }
                }
                File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) & ~FileAttributes.Hidden);
                File.Delete(iniFilePath);
            }
            catch (Exception ex)
            {
                PrintLog.Log("exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Only non-empty mapped fields overwrite the device's values, and the product name itself
        /// is left unchanged; a device with no matching section passes through untouched. The
        /// changes reach the caller's variable through ref.
        /// </summary>
        public void Process(ref DiscoveryInfo info)
        {
            if (m_dicInfoMapping.ContainsKey(info.sProductName))
            {
                Dictionary<string, string> mapping = (Dictionary<string, string>)m_dicInfoMapping[info.sProductName];
                if (mapping.ContainsKey("vid"))
                {
                    string vid = mapping["vid"];
                    if (!string.IsNullOrEmpty(vid))
                    {
                        info.sVendorID = vid;
                    }
                }
                if (mapping.ContainsKey("pid"))
                {
                    string pid = mapping["pid"];
                    if (!string.IsNullOrEmpty(pid))
                    {
                        info.sProductID = pid;
                    }
                }
                if (mapping.ContainsKey("description"))
                {
                    string desc = mapping["description"];
                    if (!string.IsNullOrEmpty(desc))
                    {
                        info.sDescription = desc;
                    }
                }
            }
        }
    }
}
