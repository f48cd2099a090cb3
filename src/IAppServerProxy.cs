/*
 * Describes the login, configuration and custom operations that AppServerProxy gives COM clients,
 * apart from its IAppServer data-provider calls. Any object arguments must arrive as object arrays
 * or DBNull, as the implementations require.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerClient
{
	[ComVisible(true)]
	[Guid("F4431F7F-9283-4C20-8009-AACD84F8B0E6")]

	public interface IAppServerProxy
	{
        void Set_Appserver(String serverAddress, String serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
