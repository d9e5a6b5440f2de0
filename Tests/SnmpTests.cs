using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using JALNERO.Network.Netflow.Int;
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

            // every IPv4 address of this host is one row of the agent's ipAddrTable
            var local = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(u => u.Address.ToString()).OrderBy(s => s);
            var walked = dev.dfNFInterfaces.SelectMany(i => i.IPs).Select(a => a.ip).OrderBy(s => s);
            Assert.Equal(local, walked);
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
