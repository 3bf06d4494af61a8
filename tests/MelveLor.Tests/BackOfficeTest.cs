using BackOffice;
using Selvania.Common;
using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace MelveLor.Tests
{
    [CollectionDefinition("BackOffice", DisableParallelization = true)]
    public class BackOfficeCollection { }

    /// <summary>
    /// Starts the back-office stand-in with a fresh copy of data.json on a free loopback port and
    /// points the program's ApiUrl at it.
    /// </summary>
    [Collection("BackOffice")]
    public abstract class BackOfficeTest : IDisposable
    {
        protected const string Key = "b3f1c7d2e5a84f0c9d6e1a2b3c4d5e6f";

        protected readonly BackOfficeServer Server = new BackOfficeServer();

        protected BackOfficeTest()
        {
            this.Server.Start("http://127.0.0.1:" + FreePort() + "/");
            Global.ApiUrl = this.Server.Prefix;
        }

        public virtual void Dispose()
        {
            this.Server.Dispose();
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
