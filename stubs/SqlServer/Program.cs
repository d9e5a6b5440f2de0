// SqlServerStandIn: a stand-in for SQL Server, for this project only (SQL Server cannot be had here).
// It speaks enough TDS 7.4 (MS-TDS) for Mono's System.Data.SqlClient: prelogin without encryption,
// login, SQL batches, RPC sp_executesql with parameters, the SET FMTONLY / NO_BROWSETABLE reads of
// SqlCommandBuilder and SqlBulkCopy, "insert bulk" with its BulkLoadBCP packet, result sets, row
// counts and errors. Every statement is rewritten where SQLite lacks the T-SQL the project sends and
// run on one SQLite file through Mono.Data.Sqlite; FOR XML RAW/AUTO is answered from the stored rows.
// On start it runs the schema script 008_GallalinNFCServiceInt/GallalinNFC.sql (same rewriting) when
// the file has no NFRecords table.
//
// Run (after `dotnet build NetflowCollector.slnx`, from the repository root):
//   mono stubs/SqlServer/bin/Debug/SqlServerStandIn.exe --port 1433 --db /tmp/GallalinNFC.db
// Settings (argument, else environment variable, else default):
//   --port N        SQLSTANDIN_PORT    1433 (listens on 127.0.0.1 only)
//   --db FILE       SQLSTANDIN_DB      GallalinNFC.db in the current directory
//   --schema FILE   SQLSTANDIN_SCHEMA  the repository's 008_GallalinNFCServiceInt/GallalinNFC.sql
//   --trace                            prints each request's kind and text to stderr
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
        public static bool Trace;

        static string Setting(string[] args, string name, string env, string def)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--" + name) return args[i + 1];
            string v = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(v) ? def : v;
        }

        static int Main(string[] args)
        {
            Trace = Array.IndexOf(args, "--trace") >= 0;
            int port = int.Parse(Setting(args, "port", "SQLSTANDIN_PORT", "1433"));
            string db = Path.GetFullPath(Setting(args, "db", "SQLSTANDIN_DB", "GallalinNFC.db"));
            string repoScript = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "..", "..", "..", "..", "008_GallalinNFCServiceInt", "GallalinNFC.sql");
            string schema = Path.GetFullPath(Setting(args, "schema", "SQLSTANDIN_SCHEMA", repoScript));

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
