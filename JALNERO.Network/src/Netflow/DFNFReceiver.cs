/*
 * Receives NetFlow datagrams on a UDP port and turns each one into a parsed packet for listeners.
 * StartClient binds the socket and starts an asynchronous receive. ReceiveCallback starts the next
 * receive, then, under a lock on Devices, passes the bytes to DispatchNFpacket. DispatchNFpacket
 * reads the version, finds or creates the exporting device keyed by sender address and engine
 * bytes, and lets that device parse the packet. The parsed packet goes out through OnLogRecord in
 * the one shared ea instance, and StopClient sets flags so that late callbacks return before
 * touching the closed socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JALNERO.Network;
using JALNERO.Network.Netflow.Int;
using JALNERO.Network.SNMP;
using Gallalin.PRT.Net;

namespace JALNERO.Network.Netflow
{
   /// <summary>
   /// Async state passed to BeginReceive so that ReceiveCallback can reach both the client and the
   /// endpoint.
   /// </summary>
   public class UdpState
   {
      public UdpClient u;
      public IPEndPoint e;
   }
   public class LogRecordEventArgs : EventArgs
   {
      public LogRecordEventArgs()
      {
      }
      public DFNFPacket dfNFPacket;
   }

   public class DFNetflowReceiver
   {
      public string id = Convert.ToString(Guid.NewGuid());
      public int port = 8112;
      public string addr = "";
      public string sender_addr = "";
      public int max_count = 512;

      public bool udp_started = false;
      public bool udp_closing = false;
      
      /// <summary>
      /// One args object is reused for every OnLogRecord call, so its dfNFPacket is overwritten by
      /// the next packet; a handler that needs the packet later must keep the dfNFPacket reference,
      /// not the args.
      /// </summary>
      public LogRecordEventArgs ea = new LogRecordEventArgs();

      public DateTime LastPacketTime;

      /// <summary>
      /// Scratch fields written by DispatchNFpacket and ReceiveCallback; they are only consistent
      /// while the lock on Devices is held.
      /// </summary>
      public DFNFPacket vl_packet;
      public string vl_ver;
      public string vl_id;
      public DFNFDevice vl_dev;

      public DFNFDevices Devices = new DFNFDevices();
      public UdpState udp_state = new UdpState();

      /* Receiver */
      public List<DFNFPacket> log = new List<DFNFPacket>();

      /// <summary>
      /// A bind failure, for example on a port already held, is swallowed and shows only as
      /// udp_started staying false.
      /// </summary>
      public virtual void StartClient()
      {
         udp_started = false;
         try
         {
            IPEndPoint e = new IPEndPoint(IPAddress.Any, port);
            // Mono sets SO_REUSEADDR on every socket: without it, a port in use fails to bind as on .NET
            UdpClient u = new UdpClient();
            u.ExclusiveAddressUse = true;
            u.Client.Bind(e);

            udp_state.e = e;
            udp_state.u = u;
            
            // Only one receive is pending at a time; ReceiveCallback starts the next one.
            u.BeginReceive(new AsyncCallback(ReceiveCallback), udp_state);
            udp_started = true;
         }
         catch
         {
            udp_started = false;
         }
      }

      public virtual void StopClient()
      {
         // Set before Close so that the callback run when Close completes the pending receive
         // returns early instead of calling EndReceive on a closed client.
         udp_closing = true;
         try
         {
            if (udp_started)
               udp_state.u.Close();
         }
         catch (Exception)
         {
         }
         udp_closing = false;
         udp_started = false;
      }

      /// <summary>
      /// Copied into each device when it is created; delegates are immutable, so handlers added
      /// later do not reach devices that already exist.
      /// </summary>
      dGetDeviceSNMPComm m_GetDeviceSNMPComm;
      public event dGetDeviceSNMPComm GetDeviceSNMPComm
      {
         add
         {
            m_GetDeviceSNMPComm += value;
         }
         remove
         {
            m_GetDeviceSNMPComm -= value;
         }
      }

      public event OnLogRecordHandler OnLogRecord;
      public event EventHandler OnMissingPacketRcvr;

      /// <summary>
      /// If even the first two bytes cannot be read, the returned packet keeps the header version
      /// "FF-FF". Versions other than 5 and 9 return a packet with only the version set. Any
      /// exception, such as a datagram too short for the engine bytes, is caught and yields the
      /// partly filled packet.
      /// </summary>
      private DFNFPacket DispatchNFpacket(IPAddress inAddr, byte[] inBytes)
      {
         DFNFPacket vl_ret = new DFNFPacket();

         vl_ret.Header.version = "FF-FF";
         try
         {
            vl_ver = BitConverter.ToString(inBytes, 0, 2);
            vl_ret.Header.version = vl_ver;

            /* find existing device */
            vl_id = BitConverter.ToString(inBytes, 0, 2);
            vl_dev = null;

            switch (vl_ver)
            {
               case "00-05":
                  // The key is the address plus the bytes at offsets 20 and 21, padded to four
                  // bytes, matching DeviceID; for example, sender A with bytes 01 02 gives
                  // "A::00-00-01-02".
                  vl_id = Convert.ToString(inAddr) + "::" + BitConverter.ToString(new byte[] { 0, 0, inBytes[20], inBytes[21] });
                  vl_dev = Devices[vl_id];
                  if (vl_dev == null)
                  {
                     vl_dev = new DFNFDevice(Convert.ToString(inAddr), BitConverter.ToString(new byte[] { 0, 0, inBytes[20], inBytes[21] }));
                     Devices.Add(vl_dev);
                     vl_dev.GetDeviceSNMPComm += m_GetDeviceSNMPComm;
                     // A new device runs its SNMP queries here, inside the receive lock, so later
                     // datagrams wait until the queries finish.
                     vl_dev.SNMPupdateInfo();
                  }
                  break;
               case "00-09":
                  // Version 9 keys the device on the four source-ID bytes at offset 16.
                  vl_id = Convert.ToString(inAddr) + "::" + BitConverter.ToString(inBytes, 16, 4);
                  vl_dev = Devices[vl_id];
                  if (vl_dev == null)
                  {
                     vl_dev = new DFNFDevice(Convert.ToString(inAddr), BitConverter.ToString(inBytes, 16, 4));
                     // Only version 9 devices forward sequence gaps; the version 5 branch does not
                     // subscribe OnMissingPacket.
                     vl_dev.OnMissingPacket += OnMissingPacketRcvr;
                     vl_dev.GetDeviceSNMPComm += m_GetDeviceSNMPComm;
                     Devices.Add(vl_dev);
                     vl_dev.SNMPupdateInfo();
                  }
                  break;
               default:
                  return vl_ret;
            }
            vl_ret = vl_dev.DispatchPacket(inBytes);
         }
         catch(Exception)
         {
            return vl_ret;
         }
         return vl_ret;
      }

      public void ReceiveCallback(IAsyncResult ar)
      {
         UdpClient u = ((UdpState)ar.AsyncState).u;
         // EndReceive below overwrites this local with the sender's endpoint, which is why
         // e.Address identifies the exporter.
         IPEndPoint e = ((UdpState)ar.AsyncState).e;

         /* check that the connection is still active */
         if (!udp_started)
            return;

         if (udp_closing)
            return;

         // get packet
         Byte[] receiveBytes = u.EndReceive(ar, ref e);
         // Starting the next receive before parsing lets the next datagram arrive while this one
         // is dispatched; if the receiver was stopped in the meantime, the client is closed
         // instead.
         if (udp_started)
            u.BeginReceive(new AsyncCallback(ReceiveCallback), ar.AsyncState);
         else
            u.Close();

         if (receiveBytes.Length <= 0)
            return;

         // the next receive may complete meanwhile: one packet at a time on the shared fields
         lock (Devices)
         {
            vl_packet = null;
            vl_packet = DispatchNFpacket(e.Address, receiveBytes);

            /* raise event for client log */
            if (vl_packet != null && OnLogRecord != null)
            {
               // LastPacketTime only changes when something is subscribed to OnLogRecord.
               this.LastPacketTime = DateTime.Now;
               ea.dfNFPacket = vl_packet;
               OnLogRecord(this, ea);
            }
         }
      }
   }
}
