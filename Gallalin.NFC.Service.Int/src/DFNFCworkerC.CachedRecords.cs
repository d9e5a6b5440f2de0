/*
 * Builds report tables from a cached list of flow records for one interface.
 * GetTable_InboundServices holds a wait-handle gate over CachedRecords2 for its whole run. It
 * prunes records older than three minutes and groups the remaining inbound records by application
 * and source network. The ten largest groups become rows with byte totals and bandwidth, followed
 * by a row for the rest. RecordPrototype is the shape of each cached record, and GetTestTable
 * returns fixed sample data in the same table types.
 */
using System;
using System.Net.Security;
using System.ComponentModel;
using System.Timers;
using System.Xml.Serialization;
using System.Data.Common;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using Gallalin.PRT.NFC.Types;

namespace Gallalin.NFC.Service.Int
{
    public partial class DFNFCworkerC :  Component
    {
    /// <summary>
    /// One cached flow record. The report joins the sender address, source ID and an SNMP interface
    /// index into an interface key, and joins Application with SrcNetwork into a group key.
    /// </summary>
    private class RecordPrototype
    {
        /// <summary>
        /// Set when the record is created. Before each report reads the cache, records whose
        /// LocalDT is more than three minutes old are removed.
        /// </summary>
        public DateTime LocalDT = DateTime.Now;
        public string RcvrGUID;
        public string Header_SenderAddr;
        public DateTime LogDate = DateTime.Now;
        public DateTime DeviceDate = DateTime.Now;
        public string Header_SrcID;
        public DateTime Header_GMTime;
        public uint Header_unix_secs;
        public string if_desc;
        public string if_name;
        public string sampler_name;
        public ulong snmpIN;
        public ulong snmpOUT;
        public string v4srcIP;
        public ushort v4srcPort;
        public byte v4srcMskBits;
        public string v4dstIP;
        public ushort v4dstPort;
        public byte v4dstMskBits;
        public string v4nextHopIP;
        public byte Protocol;
        public ushort icmp_type;
        public byte direction;
        public byte tcp_flags;
        public byte fwd_status;
        public UInt32 src_as;
        public byte src_tos;
        public UInt32 dst_as;
        public byte dst_tos;
        /// <summary>
        /// The report uses the span from the earliest first_switched to the latest last_switched as
        /// its bandwidth interval, treating the values as milliseconds.
        /// </summary>
        public UInt32 first_switched;
        public UInt32 last_switched;
        public ulong Flows;
        public ulong InBytes;
        public ulong InPackets;
        public ulong OutBytes;
        public ulong OutPackets;
        public string Application;
        public int Served;
        public string SrcNetwork;
        public string DstNetwork;
        public int RecordsAggregated;
    }

    /// <summary>
    /// Class RecordPrototypes inherits from List<RecordPrototype> to make CachedRecords type safe
    /// </summary>
    private class RecordPrototypes : List<RecordPrototype> { } 
    public dc_DataTable GetTable_InboundServices(string inInterfaceID)
    {
        // Blocks until the gate is signalled and leaves it unsignalled, so other callers of the
        // same gate wait. Every path out of the try reaches the Set in the finally block.
        m_ARE_LockCachedRecords.WaitOne();
        m_ARE_LockCachedRecords.Reset();

        dc_DataTable oo_dc_Table = new dc_DataTable();
        oo_dc_Table.Title = "Services accessed";
        oo_dc_Table.Subtitle = "-";
        oo_dc_Table.Description = "Inbound ingress traffic selected";
        dc_TableRow oo_HeaderRow = new dc_TableRow();
        oo_HeaderRow.Name = "Service"; oo_HeaderRow.Val1 = "Source Network"; oo_HeaderRow.Val2 = "Traffic, B"; oo_HeaderRow.Val3 = "BW, kbs";
        oo_dc_Table.Rows.Add(oo_HeaderRow);
        try
        {
            {
                
                // очистим устаревшие записи
                CachedRecords2.RemoveAll(a => a.LocalDT < DateTime.Now.AddMinutes(-3));

                int counter = 0;
                // The interface key is Header_SenderAddr::Header_SrcID::snmpIN, so inInterfaceID
                // must use that same format. Only direction 0 records with Served 0 or 2 pass. The
                // query is lazy and runs again for each Min, Max, Sum and the ordering below, all
                // of which happen while the gate is held.
                var items = from b in
                                                  CachedRecords2.
                                                      Where(b => (b.Served == 2 || b.Served == 0) && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID && b.direction == 0)

                            group b by b.Application + "***###***" + b.SrcNetwork
                                                  into c
                            select new
                            {
                                // Key holds the application and source network joined by the
                                // separator, and the row code splits it apart again. rIN and rOUT
                                // each take the larger of the direction 0 and direction 1 InBytes
                                // sums; rOUT matches the key on snmpOUT instead of snmpIN.
                                c.Key,
                                _sutNewest = c.Max(b => b.last_switched),
                                _sutOldest = c.Min(b => b.first_switched),
                                _sutInterval = (c.Max(b => (double)b.last_switched) - c.Min(b => (double)b.first_switched)) / 1000.0,
                                rIN = c.Where(b => b.direction == 0 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                                      > c.Where(b => b.direction == 1 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                                    ? c.Where(b => b.direction == 0 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                                    : c.Where(b => b.direction == 1 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpIN.ToString() == inInterfaceID).Sum(b => (long)b.InBytes),
                                rOUT = c.Where(b => b.direction == 0 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpOUT.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                                       > c.Where(b => b.direction == 1 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpOUT.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                                    ? c.Where(b => b.direction == 0 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpOUT.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                                    : c.Where(b => b.direction == 1 && b.Header_SenderAddr + "::" + b.Header_SrcID + "::" + b.snmpOUT.ToString() == inInterfaceID).Sum(b => (long)b.InBytes)
                            };
                     counter = 0;
                     // With no matching records, Min throws and the catch returns the table with
                     // only its header row. min and max span all groups, so every row is divided
                     // by the same interval.
                     double min = items.Min(a => a._sutOldest);
                     double max = items.Max(a => a._sutNewest);
                long rIN=0, rOUT;
                rOUT = 0;
                foreach (var x in
                    items.
                    OrderByDescending(a => a.rIN + a.rOUT)
                        )
                {
                    dc_TableRow oo_Row = new dc_TableRow();
                  

                    oo_Row.Name = x.Key.Split(new string[] { "***###***" }, StringSplitOptions.None)[0];
                    oo_Row.Val1 = x.Key.Split(new string[] { "***###***" }, StringSplitOptions.None)[1];
                    oo_Row.Val2 = x.rIN + x.rOUT;
                    rIN += x.rIN;
                    rOUT += x.rOUT;
                    // Converts bytes to kilobits, then to a per-second rate assuming millisecond
                    // timestamps. For example, 128000 bytes gives 1000 kbit, and over an interval
                    // of 2000 gives 1000*1000/2000 = 500. A zero interval is replaced by 1 to
                    // avoid dividing by zero.
                    double bits = 8.0 * (x.rIN + x.rOUT) / (1024.0);
                    double interval = ((max - min) == 0) ? 1 : (max - min);
                    double bps = 1000 * bits / interval;
                    oo_Row.Val3 = Math.Round(bps, 0);
                    oo_dc_Table.Rows.Add(oo_Row);
                    ++counter;
                    // Stops after the tenth row and adds a row holding the bytes of all remaining
                    // groups, computed as the total minus what was shown. With exactly ten groups,
                    // this row is still added with 0.
                    if (counter >= 10)
                    {
                        dc_TableRow ml_RestRow = new dc_TableRow();
                        ml_RestRow.Name = "All over";
                        ml_RestRow.Val2 = items.Sum(a => a.rOUT) - rOUT+ (items.Sum(a => a.rIN) - rIN);
                        oo_dc_Table.Rows.Add(ml_RestRow);
                        break;
                    }
                }
                return oo_dc_Table;
            }
        }
        catch (Exception)
        {
            // Any failure returns whatever rows were added so far.
            return oo_dc_Table;
        }
        finally
        {
            // Reopens the gate on every exit, including both returns above.
            m_ARE_LockCachedRecords.Set();
        }
    }
    /// <summary>
    /// Fixed sample table: five rows where row i has Val1 100, Val2 i*1024 and Val3 i*2048 (row 2
    /// gives 2048 and 4096), plus an empty footer.
    /// </summary>
    public dc_DataTable GetTestTable()
    {
        dc_DataTable oo_Table = new dc_DataTable();
        oo_Table.Header = new object[] { "Appp ", 1024, 2048 };
        for (int i = 0; i < 5; i++)
        {
            dc_TableRow dc_Row = new dc_TableRow();
            dc_Row.Name = "Appp Appp Appp Appp Appp Appp Appp Appp Appp Appp " + i.ToString(); dc_Row.Val1 = 100; dc_Row.Val2 = i * 1024; dc_Row.Val3 = i * 2048;
            oo_Table.Rows.Add(dc_Row);
        }
        oo_Table.Footer = new dc_TableRow();
        return oo_Table;
        
    }
    } 
} 
