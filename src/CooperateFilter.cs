/*
 * Decides which discovered devices to keep by vendor ID, product ID and product name, and maps
 * product IDs to a product series. The constructor decodes a hex-encoded embedded resource into a
 * temporary INI file, reads the series sections and the filter vendor's ID and name lists from it,
 * then deletes the file. The ID and name lists and the series map are static, so every instance
 * shares and appends to them, while the icon and name tables belong to each instance. Callers ask
 * the IsFiltering methods, where true means drop the item, and read DefineIcon and DefineName for
 * branding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Utility;
using DiscoveryLib;

namespace DiscoveryApp
{
    class CooperateFilter
    {
        /// <summary>
        /// Only valid while LoadFilterKeys runs; the Load methods read through it, and the file
        /// behind it is deleted afterwards.
        /// </summary>
        private IniFile m_iniCtrl;
        /// <summary>
        /// Product IDs that pass IsFilteringP, gathered from the filter vendor's section and the
        /// 5000 section.
        /// </summary>
        private static List<string> m_listFilterPKeys = new List<string>();
        /// <summary>
        /// Product names that pass IsFilteringN, filled the same way from PNAME entries.
        /// </summary>
        private static List<string> m_listFilterNKeys = new List<string>();
        /// <summary>
        /// Product ID to series, filled by LoadSeriesKeys; IDs absent here fall back to
        /// SERIES_UNKNOWN in GetSeriesType.
        /// </summary>
        private static Dictionary<string, PRODUCT_SERIES> m_dicSeriesMapping = new Dictionary<string, PRODUCT_SERIES>();
        /// <summary>
        /// Instance initializers run after all static fields are set, so the ICON fields used here
        /// are already loaded. Most IDs share the default icon; DefineIcon looks up the current
        /// filter key here.
        /// </summary>
        private Dictionary<string, ImageSource> m_dicIconsMapping = new Dictionary<string, ImageSource>()
        {
            {ID_BRITERO, ICON_BRITERO},
            {ID_CYPUK, ICON_BRITERO},
            {ID_BRARERIO, ICON_BRARERIO},
            {ID_CORE_BRANDS, ICON_BRITERO},
            {ID_CRESTRON, ICON_BRITERO},
            {ID_TELVILOR, ICON_BRITERO},
            {ID_TV_ONE, ICON_TV_ONE},
            {ID_BRATAREN, ICON_BRITERO},
            {ID_SELRODEX, ICON_BRITERO},
            {ID_VELVEDOR, ICON_BRITERO},
            {ID_BRABELIX, ICON_BRITERO},
            {ID_NORDAVEL, ICON_BRITERO},
            {ID_MIVIRIO, ICON_BRITERO},
            {ID_ELAN, ICON_BRITERO},
            {ID_VELTARIA, ICON_BRITERO},
            {ID_REAL_CABLE, ICON_BRITERO},
            {ID_OBMEMEX, ICON_BRITERO},
            {ID_SOLRETO, ICON_BRITERO},
            {ID_SMART_LIVING, ICON_BRITERO},
            {ID_VELROREX, ICON_BRITERO},
            {ID_ULTRA_ACTIVE, ICON_BRITERO},
            {ID_A_PELLARIA, ICON_BRITERO},
            {ID_SELROTIX, ICON_BRITERO},
            {ID_PRIVORA, ICON_BRITERO},
            {ID_PRIVERIA, ICON_BRITERO},
            {ID_NORBEMEX, ICON_BRITERO},
            {ID_BRITERO_GENERIC, ICON_BRITERO},
            {ID_BRITERO_BRAND, ICON_BRITERO}
        };
        /// <summary>
        /// Display name for each vendor ID, read by DefineName; the 5000 key maps to an empty name.
        /// </summary>
        private Dictionary<string, string> m_dicNamesMapping = new Dictionary<string, string>()
        {
            {ID_BRITERO, "BRITERO"},
            {ID_CYPUK, "CYPUK"},
            {ID_BRARERIO, "Brarerio"},
            {ID_CORE_BRANDS, "Norvale Group"},
            {ID_CRESTRON, "Crestron"},
            {ID_TELVILOR, "Telvilor"},
            {ID_TV_ONE, "pelbeTo"},
            {ID_BRATAREN, "Brataren"},
            {ID_SELRODEX, "SELRODEX"},
            {ID_VELVEDOR, "VelveDor"},
            {ID_BRABELIX, "BRABELIX"},
            {ID_NORDAVEL, "Nordavel"},
            {ID_MIVIRIO, "MIVIRIO"},
            {ID_ELAN, "Quendra"},
            {ID_VELTARIA, "Veltaria"},
            {ID_REAL_CABLE, "Tessvik Wire"},
            {ID_OBMEMEX, "ObmeMex"},
            {ID_SOLRETO, "SolreTo"},
            {ID_SMART_LIVING, "Harbeck Home"},
            {ID_VELROREX, "VELROREX"},
            {ID_ULTRA_ACTIVE, "Brivex"},
            {ID_A_PELLARIA, "A-Pellaria"},
            {ID_SELROTIX, "SELROTIX"},
            {ID_PRIVORA, "Privora"},
            {ID_PRIVERIA, "Priveria"},
            {ID_NORBEMEX, "NorbeMex"},
            {ID_BRITERO_GENERIC, ""},
            {ID_BRITERO_BRAND, "BRITERO"}
        };

        /// <summary>
        /// Vendor IDs are compared as strings with ordinal equality, so a lowercase form such as
        /// 100a would not match 100A.
        /// </summary>
        public static readonly string ID_BRITERO                = "1000";
        public static readonly string ID_CYPUK              = "1001";
        public static readonly string ID_BRARERIO             = "1002";
        public static readonly string ID_CORE_BRANDS         = "1003";
        public static readonly string ID_CRESTRON           = "1004";
        public static readonly string ID_TELVILOR             = "1005";
        public static readonly string ID_TV_ONE             = "1006";
        public static readonly string ID_BRATAREN              = "1007";
        public static readonly string ID_SELRODEX                = "1008";
        public static readonly string ID_VELVEDOR            = "1009";
        public static readonly string ID_BRABELIX                = "100A";
        public static readonly string ID_NORDAVEL         = "100B";
        public static readonly string ID_MIVIRIO              = "100C";
        public static readonly string ID_ELAN               = "100D";
        public static readonly string ID_VELTARIA            = "100E";
        public static readonly string ID_REAL_CABLE         = "100F";
        public static readonly string ID_OBMEMEX            = "1010";
        public static readonly string ID_SOLRETO            = "1011";
        public static readonly string ID_SMART_LIVING       = "1012";
        public static readonly string ID_VELROREX               = "1013";
        public static readonly string ID_ULTRA_ACTIVE       = "1014";
        public static readonly string ID_A_PELLARIA       = "1015";
        public static readonly string ID_SELROTIX                = "1016";
        public static readonly string ID_PRIVORA         = "1017";
        public static readonly string ID_PRIVERIA           = "1018";
        public static readonly string ID_NORBEMEX           = "1019";

        /// <summary>
        /// 5000 is the generic ID: IsFilteringV never drops it, and its INI section is merged into
        /// the filter lists whenever a filter key is set.
        /// </summary>
        public static readonly string ID_BRITERO_GENERIC        = "5000";
        public static readonly string ID_BRITERO_BRAND          = "5001";

        /// <summary>
        /// Static initializers run in declaration order, so this one stands below
        /// ID_BRITERO_BRAND, whose value it takes. When the key is null or empty, vendor filtering
        /// is off and the "Internal" name and default icon are used.
        /// </summary>
        private static readonly string m_strFilterVKey = ID_BRITERO_BRAND;

        /// <summary>
        /// Pack URIs resolve to resources compiled into the application assembly.
        /// </summary>
        public static readonly BitmapImage ICON_BRITERO         = new BitmapImage(new Uri("pack://application:,,,/Icon/Discovery.ico"));
        public static readonly BitmapImage ICON_BRARERIO      = new BitmapImage(new Uri("pack://application:,,,/Icon/Brarerio.ico"));
        public static readonly BitmapImage ICON_TV_ONE      = new BitmapImage(new Uri("pack://application:,,,/Icon/pelbeTo.ico"));

        /// <summary>
        /// Every construction reloads from the resource and appends to the shared static lists
        /// again; Contains is unaffected by the duplicates.
        /// </summary>
        public CooperateFilter()
        {
            LoadFilterKeys();
        }

        /// <summary>
        /// True means the vendor is filtered out. With the key 5001, vid 1004 returns true, while
        /// 5000 and 5001 return false.
        /// </summary>
        public bool IsFilteringV(string vid)
        {
            if (ID_BRITERO_GENERIC.Equals(vid) || string.IsNullOrEmpty(m_strFilterVKey) || m_strFilterVKey.Equals(vid))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty list, as after a failed load, makes every pid return true.
        /// </summary>
        public bool IsFilteringP(string pid)
        {
            //
            // if the pid is not in the match list, filter it out
            //
            if (!m_listFilterPKeys.Contains(pid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, against the names read from PNAME entries.
        /// </summary>
        public bool IsFilteringN(string name)
        {
            if (!m_listFilterNKeys.Contains(name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The dictionary lookup needs a non-null pid; a null one throws ArgumentNullException.
        /// </summary>
        public PRODUCT_SERIES GetSeriesType(string pid)
        {
            if (!m_dicSeriesMapping.ContainsKey(pid))
            {
                return PRODUCT_SERIES.SERIES_UNKNOWN;
            }
            return m_dicSeriesMapping[pid];
        }

        /// <summary>
        /// Series sections are loaded before the vendor sections. Any exception, such as a
        /// non-numeric count, is logged and ends loading with whatever keys were added so far.
        /// </summary>
        private void LoadFilterKeys()
        {
            try
            {
                // The INI file sits in the current working directory, which is not necessarily
                // beside the executable.
                string iniFilePath = Directory.GetCurrentDirectory() + @"\CooperMap.ini";
                // The resource bytes are read as hex text in the system default encoding and
                // turned back into INI text by HexConvert.
                string text = HexConvert.ConvertFromHexString(Encoding.Default.GetString(Properties.Resources.CooperMap));
                File.WriteAllText(iniFilePath, text);
                if (!File.Exists(iniFilePath))
                {
                    return;
                }
                File.SetAttributes(iniFilePath, File.GetAttributes(iniFilePath) | FileAttributes.Hidden);
                m_iniCtrl = new IniFile(iniFilePath);

                //
                // get and set the series and pid mapping
                //
                foreach (PRODUCT_SERIES series in Enum.GetValues(typeof(PRODUCT_SERIES)))
                {
                    LoadSeriesKeys(series);
                }

                //
                // get and set the pairs of v/p/n filter key
                //
                if (!string.IsNullOrEmpty(m_strFilterVKey))
                {
                    LoadPKeys(m_strFilterVKey);
                    LoadNKeys(m_strFilterVKey);
                    // Skipping this when the key is already 5000 avoids reading the same section
                    // twice.
                    if (!m_strFilterVKey.Equals(ID_BRITERO_GENERIC))
                    {
                        LoadPKeys(ID_BRITERO_GENERIC);
                        LoadNKeys(ID_BRITERO_GENERIC);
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
        /// CNT holds one or two comma-separated counts; the first is the number of PIDn entries.
        /// For CNT=3,2 this reads PID1 to PID3, and missing or empty entries are skipped, so
        /// numbering may have gaps.
        /// </summary>
        private void LoadPKeys(string section)
        {
            string strPKeyCnt = m_iniCtrl.IniReadValue(section, "CNT");
            if (string.IsNullOrEmpty(strPKeyCnt))
            {
                return;
            }
            strPKeyCnt = Common.SplitString(strPKeyCnt, ',').First();
            // Convert.ToUInt32 throws FormatException on a non-numeric count, which reaches the
            // catch in LoadFilterKeys.
            for (uint i = 1; i <= Convert.ToUInt32(strPKeyCnt); ++i)
            {
                string strPKeyKey = string.Format("PID{0}", i);
                string strPKeyStr = m_iniCtrl.IniReadValue(section, strPKeyKey);
                if (string.IsNullOrEmpty(strPKeyStr))
                {
                    continue;
                }
                PrintLog.Log("v={0}, p{1}={2}", section, i, strPKeyStr);
                m_listFilterPKeys.Add(strPKeyStr);
            }
        }

        /// <summary>
        /// Uses the last count in CNT for PNAMEn entries. A CNT without a comma, such as 3, means
        /// the section lists no names and this returns at once; for 3,2 it reads PNAME1 and PNAME2.
        /// </summary>
        private void LoadNKeys(string section)
        {
            string strNKeyCnt = m_iniCtrl.IniReadValue(section, "CNT");
            if (string.IsNullOrEmpty(strNKeyCnt) || !strNKeyCnt.Contains(','))
            {
                return;
            }
            strNKeyCnt = Common.SplitString(strNKeyCnt, ',').Last();
            for (uint i = 1; i <= Convert.ToUInt32(strNKeyCnt); ++i)
            {
                string strNKeyKey = string.Format("PNAME{0}", i);
                string strNKeyStr = m_iniCtrl.IniReadValue(section, strNKeyKey);
                if (string.IsNullOrEmpty(strNKeyStr))
                {
                    continue;
                }
                PrintLog.Log("v={0}, n{1}={2}", section, i, strNKeyStr);
                m_listFilterNKeys.Add(strNKeyStr);
            }
        }

        /// <summary>
        /// Each enum value's description names its INI section; a value with no section or no CNT
        /// adds nothing.
        /// </summary>
        private void LoadSeriesKeys(PRODUCT_SERIES series)
        {
            string section = EnumHelper.GetEnumDescription(series);
            string strKeyCnt = m_iniCtrl.IniReadValue(section, "CNT");
            if (string.IsNullOrEmpty(strKeyCnt))
            {
                return;
            }
            // Here CNT must be a single number: a comma-separated value makes Convert.ToUInt32
            // throw.
            for (uint i = 1 ; i <= Convert.ToUInt32(strKeyCnt) ; ++i )
            {
                string strPKeyKey = string.Format("PID{0}", i);
                string strPKeyStr = m_iniCtrl.IniReadValue(section, strPKeyKey);
                if (string.IsNullOrEmpty(strPKeyStr))
                {
                    continue;
                }
                PrintLog.Log("v={0}, p{1}={2}", section, i, strPKeyStr);
                // The map is static, so a later construction sets the same keys again; a PID listed
                // under two series takes the last one.
                m_dicSeriesMapping[strPKeyStr] = series;
            }
        }

        /// <summary>
        /// Indexing throws KeyNotFoundException for a key absent from the table; the current key
        /// 5001 is present.
        /// </summary>
        public ImageSource DefineIcon
        {
            get
            {
                if (string.IsNullOrEmpty(m_strFilterVKey))
                {
                    return ICON_BRITERO;
                }
                return m_dicIconsMapping[m_strFilterVKey];
            }
        }

        /// <summary>
        /// For the key 5000 this would return an empty string.
        /// </summary>
        public string DefineName
        {
            get
            {
                if (string.IsNullOrEmpty(m_strFilterVKey))
                {
                    return "Internal";
                }
                return m_dicNamesMapping[m_strFilterVKey];
            }
        }
    }
}
