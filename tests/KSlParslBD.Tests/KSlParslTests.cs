/*
 * Drives KSlParsl's COM-facing methods against the application server that the Servidor fixture
 * hosts in this process, with one logged-in session per Conectar call. The tests check both what
 * comes back and what the server printed to the console. The KSlParsl objects a test creates are
 * kept in conectados and disposed after that test. The fixture and the server's provider store
 * outlive each test, so a test that stops the server or redirects Console.Out restores it in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KSlParslBD.Tests
{
    /// <summary>
    /// Drives KSlParsl as a COM caller does, against the application server stand-in.
    /// </summary>
    public class KSlParslTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly Servidor servidor;
        private readonly List<KSlParsl> conectados = new List<KSlParsl>();

        public KSlParslTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Points a new KSlParsl at the fixture's port and, unless usuario is null, logs it in. The
        /// server answers a good login with 0 and an array holding only the user. Passing null
        /// leaves a session that the server refuses for every call that needs a login.
        /// </summary>
        private KSlParsl Conectar(string usuario = "ana")
        {
            var kSlParsl = new KSlParsl();
            kSlParsl.Set_Appserver("localhost", servidor.Puerto);
            conectados.Add(kSlParsl);
            if (usuario != null)
            {
                object pDataOUT;
                string pStError;
                Assert.Equal(0, kSlParsl.ProgramLogin(new object[] { usuario }, out pDataOUT, out pStError));
                Assert.Equal(new object[] { usuario }, pDataOUT);
            }
            return kSlParsl;
        }

        /// <summary>
        /// Closes each test's sessions, so they do not pile up on the stand-in's host.
        /// </summary>
        public void Dispose()
        {
            conectados.ForEach(kSlParsl => kSlParsl.Dispose());
        }

        [Fact]
        public void LlamadaAntesDeSetAppserverEsCOMException()
        {
            var kSlParsl = new KSlParsl();
            object dataOut;
            // Before Set_Appserver, a failing call reaches the caller as a COMException.
            Assert.Throws<COMException>(() => kSlParsl.Generic(new object[] { "x" }, out dataOut));
        }

        [Fact]
        public void GenericDevuelveLoQueRecibe()
        {
            object pDataOUT;
            Assert.Equal(2, Conectar().Generic(new object[] { "a", 1 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 1 }, pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidorDaLaFechaDelServidor()
        {
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            // The server prints each call through its Registrar, so the captured output shows what
            // reached it. The original writer is restored in finally so that a failed assertion
            // does not leave later tests writing into this buffer.
            var salida = new StringWriter();
            var consola = Console.Out;
            Console.SetOut(salida);
            try
            {
                Conectar().ActualizarSalidas("P01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            // The bracketed name is the session's user, which shows that the call ran in the
            // session ana logged into.
            Assert.Contains("ActualizarSalidas P01 [ana]", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloYGenerarRMT()
        {
            var kSlParsl = Conectar();
            object pDataOUT;
            kSlParsl.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "7", out pDataOUT);
            // The server builds each path as type/code/program, so "A", "7" and "P01" give
            // "A/7/P01". GenerarRMT answers the array's length.
            Assert.Equal(new object[] { "A/7/P01", "A/7/P02" }, pDataOUT);
            Assert.Equal(3, kSlParsl.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaYEjecutarSQL()
        {
            var kSlParsl = Conectar();
            kSlParsl.AsignaEmpresa(new object[] { "E1" });
            object pDataOUT;
            string pStError;
            Assert.Equal(0, kSlParsl.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            // The server echoes the SQL with the session's user and company, so "E1" appears only
            // if both calls ran on the same server session.
            Assert.Equal(new object[] { "select 1", "ana", "E1" }, pDataOUT);
        }

        [Fact]
        public void MidasGuardaYLeeProveedores()
        {
            Midas.IAppServer appServer = Conectar();
            int errorCount, recsOut;
            object ownerData = null;
            object delta = new byte[] { 1, 2, 3 };
            // The server returns null here, and the caller receives DBNull.Value.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("pDelta", delta, 0, out errorCount, ref ownerData));
            object pParams = 5;
            // The scalar 5 reaches the server as a one-element Params array, hence recsOut 1, and
            // comes back through the ref as an empty string.
            Assert.Equal(delta, appServer.AS_GetRecords("pDelta", -1, out recsOut, 0, null, ref pParams, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", pParams);
            appServer.AS_Execute("pComando", "delete", ref pParams, ref ownerData);
            Assert.Equal("delete", appServer.AS_GetRecords("pComando", -1, out recsOut, 0, null, ref pParams, ref ownerData));
            // The provider store is shared by every session and test, so only membership is
            // checked.
            Assert.Contains("pComando", ((string)appServer.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void MidasDevuelveLoQueRecibe()
        {
            Midas.IAppServer appServer = Conectar();
            object ownerData = "dueno";
            Assert.Equal("dueno", appServer.AS_GetParams("p", ref ownerData));
            Assert.Equal("fila", appServer.AS_RowRequest("p", "fila", 0, ref ownerData));
            Assert.Equal("d,e", appServer.AS_DataRequest("p", new object[] { "d", "e" }));
        }

        [Fact]
        public void DBNullSeEnviaComoCadenaVacia()
        {
            var kSlParsl = Conectar();
            object pDataOUT;
            // DBNull.Value travels as an array holding one empty string. Generic echoes it with
            // length 1, and AS_DataRequest joins that single element to "".
            Assert.Equal(1, kSlParsl.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "" }, pDataOUT);
            Assert.Equal("", kSlParsl.AS_DataRequest("p", DBNull.Value));
        }

        [Fact]
        public void LoginRechazadoDevuelveElTextoDelServidor()
        {
            object pDataOUT;
            string pStError;
            // No login has happened on this session. The server refuses an empty user with 1, and
            // its text arrives unchanged in pStError.
            Assert.Equal(1, Conectar(null).ProgramLogin(new object[] { "" }, out pDataOUT, out pStError));
            Assert.Equal("Usuario vacio: ingreso rechazado", pStError);
        }

        [Fact]
        public void LoginSinServidorDevuelveElMensajeDeTransporte()
        {
            var kSlParsl = Conectar();
            servidor.Detener();
            try
            {
                object pDataOUT;
                string pStError;
                Assert.Equal(1, kSlParsl.ProgramLogin(new object[] { "ana" }, out pDataOUT, out pStError));
                // A transport failure gives result 1, with pDataOUT set to the number 0 rather
                // than an array, and the transport's message in pStError.
                Assert.Equal(0, pDataOUT);
                Assert.NotEmpty(pStError);
            }
            finally
            {
                // Restarts the host so that the remaining tests have a server.
                servidor.Iniciar();
            }
        }

        [Fact]
        public void FallaDelServidorEsCOMExceptionConSuMensaje()
        {
            object pDataOUT;
            // The server's FaultException message becomes the COMException's message word for
            // word.
            var error = Assert.Throws<COMException>(() => Conectar(null).Generic(new object[] { "x" }, out pDataOUT));
            Assert.Equal("Generic: la sesion no ha hecho ProgramLogin", error.Message);
        }

        [Fact]
        public void TrasReiniciarElServidorReconectaLasLlamadasQueReintentan()
        {
            // All four sessions log in before the restart, so the new host knows none of them.
            KSlParsl registros = Conectar(), sql = Conectar(), generic = Conectar(), execute = Conectar();
            servidor.Detener();
            servidor.Iniciar();

            int recsOut;
            object pParams = DBNull.Value, ownerData = null, pDataOUT;
            // This succeeds although the server refuses AS_GetRecords without a login, so KSlParsl
            // must have reconnected and logged in again before retrying. The DBNull Params arrives
            // as one element, hence recsOut 1.
            registros.AS_GetRecords("p", -1, out recsOut, 0, "", ref pParams, ref ownerData);
            Assert.Equal(1, recsOut);
            string pStError;
            // EjecutarSQL, Generic and AS_Execute are not retried after the restart; they fail
            // instead.
            var error = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "select 2" }, out pDataOUT, out pStError));
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
            error = Assert.Throws<COMException>(() => generic.Generic(new object[] { "x" }, out pDataOUT));
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
            Assert.Throws<COMException>(() => execute.AS_Execute("p", "x", ref pParams, ref ownerData));
        }

        /// <summary>
        /// Drops the session's connection from inside the call when the stand-in prints the named
        /// operation, so the call has reached the server and then loses its connection.
        /// </summary>
        private class CaidaEnLaLlamada : StringWriter
        {
            /// <summary>
            /// Prefix of the server line that triggers the drop. It is cleared after one drop, so
            /// later lines pass through.
            /// </summary>
            public string Operacion;

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                // The server's Registrar writes from inside the operation, so
                // OperationContext.Current is that call's server-side context, and aborting its
                // channel cuts only that session's connection.
                if (Operacion != null && value.StartsWith(Operacion))
                {
                    Operacion = null;
                    OperationContext.Current.Channel.Abort();
                }
            }
        }

        [Fact]
        public void CaidaTrasLlegarAlServidorNoRepiteLasEscrituras()
        {
            KSlParsl sql = Conectar(), updates = Conectar();
            var salida = new CaidaEnLaLlamada { Operacion = "EjecutarSQL" };
            var consola = Console.Out;
            Console.SetOut(salida);
            try
            {
                object pDataOUT, ownerData = null;
                string pStError;
                // The connection drops after the server has printed the call, so a resend would
                // print a second EjecutarSQL line.
                var error = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "insert" }, out pDataOUT, out pStError));
                Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
                // Rearmed so that the drop now hits the other session's AS_ApplyUpdates.
                salida.Operacion = "AS_ApplyUpdates";
                int errorCount;
                error = Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("p", new byte[] { 1 }, 0, out errorCount, ref ownerData));
                Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
            }
            finally
            {
                Console.SetOut(consola);
            }
            var lineas = salida.ToString().Split('\n');
            // One line per operation shows that neither write was sent again. The login lines from
            // Conectar were written before the capture began.
            Assert.Single(lineas, linea => linea.StartsWith("EjecutarSQL"));
            Assert.Single(lineas, linea => linea.StartsWith("AS_ApplyUpdates"));
        }

        [Fact]
        public void TrasDisposeLasLlamadasSonCOMException()
        {
            var kSlParsl = Conectar();
            kSlParsl.Dispose();
            object pDataOUT;
            // Once disposed, a KSlParsl fails its calls with COMException.
            Assert.Throws<COMException>(() => kSlParsl.Generic(new object[] { "x" }, out pDataOUT));
        }
    }
}
