/*
 * Holds SNMP wire constants: BER tag bytes for value types, PDU tags, error-status codes and
 * security levels, plus a struct returning encrypted bytes with a salt.
 */
namespace Gallalin.PRT.Net.SNMP
{
using Gallalin.PRT.Net.Properties;

public struct DESreturn
    {
		public byte[] encryptedData;
		public byte[] salt;
	}

/// <summary>
/// common dataype
/// </summary>
public enum SNMPv3dataType : byte
    {
    Integer = 2,
        OctetString = 4,
        Null = 5,
        Oid = 6,
        /// <summary>
        /// 0x30 is the SEQUENCE tag that the message and varbind encoders write.
        /// </summary>
        Sequence = 0x30,
        ipAddress = 64,
        x41=65,
        x42=66,
        x43=67,
        x44=68,
        x45=69,
        x46=70,
        x47=71,
		x80=128,
		x81=129
    }

    /// <summary>
    /// commond snmp pdu type
    /// </summary>
public enum SNMPv3pduType : byte
    {
    /// <summary>
    /// Each value doubles as the tag byte written when a PDU is encoded.
    /// </summary>
    SNMP_MSG_GET = 0xa0,
    SNMP_MSG_GETNEXT = 0xa1,
    SNMP_MSG_RESPONSE = 0xa2,
    SNMP_MSG_SET = 0xa3,
    SNMP_MSG_TRAP = 0xa4,  //obsolete, kept for compatibility
	SNMP_MSG_GETBULK = 0xa5,
    SNMP_MSG_INFORM = 0xa6,
    SNMP_MSG_TRAP2 = 0xa7,
    SNMP_MSG_REPORT = 0xa8
    };

    /// <summary>
    /// common error enum
    /// </summary>
public enum SNMPv3pduError : byte
    {
    SNMP_ERR_NOERROR =0,
    SNMP_ERR_TOOBIG = 1,
    SNMP_ERR_NOSUCHNAME = 2,
    SNMP_ERR_BADVALUE = 3,
    SNMP_ERR_READONLY = 4,
    SNMP_ERR_GENERR = 5,
    SNMP_ERR_NOACCESS = 6,
    SNMP_ERR_WRONGTYPE =7,
    SNMP_ERR_WRONGLENGTH = 8,
    SNMP_ERR_WRONGENCODING = 9,
    SNMP_ERR_WRONGVALUE = 10,
    SNMP_ERR_NOCREATION = 11,
    SNMP_ERR_INCONSISTENTVALUE=12,
    SNMP_ERR_RESOURCEUNAVAILABLE = 13,
    SNMP_ERR_COMMITFAILED = 14,
    SNMP_ERR_UNDOFAILED = 15,
    SNMP_ERR_AUTHORIZATIONERROR=16,
    SNMP_ERR_NOTWRITABLE=17,
    SNMP_ERR_INCONSISTENTNAME=18
    };


    /// <summary>
    /// sec level
    /// </summary>
public enum SNMPv3secLevel
    {
    /// <summary>
    /// authPriv is 3, not 2, so the values act as flags (bit 0 authentication, bit 1 privacy),
    /// matching the header decoder, which adds 1 and 2 for each set bit.
    /// </summary>
    noAuthNoPriv=0,
    authNoPriv,
    authPriv=3
    }

}
