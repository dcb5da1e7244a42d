using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmIcftoBD;
using KNmIcftoWCF;
using Xunit;

namespace KNmIcftoServicio.Tests
{
    public class LoginTests : IDisposable
    {
        readonly int puerto = PuertoLibre();
        readonly ServiceHost host;

        public LoginTests()
        {
            host = ServidorKNmIcfto.Abrir(puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }

        static int PuertoLibre()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        KNmIcfto Conectar()
        {
            KNmIcfto servidor = new KNmIcfto();
            servidor.Set_Appserver("127.0.0.1:" + puerto, "KNmIcftoWCF");
            return servidor;
        }

        [Fact]
        public void LoginDevuelveUsuarioYLoginRechazadoDejaLaSesionSinAcceso()
        {
            using (KNmIcfto servidor = Conectar())
            {
                object salida;
                string error;
                Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                Assert.Equal(new object[] { "ana" }, (object[])salida);
            }
            using (KNmIcfto servidor = Conectar())
            {
                object salida;
                string error;
                Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
                Assert.Equal("Usuario o clave vacíos", error);
                COMException ex = Assert.Throws<COMException>(() => servidor.BuscarPathProgramaArreglo(new object[] { "NM" }, "", "U", "ana", out salida));
                Assert.Contains("ProgramLogin", ex.Message);
            }
        }
    }
}
