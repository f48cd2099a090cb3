// Plain stand-in for the app server that src/ServiceReference/IAppServerService.cs describes; the
// real business server can't be had here. Each answer is computed from what arrives: records are
// text kept in memory, and no SQL runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerClient.ServiceReference;

namespace AppServer
{
    // Mono's WCF sends a FaultException's own text to the client only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        public const string NotLoggedIn = "No ha iniciado sesión en el servidor de aplicaciones";

        /// <summary>
        /// Provider name to its text records, shared by all sessions.
        /// </summary>
        private static readonly Dictionary<string, List<string>> records = new Dictionary<string, List<string>>();
        private string user;
        private object company;

        #region Metodos privados

        private void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException(NotLoggedIn);
            }
        }

        /// <summary>
        /// Runs action on the records of one provider, once the session has logged in.
        /// </summary>
        private T WithRecords<T>(string providerName, Func<List<string>, T> action)
        {
            CheckLogin();
            lock (records)
            {
                List<string> list;
                if (!records.TryGetValue(providerName, out list))
                {
                    list = new List<string>();
                    records[providerName] = list;
                }
                return action(list);
            }
        }
        #endregion

        #region IAppserver Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string[] lines = Convert.ToString(Delta).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            WithRecords(ProviderName, list => { list.AddRange(lines); return lines.Length; });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] values = Params;
            string[] found = WithRecords(ProviderName, list => list
                .Where(r => r.Contains(CommandText) && values.All(v => r.Contains(Convert.ToString(v))))
                .Take(Count < 0 ? int.MaxValue : Count).ToArray());
            RecsOut = found.Length;
            return string.Join("\n", found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (records)
            {
                return string.Join(",", records.Where(p => p.Value.Count > 0).Select(p => p.Key).OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return WithRecords(ProviderName, list => list.Count);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string row = Convert.ToString(Row);
            return WithRecords(ProviderName, list => list.FirstOrDefault(r => r.StartsWith(row, StringComparison.Ordinal)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // Params comes back as the number of records removed. IAppServer's AS_Execute returns
            // the command's output parameters in Params instead.
            Params = WithRecords(ProviderName, list => list.RemoveAll(r => r.Contains(CommandText)));
        }
        #endregion

        #region Metodos Publicos

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(pDataIN.ElementAtOrDefault(0));
            if (name.Length == 0 || Convert.ToString(pDataIN.ElementAtOrDefault(1)).Length == 0)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o contraseña no válidos";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { name, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("El código del programa está vacío");
            }
            Console.WriteLine("Salidas actualizadas del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            string statement = Convert.ToString(pDataIN.ElementAtOrDefault(0));
            if (statement.Length == 0)
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { company, statement };
            pStError = "";
            return 0;
        }
        #endregion
    }
}
