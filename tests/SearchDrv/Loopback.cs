using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using SearchDrv.Properties;

namespace Tests.SearchDrv
{
    /// <summary>
    /// Before any test touches Link (it reads DestPort once): the search request goes to
    /// 127.0.0.1, at a port that is free now.
    /// </summary>
    internal static class Loopback
    {
        [ModuleInitializer]
        internal static void PointSearchAtLoopback()
        {
            Settings.Default.BroadcastAddress = "127.0.0.1";
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Settings.Default.DestPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }
    }
}
