using System;
using System.Linq;
using JALNERO.Network.SNMP;

namespace JALNERO.Network.Netflow.Int.Old
{
    /// <summary>
    /// This type is not marked [Serializable], unlike the v9 types, so binary serialization rejects
    /// it.
    /// </summary>
    public class DFNF5Header
    {
        public string Version;
        public ushort Count;
        public uint SysUpTime;
        public uint EpochSeconds;
        public uint Nanoseconds;
        public uint FlowsSeen;
        public byte EngineType;
        public byte EngineID;
        public ushort SamplingInfo;
        public DateTime GMTime;
        public string SenderAddr;
    }

    public class DFNF5Record
    {
        //Data in Netflow packet header
        public DateTime PacketTime;

        //Data in packet 

        //Flow identification
        public string SourceIPaddr;
        public string DestinationIPaddr;
        public string NextHopRouterIPaddress;
        public string inIfIndex;
        public ushort inIfnum;
        public string outIfIndex;
        public ushort outIfnum;
        public uint PacketCount;
        public uint ByteCount;
        /// <summary>
        /// In NetFlow v5 these are router uptime values in milliseconds, on the same clock as
        /// hdr_SysUpTime.
        /// </summary>
        public uint TimeAtStartOfFlow;
        public uint TimeAtEndOfFlow;

        //Protocol Identification
        public ushort SourcePort;
        public ushort DestinationPort;
        public byte ProtoTypeL4;

        //Autonomous System Identification
        public ushort SrcAutonomousSysID;
        /// <summary>
        /// v5 carries 16-bit AS numbers, so these cannot hold 32-bit ones.
        /// </summary>
        public ushort DstAutonomousSysID;

        //Extras
        public byte SrcMaskBitsCount;
        public byte DstMaskBitsCount;
        public byte TCPflags;
        public byte ToS;

        // Header Data Associated with this packet

        public uint hdr_SysUpTime;
        /// <summary>
        /// Header values are copied onto each record, so a record can be handled apart from its
        /// DFNF5Header.
        /// </summary>
        public uint hdr_EpochSeconds;
        public byte hdr_EngineType;
        public byte hdr_EngineID;
        public DateTime hdr_GMTime;

        //Time of the Flow Start Event
        public DateTime GMTimeStart;

        //Time of the Flow Ending Event
        public DateTime GMTimeEnd;

        //UDP Sender Address from which this packet was sent
        public string SenderAddr;
        public string SenderSrcID;
    }
}
