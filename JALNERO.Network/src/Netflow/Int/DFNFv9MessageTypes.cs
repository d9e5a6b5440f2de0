/*
 * Plain serializable holders for decoded flow-export data: a DFNFPacket pairs one DFNFHeader with
 * a DFNFRecords list of DFNFRecord entries, and DFNFPackets collects whole packets.
 * DFNFTemplate.GetRecord fills a DFNFRecord one field at a time. Any field the active template
 * does not carry keeps the initial value set here.
 */
using System;
using System.Collections.Generic;
using JALNERO.Network.Netflow.Int.Old;
using Gallalin.PRT.Net;

//NOTES:
//! Version 9 Packets contain multiple FlowSets. A number of Flow Records can 
//! exist inside a signle FlowSet.
namespace JALNERO.Network.Netflow.Int
{
    [System.Serializable]
    public class DFNFHeader
    {
        public string version;
        public ushort count;
        public uint sys_uptime;
        public uint unix_secs;
        public uint pck_seq;
        public byte[] src_id;
        public string SrcID;
        public string SenderAddr;
        public DateTime GMTime;
        public Guid RcvrID;
    }

    [System.Serializable]
    public class DFNFRecord
    {
        public ulong snmpIN;
        public ulong snmpOUT;
        public string v4srcIP = "";
        public ushort v4srcPort;
        public byte v4srcMskBits;
        /// <summary>
        /// Holds the four raw source address octets, which GetRecord copies next to the dotted
        /// string; it stays as allocated when the template has no source address field.
        /// </summary>
        public byte[] v4srcIPbytes = new byte[4];
        public string v4dstIP = "";
        public ushort v4dstPort;
        public byte v4dstMskBits;
        public byte[] v4dstIPbytes = new byte[4];
        /// <summary>
        /// Defaults to 4 and changes only when the template carries an IP protocol version field.
        /// </summary>
        public byte IPProtocolVersion = 4;
        public string v4nextHopIP = "";
        public byte Protocol;
        public ulong InBytes;
        public ulong InPackets;
        public ulong OutBytes;
        public ulong OutPackets;
        public ulong Flows;
        public string if_name = "";
        public string if_desc = "";
        public string sampler_name = "";
        /// <summary>
        /// These MAC strings come from BitConverter.ToString, so six bytes read as hyphen-separated
        /// hex pairs such as "00-1A-2B-3C-4D-5E".
        /// </summary>
        public string macInSrc = "";
        public string macOutDst = "";
        public string macInDst = "";
        public string macOutSrc = "";
        public uint first_switched;
        public uint last_switched;
        /// <summary>
        /// GetRecord stores the type-of-service byte shifted right by two, keeping only its upper
        /// six bits.
        /// </summary>
        public byte src_tos;
        public byte dst_tos;
        public byte tcp_flags;
        public ushort icmp_type;
        public byte direction;
        public byte fwd_status;
        public byte flow_sampler_id;
        public uint src_as;
        public uint dst_as;
    }

    [System.Serializable]
    public class DFNFRecords : System.Collections.Generic.List<DFNFRecord>
    {
    }

    [System.Serializable]
    public class DFNFPackets : System.Collections.Generic.List<DFNFPacket>
    {
    }

    [System.Serializable]
    public class DFNFPacket
    {
        public string Version = "";
        public DFNFHeader Header = new DFNFHeader();
        public DFNFRecords Records = new DFNFRecords();
    }
}
