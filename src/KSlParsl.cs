/*
 * Bridges COM clients to a remote WCF service: each public method hands its arguments to the
 * channel held in com, turning COM variants into object arrays where the contract wants them, and
 * reports failures as COMException. Set_Appserver must run first because it creates that channel.
 * ProgramLogin should follow, because it keeps its input for InicializaServer, which rebuilds the
 * channel and logs in again before some methods retry a call once. Dispose closes or aborts the
 * channel.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using KSlParslBD.ServiceReference;
using System.Runtime.InteropServices;

namespace KSlParslBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KSlParslBD.KSlParsl")]
    [Guid("2199360E-957C-4EFC-96B0-F1F9692172F0")]
    public class KSlParsl: IKSlParsl, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service: null until Set_Appserver runs, and replaced on each reconnect.
        /// The code casts it to IClientChannel to close or abort it, so the object from
        /// ServiceWrapper must implement that interface.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// Appended to the exception type name when a lost connection or a timeout is reported. The
        /// AS_ methods join the two with no separator, while the later methods put two spaces
        /// between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can repeat the login after a
        /// reconnect; null until the first login.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the output and the error text of the login repeated by InicializaServer;
        /// g_Txterror becomes the message of the COMException thrown when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// new channel to the same endpoint.
        /// </summary>
        private String g_servidor;
        private String g_puerto;

        /// <summary>
        /// Leaves com null, so any service call made before Set_Appserver fails; in the wrapping
        /// methods that NullReferenceException reaches the general catch and becomes a
        /// COMException.
        /// </summary>
        public KSlParsl() { }


        #region "Metodos AppServer"

        /// <summary>
        /// A fault from the server is passed on as-is; a channel that had already failed before the
        /// call is rebuilt, logged in again and the call retried once. A failure on the retry is not
        /// caught here and goes to the COM caller unwrapped. A connection lost or timed out during
        /// the call is not retried, since the server may already have applied the Delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is handed back as DBNull.Value, which COM interop passes as a Null
                // variant instead of an Empty one.
                return returnValue == null ? DBNull.Value : returnValue;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationObjectFaultedException)
            {
                // InicializaServer throws a COMException if the new login returns 1, and in that
                // case the update is not sent again.
                InicializaServer();
                var returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return returnValue == null ? DBNull.Value : returnValue;
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on a connection loss or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText and a DBNull Params become empty strings before the call. The
            // empty string then fails the array test below and is sent as the one-element array
            // {""}.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }

            object[] pParams;

            // An object array goes through as is; any other value is wrapped, so an integer 7
            // becomes {7} and null becomes {null}.
            if (Params is object[] && !(Params is DBNull))
                pParams = (object[])Params;
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }
            try
            {
                var returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // After a successful call the caller's Params is set to an empty string; the array
                // the service may have returned in pParams is not passed back.
                Params = "";
                return returnValue;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;

            // Data must be DBNull or an object array. The cast sits outside the try, so a failed
            // cast is not turned into a COMException. DBNull is sent as {""}.
            if (!(Data is DBNull))
                pData = (object[])Data;
            else
            {
                pData = new object[1];
                pData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest: one reconnect and retry on a communication failure, and
        /// no retry on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// A communication failure, including a channel that had already failed, triggers one
        /// reconnect and retry, and OwnerData is sent again on that retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// No retry here, even for a channel that had failed before the call. A communication
        /// failure is reported with its own message only, without the type name or the inactivity
        /// text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {

                throw new COMException(error.Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        #endregion
        
        //-----------------------------------------------------------------------------------------
        //    Metodo para que el servidor se reinicie cuando esta caido
        //-----------------------------------------------------------------------------------------
        private void InicializaServer()
        {
            // Rebuilds the channel from the stored address and port, then repeats the login with
            // the stored input. ProgramLogin returns 1 both for a refused login and for a lost
            // connection or timeout, and either case stops the caller's retry with a COMException.
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
//-----------------------------------------------------------------------------------------

        public void Set_Appserver(String servidor, String puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // A new channel is made on every call, even when the address and port are unchanged.
            ServiceWrapper<IAppServerService> oServiceWrapper = new ServiceWrapper<IAppServerService>(servidor, puerto);

            // The previous channel, often faulted, is released before the new one replaces it.
            if (com != null)
                ((IClientChannel)com).Abort();
            this.com = oServiceWrapper.Channel;

        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. com
                // stays set after either path.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so the input is kept even when this login
                // fails and InicializaServer can reuse it later.
                this.g_data_in = p_data_in;//guarda el dato de entrada por si falla el servidor
                // The input must be an object array or null; a failed cast lands in the general
                // catch and becomes a COMException.
                object[] pDataIn = (Object[])p_data_in;
                object[] pDataOut;
                var returnValue = com.ProgramLogin(pDataIn, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return returnValue;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)//Servidor caído
            {
                // Connection loss and timeout do not throw here: the result is 1, as for a refused
                // login, the output is 0 and the message goes in p_txtError.
                p_data_out = 0;
                p_txtError = error.Message;
                return 1;
            }
            catch (TimeoutException error)//Servidor caído
            {
                p_data_out = 0;
                p_txtError = error.Message;
                return 1;
            }
            catch (Exception error)
            {
                throw new COMException(error.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataEntrada;
            // DBNull becomes the one-element array {""}. Any other value must be an object array,
            // and a failed cast here, outside the try, is not turned into a COMException.
            if (!(pDataIN is DBNull))
                pDataEntrada = (Object[])pDataIN;
            else
            {
                pDataEntrada = new object[1];
                pDataEntrada[0] = "";
            }

            try
            {
                object[] pDataSalida; 
                var returnValue = com.Generic(pDataEntrada, out pDataSalida);
                pDataOUT = pDataSalida;
                return returnValue;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }
        /// <summary>
        /// Returns the date and time reported by the server. Failures are reported with two spaces
        /// between the type name and the text, and this method and the next four do not reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)//Servidor caido
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Nothing comes back, so success shows only as the absence of an exception.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)//Servidor caido
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)

        {
            try
            {
                // The cast is inside the try, so an argument that is not an array reaches the
                // general catch and returns as a COMException whose text starts with the type
                // name.
                object[] pDatIn = (Object[])pArrPrograma;
                object[] pDataSalida;
                com.BuscarPathProgramaArreglo(pDatIn, pStParams, pStTipUsua, pStCodUsua, out pDataSalida);
                // pDataOUT is set only on success; every catch throws, so the caller never
                // receives a partial result.
                pDataOUT = pDataSalida;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)//Servidor caido
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same cast handling as BuscarPathProgramaArreglo; the server's integer result is
                // returned without interpretation.
                object[] pDatIn = (Object[])pDataIN;
                return com.GenerarRMT(pDatIn);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)//Servidor caido
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The array is sent and nothing comes back; as in the methods above, no reconnect
                // is attempted on failure.
                object[] pDatIn = (Object[])pDataIN;
                com.AsignaEmpresa(pDatIn);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)//Servidor caido
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        /// <summary>
        /// The input is cast again inside the retry because the first cast lives in the try scope.
        /// Only a channel that had already failed before the call is retried: a statement that may
        /// have reached the server is not run a second time.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // Inside the try, so a failed cast goes to the general catch and not to the retry
                // below.
                object[] pDatIn = (Object[])pDataIN;
                object[] pDataSalida;
                var returnValue = com.EjecutarSQL(pDatIn, out pDataSalida, out pStError);
                pDataOUT = pDataSalida;
                return returnValue;
            }
            catch (FaultException error)//Respuesta fallida del servidor
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationObjectFaultedException)//El canal ya estaba caido: la sentencia no se envio
            {
                InicializaServer();
                object[] pDatIn = (Object[])pDataIN;
                object[] pDataSalida;
                // A failure here is not caught by the handlers below and reaches the COM caller
                // without being turned into a COMException. InicializaServer may already have
                // thrown before this point if the new login returned 1.
                var returnValue = com.EjecutarSQL(pDatIn, out pDataSalida, out pStError);
                pDataOUT = pDataSalida;
                return returnValue;
            }
            catch (CommunicationException error)//El servidor no responde
            {
                // Catches every other CommunicationException, because
                // CommunicationObjectFaultedException is handled above; the caller gets the type
                // name, two spaces and the inactivity text.
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)//El servidor se demora demasiado en responder
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)//Otro tipo de error
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }
    }
}
