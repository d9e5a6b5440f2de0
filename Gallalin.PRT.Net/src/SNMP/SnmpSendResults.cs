using System.Collections.Generic;
using System.Linq;

namespace Gallalin.PRT.Net.SNMP
{
    /// <summary>
    /// a holder for returned values from SNMP request. it consist of list of SNMP values and some statatus parameters
    /// </summary>
    public sealed class snmpSendResult
    {
        /// <summary>
        /// starts empty rather than null; check transportError length for socket failures.
        /// </summary>
        public List<SNMPv3varBind> VarBindList = new List<SNMPv3varBind>();
        /// <summary>
        /// if non zero length a socket error occured while sending or receiving
        /// </summary>
        public string transportError = "";
        /// <summary>
        /// extra diagnostic for socket errors
        /// </summary>
        public string transportErrorPrm = "";
        public string peerAddress = "";
    }

    public sealed class SendResult
    {
        /// <summary>
        /// starts as an empty array, not null, so Length can be read before any data is assigned.
        /// </summary>
        public byte[] buff = new byte[0];
        public string address = "";
    }
}
