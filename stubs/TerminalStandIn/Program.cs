// Stands in for a scale terminal on the network (see Terminal.cs).
// Usage: TerminalStandIn <port> [serial]
using System;

namespace TerminalStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: TerminalStandIn <port> [serial]");
                return 2;
            }
            uint serial = 12345;
            if (args.Length > 1 && !uint.TryParse(args[1], out serial))
            {
                Console.Error.WriteLine("Serial must be a number.");
                return 2;
            }
            using (Terminal terminal = new Terminal(port, serial))
            {
                terminal.Start();
                Console.WriteLine($"Terminal {serial} on 127.0.0.1:{terminal.Port}. Enter ends.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
