using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KGnWebSeBD.Tests
{
    public class KGnWebSeTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the port is already chosen when
        /// the constructor opens the host on it.
        /// </summary>
        readonly int port = FreePort();
        ServiceHost host;
        readonly KGnWebSe client = new KGnWebSe();
        /// <summary>
        /// Never assigned, so every call passes null by ref as its OwnerData.
        /// </summary>
        object owner;

        public KGnWebSeTests()
        {
            host = KGnWebSeWCF.Program.Open(port);
            client.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Aborts host rather than the constructor's original, so a host that a test reopened
            // is the one shut down.
            host.Abort();
        }

        static int FreePort()
        {
            // Port 0 lets the system pick an unused port; it is read back from LocalEndpoint, then
            // released so Open can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void Login()
        {
            object dataOut;
            string error;
            // Logs in as "ana", which later shows up as the user recorded in SALIDAS.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        object[] Sql(string sql, params object[] values)
        {
            object rows;
            string error;
            // The statement goes first and the values after it, bound as @p1, @p2, ... in order. A
            // non-zero result fails the test, so callers only see successful rows.
            Assert.Equal(0, client.EjecutarSQL(new object[] { sql }.Concat(values).ToArray(), out rows, out error));
            return (object[])rows;
        }

        /// <summary>
        /// Logs in and creates the table with the rows.
        /// </summary>
        void Table(string name, params object[][] rows)
        {
            // The columns have no declared type. Each row array is passed straight through as the
            // params values, so { 1, "uno" } binds @p1 = 1 and @p2 = "uno".
            Login();
            Sql("CREATE TABLE " + name + " (ID, NOMBRE)");
            foreach (var row in rows)
            {
                Sql("INSERT INTO " + name + " VALUES (@p1, @p2)", row);
            }
        }

        [Fact]
        public void ProgramLoginAcceptsUsersAndRefusesAnEmptyPassword()
        {
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // dataOut echoes the user name. A second login on the same client switches to "luis",
            // and an empty password gives 1 with the message.
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(0, client.ProgramLogin(new object[] { "luis", "otra" }, out dataOut, out error));
            Assert.Equal(new object[] { "luis" }, dataOut);
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
        }

        [Fact]
        public void EjecutarSQLRunsStatementsWithParametersAndReturnsRows()
        {
            Table("SQL1", new object[] { 1, "uno" }, new object[] { 2, "dos" });
            // SQLite gives integers back as Int64, hence 2L. Only ID 2 is greater than the bound
            // 1.
            Assert.Equal(new object[] { new object[] { 2L, "dos" } }, Sql("SELECT * FROM SQL1 WHERE ID > @p1", 1));
        }

        [Fact]
        public void AS_GetRecordsReturnsAtMostCountRows()
        {
            Table("REC1", new object[] { 1, "uno" }, new object[] { 2, "dos" }, new object[] { 3, "tres" });
            int recsOut;
            object parameters = DBNull.Value;
            // Count 2 over three rows keeps the first two, and recsOut reports 2.
            var rows = client.AS_GetRecords("REC1", 2, out recsOut, 0, "", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { 1L, "uno" }, new object[] { 2L, "dos" } }, rows);
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdatesInsertsRowsAndCountsFailures()
        {
            Table("UPD1");
            int errors;
            // With no failed rows the result reaches the caller as DBNull.Value, not null.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("UPD1", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // { 3 } has one value for a two-column table, so only that insert fails: errors is 1,
            // one message comes back, and the table ends with 2 + 1 = 3 rows.
            var failed = client.AS_ApplyUpdates("UPD1", new object[] { new object[] { 3 }, new object[] { 4, "cuatro" } }, 0, out errors, ref owner);
            Assert.Equal(1, errors);
            Assert.Single((object[])failed);
            Assert.Equal(3, Sql("SELECT * FROM UPD1").Length);
        }

        [Fact]
        public void AS_ExecuteRunsTheCommandWithItsParams()
        {
            Table("EXE1");
            object parameters = new object[] { 7, "siete" };
            client.AS_Execute("EXE1", "INSERT INTO EXE1 VALUES (@p1, @p2)", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { 7L, "siete" } }, Sql("SELECT * FROM EXE1"));
        }

        [Fact]
        public void ProviderNamesParamsAndRowRequestDescribeTheTables()
        {
            Table("ROW1", new object[] { 1, "uno" }, new object[] { 2, "dos" });
            // AS_GetProviderNames lists table names, AS_GetParams lists column names, and
            // AS_RowRequest matches Row[0] against the first column, so { 2 } finds the row with
            // ID 2.
            Assert.Contains("ROW1", (object[])client.AS_GetProviderNames());
            Assert.Equal(new object[] { "ID", "NOMBRE" }, client.AS_GetParams("ROW1", ref owner));
            Assert.Equal(new object[] { new object[] { 2L, "dos" } }, client.AS_RowRequest("ROW1", new object[] { 2 }, 0, ref owner));
        }

        [Fact]
        public void DataRequestAndGenericGiveBackTheirData()
        {
            Login();
            Assert.Equal(new object[] { 1, "a" }, client.AS_DataRequest("P", new object[] { 1, "a" }));
            object dataOut;
            Assert.Equal(0, client.Generic(new object[] { "b", 2 }, out dataOut));
            Assert.Equal(new object[] { "b", 2 }, dataOut);
        }

        [Fact]
        public void ActualizarSalidasRecordsTheProgramUserAndCompany()
        {
            Login();
            client.AsignaEmpresa(new object[] { "E01" });
            client.ActualizarSalidas("PRG1");
            Assert.Contains(new object[] { "PRG1", "ana", "E01" }, Sql("SELECT * FROM SALIDAS"));
        }

        [Fact]
        public void BuscarPathProgramaArregloFindsEachProgramsPath()
        {
            Login();
            Sql("INSERT INTO PROGRAMAS VALUES ('PA', '/a'), ('PB', '/b'), ('PC', '/c')");
            object paths;
            client.BuscarPathProgramaArreglo(new object[] { "PA", "PC" }, "", "", "ana", out paths);
            // Only the requested codes come back, each as a { code, path } pair in request order.
            Assert.Equal(new object[] { new object[] { "PA", "/a" }, new object[] { "PC", "/c" } }, paths);
        }

        [Fact]
        public void ServerDateRmtAndConnectionTest()
        {
            Login();
            // Allows a minute either side of the test machine's clock.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
            object dataOut;
            string error;
            Assert.Equal(0, client.ProbarConexion(new object[] { "Data Source=:memory:" }, out dataOut, out error));
        }

        [Fact]
        public void VariantsAreConvertedForTheContract()
        {
            Table("CNV1", new object[] { 1, "uno" });
            int recsOut;
            object parameters = DBNull.Value;
            // DBNull.Value parameters are bound as "" for @p1, and the ref argument comes back
            // holding "".
            Assert.Equal(new object[] { new object[] { "" } }, client.AS_GetRecords("", -1, out recsOut, 0, "SELECT @p1", ref parameters, ref owner));
            Assert.Equal("", parameters);
            parameters = 5;
            // A single scalar stands as the one parameter, so 5 binds @p1 and returns as 5L.
            Assert.Equal(new object[] { new object[] { 5L } }, client.AS_GetRecords("", -1, out recsOut, 0, "SELECT @p1", ref parameters, ref owner));
            // A null CommandText is treated like "", so the whole CNV1 table is read.
            Assert.Equal(new object[] { new object[] { 1L, "uno" } }, client.AS_GetRecords("CNV1", -1, out recsOut, 0, null, ref parameters, ref owner));
            // DBNull.Value data comes back as a one-element array holding "".
            Assert.Equal(new object[] { "" }, client.AS_DataRequest("P", DBNull.Value));
            object dataOut;
            client.Generic(DBNull.Value, out dataOut);
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void ServiceFaultsReachTheCallerWithTheirMessage()
        {
            object dataOut;
            // Calling before any login makes the service fault, and the fault reaches the caller
            // as a COMException carrying the service's message.
            var ex = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
            Assert.Equal("La sesion no ha ingresado con ProgramLogin", ex.Message);
        }

        [Fact]
        public void ADroppedConnectionIsReopenedWhereTheCodeRetries()
        {
            Login();
            // Aborting and reopening the host breaks the client's session. AS_GetRecords still
            // returns its row, while Generic after the next restart fails with the inactivity
            // message, so only some calls are retried.
            host.Abort();
            host = KGnWebSeWCF.Program.Open(port);
            int recsOut;
            object parameters = DBNull.Value;
            Assert.Equal(new object[] { new object[] { 1L } }, client.AS_GetRecords("", -1, out recsOut, 0, "SELECT 1", ref parameters, ref owner));
            host.Abort();
            host = KGnWebSeWCF.Program.Open(port);
            object dataOut;
            var ex = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        }

        /// <summary>
        /// Gives the call less time than the server takes.
        /// </summary>
        void TimesOut(Action call)
        {
            // Reaches the client's private channel through reflection by the field name "com".
            // Renaming that field breaks this helper. The 0.2 s OperationTimeout also stays in
            // force for the rest of the test.
            var channel = (IContextChannel)typeof(KGnWebSe).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            channel.OperationTimeout = TimeSpan.FromSeconds(0.2);
            var ex = Assert.Throws<COMException>(call);
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
        }

        [Fact]
        public void ACallThatChangesDataIsNotSentAgainAfterATimeout()
        {
            Table("SLOW1");
            // N holds 1 to 300. The trigger cross-joins N three times, 300 × 300 × 300 =
            // 27,000,000 rows per insert, so each insert outlasts the 0.2 s timeout.
            Sql("CREATE TABLE N AS WITH RECURSIVE C(X) AS (SELECT 1 UNION ALL SELECT X + 1 FROM C WHERE X < 300) SELECT X FROM C");
            Sql("CREATE TRIGGER SLOW1_INS AFTER INSERT ON SLOW1 BEGIN SELECT sum(A.X * B.X + C.X) FROM N A, N B, N C; END");
            int errors;
            TimesOut(() => client.AS_ApplyUpdates("SLOW1", new object[] { new object[] { 1, "uno" } }, 0, out errors, ref owner));
            object rows;
            string error;
            TimesOut(() => client.EjecutarSQL(new object[] { "INSERT INTO SLOW1 VALUES (2, 'dos')" }, out rows, out error));
            // Both timed-out inserts still completed on the server exactly once, giving a count of
            // 2. A resend after either timeout would make it higher.
            Assert.Equal(new object[] { new object[] { 2L } }, Sql("SELECT count(*) FROM SLOW1"));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            client.Dispose();
            // Once the client is disposed, further calls throw COMException.
            Assert.Throws<COMException>(() => client.GenerarRMT(new object[] { 1 }));
        }
    }
}
