// SqlServerStandIn: a stand-in for SQL Server, for this project only (SQL Server cannot be had here).
// It speaks enough TDS 7.4 (MS-TDS) for Mono's System.Data.SqlClient: prelogin without encryption,
// login, SQL batches, RPC sp_executesql with parameters, the SET FMTONLY / NO_BROWSETABLE reads of
// SqlCommandBuilder and SqlBulkCopy, "insert bulk" with its BulkLoadBCP packet, result sets, row
// counts and errors. Every statement is rewritten where SQLite lacks the T-SQL the project sends and
// run on one SQLite file through Mono.Data.Sqlite; FOR XML AUTO is answered from the stored rows.
// On start it runs the schema script Gallalin.NFC.Service.Int/GallalinNFC.sql (same rewriting) when
// the file has no NFRecords table.
//
// Run (after `dotnet build NetflowCollector.slnx`, from the repository root):
//   mono stubs/SqlServer/bin/Debug/SqlServerStandIn.exe --port 1433 --db /tmp/GallalinNFC.db
//   --port N     1433 (listens on 127.0.0.1 only)
//   --db FILE    GallalinNFC.db in the current directory
// Connection string for clients: "Data Source=127.0.0.1,1433;Initial Catalog=GallalinNFC;User ID=sa;Password=x"
// (any user and password are accepted).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static string Setting(string[] args, string name, string def)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--" + name) return args[i + 1];
            return def;
        }

        static int Main(string[] args)
        {
            int port = int.Parse(Setting(args, "port", "1433"));
            string db = Path.GetFullPath(Setting(args, "db", "GallalinNFC.db"));
            string schema = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "Gallalin.NFC.Service.Int", "GallalinNFC.sql"));

            Engine.RegisterFunctions();
            var conn = new SqliteConnection("Data Source=" + db + ";Version=3;");
            conn.Open();
            var engine = new Engine(conn);
            if (!engine.HasTable("NFRecords"))
            {
                try
                {
                    engine.RunScript(File.ReadAllText(schema));
                    Console.WriteLine("schema created from " + schema);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("schema script " + schema + " failed: " + ex.Message);
                    return 1;
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", database " + db);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var t = new Thread(() => new Session(client, engine).Run()) { IsBackground = true };
                t.Start();
            }
        }
    }
}
