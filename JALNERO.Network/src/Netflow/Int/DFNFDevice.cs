/*
 * Models one NetFlow exporter, identified by address and engine or source ID, and parses its
 * version 5 and version 9 datagrams into DFNFPacket records. DispatchPacket picks FillPacketV5 or
 * FillPacketV9 by the two version bytes, then makes sure every input and output interface index
 * seen in the records has a DFNFInterface. Version 9 parsing keeps state between packets:
 * templates learned from template flowsets decode later data flowsets, and the last header
 * sequence number is compared to spot gaps. SNMPupdateInfo, which the receiver calls when it
 * creates the device, reads sysName and sysLocation, walks the IP address table into interfaces,
 * and stops further SNMP queries if the first one fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Gallalin.PRT.Net;
using JALNERO.Network;
using JALNERO.Network.SNMP;
using JALNERO.Network.Netflow;
using JALNERO.Network.Netflow.Int.Old;

namespace JALNERO.Network.Netflow.Int
{
   public class DFNFDevice
   {
      /* for client */
      public string SNMPname = "";
      public string SNMPlocation = "";
      /// <summary>
      /// Set to the time of each DispatchPacket call, whether or not parsing succeeds.
      /// </summary>
      public DateTime LastActivity = new DateTime();
      /// <summary>
      /// Holds "00-05" or "00-09" only after a packet of that version has parsed; a failed or
      /// unknown packet resets it to "unknown".
      /// </summary>
      public string LastPacketVersion = "unknown";
      /// <summary>
      /// Cleared when the sysName query fails; DispatchPacket then adds new interfaces without
      /// querying them.
      /// </summary>
      public bool SNMPuse = true;
      public string DeviceAddr = "";
      public string DeviceEngID = "";
      public DFNFInterfaces dfNFInterfaces = new DFNFInterfaces();
      public DFNFTemplates dfTemplates = new DFNFTemplates();
      public DFNFOptTemplates dfOptTemplates = new DFNFOptTemplates();

      public DFNFDevice(string inAddr, string inEngID)
      {
         DeviceAddr = inAddr;
         DeviceEngID = inEngID;
      }

      dGetDeviceSNMPComm m_GetDeviceSNMPComm;
      public event dGetDeviceSNMPComm GetDeviceSNMPComm
      {
         add
         {
            m_GetDeviceSNMPComm += value;
         }
         remove
         {
            m_GetDeviceSNMPComm -= value;
         }
      }

      /// <summary>
      /// Asks the handler chain for this device's community by DeviceID; with several handlers the
      /// last handler's return value wins, and with none the default "public" is used.
      /// </summary>
      public virtual string SNMPcomm
      {
         get
         {
            if (m_GetDeviceSNMPComm != null)
               return m_GetDeviceSNMPComm(DeviceID);
            return "public";
         }
      }

      /// <summary>
      /// Uses the same "address::engineID" form that DFNetflowReceiver builds as its lookup key, so
      /// Devices[...] finds this device.
      /// </summary>
      public virtual string DeviceID
      {
         get
         {
            return DeviceAddr + "::" + DeviceEngID;
         }
      }

      public virtual string DeviceText
      {
         get
         {
            // "snmp error" is the value SNMPupdateInfo treats as a failed query, so it is not
            // shown as a name.
            if (SNMPname != "" && SNMPname != "snmp error")
               return DeviceAddr + "::" + DeviceEngID + " [" + SNMPname + "]";
            return DeviceAddr + "::" + DeviceEngID;
         }
      }

      public string StateText
      {
         get
         {
            // Counts all interfaces, those with ifOperStatus 2 (down) and those with ifAdminStatus
            // 2 (down); for example, 8 interfaces with 2 down and 1 administratively down gives
            // "T/OD/AD: 8/2/1".
            return "T/OD/AD: " +
                    dfNFInterfaces.Count().ToString() + "/" +
                    dfNFInterfaces.Count(a => a.SNMPOperStatus == "2").ToString() + "/" +
                    dfNFInterfaces.Count(a => a.SNMPAdminStatus == "2").ToString();
         }
      }

      /// <summary>
      /// Walks ipAddrTable with GetNext, one row per IP address. For each row it fetches the owning
      /// ifIndex and mask, then that interface's ifDescr, ifAlias, ifSpeed and admin and
      /// operational status, and creates or updates the matching DFNFInterface. The walk ends when
      /// GetNext returns an OID outside the address column, so an empty table returns at once.
      /// </summary>
      void SNMPupdateIfTable()
      {
         // IP-MIB::ipAdEntAddr, the column the walk follows
         string vl_snmpIPtbl = "1.3.6.1.2.1.4.20";
         // Prefix test: an OID that does not start with this text means the walk has left the
         // address column.
         string vl_snmpIPaddr = "1.3.6.1.2.1.4.20.1.1.";
         string vl_snmpOid;

         string vl_ip = "";
         string vl_if = "";
         string vl_msk = "";
         string vl_ifName = "";
         string vl_ifAdm = "";
         string vl_ifOper = "";
         string vl_ifAlias = "";
         string vl_ifSpeed = "";

         DFNFInterface vl_dfNFInterface;

         using (DFSNMPMgr SNMPDev = new DFSNMPMgr())
         {
            // дабы уменьшить число запросов, лучше считать сначала IP - адреса и маски

            vl_ip = SNMPDev.snmpGetNext(DeviceAddr, SNMPcomm, vl_snmpIPtbl, out vl_snmpOid);
            if (vl_snmpOid.IndexOf(vl_snmpIPaddr) != 0)
               return;
            // The row index is the address itself, so the value just read is reused to build the
            // .1.2 (ifIndex) and .1.3 (mask) OIDs of the same row.
            vl_if = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, vl_snmpIPtbl + ".1.2." + vl_ip);
            vl_msk = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, vl_snmpIPtbl + ".1.3." + vl_ip);

            vl_ifName = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.2." + vl_if);
            vl_ifAlias = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.31.1.1.1.18." + vl_if);
            vl_ifSpeed = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.5." + vl_if);
            vl_ifAdm = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.7." + vl_if);
            vl_ifOper = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.8." + vl_if);
            // Interfaces are matched by InterfaceID against DeviceID plus "::" plus the ifIndex,
            // so a row for an interface already found from flow records updates it instead of
            // adding a duplicate.
            vl_dfNFInterface = dfNFInterfaces.FirstOrDefault(a => a.InterfaceID == DeviceID + "::" + vl_if);
            if (vl_dfNFInterface == null)
            {
               vl_dfNFInterface = new DFNFInterface(this);
               dfNFInterfaces.Add(vl_dfNFInterface);
            }
            vl_dfNFInterface.InterfaceNum = vl_if;
            vl_dfNFInterface.SNMPname = vl_ifName;
            vl_dfNFInterface.SNMPAdminStatus = vl_ifAdm;
            vl_dfNFInterface.SNMPOperStatus = vl_ifOper;
            vl_dfNFInterface.SNMPLinkSpeed = vl_ifSpeed;
            vl_dfNFInterface.SNMPDescription = vl_ifAlias;
            // An address already listed on the interface only has its mask refreshed.
            if (vl_dfNFInterface.IPs.FirstOrDefault(a => a.ip == vl_ip) == null)
               vl_dfNFInterface.IPs.Add(new DFIPAddress(vl_ip, vl_msk));
            else
               vl_dfNFInterface.IPs.FirstOrDefault(a => a.ip == vl_ip).msk = vl_msk;

            while (true)
            {
               // GetNext from the previous row's address OID returns the next row in OID order.
               vl_ip = SNMPDev.snmpGetNext(DeviceAddr, SNMPcomm, vl_snmpIPtbl + ".1.1." + vl_ip, out vl_snmpOid);
               vl_if = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, vl_snmpIPtbl + ".1.2." + vl_ip);
               vl_msk = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, vl_snmpIPtbl + ".1.3." + vl_ip);

               vl_ifName = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.2." + vl_if);
               vl_ifAlias = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.31.1.1.1.18." + vl_if);
               vl_ifSpeed = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.5." + vl_if);
               vl_ifAdm = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.7." + vl_if);
               vl_ifOper = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.2.2.1.8." + vl_if);

               // End test for the walk; values fetched for the out-of-column OID are not stored.
               if (vl_snmpOid.IndexOf(vl_snmpIPaddr) != 0)
                  break;

               vl_dfNFInterface = dfNFInterfaces.FirstOrDefault(a => a.InterfaceID == DeviceID + "::" + vl_if);
               if (vl_dfNFInterface == null)
               {
                  vl_dfNFInterface = new DFNFInterface(this);
                  dfNFInterfaces.Add(vl_dfNFInterface);
               }
               vl_dfNFInterface.InterfaceNum = vl_if;
               vl_dfNFInterface.SNMPname = vl_ifName;
               vl_dfNFInterface.SNMPAdminStatus = vl_ifAdm;
               vl_dfNFInterface.SNMPOperStatus = vl_ifOper;
               vl_dfNFInterface.SNMPLinkSpeed = vl_ifSpeed;
               vl_dfNFInterface.SNMPDescription = vl_ifAlias;

               if (vl_dfNFInterface.IPs.FirstOrDefault(a => a.ip == vl_ip) == null)
                  vl_dfNFInterface.IPs.Add(new DFIPAddress(vl_ip, vl_msk));
               else
                  vl_dfNFInterface.IPs.FirstOrDefault(a => a.ip == vl_ip).msk = vl_msk;


            }
         }
      }

      /// <summary>
      /// Queries sysName first as a probe: an "snmp error" result disables SNMP for this device and
      /// skips the rest. Otherwise it reads sysLocation, walks the address table, then refreshes
      /// every known interface, including ones found only from flow records.
      /// </summary>
      public void SNMPupdateInfo()
      {
         // https://tools.ietf.org/html/rfc1213
         DFSNMPMgr SNMPDev = new DFSNMPMgr();
         SNMPname = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.1.5.0");
         if (SNMPname == "snmp error")
         {
            SNMPuse = false;
            return;
         }
         SNMPlocation = SNMPDev.snmpGet(DeviceAddr, SNMPcomm, "1.3.6.1.2.1.1.6.0");
         SNMPupdateIfTable();

         foreach (DFNFInterface a in dfNFInterfaces)
            a.SNMPupdateInfo(DeviceAddr, SNMPcomm);

      }

      /// <summary>
      /// Header sequence of the previous packet from this device, written by both parsers; the
      /// initial 0 turns off the gap check.
      /// </summary>
      private uint m_LastHeaderSeqNum = 0;

      public event EventHandler OnMissingPacket;

      /// <summary>
      /// Versions other than 5 and 9 fail both tests and return a packet with only Version set and
      /// no records. A version 5 datagram too short for its record count returns early with the
      /// header filled, so its interfaces are not registered.
      /// </summary>
      public DFNFPacket DispatchPacket(byte[] inBytes)
      {
         LastActivity = DateTime.Now;
         LastPacketVersion = "unknown";
         /* Load Packet Header */
         DFNFPacket vl_ret = new DFNFPacket();
         vl_ret.Version = BitConverter.ToString(inBytes, 0, 2);
         /*
            Offset: 0 Bytes  Content: uint16_t  Description: version number
            Offset: 2 Bytes  Content: uint16_t  Description: number of flow records, up to 30
            Offset: 4 Bytes  Content: uint32_t  Description: sysUptime (in msec)
            Offset: 8 Bytes  Content: uint32_t  Description: seconds since 0000 Coordinated Universal Time 1970
            Offset: 12 Bytes Content: uint32_t  Description: sequence number of flows seen
            Offset: 16 Bytes Content: uint32_t  Description: engine ID
         */
         if (vl_ret.Version == "00-09")
         {
            if (!FillPacketV9(vl_ret, inBytes))
               return vl_ret;
            LastPacketVersion = vl_ret.Version;
         }
         if (vl_ret.Version == "00-05")
         {
            if (!FillPacketV5(vl_ret, inBytes))
               return vl_ret;
            LastPacketVersion = vl_ret.Version;
         }

         // Each record's input and output ifIndex gets an interface if one is missing; for
         // example, a first record with snmpIN 3 and snmpOUT 5 adds interfaces 3 and 5 and, while
         // SNMPuse holds, queries each one at once.
         foreach (DFNFRecord vl_r in vl_ret.Records)
         {
            /* Load Interface */
            if (dfNFInterfaces.Find(ifc => ifc.InterfaceID == DeviceID + "::" + vl_r.snmpIN) == null)
            {
               DFNFInterface vl_f = new DFNFInterface(this);
               vl_f.InterfaceNum = Convert.ToString(vl_r.snmpIN);
               dfNFInterfaces.Add(vl_f);
               if (SNMPuse)
                  vl_f.SNMPupdateInfo(DeviceAddr, SNMPcomm);
            }
            if (dfNFInterfaces.Find(ifc => ifc.InterfaceID == DeviceID + "::" + vl_r.snmpOUT) == null)
            {
               DFNFInterface vl_f = new DFNFInterface(this);
               vl_f.InterfaceNum = Convert.ToString(vl_r.snmpOUT);
               dfNFInterfaces.Add(vl_f);
               if (SNMPuse)
                  vl_f.SNMPupdateInfo(DeviceAddr, SNMPcomm);
            }
         }
         return vl_ret;
      }

      /// <summary>
      /// Reads the fixed header, checks that the datagram holds count records, then decodes each
      /// record at its offset. Returns false only for a datagram that is too short; the header
      /// fields are filled either way.
      /// </summary>
      bool FillPacketV5(DFNFPacket inPacket, byte[] inBytes)
      {
         inPacket.Header.version = BitConverter.ToString(inBytes, 0, 2);
         inPacket.Header.count = dfBitConverter.ToUInt16(inBytes, 2);
         inPacket.Header.sys_uptime = dfBitConverter.ToUInt32(inBytes, 4);
         inPacket.Header.unix_secs = dfBitConverter.ToUInt32(inBytes, 8);
         // Version 5 keeps its flow sequence at offset 16 and its engine bytes at 20 and 21; bytes
         // 12 to 15 are not read.
         inPacket.Header.pck_seq = dfBitConverter.ToUInt32(inBytes, 16);
         inPacket.Header.src_id = new byte[] { 0, 0, inBytes[20], inBytes[21] };
         inPacket.Header.SrcID = BitConverter.ToString(inPacket.Header.src_id);
         inPacket.Header.SenderAddr = DeviceAddr;
         inPacket.Header.GMTime = new DateTime(1970, 1, 1);
         // unix_secs counts seconds from the Unix epoch, so 86400 adds one day; the resulting
         // DateTime has an unspecified Kind.
         inPacket.Header.GMTime = inPacket.Header.GMTime.Add(TimeSpan.FromSeconds(inPacket.Header.unix_secs));
         m_LastHeaderSeqNum = inPacket.Header.pck_seq;
         // With count 30, the datagram must hold the header plus 30 record sizes; fewer bytes
         // return false before any record is read, so no read goes past the end.
         if (inBytes.Length < DFNF5Sizes.DFNF5HeaderSize + inPacket.Header.count * DFNF5Sizes.DFNF5RecordSize)
            return false;
         /* Load Records */
         int vl_sP = DFNF5Sizes.DFNF5HeaderSize;
         // A count of 0 makes the bound -1, so no records are read.
         for (int i = 0; i <= inPacket.Header.count - 1; i++)
         {
            DFNFRecord vl_r = new DFNFRecord();
            // IPs - 0
            vl_r.v4srcIP = dfBitConverter.ToIP4String(inBytes, vl_sP);
            vl_r.v4srcIPbytes = new byte[] { inBytes[vl_sP + 0], inBytes[vl_sP + 1], inBytes[vl_sP + 2], inBytes[vl_sP + 3] };
            vl_r.v4dstIP = dfBitConverter.ToIP4String(inBytes, vl_sP + 4);
            vl_r.v4dstIPbytes = new byte[] { inBytes[vl_sP + 4], inBytes[vl_sP + 5], inBytes[vl_sP + 6], inBytes[vl_sP + 7] };
            vl_r.v4nextHopIP = dfBitConverter.ToIP4String(inBytes, vl_sP + 8);
            // stamps - 24, 28
            vl_r.first_switched = dfBitConverter.ToUInt32(inBytes, vl_sP + 24);
            vl_r.last_switched = dfBitConverter.ToUInt32(inBytes, vl_sP + 28);
            // ifIDs - 12, 14
            vl_r.snmpIN = dfBitConverter.ToUInt16(inBytes, vl_sP + 12);
            vl_r.snmpOUT = dfBitConverter.ToUInt16(inBytes, vl_sP + 14);
            // totals - 16, 20
            vl_r.InPackets = dfBitConverter.ToUInt32(inBytes, vl_sP + 16);
            vl_r.InBytes = dfBitConverter.ToUInt32(inBytes, vl_sP + 20);
            vl_r.v4srcPort = dfBitConverter.ToUInt16(inBytes, vl_sP + 32);
            vl_r.v4dstPort = dfBitConverter.ToUInt16(inBytes, vl_sP + 34);
            vl_r.tcp_flags = inBytes[vl_sP + 37];
            vl_r.Protocol = inBytes[vl_sP + 38];
            // Keeps the top six bits of the byte at offset 39; for example, 0xB8 becomes 46.
            vl_r.src_tos = (byte)(inBytes[vl_sP + 39] >> 2);
            vl_r.src_as = dfBitConverter.ToUInt16(inBytes, vl_sP + 40);
            vl_r.dst_as = dfBitConverter.ToUInt16(inBytes, vl_sP + 42);
            vl_r.v4srcMskBits = inBytes[vl_sP + 44];
            vl_r.v4dstMskBits = inBytes[vl_sP + 45];
            // Records have a fixed size, so the offset steps by one record size regardless of
            // which fields were read.
            vl_sP += DFNF5Sizes.DFNF5RecordSize;
            inPacket.Records.Add(vl_r);
         }
         return true;
      }

      /// <summary>
      /// Parses the version 9 header, raises OnMissingPacket on a sequence gap, then walks the
      /// flowsets after the 20-byte header using their own length fields. Template (id 0) and
      /// options template (id 1) flowsets update the device's stored templates. Ids of 256 and
      /// above are data decoded with the template of that id, and other ids are skipped. It always
      /// returns true.
      /// </summary>
      bool FillPacketV9(DFNFPacket inPacket, byte[] inBytes)
      {
         inPacket.Header.version = BitConverter.ToString(inBytes, 0, 2);
         // received dec "9", converted in to hex "00-09"
         inPacket.Header.count = dfBitConverter.ToUInt16(inBytes, 2);
         inPacket.Header.sys_uptime = dfBitConverter.ToUInt32(inBytes, 4);
         inPacket.Header.unix_secs = dfBitConverter.ToUInt32(inBytes, 8);
         // Version 9 places the sequence at offset 12 and a four-byte source ID at offset 16,
         // unlike version 5.
         inPacket.Header.pck_seq = dfBitConverter.ToUInt32(inBytes, 12);
         inPacket.Header.src_id = new byte[] { inBytes[16], inBytes[17], inBytes[18], inBytes[19] };
         inPacket.Header.SrcID = BitConverter.ToString(inBytes, 16, 4);
         inPacket.Header.SenderAddr = DeviceAddr;
         inPacket.Header.GMTime = new DateTime(1970, 1, 1);
         inPacket.Header.GMTime = inPacket.Header.GMTime.Add(TimeSpan.FromSeconds(inPacket.Header.unix_secs));
         // a device's first packet has nothing before it to miss
         if (m_LastHeaderSeqNum != 0 && inPacket.Header.pck_seq > (m_LastHeaderSeqNum + 1) && OnMissingPacket != null)
            OnMissingPacket(this, new EventArgs());
         // Stored even when lower than the previous value, so a restarted exporter resets the
         // baseline; after 100, sequence 103 raises the event above, while 101 or 100 does not.
         m_LastHeaderSeqNum = inPacket.Header.pck_seq;
         // processing
         ushort vl_id = 0;
         ushort vl_fl = 0;
         // The header count does not bound the walk; each step advances by the flowset length, so
         // flowsets of 60 and 48 bytes start at 20, 80 and 128.
         for (int i = 20; i <= inBytes.Count() - 1; i += vl_fl)
         {
            vl_id = dfBitConverter.ToUInt16(inBytes, i);
            vl_fl = dfBitConverter.ToUInt16(inBytes, i + 2);
            // a flowset is at least as long as its own id and length fields
            if (vl_fl < 4 || vl_fl > inBytes.Length - i)
               break;
            if (vl_id <= 255)
            {
               switch (vl_id)
               {
                  case 0:
                     dfTemplates.UpdateFromBytes(inBytes, i);
                     break;
                  case 1:
                     dfOptTemplates.UpdateFromBytes(inBytes, i);
                     break;
                  default:
                     break;
               }
               // Control flowsets are never treated as data, whether or not they were handled.
               continue;
            }
            int vl_ps = i;
            vl_ps += 4;
            // Data whose template has not yet arrived, in this or an earlier packet, is skipped
            // and lost. A template flowset earlier in the same datagram is already applied,
            // because flowsets are walked in order.
            DFNFTemplate vl_t = dfTemplates[vl_id];
            if (vl_t != null)
            {
               // Reads records while a full template's field lengths still fit before the flowset
               // end i + vl_fl, so trailing bytes shorter than one record are left unread.
               while (vl_ps + vl_t.Fields.Sum(f => f.FLength) <= i + vl_fl)
               {
                  inPacket.Records.Add(vl_t.GetRecord(inBytes, vl_ps, out vl_ps));
                  vl_ps++;
               }
            }
         }
         return true;
      }
   }

   [Serializable()]
   public class DFNFDevices : List<DFNFDevice>
   {
      public DFNFDevices()
      {
      }

      /// <summary>
      /// Linear search by DeviceID; returns null when no device matches, which DispatchNFpacket
      /// relies on to create one.
      /// </summary>
      public DFNFDevice this[string inDeviceID]
      {
         get 
         {
            return this.FirstOrDefault(i => i.DeviceID == inDeviceID);
         }
      }

   }
}
