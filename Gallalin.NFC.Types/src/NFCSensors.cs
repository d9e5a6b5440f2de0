/*
 * Implements sensors that watch NetFlow packets or a database connection and raise alerts.
 * NFCS_Sensor holds the shared settings: the sensor type, a threshold kept as text in prm, and an
 * event that Alert fires. Subclasses override Analyze to update their own state from each packet
 * and call Alert when their condition is met, and override Clear to drop that state. The silence,
 * scanner and overload sensors key traffic by sender address, source ID and SNMP index. The
 * scanner and overload sensors work over a sliding 60-second window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Types
{
    [Serializable()]
    public enum NFCS_SensorType
    {
        Unknown,
        Silence,
        Scanner,
        Overload,
        DB
    }


    [Serializable()]
    public enum  NFCS_ServiceMessageIcon
    {
        Information, 
        Warning 
    }

    [Serializable()]
    public delegate void OnSensorAlertDelegate(object sender, SensorAlertEventArgs e );

    [Serializable()]
    public class NFCS_Sensor
    {

        /// <summary>
        /// No subclass here assigns Type, so Text reads "Silence sensor" for any sensor whose Type
        /// is left at this default.
        /// </summary>
        public NFCS_SensorType Type = NFCS_SensorType.Silence;
        public    string id;
        /// <summary>
        /// The silence, scanner and overload sensors parse this with Convert.ToInt32 on each check,
        /// so it must hold an integer; the empty default throws FormatException there.
        /// </summary>
        public    string prm = "";
        bool m_Enabled;
        public    DateTime LastRun;

        public bool UseChannels;
        /// <summary>
        /// Clear runs before the new value is stored, so setting Enabled, even to the value it
        /// already has, discards the collected state.
        /// </summary>
        public virtual bool Enabled 
        {  
            get {return this.m_Enabled;} 
            set 
            { 
                Clear(); 
                this.m_Enabled = value; 
            } 
        }


        public virtual string Text
        {
            get
            {
                switch (this.Type)
                {
                    case NFCS_SensorType.Silence:
                        return "Silence sensor";
                    case NFCS_SensorType.Scanner:
                        return "Port scanner sensor";
                    case NFCS_SensorType.Overload:
                        return "Overload sensor";
                    case NFCS_SensorType.DB:
                        return "Database health sensor";
                    default:
                        return "Unknown";
                }
            }
        }
    
        public event OnSensorAlertDelegate OnSensorAlertEvent;



        /// <summary>
        /// LastRun is stamped even when nothing subscribes, so it records the last alert rather
        /// than the last analysis. The event args also carry UseChannels along with the message and
        /// icon.
        /// </summary>
        public virtual void Alert(string inMsg, NFCS_ServiceMessageIcon inIcon)
        {
            this.LastRun = DateTime.Now;
            if (OnSensorAlertEvent != null)
            {
                OnSensorAlertEvent(this, new SensorAlertEventArgs(inMsg , inIcon, this.UseChannels ));
            }
        
        }

        public virtual void Analyze (JALNERO.Network.Netflow.Int.DFNFPacket inPacket)
        {

        }

        public virtual void Clear ()
        {
            
        }

    }

    [Serializable()]
    public class NFCS_SensorSilence : NFCS_Sensor
    {

        /// <summary>
        /// Per-interface record. Alerted starts false and marks an interface already reported
        /// silent, so the warning is raised once per outage.
        /// </summary>
        private class If
        {
            public string IfName;
            public DateTime LastPacket;
            public bool Alerted;

            public If(string inName, DateTime inTime)
	        {
                IfName = inName;
                LastPacket = inTime;
	        }
        }

        List<If> Ifs = new List<If>();

        public override void Analyze(DFNFPacket inPacket)
        {
            if (inPacket != null)
            {
                
                foreach(DFNFRecord vl_r in inPacket.Records)
                {
                    // Interfaces are keyed as SenderAddr::SrcID::index, and each record touches
                    // both its input and output index. An entry is created on first sight with the
                    // current time.
                    If IfIn = this.Ifs.Find((ifc) => ifc.IfName == inPacket.Header.SenderAddr + "::" + inPacket.Header.SrcID + "::" + vl_r.snmpIN);
                    if (IfIn == null)
                    {
                        this.Ifs.Add(new If( inPacket.Header.SenderAddr + "::" + inPacket.Header.SrcID + "::" + vl_r.snmpIN, DateTime.Now )); 
                    }
                    else
                    {
                        IfIn.LastPacket = DateTime.Now;
                        // Traffic on an interface that was reported silent raises one Information
                        // alert and rearms the warning.
                        if (IfIn.Alerted) this.Alert("Silent interface back online " + IfIn.IfName, NFCS_ServiceMessageIcon.Information);
                        IfIn.Alerted = false;

                    }

                    If IfOut = this.Ifs.Find((ifc) => ifc.IfName == inPacket.Header.SenderAddr + "::" + inPacket.Header.SrcID + "::" + vl_r.snmpOUT);
                    if (IfOut == null)
                    {
                        this.Ifs.Add(new If(inPacket.Header.SenderAddr + "::" + inPacket.Header.SrcID + "::" + vl_r.snmpOUT, DateTime.Now)); 
                    }
                    else
                    {
                        IfOut.LastPacket = DateTime.Now;
                        if (IfOut.Alerted) this.Alert("Silent interface back online " + IfOut.IfName, NFCS_ServiceMessageIcon.Information);
                        IfOut.Alerted = false;

                    }

                }
            }

            // This check also runs for a null packet, so calling Analyze(null) on a timer still
            // detects silence. Example: with prm "30", an interface last seen 31 seconds ago is
            // warned about once and stays Alerted until traffic returns.
            foreach (If vl_if in Ifs)
            {
                if (!vl_if.Alerted && DateTime.Now - vl_if.LastPacket > TimeSpan.FromSeconds(Convert.ToInt32(this.prm)))
                {
                    vl_if.Alerted = true;
                    this.Alert(String.Format("Silence detected on interface {0}", vl_if.IfName), NFCS_ServiceMessageIcon.Warning);
                }
            }

        }


        public override void Clear()
        {
            this.Ifs.Clear();
            
        }
    }

  

    [Serializable()]
    public class NFCS_SensorScanner : NFCS_Sensor
    {

        DFNFPackets Packets = new DFNFPackets();



        public override void Analyze(JALNERO.Network.Netflow.Int.DFNFPacket inPacket)
        {
            if (inPacket != null)
            {

                JALNERO.Network.Netflow.Int.DFNFPacket packetCopy;
                // A BinaryFormatter round trip builds a new object graph, so the timestamp and
                // source-IP rewrites below leave the caller's packet unchanged.
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    bf.Serialize(ms, inPacket);
                    ms.Position = 0L;
                    packetCopy = (JALNERO.Network.Netflow.Int.DFNFPacket)bf.Deserialize(ms);
                    ms.Close();
                }
                // GMTime is replaced with the arrival time, so the 60-second pruning measures time
                // since receipt, not the exporter's clock.
                packetCopy.Header.GMTime = DateTime.Now;
                foreach (DFNFRecord vl_r in packetCopy.Records)
                {
                    
                        // Appending the exporter to the source IP keeps one host seen by different
                        // exporters as separate candidates, and puts the exporter into the alert
                        // text.
                        vl_r.v4srcIP = vl_r.v4srcIP + " on " + packetCopy.Header.SenderAddr + "::" + packetCopy.Header.SrcID;
                    
                }
                Packets.Add(packetCopy);
                

            }
           
            Packets.RemoveAll((a) => { return (DateTime.Now - a.Header.GMTime) > TimeSpan.FromSeconds(60); });

            IEnumerable<DFNFRecord> Rs = Packets.SelectMany(Packet => Packet.Records);

            // For each source, counts the distinct lower port of its records (the smaller of
            // source and destination port), taking only records whose v4srcMskBits is 0. Example:
            // ports 1234→22, 1234→80 and 53000→443 give lower ports 22, 80 and 443, a count of 3,
            // which alerts when prm is "3" or less.
            IEnumerable<KeyValue<string, int>> PortCounts = from r in Rs
                                                     group r by r.v4srcIP into grouping
                                                     select new KeyValue<string, int>(grouping.Key, (from a in Rs where (a.v4srcIP == grouping.Key && a.v4srcMskBits == 0) select (a.v4srcPort <= a.v4dstPort ? a.v4srcPort : a.v4dstPort )).Distinct().Count());


            IEnumerable<KeyValue<string, int>> Scanners = PortCounts.Where((a) => { return (a.Value >= Convert.ToInt32(this.prm)); });

            if (Scanners.Count() > 0)
            {
                string vl_m = "Port scanner(s) detected: ";
                foreach (KeyValue<string, int> b in Scanners) vl_m = vl_m + b.Key + " (" + b.Value.ToString() + "); ";
                this.Alert(vl_m, NFCS_ServiceMessageIcon.Warning );
                // Emptying the window after an alert means a source is reported again only after
                // new packets bring it back to the threshold.
                this.Clear();
            }

        }


        public override void Clear()
        {
            this.Packets.Clear();
        }
    }



    /// <summary>
    /// Warns when an interface carries more than prm kbit/s over the last 60 seconds.
    /// </summary>
    [Serializable()]
    public class NFCS_SensorOverload : NFCS_Sensor
    {
        private class Load
        {
            public string IfName;
            public DateTime Time = DateTime.Now;
            public ulong Bytes;
        }

        List<Load> Loads = new List<Load>();

        public override void Analyze(DFNFPacket inPacket)
        {
            if (inPacket == null) return;
            // Only the input side is counted: each record's InBytes is attributed to its snmpIN
            // index.
            foreach (DFNFRecord vl_r in inPacket.Records)
                this.Loads.Add(new Load { IfName = inPacket.Header.SenderAddr + "::" + inPacket.Header.SrcID + "::" + vl_r.snmpIN, Bytes = vl_r.InBytes });
            this.Loads.RemoveAll((a) => { return (DateTime.Now - a.Time) > TimeSpan.FromSeconds(60); });

            foreach (IGrouping<string, Load> vl_if in this.Loads.GroupBy(a => a.IfName))
            {
                // Bytes are summed over the window and divided by the full 60 seconds, even if
                // less time has passed. Example: 7,500,000 bytes gives 8*7,500,000/60/1000 = 1000
                // kbit/s, which does not alert at prm "1000" because the test is strictly greater.
                double vl_kbps = 8.0 * vl_if.Sum(a => (double)a.Bytes) / 60 / 1000;
                if (vl_kbps > Convert.ToInt32(this.prm))
                {
                    this.Alert(String.Format("Overload detected on interface {0} ({1:0} kbit/s)", vl_if.Key, vl_kbps), NFCS_ServiceMessageIcon.Warning);
                    // After the first overloaded interface the window is cleared and the method
                    // returns, so one call raises at most one alert and the rate builds up again
                    // from zero.
                    this.Clear();
                    return;
                }
            }
        }

        public override void Clear()
        {
            this.Loads.Clear();
        }
    }

    /// <summary>
    /// Warns once when the database it watches is not running, and reports once when it runs again.
    /// </summary>
    [Serializable()]
    public class NFCS_SensorDB : NFCS_Sensor
    {
        public NFC_DBconn DB;
        bool Alerted;

        public override void Analyze(DFNFPacket inPacket)
        {
            // The packet is ignored; each call only samples DB.State, and nothing happens until DB
            // is assigned.
            if (this.DB == null) return;
            if (this.DB.State != NFC_DBState.state_ok && !this.Alerted)
            {
                this.Alerted = true;
                this.Alert(String.Format("Database {0} is not running: {1}", this.DB.id, this.DB.State), NFCS_ServiceMessageIcon.Warning);
            }
            else if (this.DB.State == NFC_DBState.state_ok && this.Alerted)
            {
                this.Alerted = false;
                this.Alert(String.Format("Database {0} is running again", this.DB.id), NFCS_ServiceMessageIcon.Information);
            }
        }

        /// <summary>
        /// Resetting Alerted means a database that is still down is warned about again on the next
        /// Analyze.
        /// </summary>
        public override void Clear()
        {
            this.Alerted = false;
        }
    }




    /// <summary>
    /// Mutable key/value pair that the scanner query uses to carry a source and its port count.
    /// </summary>
    public class KeyValue<TKey, TVal>
    {
        public TKey Key;
        public TVal Value;

        public KeyValue(TKey inKey, TVal inValue)
        {
            Key = inKey;
            Value = inValue;
        }
    }
}
