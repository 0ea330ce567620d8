/*
 * Runs KSlConvb calls over net.tcp against a ServidorKactus host on port 8731 that accepts user
 * "usuario" with key "clave". Each test checks return codes and out values, and uses the shared
 * Llamadas log to check what reached the server. xUnit creates a new instance for each test, so
 * the field initializer opens a host and Dispose closes it. Reiniciar replaces the host to drop
 * the client's session and can change the accepted key.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSlConvbServer;
using Xunit;

namespace KSlConvbBD.Tests
{
    /// <summary>
    /// KSlConvb como lo usa el cliente COM, contra el servidor stand-in
    /// </summary>
    public class KSlConvbTests : IDisposable
    {
        /// <summary>
        /// Kept as text because Set_Appserver takes the port as a string, and parsed wherever the
        /// host needs the number.
        /// </summary>
        private const string Puerto = "8731";

        /// <summary>
        /// Matches EjecutarSQL, LocalQuery and ExecStoredProc so one Theory can bind each by name.
        /// Binding only succeeds while those methods take object, out object and out string.
        /// </summary>
        private delegate int Sentencia(object pDataIn, out object pDataOut, out string pStError);

        // Un servidor por prueba: el listener net.tcp de Mono falla si una conexion llega mientras cierra la sesion anterior
        private ServiceHost servidor = ServidorKactus.Iniciar(Int32.Parse(Puerto), "usuario", "clave");

        /// <summary>
        /// The old host must close before the new one opens because both listen on the same port.
        /// Iniciar overwrites the static user and key, so later logins are checked against
        /// pStClave.
        /// </summary>
        private void Reiniciar(string pStClave)
        {
            this.servidor.Close();
            this.servidor = ServidorKactus.Iniciar(Int32.Parse(Puerto), "usuario", pStClave);
        }

        /// <summary>
        /// Frees the port so the next test's host can open it.
        /// </summary>
        public void Dispose()
        {
            this.servidor.Close();
        }

        /// <summary>
        /// The caller owns the returned client and disposes it. A nonzero login code fails the test
        /// here.
        /// </summary>
        private static KSlConvb Conectar()
        {
            KSlConvb kslConvb = new KSlConvb();
            kslConvb.Set_Appserver("localhost", Puerto);
            object datos;
            string txtError;
            Assert.Equal(0, kslConvb.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out txtError));
            return kslConvb;
        }

        /// <summary>
        /// Llamadas is static and shared across hosts and tests, so it also holds lines from
        /// earlier tests. This only asks whether the exact line is anywhere in it, and it locks the
        /// same object Registrar locks while adding.
        /// </summary>
        private static bool Recibio(string pStLinea)
        {
            lock (ServidorKactus.Llamadas)
            {
                return ServidorKactus.Llamadas.Contains(pStLinea);
            }
        }

        [Fact]
        public void SetAppserverYProgramLoginAbrenLaSesion()
        {
            using (KSlConvb kslConvb = new KSlConvb())
            {
                kslConvb.Set_Appserver("localhost", Puerto);
                object datos;
                string txtError;
                Assert.Equal(0, kslConvb.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out txtError));
                Assert.Equal(new object[] { "usuario" }, datos);
                Assert.Equal("", txtError);
            }
        }

        [Fact]
        public void ProgramLoginConClaveErradaDevuelveUnoYElTextoDelServidor()
        {
            using (KSlConvb kslConvb = new KSlConvb())
            {
                kslConvb.Set_Appserver("localhost", Puerto);
                object datos;
                string txtError;
                Assert.Equal(1, kslConvb.ProgramLogin(new object[] { "usuario", "otra" }, out datos, out txtError));
                Assert.Equal("Usuario o clave incorrectos", txtError);

                // With no host listening, the test expects login to report the failure as code 1
                // with a nonempty text rather than throw.
                this.servidor.Close();
                Assert.Equal(1, kslConvb.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out txtError));
                Assert.NotEqual("", txtError);
            }
        }

        [Fact]
        public void LeeLosDatosDelProveedor()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                int errores, registros;
                object owner = null;
                kslConvb.AS_ApplyUpdates("clientes", "fila1", 0, out errores, ref owner);

                object prms = DBNull.Value;
                // "fila1" is what AS_ApplyUpdates stored for this session, and 5 is Count echoed
                // back. The expected log line shows the null CommandText arriving as an empty
                // string, since Registrar would print "null" for null. The DBNull params arrive as
                // an array that joins to "", and prms comes back "".
                Assert.Equal("fila1", kslConvb.AS_GetRecords("clientes", 5, out registros, 0, null, ref prms, ref owner));
                Assert.Equal(5, registros);
                Assert.Equal("", prms);
                Assert.True(Recibio("AS_GetRecords(clientes, 5, 0, , )"));

                prms = "p1";
                // "p1" arrives as the single parameter, but prms still comes back as "".
                kslConvb.AS_GetRecords("clientes", 1, out registros, 0, "select", ref prms, ref owner);
                Assert.Equal("", prms);
                Assert.True(Recibio("AS_GetRecords(clientes, 1, 0, select, p1)"));

                // The provider list joins only this session's keys, and just "clientes" was
                // stored. AS_GetParams echoes the name.
                Assert.Equal("clientes", kslConvb.AS_GetProviderNames());
                Assert.Equal("clientes", kslConvb.AS_GetParams("clientes", ref owner));
            }
        }

        [Fact]
        public void EscribeLosDatosDelProveedor()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                int errores;
                object owner = null;
                object prms = "p1";
                // The server returns null, so the test expects a null result to reach the caller
                // as DBNull.Value.
                Assert.Equal(DBNull.Value, kslConvb.AS_ApplyUpdates("pedidos", "delta", 0, out errores, ref owner));
                Assert.Equal(0, errores);
                kslConvb.AS_Execute("pedidos", "borrar", ref prms, ref owner);
                Assert.True(Recibio("AS_Execute(pedidos, borrar, p1)"));
                Assert.Equal("fila", kslConvb.AS_RowRequest("pedidos", "fila", 1, ref owner));
                // DBNull data reaches the server as values that join to "". The array {"a","b"}
                // joins to "a,b".
                Assert.Equal("", kslConvb.AS_DataRequest("pedidos", DBNull.Value));
                Assert.Equal("a,b", kslConvb.AS_DataRequest("pedidos", new object[] { "a", "b" }));
            }
        }

        [Fact]
        public void GenericConDBNullEnviaUnValorVacio()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                object datos;
                // The server returns the element count, so DBNull must arrive as one empty string:
                // length 1, echoed as {""}.
                Assert.Equal(1, kslConvb.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);
            }
        }

        [Fact]
        public void BuscarFechaServidorDevuelveLaFechaDelServidor()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                // The server returns its own DateTime.Now on the same machine, so a minute either
                // way allows for call time.
                Assert.InRange(kslConvb.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                kslConvb.ActualizarSalidas("NOM001");
                Assert.True(Recibio("ActualizarSalidas(NOM001)"));
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveUnaRutaPorPrograma()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                object datos;
                // The server builds each entry as name + ".exe " + params, for example "nomina" +
                // ".exe " + "-x" = "nomina.exe -x".
                kslConvb.BuscarPathProgramaArreglo(new object[] { "nomina", "rh" }, "-x", "A", "usuario", out datos);
                Assert.Equal(new object[] { "nomina.exe -x", "rh.exe -x" }, datos);
            }
        }

        [Fact]
        public void AsignaEmpresaLlegaAlServidor()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                kslConvb.AsignaEmpresa(new object[] { "01", "Empresa" });
                // No space after the comma, because Registrar receives the array already joined
                // with ",".
                Assert.True(Recibio("AsignaEmpresa(01,Empresa)"));
            }
        }

        [Fact]
        public void GenerarRMTDevuelveElResultadoDelServidor()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                // The server returns the number of elements sent: 2.
                Assert.Equal(2, kslConvb.GenerarRMT(new object[] { "01", "2026" }));
            }
        }

        [Theory]
        [InlineData("EjecutarSQL")]
        [InlineData("LocalQuery")]
        [InlineData("ExecStoredProc")]
        public void SentenciaDevuelveElCodigoYElTextoDelServidor(string pStMetodo)
        {
            using (KSlConvb kslConvb = Conectar())
            {
                Sentencia sentencia = (Sentencia)Delegate.CreateDelegate(typeof(Sentencia), kslConvb, pStMetodo);
                object datos;
                string txtError;
                // A nonempty first element is echoed back with code 0. An empty first element
                // gives 1 and "Sentencia vacia".
                Assert.Equal(0, sentencia(new object[] { "select 1" }, out datos, out txtError));
                Assert.Equal(new object[] { "select 1" }, datos);
                Assert.Equal(1, sentencia(new object[] { "" }, out datos, out txtError));
                Assert.Equal("Sentencia vacia", txtError);
            }
        }

        [Fact]
        public void ErrorDelServidorLlegaComoCOMException()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                int registros;
                object prms = DBNull.Value, owner = null;
                // "nadie" was never stored in this session, so the server throws a FaultException.
                // The test expects it as a COMException with the same message.
                COMException ex = Assert.Throws<COMException>(() => kslConvb.AS_GetRecords("nadie", 1, out registros, 0, "", ref prms, ref owner));
                Assert.Equal("Proveedor desconocido: nadie", ex.Message);
            }
        }

        [Fact]
        public void SesionPerdidaReingresaYRepiteLaLlamada()
        {
            using (KSlConvb kslConvb = Conectar())
            {
                object datos;
                string txtError;
                // The restart drops the session. Counting Llamadas first limits the search to new
                // lines, where the test expects the client to log in again as "usuario" and repeat
                // EjecutarSQL successfully.
                this.Reiniciar("clave");
                int llamadas = ServidorKactus.Llamadas.Count;
                Assert.Equal(0, kslConvb.EjecutarSQL(new object[] { "select 1" }, out datos, out txtError));
                Assert.Equal(new object[] { "select 1" }, datos);
                Assert.Contains("ProgramLogin(usuario)", ServidorKactus.Llamadas.Skip(llamadas));

                // With the key now "otra", the repeated login fails. The test expects its error
                // text as the COMException message.
                this.Reiniciar("otra");
                COMException ex = Assert.Throws<COMException>(() => kslConvb.EjecutarSQL(new object[] { "select 1" }, out datos, out txtError));
                Assert.Equal("Usuario o clave incorrectos", ex.Message);

                this.Reiniciar("clave");
                // The key is right again, yet the test expects this call to throw after the failed
                // relogin.
                Assert.Throws<COMException>(() => kslConvb.Generic(new object[] { "a" }, out datos));
            }
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            // Not wrapped in using, because Dispose is what is tested. Any call afterwards is
            // expected to throw COMException.
            KSlConvb kslConvb = Conectar();
            kslConvb.Dispose();
            object datos;
            Assert.Throws<COMException>(() => kslConvb.Generic(new object[] { "a" }, out datos));
        }
    }
}
