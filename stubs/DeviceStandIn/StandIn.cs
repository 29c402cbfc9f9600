// A stand-in for the devices of the product line, which are hardware that can't be had here.
// It holds the devices listed in devices.ini and answers the requests of DiscoveryLib's wire
// format (described at the top of DiscoveryPacket.cs) with its own few lines:
// DISCOVERY gets one INFO reply per device, SAVE changes the device with that MAC, REBOOT
// reboots it. It prints a line for each request it takes.
// Start: dotnet run --project stubs/DeviceStandIn -- PORT [DEVICES_FILE]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DeviceStandIn
{
    public class StandIn : IDisposable
    {
        private readonly List<Dictionary<String, String>> m_listDevices = new List<Dictionary<String, String>>();

        private readonly UdpClient m_oSocket;

        private readonly TextWriter m_oLog;

        private volatile Boolean m_bClosed = false;

        /// <summary>
        /// Listens on the port on any address, so that a broadcast reaches it too.
        /// </summary>
        public StandIn(Int32 port, String devicesFile, TextWriter log)
        {
            foreach (String line in File.ReadAllLines(devicesFile).Select(line => line.Trim()))
            {
                if (line.StartsWith("["))
                {
                    m_listDevices.Add(new Dictionary<String, String>());
                }
                else if (line.Contains('='))
                {
                    m_listDevices.Last()[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
            }

            m_oSocket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            m_oLog = log;
        }

        public Int32 Port
        {
            get { return ((IPEndPoint)m_oSocket.Client.LocalEndPoint).Port; }
        }

        /// <summary>
        /// Takes requests until the stand-in is disposed.
        /// </summary>
        public void Run()
        {
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                String[] lines;
                try
                {
                    lines = Encoding.UTF8.GetString(m_oSocket.Receive(ref sender)).Split('\n');
                }
                catch (Exception)
                {
                    // Closing ends the wait with an exception; before it, Windows reports here
                    // that an earlier reply found no one listening, which ends nothing.
                    if (m_bClosed)
                    {
                        return;
                    }
                    continue;
                }

                if (lines[0] == "DISCOVERY")
                {
                    foreach (Dictionary<String, String> device in m_listDevices)
                    {
                        byte[] reply = Encoding.UTF8.GetBytes("INFO\n" + String.Concat(device.Select(pair => pair.Key + "=" + pair.Value + "\n")));
                        m_oSocket.Send(reply, reply.Length, sender);
                    }
                    Print("DISCOVERY from {0}: {1} replies", sender, m_listDevices.Count);
                    continue;
                }

                Dictionary<String, String> target = m_listDevices.FirstOrDefault(
                    device => lines.Length > 1 && device["sMacAddr"].Replace(":", "").Equals(lines[1], StringComparison.OrdinalIgnoreCase));
                if (target == null)
                {
                    Print("{0} from {1}: no device of that MAC", lines[0], sender);
                }
                else if (lines[0] == "SAVE")
                {
                    // -1 and empty values mark the fields left as they are.
                    String[] changes = lines.Skip(2).Where(line => line.Contains('=') && !line.EndsWith("=") && !line.EndsWith("=-1")).ToArray();
                    foreach (String change in changes)
                    {
                        target[change.Substring(0, change.IndexOf('='))] = change.Substring(change.IndexOf('=') + 1);
                    }
                    Print("SAVE to {0}: {1}", target["sProductName"], String.Join(" ", changes));
                }
                else if (lines[0] == "REBOOT")
                {
                    Print("REBOOT of {0}", target["sProductName"]);
                }
            }
        }

        public void Dispose()
        {
            m_bClosed = true;
            m_oSocket.Close();
        }

        private void Print(String format, params Object[] args)
        {
            lock (m_oLog)
            {
                m_oLog.WriteLine(format, args);
            }
        }

        public static void Main(String[] args)
        {
            String file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "devices.ini");
            using (StandIn standIn = new StandIn(Int32.Parse(args[0]), file, Console.Out))
            {
                Console.WriteLine("{0} devices on UDP port {1}", standIn.m_listDevices.Count, standIn.Port);
                standIn.Run();
            }
        }
    }
}
