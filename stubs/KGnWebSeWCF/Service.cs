// Stand-in for the application server, which is not to be had here: the service behind
// ServiceReference.IKGnWebSeWCF, one instance a session, over one SQLite in-memory database that
// all sessions share. It answers from what it is given and what the database holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KGnWebSeBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KGnWebSeWCF
{
    // Mono sends a FaultException on only with its exception detail included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Service : IKGnWebSeWCF
    {
        static readonly SqliteConnection db = OpenDatabase();
        object user, company;

        static SqliteConnection OpenDatabase()
        {
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            new SqliteCommand("CREATE TABLE SALIDAS (COD_PROG, USUARIO, EMPRESA); CREATE TABLE PROGRAMAS (COD_PROG, PATH)", connection).ExecuteNonQuery();
            return connection;
        }

        /// <summary>
        /// Runs sql with the values bound as @p1, @p2, ... and gives back the rows it reads, each an object[].
        /// </summary>
        static object[] Run(string sql, params object[] values)
        {
            lock (db)
            {
                using (var command = new SqliteCommand(sql, db))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                    }
                    var rows = new List<object>();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                    }
                    return rows.ToArray();
                }
            }
        }

        static object[] Column(object[] rows, int index)
        {
            return rows.Select(row => ((object[])row)[index]).ToArray();
        }

        void LoggedIn()
        {
            if (user == null)
            {
                throw new FaultException("La sesion no ha ingresado con ProgramLogin");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (Convert.ToString(pDataIN[0]) == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = pDataIN[0];
            pDataOUT = new[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            var errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                try
                {
                    Run("INSERT INTO \"" + ProviderName + "\" VALUES (" + string.Join(", ", row.Select((value, i) => "@p" + (i + 1))) + ")", row);
                }
                catch (SqliteException ex)
                {
                    errors.Add(ex.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn();
            var rows = CommandText != "" ? Run(CommandText, Params) : Run("SELECT * FROM \"" + ProviderName + "\"");
            if (Count >= 0)
            {
                rows = rows.Take(Count).ToArray();
            }
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            return Column(Run("SELECT name FROM sqlite_master WHERE type = 'table'"), 0);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            return Column(Run("PRAGMA table_info(\"" + ProviderName + "\")"), 1);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            var key = ((object[])AS_GetParams(ProviderName, ref OwnerData))[0];
            return Run("SELECT * FROM \"" + ProviderName + "\" WHERE \"" + key + "\" = @p1", ((object[])Row)[0]);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn();
            Run(CommandText, Params as object[] ?? new[] { Params });
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            Run("INSERT INTO SALIDAS VALUES (@p1, @p2, @p3)", pStCodProg, user, company);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.SelectMany(code => Run("SELECT COD_PROG, PATH FROM PROGRAMAS WHERE COD_PROG = @p1", code)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = null;
            pStError = null;
            try
            {
                pDataOUT = Run((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public int ProbarConexion(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = null;
            pStError = null;
            try
            {
                using (var connection = new SqliteConnection((string)pDataIn[0]))
                {
                    connection.Open();
                }
                return 0;
            }
            catch (Exception ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
