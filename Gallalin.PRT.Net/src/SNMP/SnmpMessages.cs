using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Gallalin.PRT.Net.SNMP
    {
    public class SNMPv3Message
        {
        /// <summary>
        /// Creates a default empty SNMPv3 message
        /// </summary>
        public SNMPv3Message()
            {
            msgGlobalData = new SNMPv3HeaderData(0, 0xffff, SNMPv3secLevel.noAuthNoPriv);
            msgSecurityParametersSeq = new SNMPv3SecurityParametersSeq("", new byte[] { }, new byte[] { }, new byte[] { });
            msgData = new SNMPv3scopedPduData();
            }

        /// <summary>
        /// Creates an SNMPv3 message with given arguments
        /// </summary>
        /// <param name="inID">SNMPv3 message ID</param>
        /// <param name="inMaxSize">maximum expected response message size</param>
        /// <param name="inSecLevel">Set to NoAuthNoPriv for engine discovery</param>
        /// <param name="inUser">SNMPv3 username</param>
        /// <param name="inEngineID">Required for msgFlags != NoAuthNow, = authoritativeEngineID</param>
        /// <param name="inMD5digest">Required for msgFlags != NoAuthNow, MD5 digest for integrity check</param>
        /// <param name="inSalt">Required for msgFlags = AuthPriv, DES encryption salt</param>
        public SNMPv3Message(int inID, int inMaxSize, SNMPv3secLevel inSecLevel, string inUser, byte[] inEngineID,
            byte[] inMD5digest, byte[] inSalt)
            {
            msgGlobalData = new SNMPv3HeaderData(inID, inMaxSize, inSecLevel);
            msgSecurityParametersSeq = new SNMPv3SecurityParametersSeq(inUser, inEngineID, inMD5digest, inSalt);
            msgData = new SNMPv3scopedPduData();
            }


        /// <summary>
        /// Create an SNMPv3 message from an array of bytes from a receiving network socket
        /// </summary>
        /// <param name="inBytes"></param>
        public SNMPv3Message(byte[] inBytes)
            {

            int elpts = 0;

            // Each field is parsed from the front of the remaining slice; elpts is reset before
            // each parse and then used to skip exactly the bytes that field took.
            byte[] tmp = (new SNMPv3seq(inBytes, out elpts)).Value;
            elpts = 0;
            msgVersion = new SNMPv3int(tmp, out elpts).AsInteger();

            // The version is read here but the header parse below does not check it, so any
            // integer is accepted.
            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            msgGlobalData = new SNMPv3HeaderData(tmp, out elpts);

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            msgSecurityParametersSeq = new SNMPv3SecurityParametersSeq(tmp, out elpts);

            tmp = tmp.Skip(elpts).ToArray();
            msgData = new SNMPv3scopedPduData(msgGlobalData, msgSecurityParametersSeq, tmp);
            }

        /// <summary>
        /// Converts the SNMPv3 message to an array of bytes for network socket transmission
        /// </summary>
        /// <returns>bytes to be transmitted through network layer</returns>
        public byte[] GetBytes()
            {

            List<byte> lvb = new List<byte>();

            lvb.AddRange((new SNMPv3int(msgVersion, SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange(msgGlobalData.GetBytes());

            // The security parameters sequence is wrapped in an octet string, which matches the
            // octet-string-then-sequence unwrapping in the parsing constructor of
            // SNMPv3SecurityParametersSeq.
            lvb.AddRange((new SNMPv3octetString(msgSecurityParametersSeq.GetBytes().ToList())).GetBytes());
            // Only authPriv sends encryptedPDU; every other level sends the plaintext scoped PDU.
            lvb.AddRange(msgData.GetBytes(msgGlobalData.msgFlags == SNMPv3secLevel.authPriv));

            return (new SNMPv3seq(lvb)).GetBytes();
            }

        /// <summary>
        /// peer address
        /// </summary>
        public string peerAddress = "";

        /// <summary>
        /// transport error
        /// </summary>
        public string transportError = "";

        /// <summary>
        /// transport error detail
        /// </summary>
        public string transportErrorPrm = "";

        /// <summary>
        /// snmpv3 message body
        /// </summary>
        public SNMPv3HeaderData msgGlobalData;

        /// <summary>
        /// snmpv3 message body
        /// </summary>
        public SNMPv3SecurityParametersSeq msgSecurityParametersSeq;

        /// <summary>
        /// snmpv3 message body
        /// </summary>
        public SNMPv3scopedPduData msgData;

        /// <summary>
        /// snmpv3 message version
        /// </summary>
        public int msgVersion = 3;

        }

    /// <summary>
    /// Holds msgID, msgMaxSize, the flags byte and the security model. The byte layout must stay in
    /// the same order for both parsing and GetBytes.
    /// </summary>
    public class SNMPv3HeaderData
        {
        /// <summary>
        /// Creates the SNMPv3 message header from given arguments
        /// </summary>
        /// <param name="inID"></param>
        /// <param name="inMaxSize"></param>
        /// <param name="inSecLevel"></param>
        public SNMPv3HeaderData(int inID, int inMaxSize, SNMPv3secLevel inSecLevel)
            {
            msgID = inID;
            msgMaxSize = inMaxSize;
            msgFlags = inSecLevel;
            // The security model is always 3 for messages built from arguments.
            msgSecurityModel = 3;
            }

        /// <summary>
        /// Creates the SNMPv3 message header from byte array, after header as been received
        /// </summary>
        /// <param name="inBytes"></param>
        public SNMPv3HeaderData(byte[] inBytes, out int processed_bytes)
            {
            // processed_bytes covers the whole header sequence, so the caller can skip past it in
            // a single step.
            processed_bytes = 0;
            int elpts = 0;
            byte[] tmp = (new SNMPv3seq(inBytes, out elpts)).Value;
            processed_bytes = elpts;
            elpts = 0;
            msgID = new SNMPv3int(tmp, out elpts).AsInteger();

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            msgMaxSize = new SNMPv3int(tmp, out elpts).AsInteger();

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            // Only the first byte of the flags octet string is read. An empty flags string would
            // throw here.
            byte tmpFlags = (new SNMPv3octetString(tmp, out elpts)).Value[0];

            msgFlags = SNMPv3secLevel.noAuthNoPriv;
            // XOR with a bit gives a smaller number only when that bit was set. For example, 5 ^ 1
            // = 4 < 5 means the auth bit is on, and 5 ^ 2 = 7 is not below 5, so the priv bit is
            // off.
            if ((tmpFlags ^ 1) < tmpFlags)
                msgFlags += 1;
            // Adding 1 and then 2 gives authPriv (3). A flags byte with only the priv bit set
            // gives 2, which has no named SNMPv3secLevel value.
            if ((tmpFlags ^ 2) < tmpFlags)
                msgFlags += 2;
            // Bit 4 is the reportable flag. It is kept apart from msgFlags so the level can be
            // compared directly.
            ReportRequest = (tmpFlags ^ 4) < tmpFlags;

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            msgSecurityModel = new SNMPv3int(tmp, out elpts).AsInteger();

            }

        /// <summary>
        /// Converts the SNMPv3 header to an array of bytes for network socket transmission
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
            {
            List<byte> lvb = new List<byte>();

            lvb.AddRange((new SNMPv3int(msgID, SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3int(msgMaxSize,SNMPv3dataType.Integer)).GetBytes());
            // The flags byte is the level plus 4 when ReportRequest is set. For example, authPriv
            // (3) with a report request gives 7, and noAuthNoPriv without one gives 0.
            lvb.AddRange((new SNMPv3octetString(new List<byte>() { Convert.ToByte(msgFlags + (ReportRequest ? 4 : 0)) })).GetBytes());
            lvb.AddRange((new SNMPv3int(msgSecurityModel,SNMPv3dataType.Integer)).GetBytes());

            return (new SNMPv3seq(lvb)).GetBytes();

            }

        /// <summary>
        /// Message Identifier. For requests and responses, snmpEngine will assign a unique
        /// msgID for outgoing messages. For notifications, msgID will be 0.
        /// </summary>
        public int msgID;

        /// <summary>
        /// Maximum message size this sender can accept.
        /// The snmpEngine determines the msgMaxSize to be sent in any given message,
        /// based on the capabilities of its transport subsystem.
        /// </summary>
        public int msgMaxSize;

        public SNMPv3secLevel msgFlags;
        public int msgSecurityModel;
        /// <summary>
        /// Defaults to true, so every header built from arguments asks for a report unless this
        /// field is cleared.
        /// </summary>
        public bool ReportRequest = true;
        //Report pdus will generated unnecessarily if the 'reportflag' is true, The reportflag should 
        //be false when sneding messages to a managed entity on a different system
        }

    /// <summary>
    /// Separate from the header because the digest and salt are computed over the serialized
    /// message. The field order here is the wire order.
    /// </summary>
    public class SNMPv3SecurityParametersSeq
        {
        /// <summary>
        /// Security parameters sequence. Keep separate from msgGlobalData for en/decryption. SNMPv2 compliant.
        /// </summary>
        /// <param name="inUser"></param>
        /// <param name="inEngineID"></param>
        /// <param name="inMD5digest"></param>
        /// <param name="inSalt"></param>
        public SNMPv3SecurityParametersSeq(string inUser, byte[] inEngineID, byte[] inMD5digest, byte[] inSalt)
            {
            msgAuthoritativeEngineID = inEngineID;
            // Boots and time start at 0; they are only known after they are parsed from a received
            // message.
            msgAuthoritativeEngineBoots = 0;
            msgAuthoritativeEngineTime = 0;
            msgUserName = inUser;
            MD5digest = inMD5digest;
            salt = inSalt;
            }

        public SNMPv3SecurityParametersSeq(byte[] inBytes, out int processed_bytes)
            {
            processed_bytes = 0;
            int elpts = 0;
            // The outer octet string is unwrapped first, then the sequence inside it.
            // processed_bytes counts only the outer octet string.
            byte[] tmp = (new SNMPv3octetString(inBytes, out elpts)).Value;
            processed_bytes = elpts;
            elpts = 0;
            tmp = (new SNMPv3seq(tmp, out elpts)).Value;

            elpts = 0;
            msgAuthoritativeEngineID = (new SNMPv3octetString(tmp, out elpts)).Value;

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            msgAuthoritativeEngineBoots = new SNMPv3int(tmp, out elpts).AsInteger();

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            msgAuthoritativeEngineTime = new SNMPv3int(tmp, out elpts).AsInteger();

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            byte[] uname = (new SNMPv3octetString(tmp, out elpts)).Value;
            // The user name is decoded as UTF-8 and encoded the same way in GetBytes, so it
            // round-trips.
            msgUserName = Encoding.UTF8.GetString(uname,0,uname.Length);

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            MD5digest = (new SNMPv3octetString(tmp, out elpts)).Value;

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            salt = (new SNMPv3octetString(tmp, out elpts)).Value;

            tmp = tmp.Skip(elpts).ToArray();

            return;
            }

        public byte[] GetBytes()
            {
            List<byte> lvb = new List<byte>();


            // Null arrays for the engine ID, digest or salt would fail in ToList. The default
            // constructor passes empty arrays for this reason.
            lvb.AddRange((new SNMPv3octetString(msgAuthoritativeEngineID.ToList())).GetBytes());
            lvb.AddRange((new SNMPv3int(msgAuthoritativeEngineBoots,SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3int(msgAuthoritativeEngineTime,SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3octetString(Encoding.UTF8.GetBytes(msgUserName).ToList())).GetBytes());
            lvb.AddRange((new SNMPv3octetString(MD5digest.ToList())).GetBytes());
            lvb.AddRange((new SNMPv3octetString(salt.ToList())).GetBytes());

            return (new SNMPv3seq(lvb)).GetBytes();
            }
        /// <summary>
        /// The contents of the msgAuthoritativeEngineID field. The value is the snmpEngineID of the authoritative SNMP engine
        /// involved in the exchange of this message.
        /// </summary>
        public byte[] msgAuthoritativeEngineID;
        /// <summary>
        /// The contents of the msgAuthoritativeEngineBoots field. This is the snmpEngineBoots value of the authoritative SNMP 
        /// engine involved in the exchange of this message
        /// </summary>
        public int msgAuthoritativeEngineBoots;
        /// <summary>
        /// The contents of the msgAuthoritativeEngineTime field. This is the snmpEngineTime value of the authoritative SNMP 
        /// engine involved in the exchange of this message
        /// </summary>
        public int msgAuthoritativeEngineTime;
        /// <summary>
        /// The contents of the msgUserName field. 
        /// </summary>
        public string msgUserName;
        /// <summary>
        /// The contents of the msgAuthenticationParameters field. 
        /// MD5 digest As per USM standards based on concatenating, the severs ENGINE ID and the MD5
        /// digested password received with the message being computed
        /// </summary>
        public byte[] MD5digest;
        /// <summary>
        /// Optionally sent to identify the encrypted PDU. If the msgPrivacyParameters field is bound to a BER-based 
        /// transformation, this parameter is expected to be present
        /// </summary>
        public byte[] salt;

        }

    /// <summary>
    /// Holds either the encrypted octet string or the plaintext scoped PDU. Which one is sent
    /// depends on the security level, not on which field is filled.
    /// </summary>
    public class SNMPv3scopedPduData
        {
        /// <summary>
        /// Creates the scopedPDU, plaintext
        /// </summary>
        public SNMPv3scopedPduData()
            {
            plaintext = new ScopedPDU();
            encryptedPDU = new SNMPv3octetString( new byte[] { }.ToList());
            }

       

        /// <summary>
        /// SNMP version 3
        /// Created from received bytes, cipher text or plain text
        /// </summary>
        /// <param name="inBytes"></param>
        public SNMPv3scopedPduData(SNMPv3HeaderData header, SNMPv3SecurityParametersSeq secPrm, byte[] inBytes)
            {
            byte[] tBytes = inBytes;
            // The first byte is the type tag. 0x04 means the PDU is encrypted, and 0x30 means it
            // is cleartext. Any other tag throws.
            switch (tBytes[0])
                {
                case ((int)SNMPv3dataType.OctetString):   //plaintext is encrypted
                    int sz = 0;
                    // Only encryptedPDU is set here and plaintext stays null. The same applies in
                    // reverse for the cleartext branch.
                    encryptedPDU = new SNMPv3octetString(inBytes, out sz);
                    return;
                case ((int)SNMPv3dataType.Sequence):    //cleartext
                    plaintext = new ScopedPDU(tBytes);
                    return;
                default:
                    throw new Exception("Unable to create SNMPv3 SNMPv3scopedPduData. Error at type marker");
                }
            }

        /// <summary>
        /// Returns the pdu bytes
        /// </summary>
        /// <param name="encrypted"></param>
        /// <returns></returns>
        public byte[] GetBytes(bool encrypted)
            {
            if (encrypted)
                return encryptedPDU.GetBytes();

            List<byte> lvb = new List<byte>();
            lvb.AddRange(plaintext.GetBytes());
            // The plaintext scoped PDU bytes are wrapped in an outer sequence here, not inside
            // ScopedPDU.GetBytes.
            return (new SNMPv3seq(lvb)).GetBytes();
            }
        
        /// <summary>
        /// enc
        /// </summary>
        public SNMPv3octetString encryptedPDU;

        /// <summary>
        /// clear
        /// </summary>
        public ScopedPDU plaintext;
        }

    public class SNMP_PDU
        {

        /// <summary>
        /// snmp pdu
        /// </summary>
        protected void ParseVBL(byte[] inBytes)
            {
            byte[] tBytes = inBytes;
            // The PDU type is taken from the tag byte before the tag is stripped, so Type reflects
            // the received kind, such as Response or Report.
            Type = (SNMPv3pduType)tBytes[0];
            int elpts = 0;
            tBytes = (new SNMPv3seq(tBytes, out elpts)).Value;

            elpts = 0;
            ReqID = (new SNMPv3int(tBytes, out elpts)).AsInteger();
            tBytes = tBytes.Skip(elpts).ToArray();

            elpts = 0;
            Error = (SNMPv3pduError)(new SNMPv3int(tBytes, out elpts)).AsInteger();
            tBytes = tBytes.Skip(elpts).ToArray();

            elpts = 0;
            ErrorIndex = new SNMPv3int(tBytes, out elpts).AsInteger();
            tBytes = tBytes.Skip(elpts).ToArray();

            elpts = 0;
            // elpts for this list is not used later; the loop advances with each varbind's own
            // length.
            byte[] tmp = new SNMPv3seq(tBytes, out elpts).Value;

            // An empty varbind list leaves VarBindList unchanged.
            while (tmp.Length > 0)
                {
                elpts = 0;
                byte[] vb = new SNMPv3seq(tmp, out elpts).Value;

                int vbpts = 0;
                string thisOID = (new SNMPv3oid(vb, out vbpts)).AsString();
                vb = vb.Skip(vbpts).ToArray();

                // The value type is the tag byte that directly follows the OID.
                SNMPv3dataType type = (SNMPv3dataType)vb[0];
                string value = "";
                byte[] innerBytes = { };

                vbpts = 0;
                // Tags that are not listed keep an empty value and empty InnerBytes but are still
                // added.
                switch (type)
                    {
                    case SNMPv3dataType.Integer:
                    case SNMPv3dataType.x41:
                    case SNMPv3dataType.x42:
                    case SNMPv3dataType.x43:
                    case SNMPv3dataType.x44:
                    case SNMPv3dataType.x45:
                    case SNMPv3dataType.x46:
                    case SNMPv3dataType.x47:
                        innerBytes = new SNMPv3int(vb, out vbpts).Value;
                        // The value is parsed twice from the same bytes; both calls set vbpts to
                        // the same length.
                        value = (new SNMPv3int(vb, out vbpts)).AsString();
                        break;

                    case SNMPv3dataType.OctetString:
                        innerBytes = (new SNMPv3octetString(vb, out vbpts)).Value;
                        value = Encoding.UTF8.GetString(innerBytes, 0, innerBytes.Length);
                        break;


                    case SNMPv3dataType.Null:
                        value = "null";
                        innerBytes = new byte[] { };
                        break;
                    case SNMPv3dataType.Oid:
                        value = (new SNMPv3oid(vb, out vbpts)).AsString();
                        innerBytes = (new SNMPv3oid(vb, out vbpts)).Value;
                        break;
                    case SNMPv3dataType.Sequence:
                        // This stores the array's type name, not its contents. The raw bytes are
                        // kept in InnerBytes.
                        value = (new SNMPv3seq(vb, out vbpts)).Value.ToString();
                        innerBytes = (new SNMPv3seq(vb, out vbpts)).Value;
                        break;
                    case SNMPv3dataType.ipAddress:
                        value = (new SNMPv3ipAddress(vb, out vbpts)).AsString();
                        innerBytes = (new SNMPv3ipAddress(vb, out vbpts)).Value;
                        break;
                    case SNMPv3dataType.x81:
                        value = "prms required";
                        innerBytes = new byte[] { };
                        break;
                    case SNMPv3dataType.x80:
                        value = "no access";
                        innerBytes = new byte[] { };
                        break;
                    }

                SNMPv3varBind tmpVB = new SNMPv3varBind(thisOID, type, value);
                tmpVB.InnerBytes = innerBytes;

                VarBindList.Add(tmpVB);
                // Advances by the full varbind sequence length taken at the top of the loop, not
                // by vbpts.
                tmp = tmp.Skip(elpts).ToArray();
                }

            }

        protected byte[] GetVBListBytes()
            {
            List<byte> lvb = new List<byte>();
            lvb.Add(0x30);
            lvb.AddRange(SNMPv3helper.GetBERsizeBytes(GetVBbytes().Length));
            lvb.AddRange(GetVBbytes());
            return lvb.ToArray();
            }

        protected byte[] GetVBbytes()
            {
            List<byte> lvb = new List<byte>();
            List<byte> prb = new List<byte>();
            foreach (SNMPv3varBind varb in VarBindList)
                {
                List<byte> tlvb = new List<byte>();
                tlvb.AddRange(new SNMPv3oid(varb.OID).GetBytes());
                switch (varb.VarType)
                    {
                    case SNMPv3dataType.Integer:
                    case SNMPv3dataType.x41:
                    case SNMPv3dataType.x42:
                    case SNMPv3dataType.x43:
                    case SNMPv3dataType.x44:
                    case SNMPv3dataType.x45:
                    case SNMPv3dataType.x46:
                    case SNMPv3dataType.x47:
                        // For integer-like types, Value must parse as Int32; it is written with its
                        // tag and length.
                        tlvb.AddRange((new SNMPv3int(Convert.ToInt32(varb.Value),varb.VarType)).GetBytes());
                        break;
                    case SNMPv3dataType.OctetString:
                        tlvb.AddRange((new SNMPv3octetString(Encoding.UTF8.GetBytes(varb.Value).ToList())).GetBytes());
                        break;
                    case SNMPv3dataType.Null:
                        // Null is encoded as tag 0x05 with zero length.
                        tlvb.Add(0x05);
                        tlvb.Add(0x00);
                        break;
                    case SNMPv3dataType.Oid:
                        tlvb.AddRange((new SNMPv3oid(varb.Value)).GetBytes());
                        break;
                    case SNMPv3dataType.Sequence:
                        tlvb.AddRange((new SNMPv3seq(Encoding.UTF8.GetBytes(varb.Value).ToList())).GetBytes());
                        break;
                    }
                prb.Add(0x30);              //VB type marker (always sequence)
                prb.AddRange(SNMPv3helper.GetBERsizeBytes(tlvb.Count));
                prb.AddRange(tlvb);
                }

            lvb.AddRange(prb);
            return lvb.ToArray();

            }
        /// <summary>
        /// snmp pdu type
        /// </summary>
        public SNMPv3pduType Type = SNMPv3pduType.SNMP_MSG_GET;

        /// <summary>
        /// req id
        /// </summary>
        public int ReqID;

        /// <summary>
        /// err
        /// </summary>
        public SNMPv3pduError Error;

        /// <summary>
        /// err ind
        /// </summary>
        public int ErrorIndex;

        /// <summary>
        /// list
        /// </summary>
        public List<SNMPv3varBind> VarBindList = new List<SNMPv3varBind>();
        
        /// <summary>
        /// data
        /// </summary>
        public byte[] data = { };
        }

    public class ScopedPDU : SNMP_PDU
        {
        public ScopedPDU()
            {
            }

        /// <summary>
        /// Field order: context engine ID, context name, then the PDU. The PDU is parsed from the
        /// bytes that remain.
        /// </summary>
        public ScopedPDU(byte[] inBytes)
            {
            int elpts = 0;
            byte[] tBytes = new SNMPv3seq(inBytes, out elpts).Value;

            elpts = 0;
            contextEngineID = (new SNMPv3octetString(tBytes, out elpts)).Value;
            tBytes = tBytes.Skip(elpts).ToArray();


            elpts = 0;
            byte[] sName = (new SNMPv3octetString(tBytes, out elpts)).Value;
            contextName = Encoding.UTF8.GetString(sName, 0, sName.Length);
            tBytes = tBytes.Skip(elpts).ToArray();

            data = tBytes;
            ParseVBL(this.data);
            }

        public byte[] GetBytes()
            {
            /*	scopedPDU {
                contextEngineID,            octet-string OCTET STRING (SIZE(5..32))
	            contextName,                text nvt-ascii (SIZE(0..255))
	            data ANY   -- e.g., PDUs as defined in RFC-1157						}*/

            List<byte> lvb = new List<byte>();
            lvb.AddRange((new SNMPv3octetString(contextEngineID.ToList())).GetBytes());
            lvb.AddRange((new SNMPv3octetString(Encoding.UTF8.GetBytes(contextName).ToList())).GetBytes());
            // The PDU type is used directly as the tag byte.
            lvb.Add((byte)Type);
            lvb.AddRange(SNMPv3helper.GetBERsizeBytes(GetPDUbytes().Length));
            lvb.AddRange(GetPDUbytes());

            return lvb.ToArray();
            }

        private byte[] GetPDUbytes()
            {
            /*
RESPONSE_PDU  gives back RESPONSE to spec
	PDU_REQUEST_ID	req_id;
	GENERR...
	INTEGERINTEGER	error_index;
	VBL
GET_PDU
GETNEXT_PDU  GET_NEXT_PDU
	PDU_REQUEST_ID	req_id;
	GENERR...
	INTEGER	error_index;
	VBL
GETBULK_PDU
	PDU_REQUEST_ID	req_id;
GENERR...
	INTEGER	non_repeaters;
	INTEGER	max_repetitions;
	VBL
SET_PDU  SET_REQUEST_PDU	SET_REQUEST
	PDU_REQUEST_ID	req_id;
	GENERR...
	INTEGER	error_index;
	VBL
TRAP_PDU  TRAP_REQUEST
	OBJECTIDIP	enterprise;  *
	IP	agent_addr;
TRAPTYPEINTEGER	generic_trap;
INTEGERINTEGER	specific_trap;
	TIMETICKS	time_stamp;
	VBL
REPORT_PDU  gives back RESPONSE to spec
	PDU_REQUEST_ID	req_id;
	GENERR
	INTEGER	error_index;
	VBL */

            List<byte> lvb = new List<byte>();
            lvb.AddRange((new SNMPv3int(ReqID,SNMPv3dataType.Integer)).GetBytes());
            // Error status and error index are always written as 0, whatever Error and ErrorIndex
            // hold.
            lvb.AddRange((new SNMPv3int(0, SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3int(0, SNMPv3dataType.Integer)).GetBytes());

            lvb.AddRange(GetVBListBytes());
            return lvb.ToArray();
            }

        /// <summary>
        /// context engine id
        /// </summary>
        public byte[] contextEngineID = { };

        /// <summary>
        /// context name
        /// </summary>
        public string contextName = "";
        }

    public class SNMPv2Message
        {
        public SNMPv2Message()
            {
            }

        public SNMPv2Message(byte[] inBytes)
            {
            int elpts = 0;

            /*SNMPv2Message
             * {
	            version = version-1(0),
	            community OCTET STRING | VIEW_BASED
	            data ANY
            }*/
            byte[] tmp = (new SNMPv3seq(inBytes, out elpts)).Value;
            elpts = 0;
            msgVersion = new SNMPv3int(tmp, out elpts).AsInteger();

            tmp = tmp.Skip(elpts).ToArray();
            elpts = 0;
            // The community octet string is parsed twice, and elpts keeps the length from the
            // second parse.
            msgCommunity = Encoding.UTF8.GetString(new SNMPv3octetString(tmp, out elpts).Value, 0, new SNMPv3octetString(tmp, out elpts).Value.Length);

            tmp = tmp.Skip(elpts).ToArray();

            msgPDU = new SNMPv2PDU(tmp);

            }

        public byte[] GetBytes()
            {
            /* SNMPv2Message
            {
	        version = version-1(0),
	        community OCTET STRING | VIEW_BASED
	        data ANY
            }*/

            List<byte> lvb = new List<byte>();

            lvb.AddRange((new SNMPv3int(msgVersion, SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3octetString(Encoding.UTF8.GetBytes(msgCommunity).ToList())).GetBytes());
            // No security parameters are sent for v2c; the community string is the only
            // credential.
            lvb.AddRange(msgPDU.GetBytes());

            return (new SNMPv3seq(lvb)).GetBytes();

            }

        /// <summary>
        /// peer address
        /// </summary>
        public string peerAddress = "";

        /// <summary>
        /// transport error
        /// </summary>
        public string transportError = "";

        /// <summary>
        /// transport error detail
        /// </summary>
        public string transportErrorPrm = "";


        /// <summary>
        /// community string
        /// </summary>
        public string msgCommunity = "public";

        /// <summary>
        /// message version field, 0 = snmpv1, 1 = snmpv2c
        /// </summary>
        public int msgVersion = 1;

        /// <summary>
        /// snmpv2  message body
        /// </summary>
        public SNMPv2PDU msgPDU = new SNMPv2PDU();
        }

    public class SNMPv2PDU : SNMP_PDU
        {
        public SNMPv2PDU()
            {
            }

        public SNMPv2PDU(byte[] inBytes)
            {
            ParseVBL(inBytes);
            }

        public byte[] GetBytes()
            {
            /* SNMPv2PDU
             * {
	        request-id
	        error-status
	        error-index
	        variable-bindings
        }
        variable-bindings
        {
	        name ObjectName,    --OID OCTET_STING
	        value ObjectSyntax
        }*/

            List<byte> lvb = new List<byte>();

            lvb.AddRange((new SNMPv3int(ReqID, SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3int(0, SNMPv3dataType.Integer)).GetBytes());
            lvb.AddRange((new SNMPv3int(0, SNMPv3dataType.Integer)).GetBytes());

            lvb.AddRange(GetVBListBytes());

            byte[] ret = (new SNMPv3seq(lvb)).GetBytes();
            // The sequence tag 0x30 is overwritten with the PDU type, and the length bytes stay
            // unchanged.
            ret[0] = (byte)Type;

            return ret;

            }


        }
    }
