using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KSlParslBD.AppServer;

namespace KSlParslBD.Tests
{
    /// <summary>
    /// Hosts the application server stand-in on a free loopback port for the test run.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Puerto;
        private ServiceHost host;

        public Servidor()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            host = AppServerService.Iniciar(int.Parse(Puerto));
        }

        /// <summary>
        /// Stops the server, dropping every open session.
        /// </summary>
        public void Detener()
        {
            host.Abort();
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
