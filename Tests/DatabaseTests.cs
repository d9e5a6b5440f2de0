/*
 * Integration tests that drive a running service through its two message channels and then check
 * the SQL Server database directly. Each test opens a ServiceHost and gets a client. Most tests
 * then point the main database at MainDB through UseMainDB before sending flows. Scalar and inline
 * SqlCommands seed or read the NFRecords table outside the service. Tests that share NFRecords
 * first delete their own device IDs, so rows left by earlier runs don't skew the counts. The
 * sensor test starts its own database process on a free port, so it can kill that process without
 * touching the shared database.
 */
using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using Xunit;
using static NFC.Tests.ServiceHost;
using M = Gallalin.NFC.Types.GallalinNFCmsgs;
using D = Gallalin.PRT.NFC.Types.dc_GallalinNFCmsgs;
using Flow = NFC.Tests.ServiceHost.Flow;

namespace NFC.Tests
{
    /// <summary>The service keeps flows in the database: the SQL Server stand-in that Tests/run.sh starts on 127.0.0.1:1433.</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Connection string for the shared database that most tests use. Tests derive variants
        /// from it by plain string replacement, such as another port or another password, so those
        /// exact substrings must stay in it.
        /// </summary>
        public static string MainDB = "Data Source=127.0.0.1,1433;Initial Catalog=GallalinNFC;User ID=sa;Password=nfc";


        internal static object Scalar(string inSql, params object[] inParams)
        {
            using (SqlConnection db = new SqlConnection(MainDB))
            {
                db.Open();
                SqlCommand cmd = new SqlCommand(inSql, db);
                for (int i = 0; i < inParams.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, inParams[i]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Sets the main database (id MDB) through the serialized channel and asserts the reply
        /// reports state_ok, so a rejected connection string fails the test at this call.
        /// </summary>
        internal static void UseMainDB(WPCommC c, string inConnectionString)
        {
            Assert.Equal(NFC_DBState.state_ok, ((NFC_DBconn)Srlz(c, M.msg_update_db, new NFC_DBconn { id = "MDB", ConnectionString = inConnectionString })).State);
        }

        [Fact]
        public void MainAndFailoverDatabasesAreSetStartedStoppedAndKeptInTheSettings()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                Assert.Equal(NFC_DBState.state_ok, ((NFC_DBconn)Dc(c, D.msg_update_db, new NFC_DBconn { id = "MDB", ConnectionString = MainDB })).State);
                Assert.Equal(NFC_DBState.state_ok, ((NFC_DBconn)Srlz(c, M.msg_update_db, new NFC_DBconn { id = "FDB", ConnectionString = MainDB })).State);
                // The settings file must not contain the connection string's host and port as
                // plain text.
                Assert.DoesNotContain("127.0.0.1,1433", File.ReadAllText(h.SetFilePath));
                // Ask sends the stop for both message kinds, and Assert.All requires every answer
                // it returns to report state_off_admin.
                Assert.All(ServiceHost.Ask(c, D.msg_stop_db, M.msg_stop_db, "MDB"), o => Assert.Equal(NFC_DBState.state_off_admin, ((NFC_DBconn)o).State));
                Assert.Equal(NFC_DBState.state_off_admin, ((NFC_DBconn)Dc(c, D.msg_get_dbc_info, "MDB")).State);
                c.Disconnect();
                // SupportFDB is set before the restart, so the restarted worker brings up the
                // failover database. The two assertions below read the worker's state fields
                // directly rather than asking over a channel.
                h.SupportFDB = true;
                c = h.Restart().Client();
                Assert.Equal(NFC_DBState.state_off_admin, h.Worker.m_MainDBstate.State);
                Assert.Equal(NFC_DBState.state_ok, h.Worker.m_FOverDBstate.State);
                // The admin stop must have survived the restart, and the start must survive the
                // next one with the same connection string.
                Assert.All(ServiceHost.Ask(c, D.msg_start_db, M.msg_start_db, "MDB"), o => Assert.Equal(NFC_DBState.state_ok, ((NFC_DBconn)o).State));
                c.Disconnect();
                c = h.Restart().Client();
                Assert.All(ServiceHost.Ask(c, D.msg_get_dbc_info, M.msg_get_dbc_info, "MDB"), o => Assert.Equal(new object[] { NFC_DBState.state_ok, MainDB }, new object[] { ((NFC_DBconn)o).State, ((NFC_DBconn)o).ConnectionString }));
            }
        }

        [Fact]
        public void ReceivedRecordsReachNFRecords()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                // UseMainDB asserts state_ok on both calls, including the one with the altered
                // password, before the correct string is set again.
                UseMainDB(c, MainDB.Replace("Password=nfc", "Password=old"));
                UseMainDB(c, MainDB);
                // Removes rows left by earlier runs for this device, so the single-row read below
                // holds.
                Scalar("Delete From NFRecords Where DeviceID = @p0", "00-00-00-29");
                h.Send(41, 1, new Flow { Src = "127.0.0.41", Dst = "10.4.1.1", SrcPort = 51000, DstPort = 80, Bytes = 4100, Packets = 41, In = 3, Out = 4, Dir = 1, SrcMask = 24 });
                // The worker is stopped before the table is read. The read then expects exactly
                // one row for the device.
                h.Worker.Stop();
                using (SqlConnection db = new SqlConnection(MainDB))
                {
                    db.Open();
                    SqlCommand cmd = new SqlCommand("Select DeviceIP, IfIn, IfOut, v4srcIP, v4srcPort, v4srcMskBits, v4dstIP, v4dstPort, Protocol, Direction, InBytes, InPackets, FirstSwitched, LastSwitched, Application, RecordsAggregated, ReceiverGUID, LogDate From NFRecords Where DeviceID = @dev", db);
                    cmd.Parameters.AddWithValue("@dev", "00-00-00-29");
                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        Assert.True(r.Read());
                        // The first 17 columns must match in value and in type: byte for Protocol
                        // and Direction, long for the byte and packet counts, and Guid for
                        // ReceiverGUID. LogDate is checked on its own because it is the time of
                        // writing.
                        Assert.Equal(new object[] { "127.0.0.1", 3, 4, "127.0.0.41", 51000, 24, "10.4.1.1", 80, (byte)6, (byte)1, 4100L, 41L, 1000L, 3000L, "http", 1, new Guid("00000000-0000-0000-0000-000000000001") },
                            Enumerable.Range(0, 17).Select(i => r.GetValue(i)));
                        // LogDate only has to fall within two minutes of now, on either side.
                        Assert.True(Math.Abs((r.GetDateTime(17) - DateTime.Now).TotalMinutes) < 2);
                        Assert.False(r.Read());
                    }
                }
            }
        }

        [Fact]
        public void CleanupDeletesTheOldRowsAndReportsTheRest()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                UseMainDB(c, MainDB);
                // Clears rows from earlier runs. The Like pattern covers both seeded device IDs.
                Scalar("Delete From NFRecords Where DeviceID Like @p0", "cleanup-%");
                // One row is nine days old and the other five, so a seven-day length must delete
                // only the first.
                Scalar("Insert Into NFRecords (LogDate, DeviceID, InBytes) Values (@p0, @p1, 1)", DateTime.Now.AddDays(-9), "cleanup-old");
                Scalar("Insert Into NFRecords (LogDate, DeviceID, InBytes) Values (@p0, @p1, 1)", DateTime.Now.AddDays(-5), "cleanup-new");
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_set_db_cleanup, new NFCdbCleanup { Enabled = true, Length = 7 }));
                NFCdbCleanup info = null;
                // Polls once a second, up to 30 times, until the reported state mentions deletion.
                // If it never does, info keeps the last answer and the next assertion fails.
                for (int i = 0; i < 30 && (info == null || !info.State.Contains("deleted")); i++, Thread.Sleep(1000))
                    info = (NFCdbCleanup)Srlz(c, M.msg_get_db_cleanup);
                Assert.Contains("deleted", info.State);
                Assert.Equal(0, Scalar("Select Count(*) From NFRecords Where DeviceID = @p0", "cleanup-old"));
                Assert.Equal(1, Scalar("Select Count(*) From NFRecords Where DeviceID = @p0", "cleanup-new"));
                // Rest must equal the count of all rows left in the table, not just this test's
                // rows, so it is compared with an unfiltered Count(*).
                Assert.Equal(Scalar("Select Count(*) From NFRecords"), info.Rest);
            }
        }

        [Fact]
        public void DatabaseSensorSeesAStoppedAndAFailingDatabase()
        {
            // A separate database process on a free TCP port gives this test a database it can
            // kill without affecting the shared one.
            int port = ServiceHost.FreePort(SocketType.Stream, ProtocolType.Tcp);
            string dbFile = Path.GetTempFileName();
            // GetTempFileName creates the file, so it is deleted to leave only an unused path for
            // the --db argument.
            File.Delete(dbFile);
            Process standIn = Process.Start(new ProcessStartInfo("mono", "SqlServerStandIn.exe --port " + port + " --db " + dbFile)
            { WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/SqlServer/bin/Debug"), UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the process prints a line containing listening. If its output ends
            // first, ReadLine returns null and the Contains call throws.
            while (!standIn.StandardOutput.ReadLine().Contains("listening")) { }
            // A single enabled sensor of type 4 with id db. The assertions below read its messages
            // about MDB.
            string sensors = "<sensors><sensor id=\"db\" type=\"4\" enabled=\"True\"/></sensors>";
            using (ServiceHost h = new ServiceHost(sensors, MainDB.Replace("1433", port.ToString())))
            {
                WPCommC c = h.Client();
                BlockingCollection<object> posts = Subscribe(c);
                Assert.Equal(NFC_DBState.state_ok, h.Worker.m_MainDBstate.State);
                // An admin stop and then a start must each produce one message about MDB, in that
                // order.
                Srlz(c, M.msg_stop_db, "MDB");
                Assert.Equal("Database MDB is not running: state_off_admin", Next(posts, "Database MDB").Message);
                Srlz(c, M.msg_start_db, "MDB");
                Assert.Equal("Database MDB is running again", Next(posts, "Database MDB").Message);
                // A flow is sent after the kill. The next MDB message must then report
                // state_off_failed rather than the admin state.
                standIn.Kill();
                h.Send(42, 1, new Flow());
                Assert.Equal("Database MDB is not running: state_off_failed", Next(posts, "Database MDB").Message);
            }
        }
    }
}
