// Stand-in for the application server: hosts IAppServerService over net.tcp, one instance per session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KSlParslBD.ServiceReference;

namespace KSlParslBD.AppServer
{
    /// <summary>
    /// Answers each call from its input and its session; the MIDAS providers are one store for
    /// the whole server. Mono passes a FaultException's message to the client only with
    /// exception details on, and its formatter drops the contract's known types, so an answer
    /// typed object is a string, a number or a byte array, never an object[].
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private static readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();
        private string usuario;
        private string empresa;

        /// <summary>
        /// Opens the service at net.tcp://localhost:puerto/KSlParslWCF.
        /// </summary>
        public static ServiceHost Iniciar(int puerto)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KSlParslWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("AppServer en net.tcp://localhost:" + args[0] + "/KSlParslWCF; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Prints the call and, unless it may run without a login, refuses it with a fault on a
        /// session that has not logged in.
        /// </summary>
        private void Registrar(string operacion, bool exigeLogin = true)
        {
            Console.WriteLine(operacion + " [" + (usuario ?? "sin login") + "]");
            if (exigeLogin && usuario == null)
                throw new FaultException(operacion + ": la sesion no ha hecho ProgramLogin");
        }

        private static void Guardar(string ProviderName, object valor)
        {
            lock (proveedores)
            {
                proveedores[ProviderName] = valor;
            }
        }

        /// <summary>
        /// Keeps Delta under ProviderName and always reports zero errors. A MIDAS provider instead
        /// applies the delta through its dataset and counts the records that failed.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            Guardar(ProviderName, Delta);
            ErrorCount = 0;
            return null;
        }

        /// <summary>
        /// Ignores Count, Options and CommandText. It returns whatever AS_ApplyUpdates or
        /// AS_Execute last stored under ProviderName, and sets RecsOut to the number of Params. A
        /// MIDAS provider returns a data packet of fetched records and sets RecsOut to how many it
        /// fetched.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName);
            RecsOut = Params == null ? 0 : Params.Length;
            lock (proveedores)
            {
                object datos;
                return proveedores.TryGetValue(ProviderName, out datos) ? datos : null;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (proveedores)
            {
                return string.Join(",", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName);
            return Row;
        }

        /// <summary>
        /// Stores CommandText as the provider's value without running it, so a later AS_GetRecords
        /// on that provider returns the text itself.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName);
            Guardar(ProviderName, CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", false);
            string pUsuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (pUsuario == "")
            {
                pStError = "Usuario vacio: ingreso rechazado";
                return 1;
            }
            usuario = pUsuario;
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(programa => (object)(pStTipUsua + "/" + pStCodUsua + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa");
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL");
            string pStSQL = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (pStSQL == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { pStSQL, usuario, empresa };
            return 0;
        }
    }
}
