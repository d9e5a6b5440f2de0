/*
 * Serializable data records for devices and their interfaces, plus a list type over devices. They
 * have no logic. They hold counts, text, last activity and SNMP-derived strings, and most text
 * fields default to "" rather than null.
 */
using System;
using System.Collections.Generic;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class NFC_NFdevices : System.Collections.Generic.List<NFC_NFdevice>
    {
    }

    [Serializable]
    public class NFC_NFdevice
    {
        public string DeviceID;
        public int InterfaceCount;
        public string InterfaceAD;
        public string InterfaceOD;
        public DateTime LastActivity;
        public string LastPacketVersion;
        public string StateText;
        public string DeviceText = "";
        public string SNMPname = "";
        public string SNMPlocation = "";
        /// <summary>
        /// Each device gets its own empty table when it is created, so code can add rows without a
        /// null check. IPs on an interface is initialised the same way.
        /// </summary>
        public DFNFdeviceIfTable IfTable = new DFNFdeviceIfTable();
    }

    [Serializable]
    public class NFC_NFinterface
    {
        public string InterfaceID;
        public string InterfaceText = "";
        public string SNMPname = "";
        public string SNMPdescription = "";
        public string SNMPlinkSpeed = "";
        public string SNMPAdminStatus = "";
        public string SNMPOperStatus = "";
        public DFIPAddressList IPs = new DFIPAddressList();
        public string SNMPip = "";
        public string SNMPmsk = "";
    }
}
