/*
 * Runs the KBiEvalu client against an in-process KBiEvaluService host on a free loopback port,
 * with a new host and client for each test, and checks what each call returns or throws. Tests
 * that call more than ProgramLogin or BuscarFechaServidor log in first, because the server faults
 * on other calls in a session without a login. The server's Registro and Datos are static, so they
 * outlive each host and each test in the process.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiEvaluServer;
using Xunit;

namespace KBiEvaluBD.Tests
{
    public class KBiEvaluTests : IDisposable
    {
        readonly string puerto;
        ServiceHost host;
        readonly KBiEvalu servidor = new KBiEvalu();

        public KBiEvaluTests()
        {
            // Port 0 makes the OS pick a free port; the listener stops at once so the service host
            // can bind that port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = KBiEvaluService.Abrir(puerto);
            servidor.Set_Appserver("127.0.0.1", puerto);
        }

        public void Dispose()
        {
            servidor.Dispose();
            host.Abort();
        }

        int Login(string usuario, out object datos, out string error)
        {
            return servidor.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
        }

        void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("ana", out datos, out error));
        }

        static bool Registrado(string linea)
        {
            // Locks the same list that the server's Imprimir locks, since service calls add their
            // lines on other threads.
            lock (KBiEvaluService.Registro)
                return KBiEvaluService.Registro.Contains(linea);
        }

        [Fact]
        public void ProgramLoginAnswersWhatTheServerDecided()
        {
            object datos;
            string error;
            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("Usuario vacio", error);

            Assert.Equal(0, Login("ana", out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);

            host.Abort();
            Assert.Equal(1, Login("ana", out datos, out error));
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerDate()
        {
            var antes = DateTime.Now;
            var fecha = servidor.BuscarFechaServidor();
            // This call needs no login, because the server only logs it without checking the
            // session.
            Assert.InRange(fecha, antes.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void AppServerRelaysTheProvidersCalls()
        {
            Login();
            object owner = null, parametros = DBNull.Value;
            int errores, registros;
            // The server returns null, which the client is expected to hand back as DBNull.Value;
            // the delta is kept under the provider name for AS_GetRecords.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("dspAppServer", new byte[] { 7, 8 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal(new byte[] { 7, 8 }, servidor.AS_GetRecords("dspAppServer", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            // Only membership is checked, because the static Datos also holds providers stored by
            // other tests.
            Assert.Contains("dspAppServer", ((string)servidor.AS_GetProviderNames()).Split(','));

            object enviados = new byte[] { 5 };
            servidor.AS_Execute("dspAppServer", "UPDATE t", ref enviados, ref owner);
            // The server sets OwnerData to the command text and keeps the params under the
            // provider name for AS_GetParams.
            Assert.Equal("UPDATE t", owner);
            Assert.Equal(new byte[] { 5 }, servidor.AS_GetParams("dspAppServer", ref owner));

            Assert.Equal("fila", servidor.AS_RowRequest("dspAppServer", "fila", 0, ref owner));
            Assert.Equal("", servidor.AS_DataRequest("dspAppServer", DBNull.Value));
        }

        [Fact]
        public void KactusOperationsRelayTheirResults()
        {
            Login();
            object datos;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            Assert.Equal("", error);

            servidor.BuscarPathProgramaArreglo(new object[] { "KNmNomin", "KBiEvalu" }, "-p", "A", "ana", out datos);
            // Each entry is built as tipo/codigo/programa?params, so A, ana, KNmNomin and -p give
            // A/ana/KNmNomin?-p.
            Assert.Equal(new object[] { "A/ana/KNmNomin?-p", "A/ana/KBiEvalu?-p" }, datos);

            // The expected count 1 and echo { "" } mean that DBNull.Value input reaches the server
            // as one empty string.
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            Assert.Equal(3, servidor.GenerarRMT(new object[] { "a", "b", "c" }));

            // AsignaEmpresa must come first in the same session, because ActualizarSalidas logs
            // that session's empresa; the check reads Registro since ActualizarSalidas returns
            // nothing.
            servidor.AsignaEmpresa(new object[] { "E01" });
            servidor.ActualizarSalidas("KBiEvalu");
            Assert.True(Registrado("ActualizarSalidas: salida de KBiEvalu por ana en E01"));
        }

        [Fact]
        public void ReconnectsAndLogsInAgainAfterTheSessionDrops()
        {
            object datos;
            string error;
            Assert.Equal(0, Login("reconexion", out datos, out error));
            object owner = null, parametros = "";
            int errores, registros;
            servidor.AS_ApplyUpdates("dspReconexion", new byte[] { 1 }, 0, out errores, ref owner);

            host.Abort();
            // The new host starts sessions without a login, so EjecutarSQL succeeds only if the
            // client reconnects and runs ProgramLogin again.
            host = KBiEvaluService.Abrir(puerto);
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 2" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 2" }, datos);

            host.Abort();
            host = KBiEvaluService.Abrir(puerto);
            // The delta stored before both restarts is still in the static Datos.
            Assert.Equal(new byte[] { 1 }, servidor.AS_GetRecords("dspReconexion", -1, out registros, 0, "", ref parametros, ref owner));

            servidor.ActualizarSalidas("KBiEvalu");
            Assert.True(Registrado("ActualizarSalidas: salida de KBiEvalu por reconexion en "));

            Assert.Equal(1, Login("", out datos, out error));
            host.Abort();
            host = KBiEvaluService.Abrir(puerto);
            // After the failed empty login, the automatic login is refused, and the server's
            // ProgramLogin error text becomes the COMException message.
            var rechazo = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "SELECT 3" }, out datos, out error));
            Assert.Equal("Usuario vacio", rechazo.Message);
        }

        [Fact]
        public void ServerFaultsReachTheCallerAsComExceptions()
        {
            object datos;
            // Without a login, the server's Llamada throws a FaultException, which the client is
            // expected to raise as a COMException with the same message.
            var antes = Assert.Throws<COMException>(() => servidor.Generic(new object[] { "x" }, out datos));
            Assert.Equal("Sesion sin ProgramLogin: Generic", antes.Message);

            Login();
            object owner = null, parametros = "";
            int registros;
            var sinDatos = Assert.Throws<COMException>(() => servidor.AS_GetRecords("dspVacio", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal("Proveedor sin datos: dspVacio", sinDatos.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            servidor.Dispose();
            // The fixture's Dispose then disposes servidor again, so this test also needs a second
            // Dispose not to throw.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
