using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JALNERO.Network.Netflow.Int;
using JALNERO.Network.SNMP;
using Gallalin.Net;
using Gallalin.PRT.Net.SNMP;
using Xunit;

namespace NFC.Tests
{
    // snmpd on 127.0.0.1:161 with Tests/snmpd.conf
    public class SnmpTests
    {
        [Fact]
        public void DeviceReadsNameLocationAndInterfaceTable()
        {
            var dev = new DFNFDevice("127.0.0.1", "00-00-00-01");
            dev.SNMPupdateInfo();

            Assert.True(dev.SNMPuse);
            Assert.Equal("nfc-test-host", dev.SNMPname);
            Assert.Equal("NFC test rack", dev.SNMPlocation);
            DFNFInterface lo = dev.dfNFInterfaces.Single(i => i.InterfaceNum == "1");
            Assert.Equal("lo", lo.SNMPname);
            Assert.Equal("1", lo.SNMPAdminStatus);
            Assert.Contains(lo.IPs, a => a.ip == "127.0.0.1" && a.msk == "255.0.0.0");

            // a checkpoint carries the agent's uptime: two taken a second apart are about 100 ticks apart
            DFSNMPinterfaceCheckPoint before = lo.SNMPgetCheckPoint("127.0.0.1", "public");
            Thread.Sleep(1000);
            DFSNMPinterfaceCheckPoint after = lo.SNMPgetCheckPoint("127.0.0.1", "public");
            Assert.InRange(after.sys_uptime - before.sys_uptime, 50, 300);

            // every IPv4 address of this host is one row of the agent's ipAddrTable
            var local = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(u => u.Address.ToString()).OrderBy(s => s);
            var walked = dev.dfNFInterfaces.SelectMany(i => i.IPs).Select(a => a.ip).OrderBy(s => s);
            Assert.Equal(local, walked);
        }

        [Fact]
        public void WalkEndsWhereTheAddressTableIsOutOfView()
        {
            // community "sysonly" sees the system group only (Tests/snmpd.conf)
            var dev = new DFNFDevice("127.0.0.1", "00-00-00-03");
            dev.GetDeviceSNMPComm += id => "sysonly";
            Assert.True(Task.Run(() => dev.SNMPupdateInfo()).Wait(60000));

            Assert.Equal("nfc-test-host", dev.SNMPname);
            Assert.Empty(dev.dfNFInterfaces);
        }

        [Fact]
        public void ManagerSetsAndGetsObjectsOfAnyArc()
        {
            var m = new DFSNMPMgr();
            // snmpEnableAuthenTraps.0 = 2 (disabled, its default), writable with community "private"
            Assert.Equal("2", m.snmpSet("127.0.0.1", "private", "1.3.6.1.2.1.11.30.0", 2));

            // udpLocalPort of a socket bound here: its index holds the port, an arc above 16383
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                string port = ((IPEndPoint)u.Client.LocalEndPoint).Port.ToString();
                Assert.Equal(port, m.snmpGet("127.0.0.1", "public", "1.3.6.1.2.1.7.5.1.2.127.0.0.1." + port));
            }
        }

        [Fact]
        public void ManagerReadsLongRepliesAndArcsAbove127()
        {
            const string descr = "NFC test agent: a system description long enough that every reply carrying it takes the long form of its BER lengths in the message, the PDU and the varbind";
            var m = new DFSNMPMgr();
            Assert.Equal(descr, m.snmpGet("127.0.0.1", "public", "1.3.6.1.2.1.1.1.0"));
            string oid;
            Assert.Equal(descr, m.snmpGetNext("127.0.0.1", "public", "1.3.6.1.2.1.1.1", out oid));
            Assert.Equal("1.3.6.1.2.1.1.1.0", oid);
            // sysObjectID: net-snmp's enterprise number 8072 is an arc above 127
            Assert.Equal("1.3.6.1.4.1.8072.3.2.10", m.snmpGet("127.0.0.1", "public", "1.3.6.1.2.1.1.2.0"));
        }

        static List<SNMPv3varBind> VB(SNMPv3dataType type, string value, params string[] oids)
        {
            return oids.Select(o => new SNMPv3varBind(o, type, value)).ToList();
        }

        [Fact]
        public void V2cAndV3RequestsOfManyLongOrIntegerVarbindsAreAnswered()
        {
            var c = new dfSNMPv3c();
            var v2 = new SNMPv3agent("127.0.0.1") { version = 1, community = "private" };
            // twelve varbinds make a list of more than 127 bytes
            List<SNMPv3varBind> names = VB(SNMPv3dataType.Null, "", Enumerable.Repeat("1.3.6.1.2.1.1.5.0", 12).ToArray());
            snmpSendResult r = c.snmpSend(v2, SNMPv3pduType.SNMP_MSG_GET, names);
            Assert.Equal("", r.transportError);
            Assert.Equal(12, r.VarBindList.Count(v => v.Value == "nfc-test-host"));
            // a varbind of more than 127 bytes: the agent answers that there is no such object
            string longOid = "1.3.6.1.2.1.1.5.0" + string.Concat(Enumerable.Repeat(".200", 60));
            r = c.snmpSend(v2, SNMPv3pduType.SNMP_MSG_GET, VB(SNMPv3dataType.Null, "", longOid));
            Assert.Equal("", r.transportError);
            Assert.Equal(longOid, r.VarBindList.Single().OID);

            // an INTEGER of 128..254 keeps its sign: nsCacheDefaultTimeout set to 200 reads back as 200
            const string timeout = "1.3.6.1.4.1.8072.1.5.1.0";
            string was = c.snmpSend(v2, SNMPv3pduType.SNMP_MSG_GET, VB(SNMPv3dataType.Null, "", timeout)).VarBindList.Single().Value;
            try
            {
                Assert.Equal("", c.snmpSend(v2, SNMPv3pduType.SNMP_MSG_SET, VB(SNMPv3dataType.Integer, "200", timeout)).transportError);
                Assert.Equal("200", c.snmpSend(v2, SNMPv3pduType.SNMP_MSG_GET, VB(SNMPv3dataType.Null, "", timeout)).VarBindList.Single().Value);
            }
            finally
            {
                c.snmpSend(v2, SNMPv3pduType.SNMP_MSG_SET, VB(SNMPv3dataType.Integer, was, timeout));
            }

            // SNMPv3 authPriv, user in Tests/snmpd.conf: the scoped PDU of twelve varbinds is more than 127 bytes
            var v3 = new SNMPv3agent("127.0.0.1") { version = 3, secLevel = SNMPv3secLevel.authPriv, userName = "nfcv3", pwdAuth = "nfc-auth-pass", pwdPriv = "nfc-priv-pass" };
            r = c.snmpSend(v3, SNMPv3pduType.SNMP_MSG_GET, names);
            Assert.Equal("", r.transportError);
            Assert.Equal(12, r.VarBindList.Count(v => v.Value == "nfc-test-host"));

            // SNMPv3 authNoPriv, no privacy password: its keys come from the auth password alone
            var v3auth = new SNMPv3agent("127.0.0.1") { version = 3, secLevel = SNMPv3secLevel.authNoPriv, userName = "nfcauth", pwdAuth = "nfc-auth-pass" };
            r = c.snmpSend(v3auth, SNMPv3pduType.SNMP_MSG_GET, VB(SNMPv3dataType.Null, "", "1.3.6.1.2.1.1.5.0"));
            Assert.Equal("", r.transportError);
            Assert.Equal("nfc-test-host", r.VarBindList.Single().Value);
        }

        [Fact]
        public void WrongCommunityTurnsSnmpOff()
        {
            var dev = new DFNFDevice("127.0.0.1", "00-00-00-02");
            dev.GetDeviceSNMPComm += id => "not-public";
            dev.SNMPupdateInfo();

            Assert.False(dev.SNMPuse);
            Assert.Equal("snmp error", dev.SNMPname);
            Assert.Empty(dev.dfNFInterfaces);
        }
    }
}
