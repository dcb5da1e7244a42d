/*
 * Runs the KNmIcftoWCF server in-process on a free loopback port and drives it through the
 * KNmIcfto client, checking results and the COMException messages that server faults turn into.
 * xUnit creates a new instance for each test, so each test gets a fresh host, though the server's
 * static provider dictionary outlives it within the process. Conectar opens a client, optionally
 * logged in, and Reiniciar restarts the host on the same port to break live sessions for the
 * reconnection tests.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmIcftoBD;
using KNmIcftoWCF;
using Xunit;

namespace KNmIcftoServicio.Tests
{
    public class KNmIcftoTests : IDisposable
    {
        /// <summary>
        /// Port 0 makes the system pick a free port; the listener stops at once so the host can
        /// bind that same number.
        /// </summary>
        readonly int puerto = PuertoLibre();
        ServiceHost host;

        public KNmIcftoTests()
        {
            host = ServidorKNmIcfto.Abrir(puerto);
        }

        public void Dispose()
        {
            // Abort ends the host without waiting for open client sessions to finish.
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

        /// <summary>
        /// Without clave the client is only pointed at the endpoint; with one it logs in as ana and
        /// ignores the result.
        /// </summary>
        KNmIcfto Conectar(string clave = null)
        {
            KNmIcfto servidor = new KNmIcfto();
            servidor.Set_Appserver("127.0.0.1:" + puerto, "KNmIcftoWCF");
            object salida;
            if (clave != null) { servidor.ProgramLogin(new object[] { "ana", clave }, out salida, out _); }
            return servidor;
        }

        /// <summary>
        /// Assert.Throws requires exactly COMException, not a subclass; the message is returned so
        /// tests can match the server's text.
        /// </summary>
        static string Error(Action llamada)
        {
            return Assert.Throws<COMException>(llamada).Message;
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
                // The rejected login leaves the session without access, so the server's fault,
                // which names ProgramLogin, must surface as the COMException message.
                Assert.Contains("ProgramLogin", Error(() => servidor.BuscarPathProgramaArreglo(new object[] { "NM" }, "", "U", "ana", out salida)));
            }
        }

        [Fact]
        public void DatosDelProveedorSeEscribenYSeLeen()
        {
            using (KNmIcfto servidor = Conectar("clave"))
            {
                object owner = null, parametros = new object[] { "p" };
                int errores, registros;
                // The server returns null here; the client is expected to give back DBNull.Value
                // instead.
                Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("1;Ana\n2;Luis\n"), 0, out errores, ref owner));
                Assert.Equal(0, errores);
                // Count -1 is not positive, so the server takes every record; splitting the sent
                // text on newlines with empty entries dropped gives 1;Ana and 2;Luis, which are
                // joined back without the trailing newline.
                object paquete = servidor.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref owner);
                Assert.Equal(2, registros);
                Assert.Equal("1;Ana\n2;Luis", Encoding.UTF8.GetString((byte[])paquete));
                Assert.Equal("", parametros);
                // Only Contains is checked, because the static dictionary may already hold
                // providers that other tests in the process wrote.
                Assert.Contains("EMPLEADOS", ((string)servidor.AS_GetProviderNames()).Split(','));
                parametros = DBNull.Value;
                Assert.Equal("Proveedor desconocido: NOMINAS", Error(() => servidor.AS_GetRecords("NOMINAS", -1, out registros, 0, "", ref parametros, ref owner)));
            }
        }

        [Fact]
        public void OtrasLlamadasMidasRespondenDeLoEnviado()
        {
            using (KNmIcfto servidor = Conectar("clave"))
            {
                object owner = "x", parametros = null;
                // OwnerData x becomes CARGOS:x here; the row request after it ignores OwnerData,
                // so its answer omits that value.
                Assert.Equal("CARGOS", servidor.AS_GetParams("CARGOS", ref owner));
                Assert.Equal("CARGOS:x", owner);
                Assert.Equal("CARGOS:fila:3", servidor.AS_RowRequest("CARGOS", "fila", 3, ref owner));
                Assert.Equal("CARGOS:2:a,b", servidor.AS_DataRequest("CARGOS", new object[] { "a", "b" }));
                // DBNull.Value is expected to reach the server as a one-item array whose item
                // prints empty, giving a count of 1 and nothing after the last colon.
                Assert.Equal("CARGOS:1:", servidor.AS_DataRequest("CARGOS", DBNull.Value));
                servidor.AS_Execute("CARGOS", "DELETE", ref parametros, ref owner);
                Assert.Equal("CARGOS:DELETE", parametros);
            }
        }

        [Fact]
        public void GenericRespondeDePDataIN()
        {
            using (KNmIcfto servidor = Conectar("clave"))
            {
                object salida;
                Assert.Equal(2, servidor.Generic(new object[] { "a", "b" }, out salida));
                Assert.Equal(new object[] { "b", "a" }, (object[])salida);
                Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "" }, (object[])salida);
            }
        }

        [Fact]
        public void BuscarFechaServidorDaElRelojDelServidor()
        {
            // No login is needed, since the server answers this call without checking the session.
            using (KNmIcfto servidor = Conectar())
            {
                DateTime antes = DateTime.Now;
                Assert.InRange(servidor.BuscarFechaServidor(), antes.AddSeconds(-1), DateTime.Now.AddSeconds(1));
            }
        }

        [Fact]
        public void ProgramasDevuelvenRutasYActualizarSalidasLlegaAlServidor()
        {
            using (KNmIcfto servidor = Conectar())
            {
                object salida;
                Assert.Contains("ProgramLogin", Error(() => servidor.ActualizarSalidas("NM001")));
                servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out _);
                servidor.ActualizarSalidas("NM001");
                servidor.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "U", "ana", out salida);
                Assert.Equal(new object[] { "U/ana/NM001 -p", "U/ana/NM002 -p" }, (object[])salida);
            }
        }

        [Fact]
        public void AsignaEmpresaLlegaAlServidorYGenerarRMTRespondeDePDataIN()
        {
            using (KNmIcfto servidor = Conectar())
            {
                object salida;
                Assert.Contains("ProgramLogin", Error(() => servidor.AsignaEmpresa(new object[] { "01" })));
                servidor.ProgramLogin(new object[] { "ana", "clave" }, out salida, out _);
                servidor.AsignaEmpresa(new object[] { "01" });
                Assert.Equal(3, servidor.GenerarRMT(new object[] { "01", "2026", "12" }));
            }
        }

        [Fact]
        public void EjecutarSQLDevuelveSalidaOError()
        {
            using (KNmIcfto servidor = Conectar("clave"))
            {
                object salida;
                string error;
                Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Equal(new object[] { "Ejecutada: SELECT 1" }, (object[])salida);
                Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out salida, out error));
                Assert.Equal("Sentencia SQL vacía", error);
            }
        }

        /// <summary>
        /// Closing the host ends every session, and with it the per-session server object that
        /// holds the login flag, since the service uses WCF's default instancing; reopening on the
        /// same port lets the existing client reach the new host.
        /// </summary>
        void Reiniciar()
        {
            host.Close();
            host = ServidorKNmIcfto.Abrir(puerto);
        }

        [Fact]
        public void ReconectaYVuelveAIngresarConElPrimerLogin()
        {
            using (KNmIcfto servidor = Conectar("clave"))
            {
                object owner = null, parametros = "", salida;
                int errores, registros;
                string error;
                Reiniciar();
                // The first call on the broken channel fails with the inactivity message, and the
                // repeat succeeds with no ProgramLogin here, so the client must reconnect and log
                // in again.
                Assert.Contains("El tiempo de inactividad", Error(() => servidor.AS_ApplyUpdates("RECONEXION", Encoding.UTF8.GetBytes("r1"), 0, out errores, ref owner)));
                Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("RECONEXION", Encoding.UTF8.GetBytes("r1"), 0, out errores, ref owner));
                Reiniciar();
                // Count 0 sets no limit; a single record shows that the failed attempt above
                // stored nothing and the retry stored r1 exactly once.
                servidor.AS_GetRecords("RECONEXION", 0, out registros, 0, "", ref parametros, ref owner);
                Assert.Equal(1, registros);
                Reiniciar();
                Assert.Contains("El tiempo de inactividad", Error(() => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)));
                Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            }
        }

        [Fact]
        public void ReconexionRechazadaYLlamadaSinReconexionDanCOMException()
        {
            using (KNmIcfto servidor = Conectar("clave"))
            {
                object salida;
                string error;
                // This rejected login returns 1 but leaves the server session logged in, because
                // the server never resets its login flag.
                servidor.ProgramLogin(new object[] { "ana", "" }, out salida, out error);
                Reiniciar();
                // After the restart the call fails with the rejection's text, so the test expects
                // the re-login to send these rejected credentials.
                Assert.Equal("Usuario o clave vacíos", Error(() => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)));
                Reiniciar();
                Assert.Contains("El tiempo de inactividad ha sido superado", Error(() => servidor.Generic(new object[] { "a" }, out salida)));
            }
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            KNmIcfto servidor = Conectar("clave");
            servidor.Dispose();
            object salida;
            // Any call after Dispose is expected to throw COMException.
            Error(() => servidor.Generic(new object[] { "a" }, out salida));
        }
    }
}
