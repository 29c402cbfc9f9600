/*
 * Each test gets a fresh StandIn and DiscoveryEx. The StandIn listens on a port the system picks
 * and is loaded from devices.ini beside the test binary, and the DiscoveryEx is aimed at it on
 * 127.0.0.1. Found records and error messages arrive through the model's events and are queued in
 * blocking collections, so the test thread waits on them with timeouts. SAVE and REBOOT get no
 * reply, so tests poll the StandIn's log to know they were handled.
 */
using DeviceStandIn;
using DiscoveryLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DiscoveryApp
{
    /// <summary>
    /// DiscoveryEx driven as MainViewModel drives it, against the device stand-in on 127.0.0.1.
    /// </summary>
    public class DiscoveryTests : IDisposable
    {
        /// <summary>
        /// StandIn writes one line here for each request it handles.
        /// </summary>
        private readonly StringWriter m_oLog = new StringWriter();
        private readonly StandIn m_oStandIn;
        private readonly DiscoveryEx m_oModel = new DiscoveryEx();
        /// <summary>
        /// Filled on the model's receive thread and taken on the test thread.
        /// </summary>
        private readonly BlockingCollection<DiscoveryInfo> m_colFound = new BlockingCollection<DiscoveryInfo>();
        private readonly BlockingCollection<String> m_colErrors = new BlockingCollection<String>();

        public DiscoveryTests()
        {
            // Port 0 lets the system choose a free port, which Port reports at 796.
            m_oStandIn = new StandIn(0, Path.Combine(AppContext.BaseDirectory, "devices.ini"), m_oLog);
            // Run blocks until Dispose closes the socket, so it runs off the test thread.
            Task.Run(m_oStandIn.Run);

            m_oModel.RemoteAddress = "127.0.0.1";
            m_oModel.RemotePort = m_oStandIn.Port;
            m_oModel.DiscoveryChanged += (sender, info) => m_colFound.Add(info);
            m_oModel.ErrorOccurred += (sender, message) => m_colErrors.Add(message);
            // SendRequest reads RemoteAddress and RemotePort on each call, so a later change, as
            // in the port-0 test, takes effect.
            m_oModel.Initialize();
        }

        public void Dispose()
        {
            m_oModel.Dispose();
            m_oStandIn.Dispose();
        }

        private List<DiscoveryInfo> Discover()
        {
            // DISCOVERY reads none of its arguments.
            m_oModel.SendRequest(REQUEST_TYPE.DISCOVERY, new Object[] { null });
            List<DiscoveryInfo> found = new List<DiscoveryInfo>();
            DiscoveryInfo info;
            // Stops after the four devices of devices.ini or after 5 s with no new reply.
            while (found.Count < 4 && m_colFound.TryTake(out info, 5000))
            {
                found.Add(info);
            }
            // An error during discovery fails here rather than showing up as a short list.
            Assert.Empty(m_colErrors);
            // Replies come in any order; sorting by MAC fixes the indexes the tests use.
            return found.OrderBy(item => item.sMacAddr).ToList();
        }

        private static String Fields(DiscoveryInfo info)
        {
            // cMAC is turned into hex so that two records compare equal only if every field
            // matches.
            return String.Join("|", typeof(DiscoveryInfo).GetFields().Select(field => field.GetValue(info))
                .Select(value => value is byte[] bytes ? Convert.ToHexString(bytes) : value));
        }

        private static DiscoveryInfo Unchanged()
        {
            // Build writes unset null strings as empty values, so those fields are kept as well.
            return new DiscoveryInfo { iIpMode = -1, sIpAddr = "", sSubnet = "", sGateway = "", sDNS = "", iWebPort = -1, iTelnetPort = -1 };
        }

        private String WaitForLog(String text)
        {
            // Waits up to 100 × 50 ms = 5 s, then returns the log either way.
            for (Int32 i = 0; i < 100 && !m_oLog.ToString().Contains(text); ++i)
            {
                Thread.Sleep(50);
            }
            return m_oLog.ToString();
        }

        [Fact]
        public void Discovery_RaisesEveryDeviceWithEveryStringFilled()
        {
            List<DiscoveryInfo> found = Discover();

            Assert.Equal(new[] { "BT-EX100", "U330-HD", "NX-4K20", "CR-SW8" }, found.Select(info => info.sProductName));
            // Parse starts every string at "" and always sets cMAC, so no field stays null.
            Assert.All(found, info => Assert.DoesNotContain(null, typeof(DiscoveryInfo).GetFields().Select(field => field.GetValue(info))));
            DiscoveryInfo u330 = found[1];
            // cMAC holds sMacAddr's hex digits taken in pairs.
            Assert.Equal(new byte[] { 0x00, 0x1E, 0xC0, 0x00, 0x00, 0x02 }, u330.cMAC);
            Assert.Equal("127.0.0.12", u330.sIpAddr);
            Assert.Equal(2, u330.iIpMode);
            Assert.Equal(8080, u330.iWebPort);
            Assert.Equal("HDMI over IP Encoder", u330.sDescription);
        }

        [Fact]
        public void Save_AppliesTheFieldsSentAndKeepsTheRest()
        {
            List<DiscoveryInfo> before = Discover();

            // An all-unchanged SAVE must leave all four records as they were.
            m_oModel.SendRequest(REQUEST_TYPE.SAVE, before[1].cMAC, Unchanged());
            WaitForLog("SAVE");
            Assert.Equal(before.Select(Fields), Discover().Select(Fields));

            DiscoveryInfo changes = Unchanged();
            changes.sIpAddr = "127.0.0.21";
            changes.iTelnetPort = 2424;
            m_oModel.SendRequest(REQUEST_TYPE.SAVE, before[1].cMAC, changes);
            // DetailViewModel resets its changes right after the request, as here.
            changes.sIpAddr = "";
            changes.iTelnetPort = -1;
            // The first SAVE's line already contains "SAVE", so this waits for the port this
            // request sent.
            WaitForLog("2424");

            List<DiscoveryInfo> after = Discover();
            // The expected result is the earlier record with the two sent fields.
            before[1].sIpAddr = "127.0.0.21";
            before[1].iTelnetPort = 2424;
            Assert.Equal(before.Select(Fields), after.Select(Fields));
        }

        [Fact]
        public void Reboot_ReachesTheDeviceOfThatMacAlone()
        {
            DiscoveryInfo target = Discover()[2];

            m_oModel.SendRequest(REQUEST_TYPE.REBOOT, target.cMAC);

            // Only one REBOOT line may appear, naming the device whose MAC was sent.
            String[] reboots = WaitForLog("REBOOT").Split(Environment.NewLine).Where(line => line.StartsWith("REBOOT")).ToArray();
            Assert.Equal(new[] { "REBOOT of NX-4K20" }, reboots);
        }

        [Fact]
        public void SocketFailure_IsRaisedAsErrorOccurredNotThrown()
        {
            m_oModel.RemotePort = 0;

            m_oModel.SendRequest(REQUEST_TYPE.DISCOVERY, new Object[] { null });

            String message;
            // Send catches the failure and raises ErrorOccurred on the calling thread, so the
            // message is usually queued before this wait.
            Assert.True(m_colErrors.TryTake(out message, 5000));
            Assert.False(String.IsNullOrEmpty(message));
        }
    }
}
