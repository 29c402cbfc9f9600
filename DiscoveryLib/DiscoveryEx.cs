using ConnLib;
using System;

namespace DiscoveryLib
{
    public delegate void DiscoveryHandler(object sender, DiscoveryInfo info);

    /// <summary>
    /// Finds the devices, saves network settings to one and reboots one, over UDP.
    /// </summary>
    public class DiscoveryEx
    {
        #region Members

        private UdpConnection m_oConnection = null;

        /// <summary>
        /// Where requests go: the environment's DISCOVERY_ADDRESS and DISCOVERY_PORT, by default
        /// the broadcast address and the devices' port.
        /// </summary>
        public String RemoteAddress = Environment.GetEnvironmentVariable("DISCOVERY_ADDRESS") ?? "255.255.255.255";

        public Int32 RemotePort = Int32.Parse(Environment.GetEnvironmentVariable("DISCOVERY_PORT") ?? DiscoveryPacket.DEVICE_PORT.ToString());

        public event DiscoveryHandler DiscoveryChanged;

        public event MessageHandler ErrorOccurred;

        #endregion Members

        #region Methods

        /// <summary>
        /// Opens the socket and starts receiving; returns once ready.
        /// </summary>
        public void Initialize()
        {
            m_oConnection = new UdpConnection();
            m_oConnection.DataReceived += OnDataReceived;
            m_oConnection.ErrorOccurred += OnErrorOccurred;
            m_oConnection.Open();
        }

        /// <summary>
        /// DISCOVERY takes no arguments that it reads; SAVE takes the device's MAC and the changes;
        /// REBOOT the device's MAC.
        /// </summary>
        public void SendRequest(REQUEST_TYPE request, params Object[] args)
        {
            byte[] data;
            if (REQUEST_TYPE.DISCOVERY == request)
            {
                data = DiscoveryPacket.Build(request);
            }
            else
            {
                data = DiscoveryPacket.Build(request, (byte[])args[0], REQUEST_TYPE.SAVE == request ? (DiscoveryInfo)args[1] : null);
            }

            m_oConnection.Send(data, RemoteAddress, RemotePort);
        }

        public void Dispose()
        {
            if (m_oConnection != null)
            {
                m_oConnection.Dispose();
                m_oConnection = null;
            }
        }

        private void OnDataReceived(object sender, byte[] data)
        {
            DiscoveryInfo info = DiscoveryPacket.Parse(data);
            DiscoveryHandler handler = DiscoveryChanged;
            if (info != null && handler != null)
            {
                handler(this, info);
            }
        }

        private void OnErrorOccurred(object sender, String message)
        {
            MessageHandler handler = ErrorOccurred;
            if (handler != null)
            {
                handler(this, message);
            }
        }

        #endregion Methods
    }
}
