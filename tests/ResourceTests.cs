/*
 * Checks three pieces of data handling with fixed inputs. NeutralTransform must rewrite the
 * vendor, product and description of a mapped product and leave another unchanged. HexConvert must
 * give back the text it encoded. The CooperMap resource, turned back into text by HexConvert and
 * read by IniFile, must hold the sections and keys expected, looked up partly through
 * PRODUCT_SERIES descriptions.
 */
using DiscoveryLib;
using System;
using System.IO;
using System.Text;
using Utility;
using Xunit;

namespace DiscoveryApp
{
    /// <summary>
    /// The hidden filter and mapping data, read as the app reads it.
    /// </summary>
    public class ResourceTests
    {
        [Fact]
        public void NeutralTransform_RewritesAMappedProductAndLeavesAnotherAsItWas()
        {
            NeutralTransform transform = new NeutralTransform();
            DiscoveryInfo mapped = new DiscoveryInfo { sProductName = "NX-4K20", sVendorID = "1003", sProductID = "4020", sDescription = "Norvale 4K Extender" };
            DiscoveryInfo other = new DiscoveryInfo { sProductName = "BT-EX100", sVendorID = "5001", sProductID = "0101", sDescription = "HDMI Extender" };

            // Process takes the record by ref; the asserts read the variables afterwards.
            transform.Process(ref mapped);
            transform.Process(ref other);

            Assert.Equal(new[] { "5000", "0420", "4K HDMI Extender" }, new[] { mapped.sVendorID, mapped.sProductID, mapped.sDescription });
            Assert.Equal(new[] { "5001", "0101", "HDMI Extender" }, new[] { other.sVendorID, other.sProductID, other.sDescription });
        }

        [Fact]
        public void HexConvert_ReadsBackWhatItWrote()
        {
            Assert.Equal("41 42 ", HexConvert.ConvertToHexString("AB"));
            Assert.Equal("[5000]\r\nCNT=1,1", HexConvert.ConvertFromHexString(HexConvert.ConvertToHexString("[5000]\r\nCNT=1,1")));
        }

        /// <summary>
        /// CooperateFilter needs WPF; the sections and keys it reads are checked here.
        /// </summary>
        [Fact]
        public void CooperMap_HoldsTheSectionsTheFilterReads()
        {
            // IniFile reads only from a path, so the text goes through a temporary file, deleted
            // once the constructor has read it.
            String path = Path.GetTempFileName();
            File.WriteAllText(path, HexConvert.ConvertFromHexString(Encoding.Default.GetString(Properties.Resources.CooperMap)));
            IniFile ini = new IniFile(path);
            File.Delete(path);

            // Sections are listed in file order.
            Assert.Equal(new[] { "U330", "5001", "5000" }, ini.IniGetSectionNames());
            Assert.Equal("0330", ini.IniReadValue(EnumHelper.GetEnumDescription(PRODUCT_SERIES.SERIES_U330), "PID1"));
            // UNKNOWN has no section, so the lookup returns "" just as a missing key does at 955.
            Assert.Equal("", ini.IniReadValue(EnumHelper.GetEnumDescription(PRODUCT_SERIES.SERIES_UNKNOWN), "CNT"));
            Assert.Equal("2,1", ini.IniReadValue("5001", "CNT"));
            Assert.Equal("", ini.IniReadValue("5001", "PID3"));
        }
    }
}
