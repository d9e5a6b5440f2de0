/*
 * Models a flow exporter's interfaces and the template definitions needed to decode its flow data.
 * DFNFInterface polls one interface over SNMP, using its InterfaceNum as the OID instance suffix,
 * for status text and octet checkpoints. DFNFTemplates and DFNFOptTemplates parse template and
 * options-template flowsets into lists keyed by template ID, and a later definition with the same
 * ID replaces the field list in place. DFNFTemplate.GetRecord then walks a template's fields over
 * a data flowset to build one DFNFRecord and hands back the cursor. A template must therefore be
 * parsed before records that reference its ID can be decoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using JALNERO.Network.SNMP;

namespace JALNERO.Network.Netflow.Int
{
    [System.Serializable]
    public class DFIPAddressList : List<DFIPAddress>
    {
    }

    [System.Serializable]
    public class DFIPAddress
    {
        public string ip = "";
        public string msk = "";

        public DFIPAddress()
        {
        }

        public DFIPAddress(string inIP, string inMSK)
        {
            ip = inIP;
            msk = inMSK;
        }
    }

    /// <summary>
    /// Holds SNMP-derived text for one interface number of a device; every SNMP string stays ""
    /// until SNMPupdateInfo runs.
    /// </summary>
    public class DFNFInterface
    {
        //private
        private DFNFDevice Device;

        //public
        public string SNMPname = "";
        public string SNMPDescription = "";
        public string SNMPLinkSpeed = "";
        public string SNMPAdminStatus = "";
        public string SNMPOperStatus = "";

        public List<DFIPAddress> IPs = new List<DFIPAddress>();

        public string InterfaceNum = "";
        //Methods
        //Constructor
        public DFNFInterface(DFNFDevice inDevice)
        {
            // The device is needed by InterfaceID and InterfaceText, which both dereference it, so
            // a null device makes those properties throw.
            Device = inDevice;
        }

        public virtual string InterfaceID
        {
            // The ID is the device ID and the interface number joined by "::", e.g. device "R1"
            // with InterfaceNum "3" gives "R1::3".
            get { return Device.DeviceID + "::" + InterfaceNum; }
        }

        public virtual string InterfaceText
        {
            get
            {
                // The literal "snmp error" counts as no name, so only a real name is bracketed,
                // e.g. "R1::3[Gi0/1]", and otherwise the result is the same as InterfaceID.
                if (SNMPname != "" && SNMPname != "snmp error")
                {
                    return Device.DeviceID + "::" + InterfaceNum + "[" + SNMPname + "]";
                }
                else
                {
                    return Device.DeviceID + "::" + InterfaceNum;
                }
            }
        }

        /// <summary>
        /// LoadCurrentInfo
        /// </summary>
        ///
        public void SNMPupdateInfo(string inAddr, string inComm)
        {
            try
            {
                // The using block disposes the manager even when a get throws.
                using (JALNERO.Network.SNMP.DFSNMPMgr SNMPDev = new JALNERO.Network.SNMP.DFSNMPMgr())
                {
                    SNMPname = SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.2.2.1.2." + InterfaceNum);
                    SNMPLinkSpeed = SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.2.2.1.5." + InterfaceNum);
                    SNMPDescription = SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.31.1.1.1.18." + InterfaceNum);
                    SNMPAdminStatus = SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.2.2.1.7." + InterfaceNum);
                    SNMPOperStatus = SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.2.2.1.8." + InterfaceNum);
                }
            }
            catch (Exception)
            {
            }
        }

         /// <summary>
         /// Reads the system uptime scalar and the two per-interface octet values in one session.
         /// Returns null instead of a partly filled checkpoint on any failure, including
         /// Convert.ToInt64 rejecting a non-numeric reply, so callers must check for null.
         /// </summary>
         public DFSNMPinterfaceCheckPoint SNMPgetCheckPoint(string inAddr, string inComm)
         {
             DFSNMPinterfaceCheckPoint Ret = new DFSNMPinterfaceCheckPoint();
             try
             {
                 using (JALNERO.Network.SNMP.DFSNMPMgr SNMPDev = new JALNERO.Network.SNMP.DFSNMPMgr())
                 {
                     // The ".0" suffix addresses a scalar object, unlike the interface-indexed
                     // OIDs below.
                     Ret.sys_uptime = Convert.ToInt64(SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.1.3.0"));
                     Ret.InOctets = Convert.ToInt64(SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.2.2.1.10." + InterfaceNum));
                     Ret.OutOctets = Convert.ToInt64(SNMPDev.snmpGet(inAddr, inComm, "1.3.6.1.2.1.2.2.1.16." + InterfaceNum));
                     return Ret;
                 }
             }
             catch (Exception)
             {
                 return null;
             }
         }
    }

    public class DFNFInterfaces : List<DFNFInterface>
    {
    }

    /// <summary>
    /// One type/length pair from a template; FLength tells GetRecord how many bytes to step past,
    /// whatever the type.
    /// </summary>
    public class DFNFTemplateField
    {
        public DFNFFieldType FType;
        public ushort FLength;
        public DFNFTemplateField(DFNFFieldType inType, ushort inLength)
        {
            FType = inType;
            FLength = inLength;
        }
    }

    public class DFNFTemplateFields : List<DFNFTemplateField>
    {
    }

    /// <summary>
    /// Ordered field list for one template ID; the order must match the byte order of the data
    /// records it decodes.
    /// </summary>
    public class DFNFTemplate
    {
        //INIT
        public ushort TemplateID;

        //PARM
        public DFNFTemplateFields Fields = new DFNFTemplateFields();

        //CTOR
        public DFNFTemplate(ushort inTemplateID)
        {
            this.TemplateID = inTemplateID;
        }

        //METHODS
        public DFNFRecord GetRecord(byte[] inBytes, int inCursor, out int outCursor)
        {
            DFNFRecord Ret = new DFNFRecord();
            foreach (DFNFTemplateField Fld in Fields)
            {
                switch (Fld.FType)
                {
                    case DFNFFieldType.INPUT_SNMP:
                        // Passing FLength lets the template, not a fixed width, decide how many
                        // bytes make up the counter.
                        Ret.snmpIN = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.OUTPUT_SNMP:
                        Ret.snmpOUT = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.IPV4_SRC_ADDR:
                        // Always reads four bytes from the cursor, whatever FLength says; the
                        // cursor still moves by FLength afterwards.
                        Ret.v4srcIP = dfBitConverter.ToIP4String(inBytes, inCursor);
                        Ret.v4srcIPbytes[0] = inBytes[inCursor];
                        Ret.v4srcIPbytes[1] = inBytes[inCursor + 1];
                        Ret.v4srcIPbytes[2] = inBytes[inCursor + 2];
                        Ret.v4srcIPbytes[3] = inBytes[inCursor + 3];
                        break;
                    case DFNFFieldType.L4_SRC_PORT:
                        // Reads two bytes regardless of FLength.
                        Ret.v4srcPort = dfBitConverter.ToUInt16(inBytes, inCursor);
                        break;
                    case DFNFFieldType.SRC_MASK:
                        Ret.v4srcMskBits = inBytes[inCursor];
                        break;
                    case DFNFFieldType.IPV4_DST_ADDR:
                        Ret.v4dstIP = dfBitConverter.ToIP4String(inBytes, inCursor);
                        Ret.v4dstIPbytes[0] = inBytes[inCursor];
                        Ret.v4dstIPbytes[1] = inBytes[inCursor + 1];
                        Ret.v4dstIPbytes[2] = inBytes[inCursor + 2];
                        Ret.v4dstIPbytes[3] = inBytes[inCursor + 3];
                        break;
                    case DFNFFieldType.L4_DST_PORT:
                        Ret.v4dstPort = dfBitConverter.ToUInt16(inBytes, inCursor);
                        break;
                    case DFNFFieldType.DST_MASK:
                        Ret.v4dstMskBits = inBytes[inCursor];
                        break;
                    case DFNFFieldType.PROTOCOL:
                        Ret.Protocol = inBytes[inCursor];
                        break;
                    case DFNFFieldType.IP_PROTOCOL_VERSION:
                        Ret.IPProtocolVersion = inBytes[inCursor];
                        break;
                    case DFNFFieldType.IN_BYTES:
                        Ret.InBytes = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.IN_PKTS:
                        Ret.InPackets = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.OUT_BYTES:
                        Ret.OutBytes = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.OUT_PKTS:
                        Ret.OutPackets = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.IN_SRC_MAC:
                        Ret.macInSrc = BitConverter.ToString(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.IN_DST_MAC:
                        Ret.macInDst = BitConverter.ToString(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.OUT_SRC_MAC:
                        Ret.macOutSrc = BitConverter.ToString(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.OUT_DST_MAC:
                        Ret.macOutDst = BitConverter.ToString(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.FIRST_SWITCHED:
                        Ret.first_switched = dfBitConverter.ToUInt32(inBytes, inCursor);
                        break;
                    case DFNFFieldType.LAST_SWITCHED:
                        Ret.last_switched = dfBitConverter.ToUInt32(inBytes, inCursor);
                        break;
                    case DFNFFieldType.IPV4_NEXT_HOP:
                        Ret.v4nextHopIP = dfBitConverter.ToIP4String(inBytes, inCursor);
                        break;
                    case DFNFFieldType.SRC_TOS:
                        // Example: a byte of 0xB8 (184) shifted right by two is stored as 46.
                        Ret.src_tos = (byte)(inBytes[inCursor] >> 2);
                        break;
                    case DFNFFieldType.DST_TOS:
                        Ret.dst_tos = (byte)(inBytes[inCursor] >> 2);
                        break;
                    case DFNFFieldType.TCP_FLAGS:
                        Ret.tcp_flags = inBytes[inCursor];
                        break;
                    case DFNFFieldType.ICMP_TYPE:
                        // Only the first byte is read, even though the field is a ushort.
                        Ret.icmp_type = inBytes[inCursor];
                        break;
                    case DFNFFieldType.DIRECTION:
                        Ret.direction = inBytes[inCursor];
                        break;
                    case DFNFFieldType.IF_NAME:
                        Ret.if_name = dfBitConverter.ToStringBySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.IF_DESC:
                        Ret.if_desc = dfBitConverter.ToStringBySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.SAMPLER_NAME:
                        Ret.sampler_name = dfBitConverter.ToStringBySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.FORWARDING_STATUS:
                        Ret.fwd_status = inBytes[inCursor];
                        break;
                    case DFNFFieldType.FLOW_SAMPLER_ID:
                        Ret.flow_sampler_id = inBytes[inCursor];
                        break;
                    case DFNFFieldType.FLOWS:
                        Ret.Flows = dfBitConverter.ToUInt64bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.SRC_AS:
                        Ret.src_as = dfBitConverter.ToUInt32bySize(inBytes, inCursor, Fld.FLength);
                        break;
                    case DFNFFieldType.DST_AS:
                        Ret.dst_as = dfBitConverter.ToUInt32bySize(inBytes, inCursor, Fld.FLength);
                        break;
                }

                // Example: a record at 100 with field lengths 4, 4 and 2 leaves the cursor at 110,
                // so outCursor becomes 109, the last byte of the record.
                inCursor = inCursor + Fld.FLength;
            }
            outCursor = inCursor - 1;  //adjust cursor since it gets incremented after this return
            return Ret;
        }
    }

    /// <summary>
    /// List of parsed templates; lookups are linear and return the first match.
    /// </summary>
    public class DFNFTemplates : List<DFNFTemplate>
    {
        public DFNFTemplate this[ushort inTemplateID]
        {
            // Returns null for an ID that has not been parsed yet, so callers must handle a
            // missing template.
            get { return this.FirstOrDefault(i => i.TemplateID == inTemplateID); }
        }

        /// <summary>
        /// Parses one template flowset: a 2-byte flowset ID and a 2-byte length, then repeated
        /// blocks of a template ID, a field count and that many 4-byte type/length pairs. Malformed
        /// or short input ends parsing without an error, and templates completed before that point
        /// are kept.
        /// </summary>
        public virtual void UpdateFromBytes(byte[] inBytes, int inStart)
        {
            //Assume inStart is at the begin of the flowset
            if (inBytes == null || inStart < 0 || inStart + 4 > inBytes.Length)
                return;
            ushort FlowSetID;       //0 = TEMPLATE, 1 = OPTTEMPLATE
            FlowSetID = dfBitConverter.ToUInt16(inBytes, inStart);
            ushort Length;          //length of the Template flowset in octets
            Length = dfBitConverter.ToUInt16(inBytes, inStart + 2);
            // The declared length counts from inStart and includes the 4-byte header; End is
            // clamped so a length larger than the buffer cannot run past it.
            int End = Math.Min(inStart + Length, inBytes.Length);

            //read template fields array
            int Cursor = inStart + 2 + 2;
            // Fewer than four bytes remaining cannot hold another template header, so trailing
            // padding ends the loop.
            while (Cursor + 4 <= End)
            {
                ushort vl_tmpl_id = dfBitConverter.ToUInt16(inBytes, Cursor);
                Cursor = Cursor + 2;
                ushort vl_field_count = dfBitConverter.ToUInt16(inBytes, Cursor);
                Cursor = Cursor + 2;

                //stop if the declared fields do not fit in the flowset
                if (Cursor + (vl_field_count * 4) > End)
                    break;

                //add a template if it does not already exist
                DFNFTemplate vl_tmpl = this.FirstOrDefault(i => i.TemplateID == vl_tmpl_id);
                if (vl_tmpl == null)
                {
                    vl_tmpl = new DFNFTemplate(vl_tmpl_id);
                    Add(vl_tmpl);
                }
                else
                {
                    // Clearing in place keeps the same object, so anything already holding this
                    // template sees the new field list.
                    vl_tmpl.Fields.Clear();
                }

                //add template fields
                for (int a = 1; a <= vl_field_count; a++)
                {
                    // The raw type is cast to the enum without validation; values outside the enum
                    // are kept and later skipped by length in GetRecord.
                    vl_tmpl.Fields.Add(new Int.DFNFTemplateField((Int.DFNFFieldType)dfBitConverter.ToUInt16(inBytes, Cursor), dfBitConverter.ToUInt16(inBytes, Cursor + 2)));
                    Cursor = Cursor + 4;
                }
            }
        }
    }

    /// <summary>
    /// One options template: scope descriptors read from the flowset preamble plus the option field
    /// pairs that follow it.
    /// </summary>
    public class DFNFOptTemplate
    {
        //INIT
        public ushort OptTemplateID;

        //PARM
        public ushort ScopeLen;
        public ushort OptionsLen;
        public DFNFScopeType ScopeType;
        public ushort ScopeTypeLen;
        public DFNFTemplateFields Fields = new DFNFTemplateFields();

        //CTOR
        public DFNFOptTemplate(ushort inOptTemplateID)
        {
            this.OptTemplateID = inOptTemplateID;
        }
    }

    public class DFNFOptTemplates : List<DFNFOptTemplate>
    {
        /// <summary>
        /// Returns null when no options template with that ID has been parsed.
        /// </summary>
        public DFNFOptTemplate this[ushort inOptTemplateID]
        {
            get { return this.FirstOrDefault(i => i.OptTemplateID == inOptTemplateID); }
        }

        /// <summary>
        /// Handles a single options template per flowset. A fixed 14-byte preamble holds seven
        /// ushorts (flowset ID, length, template ID, scope length, options length, scope type,
        /// scope type length), so with inStart 0 the field pairs start at 14. Input shorter than
        /// that returns without changing anything.
        /// </summary>
        public virtual void UpdateFromBytes(byte[] inBytes, int inStart)
        {
            ushort vl_id;                   //Flowset ID (should be 1)
            ushort vl_len;                  //Flowset length in octets
            ushort vl_tmpl_id;              //Template ID

            //Assume inStart is at the begin of the flowset
            if (inBytes == null || inStart < 0 || inStart + 14 > inBytes.Length)
                return;
            vl_id = dfBitConverter.ToUInt16(inBytes, inStart);
            int CursorPos;
            CursorPos = inStart + 2;                                                   //add 2 octets, start of next block
            vl_len = dfBitConverter.ToUInt16(inBytes, CursorPos);                       //Total length
            CursorPos = CursorPos + 2;                                                 //add 2 octets, next block
            vl_tmpl_id = dfBitConverter.ToUInt16(inBytes, CursorPos);                   //Template ID
            CursorPos = CursorPos + 2;                                                 //add 2 octets, start of next block

            //add a template if it does not already exist
            DFNFOptTemplate vl_tmpl = this.FirstOrDefault(i => i.OptTemplateID == vl_tmpl_id);
            if (vl_tmpl == null)
            {
                vl_tmpl = new DFNFOptTemplate(vl_tmpl_id);
                Add(vl_tmpl);
            }
            else
            {
                vl_tmpl.Fields.Clear();
            }

            vl_tmpl.ScopeLen = dfBitConverter.ToUInt16(inBytes, CursorPos);
            CursorPos = CursorPos + 2;                                                 //add 2 octets, start of next block
            vl_tmpl.OptionsLen = dfBitConverter.ToUInt16(inBytes, CursorPos);
            CursorPos = CursorPos + 2;                                                 //add 2 octets, start of next block
            vl_tmpl.ScopeType = (DFNFScopeType)dfBitConverter.ToUInt16(inBytes, CursorPos);
            CursorPos = CursorPos + 2;                                                 //add 2 octets, start of next block
            vl_tmpl.ScopeTypeLen = dfBitConverter.ToUInt16(inBytes, CursorPos);
            CursorPos = CursorPos + 2;                                                 //add 2 octets, start of next block

            //read template fields array
            int End = Math.Min(inStart + vl_len, inBytes.Length);
            // The loop bound comes only from the flowset length clamped to the buffer; ScopeLen
            // and OptionsLen are stored but do not limit how many pairs are read.
            while (CursorPos + 4 <= End)
            {
                vl_tmpl.Fields.Add(new Int.DFNFTemplateField((Int.DFNFFieldType)dfBitConverter.ToUInt16(inBytes, CursorPos), dfBitConverter.ToUInt16(inBytes, CursorPos + 2)));
                CursorPos = CursorPos + 4;
            }
        }
    }
}
