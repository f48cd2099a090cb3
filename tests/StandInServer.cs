using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

namespace AppServerClient.Tests
{
    /// <summary>
    /// Hosts the stand-in app server's service on a free loopback port for the tests.
    /// </summary>
    public class StandInServer : IDisposable
    {
        public readonly string Address;
        private readonly ServiceHost host;

        public StandInServer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Host(Address, "AppServer");
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}
