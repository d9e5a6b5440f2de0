/*
 * Holds the data for SNMP requests. SNMPv3varBind pairs an OID with a data type and a text value.
 * SNMPv3agent carries the target host, port, version, security level and credentials, and Validate
 * checks that the settings the chosen version needs are present.
 */
using System;

namespace Gallalin.PRT.Net.SNMP
{
    public class SNMPv3varBind
    {
        public SNMPv3dataType VarType;
        public string OID = "";
        public string Value = "";
        public byte[] InnerBytes = new byte[0];

        public SNMPv3varBind()
        { }

        public SNMPv3varBind(string inOID, SNMPv3dataType inVarType, string inValue)
        {
            OID = inOID;
            VarType = inVarType;
            Value = inValue;
        }
    }

    public class SNMPv3agent
    {
        public int version;
        public SNMPv3secLevel secLevel;
        public string host = "";
        public int port = 161;
        public string community = "public";
        public string userName = "";
        public string pwdAuth = "";
        public string pwdPriv = "";
        public string context = "";

        public SNMPv3agent(string inHost)
        {
            host = inHost;
        }

        /// <summary>
        /// Returns "ok" or the message of the first check that failed. Version 3 needs a user name,
        /// plus an auth password for authNoPriv or authPriv, plus a priv password for authPriv. Any
        /// other version needs a non-empty community.
        /// </summary>
        public string Validate()
        {
            try {
                if (host.Length <= 0) throw new Exception("missing host name");

                if (version == 3)
                {
                    if (userName.Length <= 0) throw new Exception("missing user name");
                    if ((secLevel == SNMPv3secLevel.authNoPriv) || (secLevel == SNMPv3secLevel.authPriv)) {
                        if (pwdAuth.Length <=0) throw new Exception("missing auth password");
                    }
                    if (secLevel == SNMPv3secLevel.authPriv)
                    {
                        if ((pwdAuth.Length <= 0) || (pwdPriv.Length <= 0)) throw new Exception("missing auth or priv password");
                    }
                } else {
                    if (community.Length <= 0) throw new Exception("zero length community");
                }

                return "ok";
            } catch (Exception e) {
                return e.Message;
            }
         }
    }
}
