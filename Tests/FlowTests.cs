/*
 * Tests the service's handling of NetFlow packets sent by ServiceHost.Send: classification,
 * aggregation and caching of records, delivery to subscribers, interface tables and cache figures,
 * SNMP data for devices and interfaces, missing-packet notices and sensor alerts. Each test starts
 * a ServiceHost and talks to it over one or both message channels: Srlz with M messages and Dc
 * with D messages. It then checks the answers or the subscription posts. F and Cache read record
 * fields and the worker's private record lists by reflection. The expected device IDs are the Send
 * device numbers in hex, as 11 gives 00-00-00-0B.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using Gallalin.PRT.NFC.Types;
using JALNERO.Network.Netflow.Int;
using JALNERO.Network.SNMP;
using Xunit;
using static NFC.Tests.ServiceHost;
using M = Gallalin.NFC.Types.GallalinNFCmsgs;
using D = Gallalin.PRT.NFC.Types.dc_GallalinNFCmsgs;
using Flow = NFC.Tests.ServiceHost.Flow;

namespace NFC.Tests
{
    /// <summary>The service's processing of the NetFlow packets it receives over UDP.</summary>
    public class FlowTests
    {
        /// <summary>
        /// Reads a public instance field by name from the object's runtime type. A missing field
        /// gives a null FieldInfo, so the GetValue call throws.
        /// </summary>
        static object F(object inObj, string inField) { return inObj.GetType().GetField(inField).GetValue(inObj); }
        /// <summary>
        /// Reads a private instance field of the worker class and casts it to IList, so the named
        /// field must exist and hold a list.
        /// </summary>
        static IList Cache(ServiceHost h, string inName) { return (IList)typeof(Gallalin.NFC.Service.Int.DFNFCworkerC).GetField(inName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(h.Worker); }

        [Fact]
        public void RecordsAreClassifiedAggregatedShortenedAndCached()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                // Adds a network object named lab with a 16-bit mask, so destinations inside it
                // are given the network name lab. Aggregation and short mode are switched on next.
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_net_obj_add, new dfNetObject("lab", "Lab", "", true, "10.1.0.0", 16)));
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_aggregator_start));
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_shortmode_start));
                // Four flows. The first three differ only in source port, bytes and times, and
                // must merge into one https record. The fourth has another source, port 53 and
                // protocol 17, and becomes a separate dns record. The https record must sum to
                // 1750 bytes, which is 500 + 250 + the first flow's bytes, so that flow must carry
                // 1000. It must count 3 merged records, take 900 as the earliest first time and
                // 4000 as the latest last time, and have its source port set to 0.
                h.Send(11, 1, new Flow(), new Flow { Bytes = 500, First = 900 }, new Flow { SrcPort = 50002, Bytes = 250, Last = 4000 }, new Flow { Src = "10.1.0.7", DstPort = 53, Proto = 17 });
                // The network object is removed right after the send, yet the cached records must
                // still carry the name lab.
                Srlz(c, M.msg_net_obj_del, new dfNetObject("lab", "", "", true, "10.1.0.0", 16));

                object[] recs = Cache(h, "CachedRecords").Cast<object>().ToArray();
                Assert.Equal(2, recs.Length);
                object https = recs.Single(r => (string)F(r, "Application") == "https");
                Assert.Equal(new object[] { "127.0.0.5", (ushort)0, "10.1.0.9", (ushort)443, 1750ul, 6ul, 3, 900u, 4000u, "unknown external", "lab" },
                    new[] { "v4srcIP", "v4srcPort", "v4dstIP", "v4dstPort", "InBytes", "InPackets", "RecordsAggregated", "first_switched", "last_switched", "SrcNetwork", "DstNetwork" }.Select(n => F(https, n)));
                object dns = recs.Single(r => (string)F(r, "Application") == "dns");
                Assert.Equal(new object[] { "lab", (ushort)0, (ushort)53, "127.0.0.1", "00-00-00-0B" }, new[] { "SrcNetwork", "v4srcPort", "v4dstPort", "Header_SenderAddr", "Header_SrcID" }.Select(n => F(dns, n)));
                // The second cache must hold one entry per sent flow, while CachedRecords holds
                // the two merged records.
                Assert.Equal(4, Cache(h, "CachedRecords2").Count);
            }
        }

        [Fact]
        public void SubscribersGetEveryPacketUntilTheyUnsubscribeOrGo()
        {
            using (ServiceHost h = new ServiceHost())
            {
                // gone subscribes over the dc channel and then disconnects. After the next packet
                // the worker must hold exactly one subscription.
                WPCommC c = h.Client(), gone = h.Client();
                BlockingCollection<object> posts = Subscribe(c);
                Assert.Equal(M.msg_ok, Dc(gone, D.msg_subscribe_for_nf));
                gone.Disconnect();
                h.Send(12, 1, new Flow { Bytes = 4242 });
                // Next waits for the first post that is a DFNFPacket. Its first record must carry
                // the 4242 bytes that were sent.
                Assert.Equal(4242ul, Next<DFNFPacket>(posts, p => true).Records[0].InBytes);
                Assert.Single(h.Worker.m_SUBs);
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_unsubscribe_for_nf));
                h.Send(12, 2, new Flow());
                object o;
                // After unsubscribing, no post may arrive within two seconds of sending another
                // packet.
                Assert.False(posts.TryTake(out o, 2000));
            }
        }

        [Fact]
        public void InterfaceTablesAndCacheInfoComeFromTheArrivedRecords()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                // Two flows on one device, with 3000 https bytes and 1000 ssh bytes on opposite
                // interface sides through Out = 2 and In = 2.
                h.Send(13, 1, new Flow { Src = "10.9.9.9", Dst = "127.0.0.1", SrcPort = 50000, DstPort = 443, Bytes = 3000, Out = 2 },
                    new Flow { Src = "127.0.0.1", Dst = "10.9.9.9", SrcPort = 50000, DstPort = 22, Bytes = 1000, In = 2 });
                string ifID = "127.0.0.1::00-00-00-0D::1";
                dc_DataTables tables = (dc_DataTables)Dc(c, D.msg_get_interface_tables, ifID);
                // The assertions skip row 0 of each table. Rows 1 and 2 of the first table must be
                // https with 3000 in both value columns and ssh with 0 and 1000.
                Assert.Equal(new object[] { "https", 3000L, 3000L }, new[] { tables[0].Rows[1].Name, tables[0].Rows[1].Val1, tables[0].Rows[1].Val2 });
                Assert.Equal(new object[] { "ssh", 0L, 1000L }, new[] { tables[0].Rows[2].Name, tables[0].Rows[2].Val1, tables[0].Rows[2].Val2 });
                Assert.Equal(new object[] { "https", "unknown private", 3000L }, new[] { tables[1].Rows[1].Name, tables[1].Rows[1].Val1, tables[1].Rows[1].Val2 });
                Assert.Equal(2, tables[1].Rows.Count);
                // Ten flows to ports 40000 to 40009 on interface 5 must give that interface's
                // first table 11 rows: one per port plus one more.
                h.Send(13, 2, Enumerable.Range(0, 10).Select(n => new Flow { DstPort = 40000 + n, In = 5, Out = 5 }).ToArray());
                Assert.Equal(11, ((dc_DataTables)Dc(c, D.msg_get_interface_tables, "127.0.0.1::00-00-00-0D::5"))[0].Rows.Count);

                dc_Interface i = (dc_Interface)Dc(c, D.msg_get_interface, ifID);
                // The cache spans 2 seconds. The expected average bandwidth is 8 bits per byte
                // times 4000 bytes over those 2 seconds, which is 16000.
                Assert.Equal(2.0, i.CacheInfo.CacheTimeSpanSecs);
                Assert.Equal(8.0 * 4000 / 2.0, i.CacheInfo.CacheAvgBW);
                dc_Device d = (dc_Device)Dc(c, D.msg_get_device, D.msg_ok, "127.0.0.1::00-00-00-0D");
                // The interface's last packet time must lie within the past minute.
                Assert.True(d.Interfaces.Single(a => a.num == "1").CacheInfo.LastPacketTime > DateTime.Now.AddMinutes(-1));
            }
        }

        [Fact]
        public void DevicesAndInterfacesCarryWhatSnmpReadsWithTheDeviceCommunity()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                BlockingCollection<object> posts = Subscribe(c);
                string dev = "127.0.0.1::00-00-00-0E", ifID = dev + "::1", other = "127.0.0.1::00-00-00-1E";
                // Device 1E is given a wrong community before its first packet, so its SNMP name
                // must read snmp error. Device 0E, with no community set here, must read the host
                // name.
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_channel_set_device_community, other, "nfc-wrong"));
                h.Send(14, 1, new Flow());
                h.Send(30, 1, new Flow());
                Assert.Equal(new[] { "nfc-test-host", "snmp error" }, new[] { dev, other }.Select(d => ((NFC_NFdevices)Srlz(c, M.msg_get_dvcs)).Single(a => a.DeviceID == d).SNMPname));

                // After setting public and asking for an SNMP update, the success notice must be
                // posted and device 1E must show both its name and its location.
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_channel_set_device_community, other, "public"));
                Assert.Equal(D.msg_ok, Dc(c, D.msg_update_snmp_info));
                Next(posts, "SNMP info update successful");
                Assert.Equal(new[] { "nfc-test-host", "NFC test rack" }, ((dc_Devices)Dc(c, D.msg_get_dvcs)).Where(a => a.DeviceID == other).Select(a => new[] { a.SNMPname, a.SNMPlocation }).Single());

                NFC_NFdevice nd = (NFC_NFdevice)Srlz(c, M.msg_get_device, dev);
                DFNFdeviceIf lo = nd.IfTable.Single(a => a.num == "1");
                // Interface 1 must carry the values SNMP reports for it: name lo, admin and oper
                // state 1, and its address.
                Assert.Equal(new[] { "lo", "1", "1", "127.0.0.1" }, new[] { lo.name, lo.AdminState, lo.OperState, lo.IPs[0].ip });
                NFC_NFinterface ni = (NFC_NFinterface)Srlz(c, M.msg_get_interface, ifID);
                Assert.Equal(new[] { "lo", "127.0.0.1", "255.0.0.0" }, new[] { ni.SNMPname, ni.IPs[0].ip, ni.IPs[0].msk });
                Assert.Equal("lo", ((dc_Interface)Dc(c, D.msg_get_interface, ifID)).name);
                // Both channels must return a checkpoint whose InOctets is above 0.
                Assert.All(ServiceHost.Ask(c, D.msg_get_interface_checkpoint, M.msg_get_interface_checkpoint, ifID), o => Assert.True(((DFSNMPinterfaceCheckPoint)o).InOctets > 0));
            }
        }

        [Fact]
        public void MissingPacketNoticeReachesSubscribers()
        {
            using (ServiceHost h = new ServiceHost())
            {
                BlockingCollection<object> posts = Subscribe(h.Client());
                // Sequence 1 and then 5 for the same device skips 2 to 4. This must produce a
                // warning notice that mentions missing and names the device.
                h.Send(15, 1, new Flow());
                h.Send(15, 5, new Flow());
                NFCS_ServiceMessage m = Next(posts, "missing");
                Assert.Equal(NFCS_ServiceMessageIcon.Warning, m.Icon);
                Assert.Contains("127.0.0.1::00-00-00-0F", m.Message);
            }
        }

        [Fact]
        public void EnabledSensorsAnalyseEachPacket()
        {
            // Two sensors of type 2: scan with prm 3 is enabled, and off is disabled. With prm 3,
            // one source reaching ports 21, 22 and 23 over two packets must be reported with the
            // count 3. The second source touches only one port.
            string sensors = "<sensors><sensor id=\"scan\" type=\"2\" prm=\"3\" channel=\"False\" enabled=\"True\"/><sensor id=\"off\" type=\"2\" prm=\"1\" enabled=\"False\"/></sensors>";
            using (ServiceHost h = new ServiceHost(sensors))
            {
                BlockingCollection<object> posts = Subscribe(h.Client());
                h.Send(16, 1, new Flow { Src = "127.0.0.7", DstPort = 21 }, new Flow { Src = "127.0.0.7", DstPort = 22 });
                h.Send(16, 2, new Flow { Src = "127.0.0.7", DstPort = 23 }, new Flow { Src = "127.0.0.8", DstPort = 23, SrcMask = 24 });
                NFCS_ServiceMessage m = Next<NFCS_ServiceMessage>(posts, a => a.Message.StartsWith("Port scanner"));
                Assert.Equal("Port scanner(s) detected: 127.0.0.7 on 127.0.0.1::00-00-00-10 (3); ", m.Message);
                object o;
                // No further service message may be queued or arrive within 1.5 seconds, so
                // neither the disabled sensor nor the second source raised anything.
                Assert.False(posts.Any(a => a is NFCS_ServiceMessage) || posts.TryTake(out o, 1500) && o is NFCS_ServiceMessage);
            }
        }
    }
}
