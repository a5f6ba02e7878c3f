// Los tests abren el stand-in en el mismo puerto: no corren en paralelo
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace KSlReclaBD.Tests
{
    using System;
    using System.Configuration;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KSlReclaWCF;
    using Xunit;

    // Cada test abre el stand-in en la direccion que trae KSlReclaBD.dll.config y usa KSlRecla
    // como lo usa un host COM
    public class KSlReclaTests : IDisposable
    {
        /// <summary>
        /// This is read once from the DLL's own config, under the same LOCAL.KSlReclaWCF key that
        /// the tests give Set_Appserver as a group and a key.
        /// </summary>
        static readonly string address = ConfigurationManager.OpenExeConfiguration(typeof(KSlRecla).Assembly.Location)
            .AppSettings.Settings["LOCAL.KSlReclaWCF"].Value;

        ServiceHost host = Servidor.Abrir(address);
        KSlRecla recla = new KSlRecla();
        object dataOut;
        string txtError;
        object ownerData;
        int n;

        public void Dispose()
        {
            recla.Dispose();
            host.Close();
        }

        private void Conectar()
        {
            recla.Set_Appserver("LOCAL", "KSlReclaWCF");
            Assert.Equal(2, recla.ProgramLogin(new object[] { "ana" }, out dataOut, out txtError));
        }

        private void Reabrir()
        {
            host.Close();
            host = Servidor.Abrir(address);
        }

        private object Registros(string proveedor, int count, string commandText, object parametros)
        {
            object result = recla.AS_GetRecords(proveedor, count, out n, 0, commandText, ref parametros, ref ownerData);
            // Whatever is passed in as Params, every call through this helper expects it to come
            // back as an empty string.
            Assert.Equal("", parametros);
            return result;
        }

        [Fact]
        public void ConectaYHaceLogin()
        {
            Conectar();
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Assert.Equal(1, recla.ProgramLogin(new object[] { "" }, out dataOut, out txtError));
            Assert.Equal("Usuario no valido", txtError);
        }

        [Fact]
        public void DatosMidas()
        {
            Conectar();
            Assert.Equal(DBNull.Value, recla.AS_ApplyUpdates("MIDAS", "a1\nb2\nc2", -1, out n, ref ownerData));
            Assert.Equal(0, n);
            // b2 is already stored, so it is the one rejected line.
            Assert.Equal("b2", recla.AS_ApplyUpdates("MIDAS", "b2", -1, out n, ref ownerData));
            Assert.Equal(1, n);

            // The text "2" matches b2 and c2, which come back in insertion order.
            Assert.Equal("b2\nc2", Registros("MIDAS", -1, "2", DBNull.Value));
            Assert.Equal(2, n);
            // The Params filter "2" matches b2 and c2, and a Count of 1 keeps only the first
            // match.
            Assert.Equal("b2", Registros("MIDAS", 1, "", new object[] { "2" }));
            Assert.Equal(1, n);

            Assert.Contains("MIDAS", ((string)recla.AS_GetProviderNames()).Split(';'));
            // AS_GetParams returns the record count, and AS_RowRequest returns the position in a1,
            // b2, c2, which is 2 for c2.
            Assert.Equal(3, recla.AS_GetParams("MIDAS", ref ownerData));
            Assert.Equal(2, recla.AS_RowRequest("MIDAS", "c2", 0, ref ownerData));
            // Only values that are stored come back, so zz is dropped. With DBNull.Value as Data
            // the result is expected to be empty.
            Assert.Equal("a1", recla.AS_DataRequest("MIDAS", new object[] { "a1", "zz" }));
            Assert.Equal("", recla.AS_DataRequest("MIDAS", DBNull.Value));

            object parametros = null;
            // Execute removes b2 and c2 because both contain "2", and it puts the count of 2 in
            // Params, which leaves only a1.
            recla.AS_Execute("MIDAS", "2", ref parametros, ref ownerData);
            Assert.Equal(2, parametros);
            Assert.Equal("a1", Registros("MIDAS", -1, "", DBNull.Value));
        }

        [Fact]
        public void LlamadasDelServicio()
        {
            Conectar();
            // Generic reverses the array and turns each item into a string, so {"a", 1} becomes
            // {"1", "a"}, and it returns the length.
            Assert.Equal(2, recla.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "1", "a" }, dataOut);
            Assert.Equal(1, recla.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            // The server reads its clock separately, so the check allows a one-minute window on
            // either side.
            Assert.InRange(recla.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            recla.ActualizarSalidas("PRG01");
            Assert.Equal("PRG01", Registros("SALIDAS", -1, "PRG01", DBNull.Value));
            recla.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "x=1", "A", "ana", out dataOut);
            // Each program becomes type/user/program?params.
            Assert.Equal(new object[] { "A/ana/p1?x=1", "A/ana/p2?x=1" }, dataOut);
            Assert.Equal(2, recla.GenerarRMT(new object[] { "r1", "r2" }));
            Assert.Equal("r1\nr2", Registros("RMT", -1, "r", DBNull.Value));
            recla.AsignaEmpresa(new object[] { "E01" });
            // The stored entry is the logged-in user, then "=", then the first element.
            Assert.Equal("ana=E01", Registros("EMPRESAS", -1, "E01", DBNull.Value));

            Assert.Equal(1, recla.EjecutarSQL(new object[] { "select 1" }, out dataOut, out txtError));
            Assert.Equal(new object[] { "select 1" }, dataOut);
            // An empty statement gives code 0 and a message instead of a fault.
            Assert.Equal(0, recla.EjecutarSQL(new object[] { "" }, out dataOut, out txtError));
            Assert.Equal("Sentencia vacia", txtError);
        }

        [Fact]
        public void ErroresSonCOMException()
        {
            // Before Set_Appserver there is no channel, and the failure surfaces as a
            // COMException.
            Assert.Throws<COMException>(() => recla.BuscarFechaServidor());

            recla.Set_Appserver("LOCAL", "KSlReclaWCF");
            Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => recla.Generic(DBNull.Value, out dataOut)).Message);

            Assert.Equal(2, recla.ProgramLogin(new object[] { "ana" }, out dataOut, out txtError));
            Assert.Equal("Proveedor desconocido: NOEXISTE",
                Assert.Throws<COMException>(() => Registros("NOEXISTE", -1, "", DBNull.Value)).Message);
            // A plain string is given where an array is expected, and the message is expected to
            // begin with the InvalidCastException type name.
            Assert.StartsWith("System.InvalidCastException  ",
                Assert.Throws<COMException>(() => recla.EjecutarSQL("select 1", out dataOut, out txtError)).Message);
        }

        [Fact]
        public void ReconectaYRepiteElLogin()
        {
            Conectar();
            recla.AS_ApplyUpdates("RECON", "x1", -1, out n, ref ownerData);

            // After each reopen the new server session has no user. The calls are still expected
            // to succeed, and the x1 written before the restart is still in the static store.
            Reabrir();
            Assert.Equal("x1", Registros("RECON", -1, "", DBNull.Value));
            Reabrir();
            Assert.Equal(DBNull.Value, recla.AS_ApplyUpdates("RECON", "x2", -1, out n, ref ownerData));
            Reabrir();
            Assert.Equal(1, recla.EjecutarSQL(new object[] { "delete" }, out dataOut, out txtError));

            // On the fourth reopen the test expects a failure whose message contains this
            // inactivity text.
            Reabrir();
            Assert.Contains("El tiempo de inactividad ha sido superado",
                Assert.Throws<COMException>(() => recla.Generic(DBNull.Value, out dataOut)).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Conectar();
            recla.Dispose();
            // After Dispose, calls are expected to fail with a COMException.
            Assert.Throws<COMException>(() => recla.BuscarFechaServidor());
        }
    }
}
