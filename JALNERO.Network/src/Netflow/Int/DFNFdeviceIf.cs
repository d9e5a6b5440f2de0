/*
 * Serializable holders for one interface's number, name, description, link speed, admin and
 * operational state and IP list, plus a list type for a table of them.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using JALNERO.Network;
using JALNERO.Network.Netflow;
using JALNERO.Network.Netflow.Int;
using JALNERO.Network.SNMP;
using Gallalin.PRT.Net;

namespace JALNERO.Network.Netflow.Int
{
   [Serializable()]
   public class DFNFdeviceIfTable : List<DFNFdeviceIf>
   {
      public DFNFdeviceIfTable()
      {
      }
   }

   [Serializable()]
   public class DFNFdeviceIf
   {
      public List<DFIPAddress> IPs = new List<DFIPAddress>();
      public string name = "";
      public string Desc = "";
      public string LinkSpeed = "";
      public string AdminState = "";
      public string OperState = "";
      public string num = "";

      /// <summary>
      /// Copies the six values as given; IPs starts empty and is filled separately.
      /// </summary>
      public DFNFdeviceIf(string inNum, string inName, string inAdminState, string inOperState, string inDesc, string inLinkSpeed)
      {
         num = inNum;
         name = inName;
         AdminState = inAdminState;
         OperState = inOperState;
         Desc = inDesc;
         LinkSpeed = inLinkSpeed;
      }
   }
}
