using System;
using System.Linq;
using System.Text;

namespace Gallalin.PRT.Net
{
    public struct dfNetCalc
    {
        /// <summary>
        /// convert IP4 represented in byte array to string
        /// </summary>
        /// <param name="inBytes">byte array buffer</param>
        /// <param name="inStart">index within buffer from where the ip addr starts</param>
        /// <returns>ip address as string like 123.45.67.8</returns>
        public static string ToIP4String(byte[] inBytes, int inStart)
        {
            return string.Format("{0:G}.{1:G}.{2:G}.{3:G} ", inBytes[inStart], inBytes[inStart+1], inBytes[inStart+2], inBytes[inStart+3]).TrimEnd(new char [] {' '});
        }
        /// <summary>
        /// convert network mask presentation from 255.255.255.128 to 25
        /// </summary>
        /// <param name="inMask">network mask as string 255.255.255.128</param>
        /// <returns>network mask in bit count (eg. 25)</returns>
        public static int Mask255_to_CIDR_bitCount(string inMask)
        {
            switch (inMask)
            {
                case "255.255.255.255" : return 32  ;
                case "255.255.255.254" : return 31  ;
                case "255.255.255.252" : return 30  ;
                case "255.255.255.248" : return 29  ;
                case "255.255.255.240" : return 28  ;
                case "255.255.255.224" : return 27  ;
                case "255.255.255.192" : return 26  ;
                case "255.255.255.128" : return 25  ;
                case "255.255.255.0" : return 24  ;
                case "255.255.254.0" : return 23  ;
                case "255.255.252.0" : return 22  ;
                case "255.255.248.0" : return 21  ;
                case "255.255.240.0" : return 20  ;
                case "255.255.224.0" : return 19  ;
                case "255.255.192.0" : return 18  ;
                case "255.255.128.0" : return 17  ;
                case "255.255.0.0" : return 16  ;
                case "255.254.0.0" : return 15  ;
                case "255.252.0.0" : return 14  ;
                case "255.248.0.0" : return 13  ;
                case "255.240.0.0" : return 12  ;
                case "255.224.0.0" : return 11  ;
                case "255.192.0.0" : return 10  ;
                case "255.128.0.0" : return 9  ;
                case "255.0.0.0" : return 8  ;
                case "254.0.0.0" : return 7  ;
                case "252.0.0.0" : return 6  ;
                case "248.0.0.0" : return 5  ;
                case "240.0.0.0" : return 4  ;
                case "224.0.0.0" : return 3  ;
                case "192.0.0.0" : return 2  ;
                case "128.0.0.0" : return 1  ;
                case "0.0.0.0" : return 0;
            }
            return 0;
        }
        /// <summary>
        /// calculate subnet parameters
        /// </summary>
        /// <param name="inNetwork">network address and mask bit count. eg: 192.168.22.0/28</param>
        /// <returns>dfSubnetInfo structure filled with subnet parameters</returns>
        public static dfSubnetInfo GetIPAddressRange(string inNetwork)
        {
            dfSubnetInfo subnetInfo = new dfSubnetInfo();
            try
            {
                //                           Address: 192.168.22.0/28
                //                              Netmask: 255.255.255.240 = 28
                //                       Wildcard Bits: 00000000.00000000.00000000.00001111
                //                    =>  Network Addr: 192.168.22.0
                //                              HostMin: 192.168.22.1
                //                              HostMax: 192.168.22.14
                //                    =>     Broadcast: 192.168.22.15
                //                      =>   Hosts/Net: 14

                uint ipAddress, mask, wildcard, netAddress, broadcastAddress;
                uint NoOfActiveHosts, startIPrange, endIPrange;

                string[] splitted = inNetwork.Split(new char[] { '/' });  // split at "CIDR"
                ipAddress = IP2Int(splitted[0]); // original ip
                int cidr = Convert.ToInt32(splitted[1]); // CIDR

                // Following calculates the subnet ranges.
                mask = (cidr >= 32) ? uint.MaxValue : ~(uint.MaxValue >> cidr);   // subnet mask (255.255.255.128)
                wildcard = ~mask;                                   // wildcard mask
                netAddress = ipAddress & mask;                      // network address
                broadcastAddress = netAddress + ~mask;              // broadcast ip address
                NoOfActiveHosts = (cidr > 30) ? 0 : (broadcastAddress - netAddress - 1);     // no. of active hosts

                if (NoOfActiveHosts <= 0)		// it means, there are no active hosts
                {
                    startIPrange = endIPrange = 0;
                }
                else
                {
                    startIPrange = netAddress + 1;
                    endIPrange = broadcastAddress - 1;
                }

                subnetInfo.iStartIP = startIPrange;
                subnetInfo.iEndIP = endIPrange;
                subnetInfo.iNetworkAddr = netAddress;
                subnetInfo.iBroadcastAddr = broadcastAddress;
                subnetInfo.UsableIPCount = NoOfActiveHosts;

                subnetInfo.StartIP = ToIP4String(BitConverter.GetBytes(startIPrange).Reverse<byte>().ToArray(), 0);
                subnetInfo.EndIP = ToIP4String(BitConverter.GetBytes(endIPrange).Reverse<byte>().ToArray(), 0);
                subnetInfo.NetworkAddr = ToIP4String(BitConverter.GetBytes(netAddress).Reverse<byte>().ToArray(), 0);
                subnetInfo.BroadcastAddr = ToIP4String(BitConverter.GetBytes(broadcastAddress).Reverse<byte>().ToArray(), 0);
                subnetInfo.Mask = ToIP4String(BitConverter.GetBytes(mask).Reverse<byte>().ToArray(), 0);
                subnetInfo.MaskCisco = ToIP4String(BitConverter.GetBytes(wildcard).Reverse<byte>().ToArray(), 0);
            }
            catch { }
            return subnetInfo;        //  return parsed subnetInfo structure
        }
        /// <summary>
        /// Test if an IP4 address is inside a network range
        /// </summary>
        /// <param name="inNetwork">network address/mask. eg: 192.168.22.0/28</param>
        /// <param name="inIP">ip address to test. eg: 192.168.22.1</param>
        /// <returns>true if inIP is inside of inNetwork</returns>
        public static bool IPinNetwork(string inNetwork, string inIP)
        {
            try
            {
                uint ip = IP2Int(inIP);
                dfSubnetInfo net = GetIPAddressRange(inNetwork);
                return ((ip >= net.iStartIP && ip <= net.iEndIP) || (net.iBroadcastAddr == ip) || (net.iNetworkAddr == ip));
            }
            catch
            { }
            return false;
        }
        /// <summary>
        /// convert ip4 in dotted decimal notation to 32 bit number
        /// </summary>
        /// <param name="IPNumber">eg: 192.168.1.1</param>
        /// <returns>32 bit number. eg: 192.168.1.1 -> 0xc0a80101</returns>
        public static uint IP2Int(string IPNumber)
        {
            uint ipnum = 0;
            string[] ipStr = IPNumber.Split(new char[] { '.' });
            if (ipStr.Length == 4)
            {
                ipnum = (Convert.ToUInt32(ipStr[0]) << 24);
                ipnum += (Convert.ToUInt32(ipStr[1]) << 16);
                ipnum += (Convert.ToUInt32(ipStr[2]) << 8);
                ipnum += Convert.ToUInt32(ipStr[3]);
            }
            return ipnum;

        }
        /// <summary>
        /// Get ip type with text representation
        /// </summary>
        /// <param name="inIP">IP address as text</param>
        /// <returns>Text representation of inIP type (private/multicast/external)</returns>
        public static string GetNetObjectName(string inIP)
        {
            return GetNetType(IP2Int(inIP));
        }
        /// <summary>
        /// Get ip type with text representation
        /// </summary>
        /// <param name="inIP">IP address as integer</param>
        /// <returns>Text representation of inIP type (private/multicast/external)</returns>
        public static string GetNetType(uint inIP)
        {
            uint pvtClass_A_start = IP2Int("10.0.0.0");
            uint pvtClass_A_end = IP2Int("10.255.255.255");
            uint pvtClass_B_start = IP2Int("172.16.0.0");
            uint pvtClass_B_end = IP2Int("172.31.255.255");
            uint pvtClass_C_start = IP2Int("192.168.0.0");
            uint pvtClass_C_end = IP2Int("192.168.255.255");
            uint MulticastStart = IP2Int("224.0.0.0");
            uint MulticastEnd = IP2Int("239.255.255.255");
            if (inIP >= pvtClass_A_start && inIP <= pvtClass_A_end || inIP >= pvtClass_B_start && inIP <= pvtClass_B_end || inIP >= pvtClass_C_start && inIP <= pvtClass_C_end)
                return "private";
            else if (inIP >= MulticastStart && inIP <= MulticastEnd)
                return "multicast";
            else
                return "external";
        }
        /// <summary>
        /// Convert byte amount to short string eg kb/mb/gb
        /// </summary>
        /// <param name="inBytes">byte count</param>
        /// <returns>short string in whole kb or mb or gb</returns>
        public static string BytesToShortString(ulong inBytes)
        {
            string ret = inBytes.ToString();
            try
            {
                if (inBytes > 1024)
                {
                    ret = (inBytes / 1024).ToString() + "KB";
                }
                if (inBytes > 1024 * 1024)
                {
                    ret = (inBytes / (1024*1024)).ToString() + "MB";
                }
                if (inBytes > 1024 * 1024 * 1024)
                {
                    ret = (inBytes / (1024 * 1024 * 1024)).ToString() + "GB";
                }
                return ret;
            }
            catch (Exception)
            {
                return "-";
            }
        }
    }
}
