/*
 * Builds the collector that turns incoming NetFlow packets into cached records, stores them in SQL
 * Server and serves live tables, sensor alerts and service messages to connected clients. Each
 * packet from a receiver goes through OnLogRecordHandler into two caches guarded by one
 * AutoResetEvent gate: CachedRecords holds rows waiting for the database, merged when aggregation
 * is on, and CachedRecords2 keeps every record for a three-minute window that the interface tables
 * read. A five-second timer calls FlushCachedRecords, which swaps the pending list out under the
 * gate and writes it outside it, to the main database by bulk copy or else to the failover
 * adapter. Writes and the periodic cleanup share the lock on m_MainDB, and sensor runs from
 * packets and the one-second timer share the lock on m_Sensors. Log entries go to the front of
 * m_ServiceLog, so the newest is first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Timers;
using GALVONOR.WP;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using Gallalin.PRT.NFC.Types;
using JALNERO.Network.Netflow;
using JALNERO.Network.Netflow.Int;
using JALNERO.Network.WinRAS;

namespace Gallalin.NFC.Service.Int
{
    /// <summary>
    /// NetFlow collector worker: receivers, record caches, databases, sensors and the
    /// workplace controller the clients talk to.
    /// </summary>
    public partial class DFNFCworkerC : Component
    {
        /// <summary>
        /// Defaults until MapFSet replaces the whole object, which it does only after every licence
        /// value has parsed.
        /// </summary>
        public NFCWorkerCfg m_Config = new NFCWorkerCfg();
        public WPCommS m_WPComm = new WPCommS();
        public List<DFNetflowReceiver> m_NFRs = new List<DFNetflowReceiver>();
        public NFCS_AlertChannels m_Channels = new NFCS_AlertChannels();
        public NFCS_Sensors m_Sensors = new NFCS_Sensors();
        public NFCusers m_users = new NFCusers();
        /// <summary>
        /// Newest entry first: every writer inserts at index 0 and prefixes the current time as
        /// text.
        /// </summary>
        public List<string> m_ServiceLog = new List<string>();
        /// <summary>
        /// Clients that receive each packet and every service message; PostToSubscribers drops
        /// entries that are null or whose socket is no longer connected.
        /// </summary>
        public List<WPCommRemoteConnection> m_SUBs = new List<WPCommRemoteConnection>();

        public dfAppsTable m_AppsTable;
        public dfNetObjects m_NetObjects = new dfNetObjects();
        public NFCAggregator m_Aggregator = new NFCAggregator();
        public NFCShortMode m_ShortMode = new NFCShortMode();
        public NFCdbCleanup m_dbCleanup = new NFCdbCleanup();

        /// <summary>
        /// Besides being the main connection, this object is the lock taken by FlushCachedRecords
        /// and timerCleanup_Elapsed, so a bulk write and the cleanup commands never run on it at
        /// once.
        /// </summary>
        public SqlConnection m_MainDB = new SqlConnection();
        public SqlConnection m_FOverDB = new SqlConnection();
        /// <summary>
        /// The ids "MDB" and "FDB" set in the constructor are the same strings StartDB and StopDB
        /// test, and both states are read by FlushCachedRecords before it writes.
        /// </summary>
        public NFC_DBconn m_MainDBstate = new NFC_DBconn();
        public NFC_DBconn m_FOverDBstate = new NFC_DBconn();
        /// <summary>
        /// These stay null until StartDB succeeds for their database; FlushCachedRecords treats a
        /// null adapter or bulk copier as a database that is not running.
        /// </summary>
        private SqlDataAdapter m_SqlDA, m_FOverDA;
        private SqlCommandBuilder m_SqlCB, m_FOverCB;
        private SqlBulkCopy m_SqlBC;

        /// <summary>
        /// Intervals are in milliseconds: 5 s for flushing, 10 s for cleanup, 1 s for sensors.
        /// StartDB("MDB") turns flushing on, and StopDB("MDB") and Stop turn it off.
        /// </summary>
        private System.Timers.Timer timerFlush = new System.Timers.Timer(5000);
        private System.Timers.Timer timerCleanup = new System.Timers.Timer(10000);
        private System.Timers.Timer timerSensors = new System.Timers.Timer(1000);
        private BackgroundWorker backgroundWorkerSNMP = new BackgroundWorker();
        private EventLog eventLog1 = new EventLog();

        /// <summary>
        /// Starts signalled so the first caller passes. Every user of the caches waits on it,
        /// resets it and sets it again in a finally block; a path that skipped the Set would block
        /// every later packet and table request.
        /// </summary>
        private AutoResetEvent m_ARE_LockCachedRecords = new AutoResetEvent(true);
        /// <summary>
        /// Records waiting for the database; FlushCachedRecords replaces the list with a new one
        /// instead of clearing it.
        /// </summary>
        private RecordPrototypes CachedRecords = new RecordPrototypes();
        /// <summary>
        /// Every record as received, not merged, stamped with LocalDT; entries older than three
        /// minutes are removed on each packet and before the inbound services table is built.
        /// </summary>
        private RecordPrototypes CachedRecords2 = new RecordPrototypes();
        private bool m_HardLoadedMode = false;

        /// <summary>
        /// The first line of the licence file must equal this string exactly, or MapFSet stops
        /// without applying anything.
        /// </summary>
        private string m_kversion = "1.0.18";
        private string m_kstring = "LoadSelectedGALVONOR.WP.dfItem";

        public DFNFCworkerC()
        {
            eventLog1.Source = "Gallalin NFC Service";
            // The application definitions are read from appdfn.xml in the program's base
            // directory.
            m_AppsTable = new dfAppsTable(AppDomain.CurrentDomain.BaseDirectory + "\\appdfn.xml");
            m_MainDBstate.id = "MDB";
            m_FOverDBstate.id = "FDB";
            m_MainDB.StateChange += DB_StateChange;
            m_FOverDB.StateChange += DB_StateChange;

            // the objects the change requests carry in DataContract form
            m_WPComm.KnownTypes.AddRange(new Type[] { typeof(NFC_NFlistener), typeof(NFCS_AlertChannel), typeof(dfNetObject), typeof(dfAppDfn), typeof(NFC_DBconn), typeof(NFCdbCleanup) });
            // The client requests reach this worker only through these callbacks.
            m_WPComm.OnAuthUser = OnAuthUser;
            m_WPComm.OnGetAnswer = OnGetAnswer;
            m_WPComm.OnGetAnswerSrlz = OnGetAnswerSrlz;
            // With a non-null connection, entries on the same socket and null entries are removed;
            // with a null one, only null entries go.
            m_WPComm.OnClientDisconnected = rc => m_SUBs.RemoveAll(s => s == null || rc != null && s.socket == rc.socket);

            // Passing 0 makes every tick flush any cache that is not empty.
            timerFlush.Elapsed += (s, e) => FlushCachedRecords(0);
            timerCleanup.Elapsed += timerCleanup_Elapsed;
            // The timer calls the same routine as a packet arrival but with no packet, so both go
            // through the lock on m_Sensors.
            timerSensors.Elapsed += (s, e) => AnalyzeSensors(null);
            timerSensors.Enabled = true;
            backgroundWorkerSNMP.DoWork += backgroundWorkerSNMP_DoWork;
            backgroundWorkerSNMP.RunWorkerCompleted += backgroundWorkerSNMP_RunWorkerCompleted;

            // The licence is applied before LoadSettings runs, so m_Config already holds the
            // licensed values while settings load.
            MapFSet();
            LoadSettings();
        }

        /// <summary>
        /// Stops receiving and serving; the cached records are flushed first.
        /// </summary>
        public void Stop()
        {
            // The flush comes first, while the connections are still open, so the pending records
            // can still reach a database before everything closes.
            FlushCachedRecords(0);
            foreach (DFNetflowReceiver nfr in m_NFRs)
                nfr.StopClient();
            m_WPComm.StopListen();
            timerFlush.Enabled = false;
            timerCleanup.Enabled = false;
            timerSensors.Enabled = false;
            m_MainDB.Close();
            m_FOverDB.Close();
        }

        /// <summary>
        /// Applies the licence file beside the program: version line, then the key=value pairs
        /// it decodes to. Without a valid licence the configuration defaults stay.
        /// </summary>
        private void MapFSet()
        {
            try
            {
                // The licence path is the executable's path with ".exe" replaced by ".lic"; a
                // missing file throws and ends in the logged catch.
                string[] licRows = File.ReadAllLines(Process.GetCurrentProcess().MainModule.FileName.Replace(".exe", ".lic"));
                // A version mismatch returns without a log entry and keeps the defaults.
                if (licRows[0] != m_kversion) return;
                // The second line is unpacked first with the key that includes the system ID, then
                // with the plain key; an empty result from both means no licence.
                string strLic = dfHelper.UnpStringA(licRows[1], m_kstring + dfHelper.GetSystemID(m_kversion));
                if (strLic == "")
                    strLic = dfHelper.UnpStringA(licRows[1], m_kstring);
                if (strLic == "") return;

                // Each line is split at '=' and only the text between the first and second '=' is
                // kept as the value. A line without '=', such as an empty trailing line, or a
                // repeated key throws, and the catch keeps the defaults.
                Dictionary<string, string> dicLic = strLic.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.None).ToDictionary(p => p.Split('=')[0], a => a.Split('=')[1]);
                NFCWorkerCfg cfg = new NFCWorkerCfg();
                // Every key read here must be present; a missing one throws KeyNotFoundException,
                // and m_Config is left unchanged.
                cfg.ConfigName = dicLic["ConfigName"];
                cfg.SetFileName = dicLic["SetFileName"];
                cfg.TypedProductVersion = dicLic["TypedVersion"];
                cfg.IamService = Convert.ToBoolean(dicLic["IamService"]);
                cfg.SupportFDB = Convert.ToBoolean(dicLic["SupportFDB"]);
                cfg.SupportMDB = Convert.ToBoolean(dicLic["SupportMDB"]);
                cfg.SupportMonitor = Convert.ToBoolean(dicLic["SupportMonitor"]);
                cfg.SupportChannels = Convert.ToBoolean(dicLic["SupportChannels"]);
                cfg.UseBasePathForSettings = Convert.ToBoolean(dicLic["UseBasePathForSettings"]);
                cfg.RegisteredTo = dicLic["RegisteredTo"];
                cfg.ProdType = (NFCWorkerCfgType)Convert.ToInt32(dicLic["ProdType"]);
                cfg.ProdStatus = (NFCWorkerCfgStatus)Convert.ToInt32(dicLic["ProdStatus"]);
                cfg.TimeLimited = Convert.ToBoolean(dicLic["TimeLimited"]);
                // An expiry date is set only when all three parts are non-empty; parts that form
                // no valid date throw and the licence is not applied.
                if (dicLic["XY"] != "" && dicLic["XM"] != "" && dicLic["XD"] != "")
                    cfg.BestBefore = new DateTime(Convert.ToInt16(dicLic["XY"]), Convert.ToInt16(dicLic["XM"]), Convert.ToInt16(dicLic["XD"]));
                // For Monitor and Channels products that are not Official, the expiry becomes
                // today and overrides any date from the licence.
                if (cfg.ProdType == NFCWorkerCfgType.Monitor || cfg.ProdType == NFCWorkerCfgType.Channels)
                {
                    if (cfg.ProdStatus != NFCWorkerCfgStatus.Official)
                        cfg.BestBefore = DateTime.Now.Date;
                }
                // Assigned last, so a licence that fails partway never leaves a partly filled
                // configuration.
                m_Config = cfg;
            }
            catch (Exception ex)
            {
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("license not applied: {0}", ex.Message));
            }
        }

        /// <summary>
        /// A database whose connection closes is no longer running, so a request starts it again.
        /// </summary>
        private void DB_StateChange(object sender, StateChangeEventArgs e)
        {
            // Only a change to Closed counts. StopDB closes the connection first and then
            // overwrites the state with state_off_admin, while Stop leaves it at state_off_failed.
            if (e.CurrentState != ConnectionState.Closed) return;
            if (sender == m_MainDB) m_MainDBstate.State = NFC_DBState.state_off_failed;
            if (sender == m_FOverDB) m_FOverDBstate.State = NFC_DBState.state_off_failed;
        }

        /// <summary>
        /// Only "FDB" and "MDB" do anything; any other name just logs that it started.
        /// </summary>
        private void StartDB(string inDB)
        {
            try
            {
                if (inDB == "FDB")
                {
                    // The state shows failed until every step below has succeeded; for the main
                    // database it shows unknown during the same steps.
                    m_FOverDBstate.State = NFC_DBState.state_off_failed;
                    if (m_FOverDB.State != ConnectionState.Open)
                        m_FOverDB.Open();
                    // The query only gives the command builder the NFRecords schema to build an
                    // INSERT from; the failover path later writes through this adapter's Update.
                    m_FOverDA = new SqlDataAdapter("Select * From NFRecords Where ID=0", m_FOverDB);
                    m_FOverCB = new SqlCommandBuilder(m_FOverDA);
                    m_FOverDA.InsertCommand = m_FOverCB.GetInsertCommand();
                    m_FOverDBstate.State = NFC_DBState.state_ok;
                }
                else if (inDB == "MDB")
                {
                    m_MainDBstate.State = NFC_DBState.state_unknown;
                    if (m_MainDB.State != ConnectionState.Open)
                        m_MainDB.Open();
                    m_SqlDA = new SqlDataAdapter("Select * From NFRecords Where ID=0", m_MainDB);
                    m_SqlCB = new SqlCommandBuilder(m_SqlDA);
                    m_SqlDA.InsertCommand = m_SqlCB.GetInsertCommand();
                    // Bulk copy to NFRecords serves the main path; the flush timer is enabled only
                    // after the connection, adapter and copier all exist.
                    m_SqlBC = new SqlBulkCopy(m_MainDB);
                    m_SqlBC.DestinationTableName = "NFRecords";
                    timerFlush.Enabled = true;
                    m_MainDBstate.State = NFC_DBState.state_ok;
                }
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("{0} started", inDB));
            }
            catch (Exception ex)
            {
                // Any failure marks the database failed, so FlushCachedRecords skips it.
                if (inDB == "FDB") m_FOverDBstate.State = NFC_DBState.state_off_failed;
                if (inDB == "MDB") m_MainDBstate.State = NFC_DBState.state_off_failed;
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("{0} start failed: {1}", inDB, ex.Message));
            }
        }

        private void StopDB(string inDB)
        {
            if (inDB == "FDB")
            {
                m_FOverDB.Close();
                m_FOverDBstate.State = NFC_DBState.state_off_admin;
            }
            else if (inDB == "MDB")
            {
                // Flushing stops before the connection closes; new records keep collecting in
                // CachedRecords until the main database is started again.
                timerFlush.Enabled = false;
                m_MainDB.Close();
                m_MainDBstate.State = NFC_DBState.state_off_admin;
            }
            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("{0} stopped", inDB));
        }

        /// <summary>
        /// Sends the cached records to NFRecords by bulk copy when the cache holds more than
        /// inMinCount of them; when the main database fails they go through the failover adapter.
        /// </summary>
        private void FlushCachedRecords(int inMinCount)
        {
            // Takes the pending records under the gate, then builds the table and writes it
            // outside the gate, so packet handling is not blocked while the database is busy.
            RecordPrototypes vl_recs;
            m_ARE_LockCachedRecords.WaitOne();
            m_ARE_LockCachedRecords.Reset();
            try
            {
                // With inMinCount 0, an empty cache returns here; the finally block still reopens
                // the gate.
                if (CachedRecords.Count <= inMinCount) return;
                // The whole list is handed off and a new empty one takes its place, so records
                // arriving during the write land in the new list.
                vl_recs = CachedRecords;
                CachedRecords = new RecordPrototypes();
            }
            finally
            {
                m_ARE_LockCachedRecords.Set();
            }

            // Values are added by position, so the order of this list must match the order in
            // Rows.Add below. The names must also match the NFRecords columns, since the bulk copy
            // maps each column by its own name.
            DataTable dt = new DataTable("NFRecords");
            foreach (string col in new string[] { "LogDate", "DeviceDate", "ReceiverGUID", "DeviceIP", "DeviceID", "UnixSeconds", "IfDesc", "IfName", "SamplerName", "IfIn", "IfOut",
                "v4srcIP", "v4srcPort", "v4srcMskBits", "v4dstIP", "v4dstPort", "v4dstMskBits", "v4NextHopIP", "Protocol", "IcmpType", "Direction", "TcpFlags", "FwdStatus",
                "SrcAs", "SrcTos", "DstAs", "DstTos", "FirstSwitched", "LastSwitched", "Flows", "InBytes", "InPackets", "OutBytes", "OutPackets", "Application", "RecordsAggregated" })
                dt.Columns.Add(col);
            // All other columns keep the default string type, so their values are stored as text
            // and converted by the server.
            dt.Columns["LogDate"].DataType = typeof(DateTime);
            dt.Columns["DeviceDate"].DataType = typeof(DateTime);
            dt.Columns["ReceiverGUID"].DataType = typeof(Guid);
            foreach (RecordPrototype r in vl_recs)
            {
                Guid rcvr;
                // A receiver id that does not parse leaves rcvr at its default value rather than
                // throwing.
                Guid.TryParse(r.RcvrGUID, out rcvr);
                dt.Rows.Add(r.LogDate, r.DeviceDate, rcvr, r.Header_SenderAddr, r.Header_SrcID, r.Header_unix_secs, r.if_desc, r.if_name, r.sampler_name, r.snmpIN, r.snmpOUT,
                    r.v4srcIP, r.v4srcPort, r.v4srcMskBits, r.v4dstIP, r.v4dstPort, r.v4dstMskBits, r.v4nextHopIP, r.Protocol, r.icmp_type, r.direction, r.tcp_flags, r.fwd_status,
                    r.src_as, r.src_tos, r.dst_as, r.dst_tos, r.first_switched, r.last_switched, r.Flows, r.InBytes, r.InPackets, r.OutBytes, r.OutPackets, r.Application, r.RecordsAggregated);
            }

            lock (m_MainDB)
            {
                try
                {
                    // A main database that is not running is handled like a failed write, so the
                    // records go straight to the failover path.
                    if (m_MainDBstate.State != NFC_DBState.state_ok || m_SqlBC == null)
                        throw new Exception("main DB is not running");
                    // The mappings are rebuilt on each flush from the table's own columns.
                    m_SqlBC.ColumnMappings.Clear();
                    foreach (DataColumn col in dt.Columns)
                        m_SqlBC.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                    m_SqlBC.WriteToServer(dt);
                    m_MainDBstate.LastRecordTime = DateTime.Now;
                }
                catch (Exception ex)
                {
                    // Only a running main database is marked failed; one stopped by the
                    // administrator keeps that state.
                    if (m_MainDBstate.State == NFC_DBState.state_ok)
                        m_MainDBstate.State = NFC_DBState.state_off_failed;
                    m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("main DB write failed: {0}", ex.Message));
                    try
                    {
                        if (m_FOverDBstate.State != NFC_DBState.state_ok || m_FOverDA == null)
                            throw new Exception("failover DB is not running");
                        // Every row in the table is new, so Update sends each one through the
                        // generated INSERT.
                        m_FOverDA.Update(dt);
                        m_FOverDBstate.LastRecordTime = DateTime.Now;
                    }
                    catch (Exception ex2)
                    {
                        // When both databases fail, the rows are dropped and only their count is
                        // logged.
                        m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("{0} records lost: {1}", dt.Rows.Count, ex2.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the records older than the cleanup length (days) and counts the rest.
        /// </summary>
        private void timerCleanup_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Holds the same lock as the flush, so rows are not deleted or counted while a bulk
            // copy is running.
            lock (m_MainDB)
            {
                try
                {
                    m_dbCleanup.State = "Running";
                    SqlCommand del = new SqlCommand("Delete From NFRecords Where LogDate < @LogDate", m_MainDB);
                    // Length is in days: with 30, rows whose LogDate is more than 30 days before
                    // now are deleted; with 0, every row older than now goes.
                    del.Parameters.AddWithValue("@LogDate", DateTime.Now.AddDays(-m_dbCleanup.Length));
                    int deleted = del.ExecuteNonQuery();
                    // Rest is the number of rows left after the delete.
                    m_dbCleanup.Rest = Convert.ToInt32(new SqlCommand("Select Count(*) From NFRecords", m_MainDB).ExecuteScalar());
                    m_dbCleanup.State = String.Format("{0} records deleted {1}", deleted, DateTime.Now);
                }
                catch (Exception ex)
                {
                    m_dbCleanup.State = "Failed: " + ex.Message;
                }
            }
        }

        private void OnLogRecordHandler(object sender, LogRecordEventArgs e)
        {
            try
            {
                DFNFPacket vl_p = e.dfNFPacket;
                // The sender must be a DFNetflowReceiver; its id becomes each record's RcvrGUID.
                string vl_rcvr = ((DFNetflowReceiver)sender).id;
                m_ARE_LockCachedRecords.WaitOne();
                m_ARE_LockCachedRecords.Reset();
                try
                {
                    // The three-minute window is measured by LocalDT, the local time each record
                    // was created here, not by device time.
                    CachedRecords2.RemoveAll(a => a.LocalDT < DateTime.Now.AddMinutes(-3));
                    foreach (DFNFRecord r in vl_p.Records)
                    {
                        // The protocol and ports give the application name and its served value,
                        // which short mode and GetTable_InboundServices both use.
                        dfAppsTable.ProtoInfo pi = m_AppsTable.GetProtoInfo(r.Protocol, r.v4srcPort, r.v4dstPort, m_AppsTable.m_IncludePortInfo);
                        RecordPrototype rp = new RecordPrototype
                        {
                            RcvrGUID = vl_rcvr, Header_SenderAddr = vl_p.Header.SenderAddr, Header_SrcID = vl_p.Header.SrcID,
                            Header_GMTime = vl_p.Header.GMTime, Header_unix_secs = vl_p.Header.unix_secs, DeviceDate = vl_p.Header.GMTime,
                            if_desc = r.if_desc, if_name = r.if_name, sampler_name = r.sampler_name, snmpIN = r.snmpIN, snmpOUT = r.snmpOUT,
                            v4srcIP = r.v4srcIP, v4srcPort = r.v4srcPort, v4srcMskBits = r.v4srcMskBits,
                            v4dstIP = r.v4dstIP, v4dstPort = r.v4dstPort, v4dstMskBits = r.v4dstMskBits, v4nextHopIP = r.v4nextHopIP,
                            Protocol = r.Protocol, icmp_type = r.icmp_type, direction = r.direction, tcp_flags = r.tcp_flags, fwd_status = r.fwd_status,
                            src_as = r.src_as, src_tos = r.src_tos, dst_as = r.dst_as, dst_tos = r.dst_tos,
                            first_switched = r.first_switched, last_switched = r.last_switched,
                            Flows = r.Flows, InBytes = r.InBytes, InPackets = r.InPackets, OutBytes = r.OutBytes, OutPackets = r.OutPackets,
                            Application = pi.name, Served = pi.served, RecordsAggregated = 1,
                            SrcNetwork = m_NetObjects.GetNetObjectName(r.v4srcIP), DstNetwork = m_NetObjects.GetNetObjectName(r.v4dstIP)
                        };
                        // short mode keeps the port of the served side only
                        if (m_ShortMode.Enabled)
                        {
                            // Served 1 clears the destination port and served 2 the source port.
                            // This happens before the caches are filled, so aggregation merges
                            // flows that differed only in the cleared port.
                            if (pi.served == 1) rp.v4dstPort = 0;
                            if (pi.served == 2) rp.v4srcPort = 0;
                        }
                        // The live window always receives the record, whether or not it is merged
                        // into the pending cache.
                        CachedRecords2.Add(rp);

                        // A record merges only when all twelve compared fields match an entry
                        // already waiting in the pending cache; the search is a linear scan of
                        // that cache for each record.
                        RecordPrototype agg = !m_Aggregator.Enabled ? null : CachedRecords.FirstOrDefault(a => a.Header_SenderAddr == rp.Header_SenderAddr && a.Header_SrcID == rp.Header_SrcID
                            && a.snmpIN == rp.snmpIN && a.snmpOUT == rp.snmpOUT && a.v4srcIP == rp.v4srcIP && a.v4srcPort == rp.v4srcPort && a.v4dstIP == rp.v4dstIP
                            && a.v4dstPort == rp.v4dstPort && a.Protocol == rp.Protocol && a.direction == rp.direction && a.src_tos == rp.src_tos && a.Application == rp.Application);
                        // Aggregation off, or no match: the record is kept on its own.
                        if (agg == null)
                        {
                            CachedRecords.Add(rp);
                            continue;
                        }
                        // Counters add up and the time range widens: an entry switched 1000–4000
                        // merged with one switched 3000–6000 becomes 1000–6000, with
                        // RecordsAggregated 2.
                        agg.Flows += rp.Flows;
                        agg.InBytes += rp.InBytes;
                        agg.InPackets += rp.InPackets;
                        agg.OutBytes += rp.OutBytes;
                        agg.OutPackets += rp.OutPackets;
                        agg.first_switched = Math.Min(agg.first_switched, rp.first_switched);
                        agg.last_switched = Math.Max(agg.last_switched, rp.last_switched);
                        agg.RecordsAggregated++;
                    }
                }
                finally
                {
                    // The gate is released before sensors and subscribers run, so their work never
                    // holds up other cache users.
                    m_ARE_LockCachedRecords.Set();
                }
                AnalyzeSensors(vl_p);
                PostToSubscribers(vl_p);
            }
            catch (Exception ex)
            {
                // A failure mid-packet is logged; records already added by then stay in the
                // caches.
                m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("record processing failed: {0}", ex.Message));
            }
        }

        /// <summary>
        /// One analysis at a time (timer and packets): a sensor alerts, and clears its state, before
        /// the next run sees it.
        /// </summary>
        private void AnalyzeSensors(DFNFPacket inPacket)
        {
            // The list of enabled sensors is copied first, and each sensor's failure is caught by
            // itself, so one failing sensor does not stop the others.
            lock (m_Sensors)
                foreach (NFCS_Sensor sensor in m_Sensors.Where(s => s.Enabled).ToList())
                {
                    try
                    {
                        sensor.Analyze(inPacket);
                    }
                    catch (Exception ex)
                    {
                        m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("{0} failed: {1}", sensor.Text, ex.Message));
                    }
                }
        }

        private void PostToSubscribers(object inData)
        {
            // Dead subscribers are pruned first, and the copy taken for the loop lets m_SUBs
            // change while posting goes on.
            m_SUBs.RemoveAll(rc => rc == null || !rc.socket.Connected);
            foreach (WPCommRemoteConnection rc in m_SUBs.ToList())
                m_WPComm.Post(rc.socket, Header_DataFormat.Serialize, inData);
        }

        private void OnMissingPacketRcvrHandler(object sender, EventArgs e)
        {
            // The sender must be a DFNFDevice; the message goes to the log and to every
            // subscriber.
            string vl_m = String.Format("missing packet(s) from device {0}", ((DFNFDevice)sender).DeviceID);
            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + vl_m);
            PostToSubscribers(new NFCS_ServiceMessage(vl_m, NFCS_ServiceMessageIcon.Warning));
        }

        /// <summary>
        /// A sensor's alert goes to the log and the subscribers; when the sensor uses channels,
        /// every enabled channel dials up and/or sends it by e-mail.
        /// </summary>
        private void OnSensorAlertHandler(object sender, SensorAlertEventArgs e)
        {
            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + e.Message);
            PostToSubscribers(new NFCS_ServiceMessage(e.Message, e.Icon));
            // Without channels, the alert ends at the log and the subscribers.
            if (!e.UseChannels) return;

            // Each enabled channel is handled on its own, so one channel's failure does not stop
            // the next one.
            foreach (NFCS_AlertChannel ch in m_Channels.Where(c => c.Enabled).ToList())
            {
                DFWinRASi ras = new DFWinRASi();
                try
                {
                    // a failed call is logged and the e-mail still goes
                    if (ch.MakeCall)
                        try { ras.Connect(ch.dialup_connection, ch.dialup_number, ch.dialup_user, ch.dialup_password, ch.dialup_domain); }
                        catch (Exception ex) { m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("alert channel {0} failed: {1}", ch.id, ex.Message)); }
                    // The message is sent from and to the channel's own address, and its subject
                    // carries the sensor's Text.
                    if (ch.SendEmail)
                    {
                        SmtpClient smtp = new SmtpClient(ch.server);
                        smtp.EnableSsl = ch.useSSL;
                        if (ch.AuthNeeded)
                            smtp.Credentials = new NetworkCredential(ch.login, ch.password);
                        smtp.Send(ch.email, ch.email, "Gallalin NFC alert: " + ((NFCS_Sensor)sender).Text, e.Message);
                    }
                    // LastRun is updated only when the e-mail step did not throw, because a failed
                    // call is caught inside.
                    ch.LastRun = DateTime.Now;
                }
                catch (Exception ex)
                {
                    m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + String.Format("alert channel {0} failed: {1}", ch.id, ex.Message));
                }
                finally
                {
                    // Disconnect runs for every channel that makes calls, even when the connect
                    // attempt failed.
                    if (ch.MakeCall)
                        ras.Disconnect();
                }
            }
        }

        private string GetDeviceSNMPComm(string inDeviceID)
        {
            return dfHelper.GetIniValue(m_Config.SettingsFileName, "snmp_communities", inDeviceID, "public", "");
        }

        private void backgroundWorkerSNMP_DoWork(object sender, DoWorkEventArgs e)
        {
            // Devices are updated one after another over copied lists; the first exception ends
            // the run and reaches RunWorkerCompleted as e.Error.
            foreach (DFNetflowReceiver nfr in m_NFRs.ToList())
                foreach (DFNFDevice dev in nfr.Devices.ToList())
                    dev.SNMPupdateInfo();
        }

        private void backgroundWorkerSNMP_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string vl_m = e.Error == null ? "SNMP info update successful" : "SNMP info update failed: " + e.Error.Message;
            m_ServiceLog.Insert(0, Convert.ToString(DateTime.Now) + " " + vl_m);
            PostToSubscribers(new NFCS_ServiceMessage(vl_m, e.Error == null ? NFCS_ServiceMessageIcon.Information : NFCS_ServiceMessageIcon.Warning));
        }

        /// <summary>
        /// Last packet time, time span and average bandwidth (bit/s) of an interface's records
        /// in the 3-minute cache.
        /// </summary>
        private dc_Interface_CacheInfo GetIfCacheInfo(string inInterfaceID)
        {
            // An interface ID has the form sender::srcID::index, such as "a::b::3", and a record
            // matches when either its input or output index forms that string.
            dc_Interface_CacheInfo info = new dc_Interface_CacheInfo();
            m_ARE_LockCachedRecords.WaitOne();
            m_ARE_LockCachedRecords.Reset();
            try
            {
                List<RecordPrototype> recs = CachedRecords2.Where(b => b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID
                    || b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpOUT.ToString() == inInterfaceID).ToList();
                // With no matching records, the returned info keeps its default values.
                if (recs.Count == 0) return info;
                info.LastPacketTime = recs.Max(b => b.LocalDT);
                // The switched times are in milliseconds: 2000 to 62000 gives a span of 60 s.
                info.CacheTimeSpanSecs = (recs.Max(b => (double)b.last_switched) - recs.Min(b => (double)b.first_switched)) / 1000.0;
                // Only InBytes are counted: 750,000 B over 60 s gives 8 × 750,000 / 60 = 100,000
                // bit/s; a zero span divides by 1.
                info.CacheAvgBW = 8.0 * recs.Sum(b => (double)b.InBytes) / (info.CacheTimeSpanSecs == 0 ? 1 : info.CacheTimeSpanSecs);
                return info;
            }
            finally
            {
                m_ARE_LockCachedRecords.Set();
            }
        }

        /// <summary>
        /// Applications on an interface over the 3-minute cache: inbound and total bytes and
        /// bandwidth; ten rows and the rest as "All over".
        /// </summary>
        public dc_DataTable GetTable_Apps(string inInterfaceID)
        {
            dc_DataTable table = new dc_DataTable();
            table.Title = "Applications";
            table.Subtitle = "-";
            table.Description = "Ingress and egress traffic selected";
            // The first row carries the column titles, so a table without data still has one row.
            table.Rows.Add(new dc_TableRow { Name = "Application", Val1 = "Inbound, B", Val2 = "Traffic, B", Val3 = "BW, kbs" });
            m_ARE_LockCachedRecords.WaitOne();
            m_ARE_LockCachedRecords.Reset();
            try
            {
                List<RecordPrototype> recs = CachedRecords2.Where(b => b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID
                    || b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpOUT.ToString() == inInterfaceID).ToList();
                if (recs.Count == 0) return table;
                // The span covers every matching record and is shared by all rows; a zero span
                // becomes 1 so the division below is defined.
                double interval = recs.Max(b => (double)b.last_switched) - recs.Min(b => (double)b.first_switched);
                if (interval == 0) interval = 1;
                // Records are grouped by application only. rIN counts bytes of records whose input
                // index matches, and rAll counts every matching record, so rIN never exceeds rAll.
                var items = recs.GroupBy(b => b.Application).Select(c => new
                {
                    c.Key,
                    rIN = c.Where(b => b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID).Sum(b => (long)b.InBytes),
                    rAll = c.Sum(b => (long)b.InBytes)
                }).OrderByDescending(a => a.rAll).ToList();
                foreach (var x in items.Take(10))
                    table.Rows.Add(new dc_TableRow { Name = x.Key, Val1 = x.rIN, Val2 = x.rAll, Val3 = Math.Round(1000 * 8.0 * x.rAll / 1024.0 / interval, 0) });
                // The "All over" row appears only when more than ten applications exist and holds
                // the bytes of all groups after the tenth.
                if (items.Count > 10)
                    table.Rows.Add(new dc_TableRow { Name = "All over", Val2 = items.Skip(10).Sum(a => a.rAll) });
                return table;
            }
            finally
            {
                m_ARE_LockCachedRecords.Set();
            }
        }
    }
}
