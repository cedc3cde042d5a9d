/*
 * Finds scales and reads their serial numbers by sending the fixed SendBytes request and checking
 * the 34-byte reply, either over a serial port or over UDP. ScanCom makes one request on a COM
 * port and returns the serial or 0, and ScanComPorts runs it for many ports in parallel tasks.
 * ScanUdp broadcasts the request and TestConnectionUdp sends it to one endpoint. Both then collect
 * replies until the receive times out and report each valid one through an AddOrUpdateScale
 * callback. Timeouts, the destination port and the broadcast address come from application
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using SearchDrv.Properties;

namespace SearchDrv
{
	public static class Link
	{
		public static readonly byte[] SendBytes = { 0xf8, 0x55, 0xce, 1, 0, 0, 0, 0 };
        /// <summary>
        /// Read once when the type is initialized, so a changed setting applies only in a new
        /// process.
        /// </summary>
        private static readonly int DestPort = Settings.Default.DestPort;
        /// <summary>
        /// Used as the send and receive timeout of every UdpClient from GetUdpClient, which also
        /// bounds how long the receive loops listen.
        /// </summary>
        private static readonly int SearchTime = Settings.Default.SearchTime;
        private static readonly object GetClientLockObj = new object();

        public delegate void AddOrUpdateScale(string ip, uint port, bool isOnline);

		public delegate void SetOnline(string scaleInterface, uint serial);
        
		public static uint ScanCom(string portName)
		{
			uint result;
			try
			{
				int readWriteTimeout = Settings.Default.ComPortTimeOut;
				using (SerialPort serial = new(portName, 57600, Parity.None, 8, StopBits.One))
				{
					serial.ReadTimeout = readWriteTimeout;
					serial.WriteTimeout = readWriteTimeout;
					serial.Open();
					serial.Write(SendBytes, 0, SendBytes.Length);
					byte[] receiveBytes = new byte[34];
					int totalReceived = 0;
					// Read can return fewer bytes than asked, so this loops until all 34 have
					// arrived. A read that waits past the timeout throws and is handled below as
					// no scale.
					while (totalReceived < 34)
					{
						int received = serial.Read(receiveBytes, totalReceived, receiveBytes.Length - totalReceived);
						totalReceived += received;
					}
					serial.Close();
                    // A reply that fails the checks also yields 0, the value ScanComPorts treats
                    // as no scale found.
                    result = IsResponseValid(receiveBytes) ? GetSerial(receiveBytes) : 0u;
				}
			}
			catch (Exception ex)
			{
				Log.WriteException(ex, "ScanCom " + portName);
				result = 0u;
			}
			return result;
		}

        private static uint GetSerial(byte[] receiveBytes)
        {
            // Bytes 11 to 14 form a little-endian value: 0x39, 0x30, 0, 0 gives 0x3039, which is
            // 12345.
            return receiveBytes[11] + receiveBytes[12] * 0x100u + receiveBytes[13] * 0x10000u + receiveBytes[14] * 0x1000000u;
        }

        public static void ScanUdp(IPAddress ipAdress, AddOrUpdateScale addOrUpdateScale)
        {
            using UdpClient udpClient = GetUdpClient(ipAdress);
            udpClient.EnableBroadcast = true;
            // The port the system picked for this client is kept so that replies can be received
            // on it after the sending client is closed.
            int localPort = ((IPEndPoint)udpClient.Client.LocalEndPoint).Port;
            udpClient.Connect(IPAddress.Parse(Settings.Default.BroadcastAddress), DestPort);
            udpClient.Send(SendBytes, SendBytes.Length);
            // Closing frees the local port so the second client can bind to it.
            udpClient.Close();

            using UdpClient udpClient2 = GetUdpClient(ipAdress, localPort);
            IPEndPoint remote = null;
            try
            {
                // The loop ends only when Receive throws, normally on the SearchTime timeout, so a
                // scan lasts at least that long after the last reply.
                while (true)
                {
                    byte[] receiveBytes = udpClient2.Receive(ref remote);
                    if (IsResponseValid(receiveBytes))
                    {
                        string ip = $"{remote.Address}:{remote.Port}";
                        // The reply's source address and port form the interface string, and the
                        // decoded serial is passed as the second argument.
                        addOrUpdateScale?.Invoke(ip, GetSerial(receiveBytes), true);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }


        public static void TestConnectionUdp(IPAddress localIpAdress, IPEndPoint scale, AddOrUpdateScale addOrUpdateScale)
        {
            UdpClient cl;
            try
            {
                cl = GetUdpClient(localIpAdress);
                cl.MulticastLoopback = true;
                cl.EnableBroadcast = false;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "TestConnectionUdp1 GetUdpClient");
                return;
            }
            // A send failure is logged but the method still listens, so every call that got a
            // client reaches the receive loop.
            try
            {
                var remote = scale;
                cl.Connect(remote);
                cl.Send(SendBytes, SendBytes.Length);
            }
            catch (Exception ex)
            {
                string msg = $"TestConnectionUdp2 IPAddress={localIpAdress}, IPEndPoint={scale}";
                Log.WriteException(ex, msg);
            }
            IPEndPoint r1 = null;
            try
            {
                // As in ScanUdp, the loop is left only through an exception, so the closing
                // timeout is logged on every call.
                while (true)
                {
                    byte[] dgram = cl.Receive(ref r1);
                    if (IsResponseValid(dgram))
                    {
                        string ip = $"{r1.Address}:{r1.Port}";
                        addOrUpdateScale?.Invoke(ip, GetSerial(dgram), true);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = $"TestConnectionUdp3 IPAddress={localIpAdress}, IPEndPoint={scale}";
                Log.WriteException(ex, msg);
            }
            cl.Close();
        }

        public static uint TestConnectionCom(string portName)
        {
            return ScanCom(portName);
        }

        public static void ScanComPorts(List<string> portsList, SetOnline setOnline)
        {
	        foreach (string portName in portsList)
	        {
				// Each task captures its own copy of the port name.
				string pn = portName;

				// Each port is probed on its own task, so silent ports time out in parallel.
				// setOnline runs on that task's thread, and only for a nonzero serial.
				new Task(() =>
				{
					uint serial = ScanCom(pn);
					if (serial != 0)
					{
						setOnline(pn, serial);
					}
				}).Start();
			}
		}

		public static UdpClient GetUdpClient(IPAddress ipAdress, int port = 0) // Use SearchTime
        {
            UdpClient udpClient;
            lock (GetClientLockObj)
            {
                // Port 0 lets the system choose a free local port; the socket timeouts are in
                // milliseconds.
                udpClient = new UdpClient(new IPEndPoint(ipAdress, port))
                {
                    Client =
                    {
                        SendTimeout = SearchTime,
                        ReceiveTimeout = SearchTime
                    }
                };
            }
            return udpClient;
        }
        
        private static bool IsResponseValid(byte[] receiveBytes)
        {
            // Accepts only a 34-byte reply whose bytes 0, 1, 2, 5, 6 and 7 hold these fixed
            // values; other bytes are not checked.
            return (receiveBytes.Length == 34) 
                    && (receiveBytes[0] == 0xF8) && (receiveBytes[1] == 0x55) && (receiveBytes[2] == 0xCE) 
                    && (receiveBytes[5] == 1) && (receiveBytes[6] == 2) && (receiveBytes[7] == 0);
        }

		//returns true if port in use.
		private static bool PortInUse(int port, IPAddress adress)
		{
			return IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Where(p => p.Port == port && p.Address == adress).Any();
		}

		public static List<string> GetComList()
		{
			var comList = new List<string>();
			try
			{
				// If port enumeration throws, an empty list is returned instead.
				comList.AddRange(SerialPort.GetPortNames());
            }
			catch
            {
	            // ignored
			}
			return comList;
		}
	}
}
