// Stand-in for the shop's back-office server, which can't be had here: starts BackOfficeServer.
using System;
using System.Threading;

namespace BackOffice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var server = new BackOfficeServer();
            server.Start(prefix);
            Console.WriteLine("BackOffice stand-in listening on " + prefix + " (Ctrl+C to stop)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
