/*
 * Stand-in for the remote fiscal service and the telemetry collector: starts FiscalServer on loopback.
 * Usage: FiscalService PORT REGISTRATION_NUMBER PIN LOGIN PASSWORD
 */
using System;
using System.Threading;

namespace FiscalService
{
    /// <summary>
    /// Entry point of the stand-in.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var server = new FiscalServer(port,
                args.Length > 1 ? args[1] : "0000000000001",
                args.Length > 2 ? args[2] : "1234",
                args.Length > 3 ? args[3] : "cashier",
                args.Length > 4 ? args[4] : "secret");
            server.Start();
            Console.WriteLine($"Fiscal service stand-in listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
