using System;
using System.Runtime.InteropServices;
using Xunit;

namespace AppServerClient.Tests
{
    /// <summary>
    /// One test for each job, through AppServerProxy as the Delphi client calls it.
    /// </summary>
    public class AppServerProxyTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public AppServerProxyTests(StandInServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// ProxyErrorTests uses this too. The login is asserted so that no later step runs on a
        /// session without a user. The proxy is returned undisposed, and the caller owns it.
        /// </summary>
        internal static AppServerProxy LoggedIn(StandInServer server)
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver(server.Address, "AppServer");
            object dataOut;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            return proxy;
        }

        [Fact]
        public void CallBeforeSetAppserverGivesComException()
        {
            AppServerProxy proxy = new AppServerProxy();
            // Set_Appserver has not run, and the failure must surface as a COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void LoginRefusesOrReturnsUserAndServerDate()
        {
            using (AppServerProxy proxy = new AppServerProxy())
            {
                proxy.Set_Appserver(server.Address, "AppServer");
                object dataOut;
                string error;
                Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Empty((object[])dataOut);
                Assert.NotEmpty(error);

                // A second attempt on the same proxy succeeds: dataOut holds the name and the
                // server's DateTime.Now, and error comes back as an empty string, not null.
                Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.Equal("ana", ((object[])dataOut)[0]);
                Assert.IsType<DateTime>(((object[])dataOut)[1]);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void AppliedUpdatesAreReadBack()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object owner = null;
                int count;
                // The delta is split on CR and LF with empty entries dropped, so the trailing
                // newline adds nothing and three records are stored. The server returns null,
                // which reaches the caller as DBNull.Value, and ErrorCount is 0.
                Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("clientes", "ana;bogota\nluis;cali\nana;cali\n", 0, out count, ref owner));
                Assert.Equal(0, count);

                // A lone string acts as a one-element parameter list. The two records holding
                // "cali" come back in stored order joined by newlines, RecsOut is 2, and the ref
                // parameter comes back as an empty string.
                object parameters = "cali";
                Assert.Equal("luis;cali\nana;cali", proxy.AS_GetRecords("clientes", -1, out count, 0, null, ref parameters, ref owner));
                Assert.Equal(2, count);
                Assert.Equal("", parameters);

                parameters = new object[] { "ana", "cali" };
                // The CommandText "ana" and both values must all occur in a record, which leaves
                // only "ana;cali"; "ana;bogota" fails on "cali".
                Assert.Equal("ana;cali", proxy.AS_GetRecords("clientes", -1, out count, 0, "ana", ref parameters, ref owner));
                parameters = DBNull.Value;
                // DBNull stands for no parameters, and a Count of 1 keeps only the first stored
                // record, while the -1 used above means no limit.
                Assert.Equal("ana;bogota", proxy.AS_GetRecords("clientes", 1, out count, 0, "", ref parameters, ref owner));
            }
        }

        [Fact]
        public void DataRequestSendsArrayOrEmptyText()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                Assert.Equal("a,1", proxy.AS_DataRequest("datos", new object[] { "a", 1 }));
                Assert.Equal("", proxy.AS_DataRequest("datos", DBNull.Value));
            }
        }

        [Fact]
        public void ProviderNamesListProvidersWithRecords()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object owner = null;
                int count;
                proxy.AS_ApplyUpdates("proveedores", "uno", 0, out count, ref owner);
                // Only providers holding at least one record are listed. Other tests' providers
                // appear in the same list, so the check uses Contains rather than equality.
                Assert.Contains("proveedores", ((string)proxy.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void ParamsCountProviderRecords()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object owner = null;
                int count;
                proxy.AS_ApplyUpdates("parametros", "uno\ndos", 0, out count, ref owner);
                Assert.Equal(2, proxy.AS_GetParams("parametros", ref owner));
            }
        }

        [Fact]
        public void RowRequestFindsRow()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object owner = null;
                int count;
                proxy.AS_ApplyUpdates("filas", "1;ana\n2;luis", 0, out count, ref owner);
                // The first record that starts with the row text, compared ordinally, is returned;
                // when none matches, the reply is null.
                Assert.Equal("2;luis", proxy.AS_RowRequest("filas", "2;", 0, ref owner));
            }
        }

        [Fact]
        public void ExecuteReturnsParams()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object owner = null;
                object parameters = "";
                int count;
                proxy.AS_ApplyUpdates("ejecutar", "ana;cali\nluis;cali\neva;pasto", 0, out count, ref owner);
                // Execute removes every record containing the command text and returns the removed
                // count through Params. The two "cali" rows go, leaving "eva;pasto" as the single
                // record that GetParams counts.
                proxy.AS_Execute("ejecutar", "cali", ref parameters, ref owner);
                Assert.Equal(2, parameters);
                Assert.Equal(1, proxy.AS_GetParams("ejecutar", ref owner));
            }
        }

        [Fact]
        public void GenericSendsArrayOrEmptyText()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object dataOut;
                Assert.Equal(2, proxy.Generic(new object[] { "a", 1 }, out dataOut));
                Assert.Equal(new object[] { 1, "a" }, (object[])dataOut);
                // DBNull is expected to travel as a one-element array holding an empty string, so
                // its reverse is the same array and the count is 1.
                Assert.Equal(1, proxy.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, (object[])dataOut);
            }
        }

        [Fact]
        public void ServerDateIsNow()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasReachesServer()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                proxy.ActualizarSalidas("P01");
                Assert.Throws<COMException>(() => proxy.ActualizarSalidas(""));
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOnePathEach()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                object dataOut;
                proxy.BuscarPathProgramaArreglo(new object[] { "nomina", "contab" }, "", "A", "ana", out dataOut);
                // Each program name gives one path, built as user type, user code and program
                // joined by slashes, in input order.
                Assert.Equal(new object[] { "A/ana/nomina", "A/ana/contab" }, (object[])dataOut);
            }
        }

        [Fact]
        public void GenerarRMTCountsValues()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, "b", 3 }));
            }
        }

        [Fact]
        public void AsignaEmpresaIsSeenByEjecutarSQL()
        {
            using (AppServerProxy proxy = LoggedIn(server))
            {
                // The company is kept in the server session, so it must be set on the same proxy
                // before EjecutarSQL, which echoes it back ahead of the statement.
                proxy.AsignaEmpresa(new object[] { "EMP01" });
                object dataOut;
                string error;
                Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "EMP01", "SELECT 1" }, (object[])dataOut);
            }
        }

        [Fact]
        public void CallsFailAfterDispose()
        {
            AppServerProxy proxy = LoggedIn(server);
            proxy.Dispose();
            // After Dispose the object still exists, but any call on it is expected to fail as a
            // COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }
    }
}
