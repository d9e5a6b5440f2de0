/*
 * Per-interface traffic state. ProcessPacket appends the records whose input or output SNMP index
 * equals the interface number, then drops those older than the TTL. RecalcInfo groups the kept
 * records into the tables chosen by BuildTableList. Key turns a record into the row value of a
 * table type, and Matches tests a record against a filter tag. RecordsLocked is raised while the
 * record list is changed or read, and SuspendRecalc makes RecalcInfo return at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Client
{
    /// <summary>
    /// One interface of a monitored device: the records of its device's packets that name it as
    /// input or output, kept for the device list's time window, and the data tables built from them.
    /// </summary>
    public class DFNFCM_Interface
    {
        /// <summary>
        /// The device owning this interface. Its own Parent supplies m_TTL, m_UseAllProcs and the
        /// client used below.
        /// </summary>
        public DFNFCM_Device Parent;
        public DFNFCM_InterfaceInfo InterfaceInfo = new DFNFCM_InterfaceInfo();
        public List<DFNFCM_Record> Records = new List<DFNFCM_Record>();
        public DateTime LastPacketLocalTime;
        public bool SuspendRecalc;
        /// <summary>
        /// Set for the length of ProcessPacket and RecalcInfo and cleared in finally, so an
        /// exception cannot leave it raised.
        /// </summary>
        public bool RecordsLocked;

        /// <summary>
        /// The Tables menu's letters: table name, the type of its rows (column 0) and the records it
        /// counts (I inbound, O outbound, A all, U from unknown networks).
        /// </summary>
        public static readonly string[][] TableTypes = {
            new[] { "P", "Applications", "Protocol", "A" },
            new[] { "R", "In Routed To", "Outbound Interface", "I" },
            new[] { "G", "In Received From", "Source IP", "I" },
            new[] { "H", "In Received From Networks", "Source Network", "I" },
            new[] { "D", "In QoS Marking", "ToS - Source IP : Application", "I" },
            new[] { "A", "In Services accessed", "Destination IP : Service", "I" },
            new[] { "F", "Out Sent To", "Destination IP", "O" },
            new[] { "I", "Out Sent To Networks", "Destination Network", "O" },
            new[] { "E", "Out QoS Marking", "ToS - Source IP : Application", "O" },
            new[] { "B", "Out Services accessed", "Destination IP : Service", "O" },
            new[] { "Q", "QoS Marking", "ToS - Source IP : Application", "A" },
            new[] { "C", "Conversations", "Conversation", "A" },
            new[] { "K", "Networks", "Network", "A" },
            new[] { "U", "Unknown Networks", "Source IP", "U" } };

        public DFNFCM_Interface(DFNFCM_Device inParent)
        {
            Parent = inParent;
        }

        /// <summary>
        /// The text after the last "::" of InterfaceID; for example "x::y::3" gives "3", compared
        /// as text with the records' SNMP indexes.
        /// </summary>
        private string Num
        {
            get { return InterfaceInfo.InterfaceID.Substring(InterfaceInfo.InterfaceID.LastIndexOf("::") + 2); }
        }

        /// <summary>
        /// Creates one table per TableTypes entry whose letter occurs in inTables, in TableTypes
        /// order rather than input order: "CP" yields Applications, then Conversations.
        /// Applications gets Total and Inbound columns and every other table a single Traffic
        /// column. The old tables are discarded and the new ones filled at once.
        /// </summary>
        public void BuildTableList(string inTables)
        {
            InterfaceInfo.DataTables.Clear();
            foreach (string[] type in TableTypes.Where(t => inTables.Contains(t[0])))
            {
                DataTable table = new DataTable(type[1]);
                table.Columns.Add(type[2], typeof(string));
                if (type[1] == "Applications")
                {
                    table.Columns.Add("Total", typeof(long));
                    table.Columns.Add("Inbound", typeof(long));
                }
                else
                    table.Columns.Add("Traffic", typeof(long));
                InterfaceInfo.DataTables.Add(table);
            }
            RecalcInfo();
        }

        /// <summary>
        /// Keeps the packet's records of this interface; records older than the time window (in
        /// exporter uptime) go.
        /// </summary>
        public void ProcessPacket(DFNFPacket inPacket)
        {
            RecordsLocked = true;
            try
            {
                // A record naming this interface as both input and output is added only once.
                foreach (DFNFRecord r in inPacket.Records.Where(a => a.snmpIN.ToString() == Num || a.snmpOUT.ToString() == Num))
                    Records.Add(new DFNFCM_Record { Header = inPacket.Header, Record = r });
                // LastPacketLocalTime is updated even when no record of the packet matched.
                LastPacketLocalTime = DateTime.Now;
                if (Records.Count > 0)
                {
                    uint max_uptime = Records.Max(a => a.Header.sys_uptime);
                    // Age is measured in exporter sys_uptime milliseconds against the newest kept
                    // record, not wall time. For example, with m_TTL 60 and newest uptime 500000,
                    // records under 440000 are removed.
                    Records.RemoveAll(a => a.Header.sys_uptime + Parent.Parent.m_TTL * 1000L < max_uptime);
                }
            }
            finally
            {
                RecordsLocked = false;
            }
        }

        /// <summary>
        /// Recounts every table: its ten largest rows and "all other"; rows stay (the grid holds
        /// them), a row no record counts any more shows 0.
        /// </summary>
        public void RecalcInfo()
        {
            if (SuspendRecalc) return;
            RecordsLocked = true;
            try
            {
                DFNFCclient client = Parent.Parent.ParentDFNFCclient;
                string num = Num;
                foreach (DataTable table in InterfaceInfo.DataTables)
                {
                    // Each table's type is found by its name, so table names must equal TableTypes
                    // names.
                    string[] type = TableTypes.First(t => t[1] == table.TableName);
                    // When m_UseAllProcs is set, the query below runs as PLINQ, so Key is called
                    // from several threads.
                    IEnumerable<DFNFCM_Record> recs = Parent.Parent.m_UseAllProcs ? Records.AsParallel() : (IEnumerable<DFNFCM_Record>)Records;
                    recs = recs.Where(a => type[3] == "A" || (type[3] == "I" && a.Record.snmpIN.ToString() == num) || (type[3] == "O" && a.Record.snmpOUT.ToString() == num)
                        || (type[3] == "U" && Key(client, a.Header, a.Record, "Source Network").StartsWith("unknown")));
                    // Traffic sums the group's InBytes; Inbound sums only the records entering on
                    // this interface. Groups are ordered largest first.
                    var rows = recs.GroupBy(a => Key(client, a.Header, a.Record, type[2])).Select(g => new
                    {
                        g.Key,
                        Traffic = g.Sum(a => (long)a.Record.InBytes),
                        Inbound = g.Where(a => a.Record.snmpIN.ToString() == num).Sum(a => (long)a.Record.InBytes)
                    }).OrderByDescending(g => g.Traffic).ToList();

                    // Rows are zeroed rather than removed, so rows already shown persist, and a
                    // key that no longer appears reads 0.
                    foreach (DataRow row in table.Rows)
                        for (int i = 1; i < table.Columns.Count; i++) row[i] = 0L;
                    foreach (var x in rows.Take(10))
                        SetRow(table, x.Key, x.Traffic, x.Inbound);
                    // Example: 13 groups give ten rows plus an "all other" row holding the sums of
                    // groups 11 to 13.
                    if (rows.Count > 10)
                        SetRow(table, "all other", rows.Skip(10).Sum(a => a.Traffic), rows.Skip(10).Sum(a => a.Inbound));
                }
            }
            finally
            {
                RecordsLocked = false;
            }
        }

        private static void SetRow(DataTable inTable, string inKey, long inTraffic, long inInbound)
        {
            // The row is found by its column 0 text or appended with Traffic 0. Inbound is written
            // only in the three-column Applications table.
            DataRow row = inTable.Rows.Cast<DataRow>().FirstOrDefault(a => (string)a[0] == inKey) ?? inTable.Rows.Add(inKey, 0L);
            row[1] = inTraffic;
            if (inTable.Columns.Count > 2) row[2] = inInbound;
        }

        /// <summary>
        /// The value a record has as a row of the given type (column 0 of a table).
        /// </summary>
        public static string Key(DFNFCclient inClient, DFNFHeader inHeader, DFNFRecord r, string inType)
        {
            string dev = inHeader.SenderAddr + "::" + inHeader.SrcID;
            string app = inClient.m_AppsTable.GetProtoInfo(r.Protocol, r.v4srcPort, r.v4dstPort, inClient.m_AppsTable.m_IncludePortInfo).name;
            switch (inType)
            {
                case "device": return dev;
                case "Protocol": return app;
                case "Source IP": return r.v4srcIP;
                case "Destination IP": return r.v4dstIP;
                case "Source Network": return inClient.m_NetObjects.GetNetObjectName(r.v4srcIP);
                case "Destination Network": return inClient.m_NetObjects.GetNetObjectName(r.v4dstIP);
                case "Network": return inClient.m_NetObjects.GetNetObjectName(r.v4srcIP) + " - " + inClient.m_NetObjects.GetNetObjectName(r.v4dstIP);
                case "Destination IP : Service": return r.v4dstIP + " : " + app;
                case "Inbound Interface": return dev + "::" + r.snmpIN;
                case "Outbound Interface": return dev + "::" + r.snmpOUT;
                case "ToS - Source IP : Application": return r.src_tos + " - " + r.v4srcIP + " : " + app;
                // The two addresses are ordered ordinally, so traffic in both directions between
                // them shares one row.
                case "Conversation": return string.CompareOrdinal(r.v4srcIP, r.v4dstIP) < 0 ? r.v4srcIP + " - " + r.v4dstIP : r.v4dstIP + " - " + r.v4srcIP;
                default: return null;
            }
        }

        /// <summary>
        /// Whether a record belongs to a "type=value" tag of a grid object.
        /// </summary>
        public static bool Matches(DFNFCclient inClient, DFNFHeader inHeader, DFNFRecord r, string inType, string inValue)
        {
            // An "interface" tag accepts a record that enters or leaves that interface. A type Key
            // does not know yields null and accepts every record.
            string dev = inHeader.SenderAddr + "::" + inHeader.SrcID;
            if (inType == "interface")
                return inValue == dev + "::" + r.snmpIN || inValue == dev + "::" + r.snmpOUT;
            string key = Key(inClient, inHeader, r, inType);
            return key == null || key == inValue;
        }
    }

    /// <summary>
    /// Descriptive data for one interface, plus the table list that BuildTableList refills and
    /// RecalcInfo updates.
    /// </summary>
    public class DFNFCM_InterfaceInfo
    {
        public string InterfaceID;
        public string InterfaceDesc = "";
        public string SNMPname = "";
        public string SNMPlinkSpeed = "";
        public string SNMPdescription = "";
        public string SNMPAdminStatus = "";
        public string SNMPOperStatus = "";
        public List<DFNet> IPs = new List<DFNet>();
        public List<DataTable> DataTables = new List<DataTable>();
    }

    /// <summary>
    /// Keeps each record with its packet header, which supplies the uptime used for aging and the
    /// device key.
    /// </summary>
    public class DFNFCM_Record
    {
        public DFNFHeader Header;
        public DFNFRecord Record;
    }
}
