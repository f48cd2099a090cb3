/*
 * Tests the proxy's error handling by replacing its private channel field, found by reflection,
 * with a remoting proxy that behaves like a dropped session. After a drop, the AS_ provider reads
 * make the proxy build a new channel, log in again and repeat the call, while AS_ApplyUpdates gets
 * a new channel but still fails. AS_Execute and the business methods keep the dropped channel and
 * report a message mentioning inactivity. Fault text and wrong argument types are checked as well.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using AppServerClient.ServiceReference;
using Xunit;

namespace AppServerClient.Tests
{
    /// <summary>
    /// The proxy's catch ladder: faults, dropped sessions and wrong input.
    /// </summary>
    public class ProxyErrorTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// The name must match the proxy's private field; if the field is renamed, GetField returns
        /// null and every Drop throws.
        /// </summary>
        private static readonly FieldInfo ChannelField = typeof(AppServerProxy).GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly StandInServer server;

        public ProxyErrorTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// A channel whose session dropped: every call throws CommunicationException, which Mono's
        /// WCF never raises over the wire. Given the real channel, it first makes the call on it, as
        /// when only the reply is lost. It casts to IClientChannel, and Abort does nothing.
        /// </summary>
        private class DroppedChannel : RealProxy, IRemotingTypeInfo
        {
            /// <summary>
            /// This is the real channel to forward the call to before failing, or null to fail
            /// without reaching the server.
            /// </summary>
            private readonly object reached;

            public DroppedChannel(object reached) : base(typeof(IAppServerService))
            {
                this.reached = reached;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return true;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (call.MethodName == "Abort")
                {
                    return new ReturnMessage(null, null, 0, null, call);
                }
                if (reached != null)
                {
                    // The real channel may fill out and ref arguments, but those values are
                    // discarded, because the reply carries only the exception.
                    call.MethodBase.Invoke(reached, call.Args);
                }
                return new ReturnMessage(new CommunicationException("Sesión perdida"), call);
            }
        }

        /// <summary>
        /// The fake is returned so that a test can later check whether the proxy replaced it.
        /// </summary>
        private static object Drop(AppServerProxy proxy, object reached = null)
        {
            object channel = new DroppedChannel(reached).GetTransparentProxy();
            ChannelField.SetValue(proxy, channel);
            return channel;
        }

        [Fact]
        public void FaultReachesCallerWithItsText()
        {
            using (AppServerProxy proxy = new AppServerProxy())
            {
                proxy.Set_Appserver(server.Address, "AppServer");
                COMException e = Assert.Throws<COMException>(() => proxy.AS_GetProviderNames());
                Assert.Equal(AppServer.AppServerService.NotLoggedIn, e.Message);
            }
        }

        [Fact]
        public void ProviderCallsReconnectLogInAgainAndRepeat()
        {
            using (AppServerProxy proxy = AppServerProxyTests.LoggedIn(server))
            {
                object owner = null;
                object parameters = "";
                int count;
                // Only the reply to the updates is lost: the session is rebuilt, but the updates
                // are not sent again, so the records below hold them once.
                object lost = Drop(proxy, ChannelField.GetValue(proxy));
                Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("reconexion", "reconexion;1", 0, out count, ref owner));
                // A new channel is already in place even though the call itself failed.
                Assert.NotSame(lost, ChannelField.GetValue(proxy));
                // Each Drop fakes a lost session without reaching the server, so every read below
                // can only succeed through a fresh channel and a repeated login.
                Drop(proxy);
                Assert.Equal("reconexion;1", proxy.AS_GetRecords("reconexion", -1, out count, 0, null, ref parameters, ref owner));
                Drop(proxy);
                Assert.Equal("a", proxy.AS_DataRequest("reconexion", new object[] { "a" }));
                Drop(proxy);
                Assert.Contains("reconexion", ((string)proxy.AS_GetProviderNames()).Split(','));
                Drop(proxy);
                Assert.Equal(1, proxy.AS_GetParams("reconexion", ref owner));
                Drop(proxy);
                // The row text matches "reconexion;1" as an ordinal prefix.
                Assert.Equal("reconexion;1", proxy.AS_RowRequest("reconexion", "reconexion", 0, ref owner));
            }
        }

        [Fact]
        public void ExecuteAndBusinessCallsDoNotReconnect()
        {
            AppServerProxy proxy = AppServerProxyTests.LoggedIn(server);
            object channel = Drop(proxy);
            object owner = null;
            object parameters = "";
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => proxy.AS_Execute("reconexion", "x", ref parameters, ref owner));
            Action[] calls =
            {
                () => proxy.Generic(new object[] { "a" }, out dataOut),
                () => proxy.BuscarFechaServidor(),
                () => proxy.ActualizarSalidas("P01"),
                () => proxy.BuscarPathProgramaArreglo(new object[] { "a" }, "", "A", "ana", out dataOut),
                () => proxy.GenerarRMT(new object[] { "a" }),
                () => proxy.AsignaEmpresa(new object[] { "a" }),
                () => proxy.EjecutarSQL(new object[] { "a" }, out dataOut, out error),
            };
            foreach (Action call in calls)
            {
                // Each call must fail with a message containing "inactividad" rather than the
                // CommunicationException's own text.
                Assert.Contains("inactividad", Assert.Throws<COMException>(call).Message);
            }
            // None of these calls replaced the channel, so none of them tried to reconnect.
            Assert.Same(channel, ChannelField.GetValue(proxy));
        }

        [Fact]
        public void RefusedReplayedLoginGivesServerError()
        {
            using (AppServerProxy proxy = AppServerProxyTests.LoggedIn(server))
            {
                object dataOut;
                string error;
                // The refused login on the same proxy leaves error holding the server's refusal
                // text.
                Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Drop(proxy);
                // After the drop, the test expects the proxy to repeat the last login it was
                // given, the refused one, and to report that refusal as the COMException message.
                Assert.Equal(error, Assert.Throws<COMException>(() => proxy.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void WrongInputTypes()
        {
            using (AppServerProxy proxy = AppServerProxyTests.LoggedIn(server))
            {
                object dataOut;
                string error;
                // When a string replaces the object array, ProgramLogin is expected to report it
                // as a COMException.
                Assert.Throws<COMException>(() => proxy.ProgramLogin("ana", out dataOut, out error));
                // AS_DataRequest lets the InvalidCastException through unchanged instead.
                Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("datos", "texto"));
            }
        }
    }
}
