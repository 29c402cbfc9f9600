using System;
using System.ComponentModel;

namespace DiscoveryLib
{
    /// <summary>
    /// One device's discovery record, or the changes to save to one.
    /// </summary>
    public class DiscoveryInfo
    {
        public String sProtocolVer;
        public String sVendorID;
        public String sProductID;
        public String sProductName;
        public String sMacAddr;
        public byte[] cMAC;
        public String sIpAddr;
        public String sSubnet;
        public String sGateway;
        public String sDNS;
        public Int32 iIpMode;
        public Int32 iWebPort;
        public Int32 iTelnetPort;
        public String sSN;
        public String sFirmwareVer;
        public String sHardwareVer;
        public String sDescription;
    }

    /// <summary>
    /// Each description names the series' section in the filter data.
    /// </summary>
    public enum PRODUCT_SERIES
    {
        [Description("UNKNOWN")]
        SERIES_UNKNOWN,
        [Description("U330")]
        SERIES_U330
    }

    public enum REQUEST_TYPE
    {
        DISCOVERY,
        SAVE,
        REBOOT
    }
}
