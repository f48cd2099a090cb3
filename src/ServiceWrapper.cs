using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a WCF channel of T to the app server at net.tcp://{serverAddress}/{serviceName}, where
    /// serverAddress is the server's host and port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String serverAddress, String serviceName)
        {
            // TCP carries the session that the contract requires; Windows security isn't available here.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
