// Stands in for a scale terminal on the network: listens on UDP on 127.0.0.1 and answers the
// 8-byte search request after a short delay, as a device does, with a 34-byte reply that carries
// its serial number. Anything else it ignores.
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TerminalStandIn
{
    public class Terminal : IDisposable
    {
        private static readonly byte[] Request = { 0xf8, 0x55, 0xce, 1, 0, 0, 0, 0 };
        private readonly UdpClient _client;
        private readonly uint _serial;
        private readonly int _delay;

        /// <summary>
        /// Binds 127.0.0.1:port (0 lets the system pick one, see Port).
        /// </summary>
        public Terminal(int port, uint serial, int delay = 100)
        {
            _client = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            _serial = serial;
            _delay = delay;
        }

        public int Port => ((IPEndPoint)_client.Client.LocalEndPoint).Port;

        public void Start()
        {
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _client.Close();
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    IPEndPoint remote = null;
                    byte[] request = _client.Receive(ref remote);
                    if (request.SequenceEqual(Request))
                    {
                        Answer(remote);
                    }
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // Dispose closed the socket.
            }
        }

        private async void Answer(IPEndPoint remote)
        {
            byte[] reply = new byte[34];
            reply[0] = 0xf8;
            reply[1] = 0x55;
            reply[2] = 0xce;
            // Bytes 5..7 are 1, 2, 0; the serial is little-endian in bytes 11..14.
            reply[5] = 1;
            reply[6] = 2;
            BinaryPrimitives.WriteUInt32LittleEndian(reply.AsSpan(11), _serial);
            await Task.Delay(_delay);
            try
            {
                _client.Send(reply, reply.Length, remote);
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // Stopped meanwhile.
            }
        }
    }
}
