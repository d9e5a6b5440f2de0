/*
 * Holds a network address and its mask as strings, both set by the constructor.
 */
using System.Net.Sockets;
using Gallalin.PRT.Net;
using JALNERO.Network;
using JALNERO.Network.SNMP;
using JALNERO.Network.Netflow;

namespace JALNERO.Network.Netflow.Int
{
   public class DFNet
   {
      public string ip = "";
      public string msk = "";
      public DFNet(string inIP, string inMSK)
      {
         ip = inIP;
         msk = inMSK;
      }
   }
}
