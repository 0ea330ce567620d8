/*
 * Exposes a WCF service to COM clients. Each public method forwards its arguments to the matching
 * operation on one shared service channel, reshapes COM values into the object arrays the contract
 * expects, and rethrows failures as COMException. Callers run Set_Appserver first, which builds
 * the channel and remembers the server and port, and then ProgramLogin, which remembers its input.
 * On a CommunicationException, and in some methods a TimeoutException, InicializaServer uses those
 * remembered values to rebuild the channel and log in again, and the call is repeated once.
 * Dispose closes the channel, or aborts it when it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KSlConvbBD.ServiceReference;
using System.Net.NetworkInformation;
using KactusDiscovery;

namespace KSlConvbBD
{
    /// <summary>
    /// ComVisible with a ProgId lets COM clients create the class by the name KSlConvbBD.KSlConvb.
    /// AutoDual also generates a class interface, so the public members, including the
    /// Midas.IAppServer ones, can be reached by both early and late binding.
    /// </summary>
    [ComVisible(true)]
    [Guid("02316B99-C287-421D-9696-B8866D381DAA")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSlConvbBD.KSlConvb")]
    public class KSlConvb : IKSlConvb, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This service proxy is shared by every call and stays null until Set_Appserver runs. A
        /// call made before that fails with a NullReferenceException, which most methods' general
        /// handler turns into a COMException whose text starts with
        /// "System.NullReferenceException".
        /// </summary>
        private KSlConvbBD.ServiceReference.IKSlConvbWCF com = null;

        // Variables para el restablecimento del servicio TCP (TimeOut)

        private object g_data_in;
        /// <summary>
        /// Together with g_data_in, this holds the login input and output that InicializaServer
        /// sends and receives when it logs in again. ProgramLogin overwrites g_data_in on every
        /// call.
        /// </summary>
        private object g_data_out;

        /// <summary>
        /// Holds the error text of the last replayed login. InicializaServer puts it into the
        /// COMException it throws when that login returns 1.
        /// </summary>
        private string g_Txterror;

        /// <summary>
        /// Hold the server and port from the last Set_Appserver call. InicializaServer reuses them
        /// to build a fresh channel to the same endpoint.
        /// </summary>
        private String g_servidor, g_puerto;

        /// <summary>
        /// This inactivity notice replaces the exception's own message in many communication and
        /// timeout handlers, appended after the exception type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Default Class Constructor
        /// </summary>
        public KSlConvb()
        {
        }

        #region Public Methods

        // Motodo que reintenta la conexion al server

        private void InicializaServer()
        {
            // The channel is rebuilt before logging in so that the replayed login travels on the
            // new channel. The contract uses SessionMode.Required, so that channel carries its own
            // session.
            this.Set_Appserver(this.g_servidor, this.g_puerto);

            // ProgramLogin itself returns 1 when it catches a communication or timeout error, so
            // an endpoint that is still unreachable also ends up here. Any other return value is
            // accepted and the caller goes on to retry.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                // This exception is thrown from inside the caller's catch block, so the retried
                // operation is never attempted.
                throw new COMException(this.g_Txterror);
            }

        }


        /// <summary>
        /// Instanciates the WCF Service object using
        /// the specified parameters
        /// </summary>
        /// <param name="servidor">Server host name</param>
        /// <param name="puerto">Server port</param>
        public void Set_Appserver(String servidor, String puerto)
        {
            // The server and port are stored before the channel is built so that InicializaServer
            // can rebuild it later with the same values.
            g_servidor = servidor;
            g_puerto = puerto;
            // The Channel of a new ServiceWrapper becomes the proxy that every later method calls.
            this.com = new ServiceWrapper<IKSlConvbWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Communication and timeout errors lead to one reconnect and one retry. A failure of the
        /// retried call is thrown from within the catch block, so the sibling handlers do not catch
        /// it and it reaches the caller as it is.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a
                // VT_NULL variant rather than an empty one.
                return retVal == null ? DBNull.Value : retVal;
            }
            catch (FaultException ex)
            {
                // This clause must come before the CommunicationException clause, because
                // FaultException derives from it. Service faults are rethrown with their message
                // only and are never retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                var retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retVal == null ? DBNull.Value : retVal;
            }
            catch (TimeoutException )
            {
                this.InicializaServer();
                var retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retVal == null ? DBNull.Value : retVal;
            }
            catch (Exception ex)
            {
                // Here the type name and message are joined with no separator, so the text is
                // "System.InvalidCastException" followed directly by the message. From
                // BuscarFechaServidor onward, two spaces are inserted between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null CommandText is sent as "".
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";

            object[] prms;
            // A value that is not an array is wrapped in a one-element array. Params = 5 gives
            // {5}, and DBNull, already replaced by "", gives {""}.
            if (Params is object[])
                prms = (object[])Params;
            else
            {
                prms = new object[1];
                prms[0] = Params;
            }           

            try
            {
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prms, ref OwnerData);
                // The caller's Params is reset to "" after every successful call. Anything the
                // service writes back through the ref array is therefore not passed on to the COM
                // caller.
                Params = "";
                return retVal;
            }           
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs on the rebuilt, logged-in channel and reuses the same prms array
                // and arguments.
                this.InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prms, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prms, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object [] prms;
            // Data must be DBNull or an object[]. This cast runs outside the try, so any other
            // type raises an InvalidCastException directly to the caller, without conversion to
            // COMException.
            if (!(Data is System.DBNull))
                prms = (object[])Data;
            else
            {
                // DBNull becomes the one-element array {""}, the same empty-parameter shape used
                // by AS_GetRecords and Generic.
                prms = new object[1];              
                prms[0] = "";
                
            }

            try
            {
                return com.AS_DataRequest(ProviderName, prms);                    
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors are retried here; a timeout is reported with the
                // inactivity notice instead. AS_GetProviderNames, AS_GetParams and AS_RowRequest
                // follow the same pattern.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, prms);                    
            }
            catch (TimeoutException  ex)
            {               
                // This produces "System.TimeoutException" followed immediately by the notice text,
                // with no space between them.
                throw new COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // The method takes no arguments, so a retry after reconnecting simply asks for the
                // provider names again.
                return com.AS_GetProviderNames();                   
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();                   
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {               
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);                    
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);                    
            }
            catch (TimeoutException  ex)
            {               
                throw new COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and RequestType go to the service unchanged; only OwnerData travels by
                // reference.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                    
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                    
            }
            catch (TimeoutException  ex)
            {                
                throw new COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other AS_ methods, no reconnect is attempted. A communication error
                // is rethrown with its own message, and a timeout with the inactivity notice.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);                    
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);                
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the service's login code and passes its outputs through. The general handler
        /// keeps only ex.Message, without the type name that the other methods prepend.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so even a login that fails becomes the data
                // InicializaServer replays on the next reconnect.
                this.g_data_in = p_data_in;
                object[] pArr = (object[])p_data_in;
                object[] parrRet;
                Int32 iRetVal = this.com.ProgramLogin(pArr, out parrRet, out p_txtError);
                p_data_out = parrRet;
                return iRetVal;
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout errors are returned, not thrown, as code 1 with the
                // exception message. p_data_out then holds a boxed 0 instead of an array, and
                // InicializaServer relies on this 1 to detect a failed reconnect.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArr;
            // DBNull becomes {""}. Any other value that is not an array fails the cast below,
            // which sits outside the try, so its InvalidCastException reaches the caller
            // unconverted.
            if (pDataIN is System.DBNull)
            {
                pArr = new object[1];          
                pArr[0] = "";                 
            }
            else
                pArr = (object[])pDataIN;

            try
            {
                object[] pArrRet;
                Int32 iRetVal = this.com.Generic(pArr, out pArrRet);
                pDataOUT = pArrRet;
                return iRetVal;
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic does not reconnect. Communication and timeout errors both report the
                // exception type followed directly by the inactivity notice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Two spaces separate the type name from the text here. A timeout gives
                // "System.TimeoutException", two spaces, then the notice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Error mapping matches BuscarFechaServidor: there is no reconnect, and both
                // transport errors carry the inactivity notice.
                this.com.ActualizarSalidas(pStCodProg);
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast is inside the try, so a value that is not an array ends as a
                // COMException that names System.InvalidCastException.
                object[] pArr = (object[])pArrPrograma;
                object[] parr;
                this.com.BuscarPathProgramaArreglo(pArr, pStParams, pStTipUsua, pStCodUsua, out parr);
                pDataOUT = parr;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {              
                throw new COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, a failed cast is reported through the general
                // handler. The service's integer result is returned unchanged.
                object[] pArr = (object [])pDataIN;
                return this.com.GenerarRMT(pArr);
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The cast sits inside the try, so wrong input surfaces as a COMException; the
                // service call returns nothing to pass back.
                object[] pArr = (object[])pDataIN;
                this.com.AsignaEmpresa(pArr);
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pArr = (object[])pDataIN;
                object[] parrRet;
                Int32 iRetVal = this.com.EjecutarSQL(pArr, out parrRet, out pStError);
                pDataOUT = parrRet;
                return iRetVal;
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                // EjecutarSQL is the only method outside the AS_ group that reconnects. Both
                // communication and timeout errors lead to a rebuilt channel, a replayed login and
                // one repeated call, whose own failure propagates unwrapped.
                this.InicializaServer();
                object[] pArr = (object[])pDataIN;
                object[] parrRet;
                Int32 iRetVal = this.com.EjecutarSQL(pArr, out parrRet, out pStError);
                pDataOUT = parrRet;
                return iRetVal; 
            }
            catch (TimeoutException )
            {               
                this.InicializaServer();
                object[] pArr = (object[])pDataIN;
                object[] parrRet;
                Int32 iRetVal = this.com.EjecutarSQL(pArr, out parrRet, out pStError);
                pDataOUT = parrRet;
                return iRetVal;  
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 LocalQuery(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // LocalQuery has the same argument shape as EjecutarSQL but does not reconnect.
                // Transport errors end as a COMException carrying the inactivity notice.
                object[] pArr = (object[])pDataIn;
                object[] parrRet;
                Int32 iRetVal = this.com.LocalQuery(pArr, out parrRet, out pStError);
                pDataOut = parrRet;
                return iRetVal;
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 ExecStoredProc(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                // The error mapping matches LocalQuery. pStError and pDataOut come straight from
                // the service.
                object[] pArr = (object[])pDataIn;
                object[] parrRet;
                Int32 iRetVal = this.com.ExecStoredProc(pArr, out parrRet, out pStError);
                pDataOut = parrRet;
                return iRetVal;
            }

            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (TimeoutException  ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message); 
            }
            catch (Exception ex)
            {                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. The
                // cast expects the proxy from ServiceWrapper to implement IClientChannel, as WCF
                // channel proxies do.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
