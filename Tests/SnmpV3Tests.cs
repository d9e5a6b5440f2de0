using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Gallalin.Net;
using Gallalin.PRT.Net.SNMP;
using Xunit;

namespace NFC.Tests
{
    // an snmpd of its own on a free 127.0.0.1 port with an SNMPv3 user (Tests/snmpd.conf has none)
    public class SnmpV3Tests
    {
        [Fact]
        public void V3GetWithAuthAndNoPrivacyReadsSysName()
        {
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            string dir = Path.Combine(Path.GetTempPath(), "nfc-snmpv3-" + port);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "snmpd.conf"), "agentaddress udp:127.0.0.1:" + port +
                "\ncreateUser nfcauth MD5 authpass12\nrouser nfcauth auth\nsysName nfc-v3-host\n");
            var psi = new ProcessStartInfo("snmpd", "-f -C -c " + dir + "/snmpd.conf -Lf " + dir + "/snmpd.log") { UseShellExecute = false };
            psi.EnvironmentVariables["SNMP_PERSISTENT_DIR"] = dir;
            Process snmpd = Process.Start(psi);
            try
            {
                for (int i = 0; i < 50 && !(File.Exists(dir + "/snmpd.log") && File.ReadAllText(dir + "/snmpd.log").Contains("NET-SNMP version")); i++)
                    Thread.Sleep(100);
                var agent = new SNMPv3agent("127.0.0.1") { version = 3, port = port, secLevel = SNMPv3secLevel.authNoPriv, userName = "nfcauth", pwdAuth = "authpass12" };

                snmpSendResult r = new dfSNMPv3c().snmpSend(agent, SNMPv3pduType.SNMP_MSG_GET,
                    new List<SNMPv3varBind> { new SNMPv3varBind("1.3.6.1.2.1.1.5.0", SNMPv3dataType.Null, "") });

                Assert.Equal("", r.transportError);
                Assert.Equal("nfc-v3-host", Assert.Single(r.VarBindList).Value);
            }
            finally
            {
                snmpd.Kill();
                snmpd.WaitForExit();
                Directory.Delete(dir, true);
            }
        }
    }
}
