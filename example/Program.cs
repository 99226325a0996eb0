// A short client doing what the desktop client does through KGnWebSe.
// Usage: mono Example.exe host port user password
using System;
using System.Linq;
using KGnWebSeBD;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var server = new KGnWebSe())
            {
                // The usage line gives host and port as the first two arguments, passed on as
                // strings.
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // The credentials are sent as one object array. Any non-zero result ends the
                // program, with error giving the reason.
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login != 0)
                {
                    return;
                }
                // The company set here is what ActualizarSalidas later records along with the
                // program code and user.
                server.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("AsignaEmpresa: 01");
                // IF NOT EXISTS lets the program run again, but the two inserts add their rows on
                // every run: two runs leave four rows.
                Sql(server, "CREATE TABLE IF NOT EXISTS CIUDADES (CODIGO, NOMBRE)");
                Sql(server, "INSERT INTO CIUDADES VALUES (@p1, @p2)", 11, "Bogota");
                Sql(server, "INSERT INTO CIUDADES VALUES (@p1, @p2)", 5, "Medellin");
                int count;
                object parameters = DBNull.Value, owner = null;
                // Count -1 and an empty CommandText read all of CIUDADES. Each row comes back as
                // an object[], which the cast and the loop rely on.
                var rows = (object[])server.AS_GetRecords("CIUDADES", -1, out count, 0, "", ref parameters, ref owner);
                Console.WriteLine("AS_GetRecords: " + count + " rows");
                foreach (object[] row in rows)
                {
                    Console.WriteLine("  " + string.Join(", ", row));
                }
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                server.ActualizarSalidas("EJEMPLO");
                Console.WriteLine("ActualizarSalidas: EJEMPLO");
            }
        }

        static void Sql(KGnWebSe server, string sql, params object[] values)
        {
            object dataOut;
            string error;
            // The statement goes first and the values after it, bound by position: ("INSERT ...",
            // 11, "Bogota") sends { sql, 11, "Bogota" } for @p1 and @p2.
            int result = server.EjecutarSQL(new object[] { sql }.Concat(values).ToArray(), out dataOut, out error);
            // The result is only printed, never checked.
            Console.WriteLine("EjecutarSQL: " + result + " " + error);
        }
    }
}
