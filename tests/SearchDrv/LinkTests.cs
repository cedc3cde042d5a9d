using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SearchDrv;
using SearchDrv.Properties;
using TerminalStandIn;
using Xunit;

namespace Tests.SearchDrv
{
    /// <summary>
    /// The search and the connection test against terminals on 127.0.0.1 (see Loopback).
    /// </summary>
    public class LinkTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so every test starts with an empty list.
        /// </summary>
        private readonly List<string> _answers = new List<string>();

        private void Collect(string ip, uint serial, bool isOnline)
        {
            // The lock keeps appends whole if Link calls back from another thread.
            lock (_answers)
            {
                // An entry reads "address:port serial online", so one string comparison checks all
                // three values.
                _answers.Add($"{ip} {serial} {isOnline}");
            }
        }

        [Fact]
        public void ScanUdpFindsTheTerminalAtTheBroadcastAddress()
        {
            // DestPort is the port Loopback found free, so the terminal sits exactly where ScanUdp
            // sends its request.
            using (Terminal terminal = new Terminal(Settings.Default.DestPort, 4242))
            {
                terminal.Start();

                Link.ScanUdp(IPAddress.Loopback, Collect);

                // The assertion runs right after ScanUdp returns, so the test needs ScanUdp to
                // have waited out the terminal's 100 ms delay.
                Assert.Equal(new[] { $"127.0.0.1:{terminal.Port} 4242 True" }, _answers);
            }
        }

        [Fact]
        public void TestConnectionUdpGetsTheTerminalsSerial()
        {
            // Port 0 lets the system choose one. The serial 0x01020304 goes into reply bytes
            // 11..14 as 04 03 02 01, and reading it back as little-endian gives 16909060.
            using (Terminal terminal = new Terminal(0, 0x01020304))
            {
                terminal.Start();

                Link.TestConnectionUdp(IPAddress.Loopback, new IPEndPoint(IPAddress.Loopback, terminal.Port), Collect);

                Assert.Equal(new[] { $"127.0.0.1:{terminal.Port} 16909060 True" }, _answers);
            }
        }

        [Fact]
        public async Task RepliesOfWrongLengthOrHeaderAreIgnored()
        {
            using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                IPEndPoint deviceEndPoint = (IPEndPoint)device.Client.LocalEndPoint;
                Task replies = Task.Run(() =>
                {
                    IPEndPoint remote = null;
                    Assert.Equal(Link.SendBytes, device.Receive(ref remote));
                    // A valid reply is 34 bytes with the request's first three header bytes, 1 and
                    // 2 in bytes 5 and 6, and here the serial 7 in byte 11.
                    byte[] good = new byte[34];
                    Link.SendBytes.AsSpan(0, 3).CopyTo(good);
                    good[5] = 1;
                    good[6] = 2;
                    good[11] = 7;
                    byte[] wrongHeader = (byte[])good.Clone();
                    wrongHeader[2] = 0xCF;
                    // Replies are sent one byte short, then with a wrong third header byte, then
                    // valid; only the last may be reported.
                    device.Send(good, 33, remote);
                    device.Send(wrongHeader, 34, remote);
                    device.Send(good, 34, remote);
                });

                Link.TestConnectionUdp(IPAddress.Loopback, deviceEndPoint, Collect);
                await replies;

                Assert.Equal(new[] { $"127.0.0.1:{deviceEndPoint.Port} 7 True" }, _answers);
            }
        }

        [Fact]
        public void ScanComOnAMissingPortGivesZeroAndIsLogged()
        {
            string port = "COM-" + Guid.NewGuid().ToString("N");

            // A port that cannot be opened gives serial 0 rather than an exception.
            Assert.Equal(0u, Link.ScanCom(port));

            // The log file is SearchDrv.log in the test's base directory.
            string log = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "SearchDrv.log"));
            Assert.Contains("ScanCom " + port, log);
        }
    }
}
