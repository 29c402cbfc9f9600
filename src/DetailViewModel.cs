/*
 * Presents one discovered device for viewing and editing, and sends save and reboot requests for
 * it. Getters and setters work directly on the DiscoveryInfo given to the constructor, so edits
 * change that same object; setters of the network settings (IP mode, address, subnet, gateway,
 * DNS, web and telnet ports) also copy the new value into a separate pending record. SaveCommand
 * hands that pending record, with the device MAC, to whoever is attached to CommandExecute and
 * then resets it; RebootCommand sends only the MAC. Each setter returns early when the value is
 * unchanged, so PropertyChanged fires only on real changes.
 */
using DiscoveryLib;
using System;
using System.Collections.ObjectModel;
using Utility;

namespace DiscoveryApp
{
    public class DetailViewModel : ViewModel
    {
        #region Members

        /// <summary>
        /// Signature for outgoing device requests; args carries request-specific data, such as the
        /// MAC and the pending record for a save.
        /// </summary>
        public delegate void RequestHandler(REQUEST_TYPE request, params Object[] args);

        /// <summary>
        /// A public delegate field that both commands check for null, so with nothing attached a
        /// reboot does nothing and a save only resets the pending record.
        /// </summary>
        public RequestHandler CommandExecute;

        /// <summary>
        /// Taken once from the static MainViewModel.IsInternalUsed when the object is built; later
        /// changes of that value are not picked up.
        /// </summary>
        private Boolean m_bShowVID = MainViewModel.IsInternalUsed;

        private ObservableCollection<String> m_obcIpModeCollection = new ObservableCollection<String>();

        private Boolean m_bWebPortEditable = true;

        private Boolean m_bTelnetPortEditable = true;

        /// <summary>
        /// Live device record; never null after construction, since the constructor substitutes an
        /// empty record for null.
        /// </summary>
        private DiscoveryInfo m_oDiscoveryInfo;

        /// <summary>
        /// Pending network changes to send on save; only the network setters write into it, and
        /// DefaultSaveInfo puts it back to -1 and empty values.
        /// </summary>
        private DiscoveryInfo m_oSavingInfo = new DiscoveryInfo();

        private RelayCommand m_oSaveCommand = null;

        private RelayCommand m_oRebootCommand = null;

        #endregion Members

        #region Properties

        public Boolean ShowVID
        {
            get { return m_bShowVID; }
            set
            {
                if (m_bShowVID == value)
                {
                    return;
                }

                m_bShowVID = value;
                this.OnPropertyChanged("ShowVID");
            }
        }

        public String ProtocolVer
        {
            get 
            {
                // A missing version reads as 0.00.0 for display, while the setter still compares
                // against the raw stored value.
                String strVersion = m_oDiscoveryInfo.sProtocolVer;

                return String.IsNullOrEmpty(strVersion) ? "0.00.0" : strVersion; 
            }
            set
            {
                if (m_oDiscoveryInfo.sProtocolVer == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sProtocolVer = value;
                this.OnPropertyChanged("ProtocolVer");
            }
        }

        public String VendorID
        {
            get { return m_oDiscoveryInfo.sVendorID; }
            set
            {
                if (m_oDiscoveryInfo.sVendorID == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sVendorID = value;
                this.OnPropertyChanged("VendorID");
            }
        }

        public String ProductID
        {
            get { return m_oDiscoveryInfo.sProductID; }
            set
            {
                if (m_oDiscoveryInfo.sProductID == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sProductID = value;
                this.OnPropertyChanged("ProductID");
            }
        }

        public String ProductName
        {
            get { return m_oDiscoveryInfo.sProductName; }
            set
            {
                if (m_oDiscoveryInfo.sProductName == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sProductName = value;
                this.OnPropertyChanged("ProductName");
            }
        }

        public String MACAddress
        {
            get { return m_oDiscoveryInfo.sMacAddr; }
            set
            {
                if (m_oDiscoveryInfo.sMacAddr == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sMacAddr = value;
                this.OnPropertyChanged("MACAddress");
            }
        }

        public String IPAddress
        {
            get { return m_oDiscoveryInfo.sIpAddr; }
            set
            {
                if (m_oDiscoveryInfo.sIpAddr == value)
                {
                    return;
                }

                // Written to both records: the live one for display and the pending one so the
                // next save carries the new address.
                m_oDiscoveryInfo.sIpAddr = value;
                m_oSavingInfo.sIpAddr = value;
                this.OnPropertyChanged("IPAddress");
                // WebUrl is derived from IPAddress and WebPort, so a change to either must
                // announce it too.
                this.OnPropertyChanged("WebUrl");
            }
        }

        public String Subnet
        {
            get { return m_oDiscoveryInfo.sSubnet; }
            set
            {
                if (m_oDiscoveryInfo.sSubnet == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sSubnet = value;
                m_oSavingInfo.sSubnet = value;
                this.OnPropertyChanged("Subnet");
            }
        }

        public String Gateway
        {
            get { return m_oDiscoveryInfo.sGateway; }
            set
            {
                if (m_oDiscoveryInfo.sGateway == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sGateway = value;
                m_oSavingInfo.sGateway = value;
                this.OnPropertyChanged("Gateway");
            }
        }

        public String DNS
        {
            get { return m_oDiscoveryInfo.sDNS; }
            set
            {
                if (m_oDiscoveryInfo.sDNS == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sDNS = value;
                m_oSavingInfo.sDNS = value;
                this.OnPropertyChanged("DNS");
            }
        }

        /// <summary>
        /// Replacing the whole list raises a change notification; adding to the existing list
        /// relies on the collection's own events.
        /// </summary>
        public ObservableCollection<String> IpModeCollection
        {
            get { return m_obcIpModeCollection; } 
            set
            {
                if (m_obcIpModeCollection == value)
                {
                    return;
                }

                m_obcIpModeCollection = value;
                this.OnPropertyChanged("IpModeCollection");
            }
        }

        public Int32 IPMode
        {
            get { return m_oDiscoveryInfo.iIpMode; }
            set
            {
                if (m_oDiscoveryInfo.iIpMode == value)
                {
                    return;
                }

                m_oDiscoveryInfo.iIpMode = value;
                m_oSavingInfo.iIpMode = value;
                this.OnPropertyChanged("IPMode");
            }
        }

        /// <summary>
        /// The constructor turns this off for U330 devices; otherwise it starts true.
        /// </summary>
        public Boolean WebPortEditable
        {
            get { return m_bWebPortEditable; }
            set
            {
                if (m_bWebPortEditable == value)
                {
                    return;
                }

                m_bWebPortEditable = value;
                this.OnPropertyChanged("WebPortEditable");
            }
        }

        public Int32 WebPort
        {
            get { return m_oDiscoveryInfo.iWebPort; }
            set
            {
                if (m_oDiscoveryInfo.iWebPort == value)
                {
                    return;
                }

                m_oDiscoveryInfo.iWebPort = value;
                m_oSavingInfo.iWebPort = value;
                this.OnPropertyChanged("WebPort");
                this.OnPropertyChanged("WebUrl");
            }
        }

        public Boolean TelnetPortEditable
        {
            get { return m_bTelnetPortEditable; }
            set
            {
                if (m_bTelnetPortEditable == value)
                {
                    return;
                }

                m_bTelnetPortEditable = value;
                this.OnPropertyChanged("TelnetPortEditable");
            }
        }

        public Int32 TelnetPort
        {
            get { return m_oDiscoveryInfo.iTelnetPort; }
            set
            {
                if (m_oDiscoveryInfo.iTelnetPort == value)
                {
                    return;
                }

                m_oDiscoveryInfo.iTelnetPort = value;
                m_oSavingInfo.iTelnetPort = value;
                this.OnPropertyChanged("TelnetPort");
            }
        }

        public String SerialNum
        {
            get { return m_oDiscoveryInfo.sSN; }
            set
            {
                if (m_oDiscoveryInfo.sSN == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sSN = value;
                this.OnPropertyChanged("SerialNum");
            }
        }

        public String FWVersion
        {
            get { return m_oDiscoveryInfo.sFirmwareVer; }
            set
            {
                if (m_oDiscoveryInfo.sFirmwareVer == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sFirmwareVer = value;
                this.OnPropertyChanged("FWVersion");
            }
        }

        public String HWVersion
        {
            get { return m_oDiscoveryInfo.sHardwareVer; }
            set
            {
                if (m_oDiscoveryInfo.sHardwareVer == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sHardwareVer = value;
                this.OnPropertyChanged("HWVersion");
            }
        }

        public String Description
        {
            get { return m_oDiscoveryInfo.sDescription; }
            set
            {
                if (m_oDiscoveryInfo.sDescription == value)
                {
                    return;
                }

                m_oDiscoveryInfo.sDescription = value;
                this.OnPropertyChanged("Description");
            }
        }

        public String WebUrl
        {
            get
            {
                if (0 == WebPort)
                {
                    return String.Empty;
                }
                else if (80 == WebPort)
                {
                    return String.Format("Http://{0}/", IPAddress);
                }
                else
                {
                    return String.Format("Http://{0}:{1}/", IPAddress, WebPort);
                }
            }
        }

        public RelayCommand SaveCommand
        {
            get
            {
                // Built lazily on first read and then reused, so every binding gets the same
                // command instance; it can always execute.
                if (m_oSaveCommand == null)
                {
                    m_oSaveCommand = new RelayCommand();
                    m_oSaveCommand.CanExecuteAction = obj => { return true; };
                    m_oSaveCommand.ExecuteAction = obj =>
                    {
                        if (CommandExecute != null)
                        {
                            // Sends the device MAC from the live record as the key and the pending
                            // record as the payload; fields not edited since the last reset still
                            // hold -1 or empty.
                            CommandExecute(REQUEST_TYPE.SAVE, m_oDiscoveryInfo.cMAC, m_oSavingInfo);
                        }

                        // The reset runs after the handler returns, whether or not a handler was
                        // attached, so the next save starts from a fresh pending record.
                        DefaultSaveInfo();
                    };
                }

                return m_oSaveCommand;
            }
        }

        public RelayCommand RebootCommand
        {
            get
            {
                if (m_oRebootCommand == null)
                {
                    m_oRebootCommand = new RelayCommand();
                    m_oRebootCommand.CanExecuteAction = obj => { return true; };
                    m_oRebootCommand.ExecuteAction = obj =>
                    {
                        if (CommandExecute != null)
                        {
                            // A reboot needs only the device MAC, so no pending record is passed
                            // and nothing is reset.
                            CommandExecute(REQUEST_TYPE.REBOOT, m_oDiscoveryInfo.cMAC);
                        }
                    };
                }

                return m_oRebootCommand;
            }
        }

        #endregion Properties

        #region Constructors

        public DetailViewModel(DiscoveryInfo info, PRODUCT_SERIES series = PRODUCT_SERIES.SERIES_UNKNOWN)
        {
            // A null record is replaced by an empty one so every getter can dereference
            // m_oDiscoveryInfo without further checks.
            if (info == null)
            {
                m_oDiscoveryInfo = new DiscoveryInfo();
            }
            else
            {
                m_oDiscoveryInfo = info;
            }

            // IP mode names are added in the order Static, DHCP, then Auto IP for U330, so their
            // list positions are 0, 1 and 2.
            m_obcIpModeCollection.Add("Static");
            m_obcIpModeCollection.Add("DHCP");
            // U330 devices get the extra Auto IP choice and read-only web and telnet ports; for
            // any other series both ports stay editable.
            if (PRODUCT_SERIES.SERIES_U330 == series)
            {
                m_obcIpModeCollection.Add("Auto IP");

                WebPortEditable = false;
                TelnetPortEditable = false;
            }

            // Puts the pending record into its reset state before any edit, since its fields
            // otherwise keep whatever a new DiscoveryInfo starts with.
            DefaultSaveInfo();
        }

        #endregion Constructors

        #region Help Methods

        /// <summary>
        /// Clears only the fields the network setters write: -1 for the numeric fields and empty
        /// strings for the text fields. Called at construction and after each save.
        /// </summary>
        private void DefaultSaveInfo()
        {
            m_oSavingInfo.iIpMode = -1;
            m_oSavingInfo.sIpAddr = String.Empty;
            m_oSavingInfo.sSubnet = String.Empty;
            m_oSavingInfo.sGateway = String.Empty;
            m_oSavingInfo.sDNS = String.Empty;
            m_oSavingInfo.iWebPort = -1;
            m_oSavingInfo.iTelnetPort = -1;
        }

        #endregion Help Methods
    }
}
