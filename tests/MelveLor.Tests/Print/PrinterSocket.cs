/*
 * Accepts one TCP connection on a loopback port chosen by the system and collects all its bytes
 * into Received.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace MelveLor.Tests.Print
{
    /// <summary>
    /// Plays a network printer: listens on a free loopback port and receives one connection's bytes.
    /// </summary>
    internal sealed class PrinterSocket
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public PrinterSocket()
        {
            this.listener.Start();
            this.Received = Task.Run(() =>
            {
                using (var client = this.listener.AcceptTcpClient())
                using (var memory = new MemoryStream())
                {
                    // CopyTo reads until the sender closes its side, so Received completes only
                    // once the connection is closed.
                    client.GetStream().CopyTo(memory);
                    return memory.ToArray();
                }
            });
        }

        public int Port => ((IPEndPoint)this.listener.LocalEndpoint).Port;

        public Task<byte[]> Received { get; }

        public void Stop()
        {
            // If no client has connected yet, stopping makes the pending accept throw and Received
            // faults.
            this.listener.Stop();
        }
    }
}
