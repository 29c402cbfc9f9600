using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ConnLib
{
    public delegate void DataHandler(object sender, byte[] data);

    /// <summary>
    /// A UDP socket on a free local port that sends datagrams and raises each one it receives.
    /// A socket failure is raised as ErrorOccurred, never thrown into the caller.
    /// </summary>
    public class UdpConnection : IDisposable
    {
        #region Members

        private UdpClient m_oClient = null;

        private Thread m_oReceiveThread = null;

        private volatile Boolean m_bClosed = false;

        public event DataHandler DataReceived;

        public event MessageHandler ErrorOccurred;

        #endregion Members

        #region Methods

        /// <summary>
        /// Opens the socket and starts the receiving thread; returns once both are ready.
        /// </summary>
        public void Open()
        {
            try
            {
                m_oClient = new UdpClient(0);
                m_oClient.EnableBroadcast = true;

                m_oReceiveThread = new Thread(ReceiveLoop);
                m_oReceiveThread.IsBackground = true;
                m_oReceiveThread.Start();
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message);
            }
        }

        public void Send(byte[] data, String address, Int32 port)
        {
            try
            {
                m_oClient.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(address), port));
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message);
            }
        }

        /// <summary>
        /// Stops receiving and closes the socket; no event is raised after it returns.
        /// </summary>
        public void Dispose()
        {
            m_bClosed = true;

            if (m_oClient != null)
            {
                m_oClient.Close();
            }

            if (m_oReceiveThread != null && m_oReceiveThread != Thread.CurrentThread)
            {
                m_oReceiveThread.Join();
            }
        }

        private void ReceiveLoop()
        {
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            while (!m_bClosed)
            {
                try
                {
                    byte[] data = m_oClient.Receive(ref remote);
                    DataHandler handler = DataReceived;
                    if (!m_bClosed && handler != null)
                    {
                        handler(this, data);
                    }
                }
                catch (Exception ex)
                {
                    // Closing the socket ends a pending receive with an exception, which
                    // RaiseError passes over once closed.
                    RaiseError(ex.Message);
                    return;
                }
            }
        }

        private void RaiseError(String message)
        {
            MessageHandler handler = ErrorOccurred;
            if (!m_bClosed && handler != null)
            {
                handler(this, message);
            }
        }

        #endregion Methods
    }
}
