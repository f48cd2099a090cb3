using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a WCF channel of T to the app server at net.tcp://{valueA}/{valueB}, where valueA is
    /// the server's host and port and valueB the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String valueA, String valueB)
        {
            // TCP carries the session that the contract requires; Windows security isn't available here.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
