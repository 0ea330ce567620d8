/*
 * Declares the COM-visible interface, with a fixed GUID, through which COM clients reach the
 * service operations that KSlConvb implements. Set_Appserver has to run first to create the
 * service channel, and ProgramLogin next, because its input is what the implementation replays
 * when it reconnects. The other members forward their arguments to the matching service operation.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KSlConvbBD
{
    [Guid("7C658842-81DE-418B-9569-EE6C2ECF630E")]
    [ComVisible(true)]
    public interface IKSlConvb
    {
        void Set_Appserver(String servidor, String puerto);

        /// <summary>
        /// Servicio de Autentificacion de Usuario
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        Int32 GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        Int32 LocalQuery(object pDataIn, out object pDataOut, out string pStError);   
        Int32 ExecStoredProc(object pDataIn, out object pDataOut, out string pStError);
    }
}
