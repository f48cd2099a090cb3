// Starts the stand-in app server: AppServer.exe host:port serviceName
using System;
using System.ServiceModel;
using System.Threading;
using AppServerClient.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Hosts the service at the address that ServiceWrapper builds from the same two values.
        /// </summary>
        public static ServiceHost Host(string serverAddress, string serviceName)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + serverAddress + "/" + serviceName);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            using (ServiceHost host = Host(args[0], args[1]))
            {
                Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://" + args[0] + "/" + args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
