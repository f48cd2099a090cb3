/*
 * Exposes a WCF session service to COM clients through one shared channel. It converts COM
 * variants such as DBNull and single values into the object arrays the contract expects, and turns
 * most failures into COMException. Set_Appserver must run before any other call. ProgramLogin
 * keeps its input so that InicializaServer can rebuild the channel and log in again after a
 * CommunicationException. AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest then repeat the call once. The other operations only report the failure.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

using AppServerClient.ServiceReference;

namespace AppServerClient
{
    /// <summary>
    /// COM clients create this class by its ProgId or Guid. AutoDual also publishes its public
    /// methods to early-bound callers.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("3B921869-75D8-44EF-A421-3C8FB9956B31")]
    [ProgId("KNmCoIPSBD.KNmCoIPS")]
    public class AppServerProxy : Midas.IAppServer, IDisposable, IAppServerProxy
    {
        /// <summary>
        /// The channel is null until Set_Appserver runs, and every call goes through it. Before
        /// then, any operation throws a NullReferenceException, which the general catch reports as
        /// a COMException.
        /// </summary>
        private IAppServerService channel;        
        /// <summary>
        /// This Spanish text tells the user that the inactivity time was exceeded and asks them to
        /// log in again. Timeout failures, and communication failures in the custom operations, use
        /// it as their message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The last login input given to ProgramLogin, kept so that InicializaServer can replay the
        /// same login.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Holds the output of the replayed login; only InicializaServer writes it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// The error text from the replayed login, used as the message when that login fails.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The address and service name from the last Set_Appserver call, used to rebuild the
        /// channel.
        /// </summary>
        private string g_serverAddress;
        private string g_serviceName;        

        /// <summary>
        /// COM activation needs a public parameterless constructor. No connection is made here.
        /// </summary>
        public AppServerProxy()
        {            
            
        }


        #region Metodos privados

        /// <summary>
        /// Rebuilds the channel from the stored address and service name, then logs in again with
        /// the stored login input.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_serverAddress, g_serviceName);
            // Any nonzero return code counts as a failed login, and the server's error text
            // becomes the COMException message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }
        #endregion

        #region IAppserver Members

        /// <summary>
        /// Sends the delta straight to the service; only its result is adjusted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object v;
                v = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a Null
                // variant.
                if (v == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return v;
                }
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // A communication failure is taken as a dropped session: the channel is rebuilt
                // and the stored login replayed once, but the updates are not sent again, as the
                // server may already have applied them before the reply was lost.
                InicializaServer();
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                // A timeout is reported with the exception type name and the inactivity message,
                // not the original text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Before the call, the COM arguments are normalized: a null CommandText becomes "", and
        /// Params becomes an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
	        {
                CommandText = "";
	        }

            // A DBNull Params first becomes "", and the wrapping below then turns it into a
            // one-element array, so DBNull is sent as {""}.
            if (Params is DBNull)
	        {
                Params = "";
	        }
            object[] lParams;
            // An object array is passed as it is; any other single value is wrapped, so 5 is sent
            // as {5}.
            if (Params is object[] && (!(Params  is DBNull)))
            {
                lParams = (object[])Params;
            }
            else
            {
                lParams = new object[1];
                lParams[0] = Params;
            }
            try
            {
                object p;
                p = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
                // After the call, the caller's Params is set to "". The array the server returned
                // in lParams is dropped.
                Params = "";
                return p;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Reconnects and repeats the request once. An exception from the repeated call is
                // not caught here and reaches the caller unwrapped.
                InicializaServer();
                object p;
                p = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lParams, ref OwnerData);
                Params = "";
                return p;
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must already be an object array. This cast is outside the
        /// try, so a wrong type reaches COM as an InvalidCastException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lData;
            if (!(Data is DBNull))            
            {
                lData = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                lData = new object[1];
                lData[0]="";
            }            
            try
            {                
                return channel.AS_DataRequest(ProviderName, lData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Reconnects and repeats once. A second failure propagates without conversion.
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, lData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Reconnects and repeats once, the same way as the other read operations.
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {                
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // OwnerData is passed by ref to both attempts, so the caller sees whatever the
                // successful call left in it.
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {                
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Row is sent exactly as the caller gave it; after a reconnect, the request is
                // repeated once.
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A communication failure is reported without reconnecting, and the command is not run
        /// again.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {                
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Each call builds a new channel and aborts the old one, which is often faulted; the two
        /// values are kept for reconnects.
        /// </summary>
        public void Set_Appserver(String serverAddress, String serviceName)
        {
            // Both values are stored before the channel is built, so InicializaServer can reuse
            // them later.
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            ServiceWrapper<IAppServerService> wrapper = new ServiceWrapper<IAppServerService>(serverAddress, serviceName);
            // The previous channel is aborted only after the new wrapper exists, and only then
            // replaced.
            if (channel != null)
            {
                ((IClientChannel)channel).Abort();
            }
            this.channel = wrapper.Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast, so even a failed login sets what a later
                // reconnect replays.
                g_data_in = p_data_in;
                // The input must be an object array; any other type throws InvalidCastException,
                // which the general catch reports as a COMException.
                object[] pDataIN = (object[]) p_data_in;
                object[] pDataOUT;
                // The service's return code goes back unchanged, and the caller must check it;
                // only InicializaServer treats nonzero as an error.
                int p = channel.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return p;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                if (((IClientChannel) channel).State != System.ServiceModel.CommunicationState.Opened)
                {                    
                    throw new COMException(e.Message);
                }
                else
                {
                    throw new COMException(e.Message);
                }
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Runs the generic service operation and returns its code and output array.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            // DBNull is sent as {""}; anything else must be an object array, and this cast is
            // outside the try.
            if (pDataIN is DBNull)
            {
                data = new object[1];
                data[0] = "";
            }
            else
            {
                data = (object[])pDataIN;
            }            

            try
            {
                object[] pData;
                int p = channel.Generic(data, out pData);
                pDataOUT = pData;
                return p;
            }
            
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Communication failures here are reported with the inactivity message instead of
                // reconnecting.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's DateTime as the service gives it.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program code is sent as it is; failures are reported without reconnecting.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// The cast is inside the try, so a wrong input type becomes a COMException with the type
        /// name in front.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pArrProgramaCast = (object[])pArrPrograma;
                object[] pData;
                channel.BuscarPathProgramaArreglo(pArrProgramaCast, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; a wrong input type is reported through
        /// the general catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data = (object[])pDataIN;
                return channel.GenerarRMT(data);
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The input must be an object array; the call has no result to return.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data = (object[])pDataIN;
                channel.AsignaEmpresa(data);
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's code together with its output array and error text; none of them
        /// is checked here.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data = (object[])pDataIN;
                object[] pdata;
                int p = channel.EjecutarSQL(data,out pdata, out pStError);
                pDataOUT = pdata;
                return p;
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region IDisposable Members

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws. Any other
        /// channel is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (channel != null)
            {
                if (((IClientChannel)channel).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)channel).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)channel).Close();
                }
            }            
        }

        #endregion
    }
}
