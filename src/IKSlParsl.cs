/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients set the server
 * address and port, log in and call the operations that KSlParsl forwards to the remote service.
 */
using System.Runtime.InteropServices;
using System;


namespace KSlParslBD
{
    [ComVisible(true), Guid("E8615290-2691-40CE-A4EA-5FA1D52FAC0E")]
    public interface IKSlParsl
    {
        void Set_Appserver(String servidor, String puerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
