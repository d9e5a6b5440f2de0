/*
 * Builds NetFlow v5 and v9 export packets byte by byte, sends them over loopback UDP to a running
 * DFNetflowReceiver and checks the packets its OnLogRecord event hands back. The U16, U32 and IP
 * helpers append big-endian fields, and V5 and V9 compose whole datagrams from them. Order matters
 * in the test: the v9 packet carrying template 256 must precede the template-less one that relies
 * on it. Decoded packets pass from the receiver to the test through a BlockingCollection, so each
 * send is paired with a timed take.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using JALNERO.Network.Netflow;
using JALNERO.Network.Netflow.Int;
using Xunit;

namespace NFC.Tests
{
    public class NetflowTests
    {
        static void U16(List<byte> b, int v) { b.Add((byte)(v >> 8)); b.Add((byte)v); }
        static void U32(List<byte> b, uint v) { U16(b, (int)(v >> 16)); U16(b, (int)(v & 0xFFFF)); }
        static void IP(List<byte> b, string ip) { b.AddRange(IPAddress.Parse(ip).GetAddressBytes()); }

        /// <summary>
        /// Builds a v5 datagram: a 24-byte header with count recs.Length, flow sequence 77 and
        /// engine ID 7, which becomes source ID 00-00-00-07, then one 48-byte record per value n.
        /// </summary>
        static byte[] V5(params int[] recs)
        {
            var b = new List<byte>();
            U16(b, 5); U16(b, recs.Length); U32(b, 1000); U32(b, 1500000000); U32(b, 0); U32(b, 77);
            b.Add(0); b.Add(7); U16(b, 0);
            foreach (int n in recs)
            {
                IP(b, "127.0.1." + n); IP(b, "127.0.2." + n); IP(b, "127.0.0.254");
                // Input interface 1, output 2 and 100 × n octets, so n = 2 yields InBytes 200.
                U16(b, 1); U16(b, 2); U32(b, 3); U32(b, (uint)(100 * n));
                U32(b, 10); U32(b, 20); U16(b, 1000 + n); U16(b, 80);
                b.Add(0); b.Add(0x18); b.Add(6); b.Add(0); U16(b, 0); U16(b, 0); b.Add(24); b.Add(24); U16(b, 0);
            }
            return b.ToArray();
        }

        // template 256: src, dst, src port, dst port, bytes, in if, out if = 20 bytes a record; the data flowset padded by pad bytes
        static byte[] V9(uint seq, bool withTemplate, int pad, params int[] recs)
        {
            var b = new List<byte>();
            U16(b, 9); U16(b, recs.Length + (withTemplate ? 1 : 0)); U32(b, 1000); U32(b, 1500000000); U32(b, seq); U32(b, 1);
            if (withTemplate)
            {
                // Flowset ID 0 marks a template; its length 36 is a 4-byte flowset header, a
                // 4-byte template header (ID 256, 7 fields) and seven 4-byte type/length pairs.
                U16(b, 0); U16(b, 8 + 7 * 4); U16(b, 256); U16(b, 7);
                foreach (int f in new[] { 8, 4, 12, 4, 7, 2, 11, 2, 1, 4, 10, 2, 14, 2 })
                    U16(b, f);
            }
            // The data flowset length counts its header and padding: three records with pad 2 give
            // 4 + 60 + 2 = 66.
            U16(b, 256); U16(b, 4 + 20 * recs.Length + pad);
            foreach (int n in recs)
            {
                IP(b, "127.0.3." + n); IP(b, "127.0.4." + n); U16(b, 2000 + n); U16(b, 443); U32(b, (uint)(1000 * n)); U16(b, 1); U16(b, 4);
            }
            b.AddRange(new byte[pad]);
            return b.ToArray();
        }

        [Fact]
        public void ReceiverDecodesV5AndV9PacketsIntoRecords()
        {
            var got = new BlockingCollection<DFNFPacket>();
            var rcv = new DFNetflowReceiver();
            // Binding port 0 yields a free loopback port, and disposing the socket releases it for
            // the receiver.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                rcv.port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            rcv.OnLogRecord += (s, e) => got.Add(e.dfNFPacket);
            rcv.StartClient();
            Assert.True(rcv.udp_started);
            try
            {
                using (var tx = new UdpClient())
                {
                    var to = new IPEndPoint(IPAddress.Loopback, rcv.port);
                    // Waits up to 30 seconds for the decoded packet, so a lost one fails the test
                    // instead of hanging it.
                    Func<byte[], DFNFPacket> roundTrip = p =>
                    {
                        tx.Send(p, p.Length, to);
                        DFNFPacket r;
                        Assert.True(got.TryTake(out r, 30000));
                        return r;
                    };

                    var v5 = roundTrip(V5(1, 2));
                    Assert.Equal("00-05", v5.Version);
                    Assert.Equal(2, v5.Records.Count);
                    Assert.Equal("127.0.1.2", v5.Records[1].v4srcIP);
                    Assert.Equal("127.0.2.2", v5.Records[1].v4dstIP);
                    Assert.Equal(1002, v5.Records[1].v4srcPort);
                    Assert.Equal(80, v5.Records[1].v4dstPort);
                    Assert.Equal(200ul, v5.Records[1].InBytes);
                    Assert.Equal(1ul, v5.Records[1].snmpIN);
                    Assert.Equal(2ul, v5.Records[1].snmpOUT);
                    Assert.Equal("127.0.0.1::00-00-00-07", v5.Header.SenderAddr + "::" + v5.Header.SrcID);

                    var t = roundTrip(V9(1, true, 0, 1, 2));
                    Assert.Equal(2, t.Records.Count);
                    Assert.Equal("127.0.3.1", t.Records[0].v4srcIP);

                    // Decoding relies on the template cached from the previous packet, and three
                    // records rather than four show the 2 pad bytes were skipped.
                    var d = roundTrip(V9(2, false, 2, 3, 4, 5));
                    Assert.Equal(3, d.Records.Count);
                    DFNFRecord last = d.Records[2];
                    Assert.Equal("127.0.3.5", last.v4srcIP);
                    Assert.Equal("127.0.4.5", last.v4dstIP);
                    Assert.Equal(2005, last.v4srcPort);
                    Assert.Equal(443, last.v4dstPort);
                    Assert.Equal(5000ul, last.InBytes);
                    Assert.Equal(1ul, last.snmpIN);
                    Assert.Equal(4ul, last.snmpOUT);

                    // a new exporter's first packet waits on its SNMP walk while the next one, from a
                    // known exporter, is taken: each packet is decoded by its own device
                    int missing = 0;
                    rcv.OnMissingPacketRcvr += (s, e) => missing++;
                    byte[] first = V9(1000, true, 0, 6);
                    first[19] = 9;
                    tx.Send(first, first.Length, to);
                    byte[] next = V5(7);
                    tx.Send(next, next.Length, to);
                    DFNFPacket p1, p2;
                    // The two packets may arrive in either order, so the checks read each device's
                    // LastPacketVersion instead of p1 and p2.
                    Assert.True(got.TryTake(out p1, 30000));
                    Assert.True(got.TryTake(out p2, 30000));
                    Assert.Equal("00-05", rcv.Devices["127.0.0.1::00-00-00-07"].LastPacketVersion);
                    Assert.Equal("00-09", rcv.Devices["127.0.0.1::00-00-00-09"].LastPacketVersion);
                    Assert.Equal(0, missing);
                }
                // Source IDs 07, 01 and 09 make the three devices.
                Assert.Equal(3, rcv.Devices.Count);
            }
            finally
            {
                rcv.StopClient();
            }
        }
    }
}
