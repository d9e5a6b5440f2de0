/*
 * Describes one named IPv4 object in one of three shapes, chosen by the constructor: a single
 * address, a start-end range, or a network given by an address and a mask length. Each constructor
 * stores the dotted start and end strings and their IP2Int forms, which dfNetObjects compares
 * against lookup addresses, along with the id, name, description and LogByIP flag.
 */
using System;
using System.Collections.Generic;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Types
{
    [Serializable]
    public class dfNetObjectList : System.Collections.Generic.List<dfNetObject>
    {
    }

    [Serializable]
    public class dfNetObject
    {
        public string id;
        public string name;
        public string desc;
        public bool LogByIP;

        /// <summary>
        /// ntype records which constructor built the object. mskbits is 32 for a single address, 0
        /// for a range and the given length for a network.
        /// </summary>
        public dfNetObjectType ntype;
        public uint iipv4;
        public uint iipv4end;
        public int mskbits;
        public string ipv4;
        public string ipv4end;

        public dfNetObject(string inID, string inName, string inDesc, bool inLogByIP, string inIPv4)
        {
            id = inID;
            name = inName;
            desc = inDesc;

            ntype = dfNetObjectType.ipaddr;
            ipv4 = inIPv4;
            // A single address is stored as a range whose start and end are equal, so the same
            // inclusive bounds test in dfNetObjects matches it.
            ipv4end = inIPv4;

            iipv4 = dfSubnetParser.IP2Int(ipv4);
            iipv4end = dfSubnetParser.IP2Int(ipv4end);

            mskbits = 32;

            LogByIP = inLogByIP;
        }

        public dfNetObject(string inID, string inName, string inDesc, bool inLogByIP, string inIPv4, string inIPv4end)
        {
            id = inID;
            name = inName;
            desc = inDesc;

            ntype = dfNetObjectType.range;
            ipv4 = inIPv4;
            ipv4end = inIPv4end;

            iipv4 = dfSubnetParser.IP2Int(ipv4);
            iipv4end = dfSubnetParser.IP2Int(ipv4end);

            mskbits = 0;

            LogByIP = inLogByIP;
        }

        public dfNetObject(string inID, string inName, string inDesc, bool inLogByIP, string inIPv4, int inMskBits)
        {
            id = inID;
            name = inName;
            desc = inDesc;

            ntype = dfNetObjectType.network;
            // The address and length are passed as "address/bits". The stored start and end are
            // the returned NetworkAddr and BroadcastAddr, not the address that was passed in.
            dfSubnetRange dfsr = dfSubnetParser.GetIPAddressRange(inIPv4 + "/" + inMskBits.ToString());

            ipv4 = dfsr.NetworkAddr;
            ipv4end = dfsr.BroadcastAddr;

            iipv4 = dfSubnetParser.IP2Int(ipv4);
            iipv4end = dfSubnetParser.IP2Int(ipv4end);

            mskbits = inMskBits;
            LogByIP = inLogByIP;
        }


    }
}
