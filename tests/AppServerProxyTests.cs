using System;
using System.Runtime.InteropServices;
using AppServerClient;
using Xunit;

namespace AppServerClient.Tests
{
    public class AppServerProxyTests
    {
        [Fact]
        public void CallBeforeSetAppserverGivesComException()
        {
            AppServerProxy proxy = new AppServerProxy();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }
    }
}
