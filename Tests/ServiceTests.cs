/*
 * xUnit facts that start a ServiceHost, log in over TCP as the level-1 admin or level-2 viewer
 * user it writes, and check each service job through its replies and the worker's fields. Many
 * requests go through Ask, so the DataContract and Serialize handlers must agree; others use Dc or
 * Srlz alone. A test that checks persistence drops its clients, calls Restart so a new worker
 * reloads the same settings file, and checks the state again. The using blocks stop the worker and
 * delete the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using Gallalin.PRT.NFC.Types;
using GALVONOR.WP;
using JALNERO.Network.WinRAS;
using Xunit;
using static NFC.Tests.ServiceHost;
using M = Gallalin.NFC.Types.GallalinNFCmsgs;
using D = Gallalin.PRT.NFC.Types.dc_GallalinNFCmsgs;

namespace NFC.Tests
{
    /// <summary>The service's jobs, asked by a WPCommC client over TCP on 127.0.0.1.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// The replies Ask returns, in its order with DataContract first, when both handlers
        /// accept.
        /// </summary>
        static readonly object[] BothOk = { D.msg_ok, M.msg_ok };

        [Fact]
        public void LoginDecidesTheLevelAndLevelTwoMayChangeNothing()
        {
            using (ServiceHost h = new ServiceHost())
            {
                // A wrong password makes Client throw, so login fails before any request.
                Assert.Throws<Exception>(() => h.Client("admin", "wrong"));
                WPCommC viewer = h.Client("viewer", "v1ew");
                // Each change request goes to both handlers from the level-2 viewer, with the
                // settings' listener id as argument, and each must be refused.
                foreach (var req in new[] { new object[] { D.msg_aggregator_start, M.msg_aggregator_start }, new object[] { D.msg_shortmode_start, M.msg_shortmode_start },
                    new object[] { D.msg_app_dfn_include_port_info, M.msg_app_dfn_include_port_info }, new object[] { D.msg_stop_listener, M.msg_stop_listener } })
                    Assert.Equal(new object[] { D.msg_access_denied, M.msg_access_denied }, ServiceHost.Ask(viewer, (D)req[0], (M)req[1], "00000000-0000-0000-0000-000000000001"));
                // The refused requests left the state as loaded: the aggregator stays off as the
                // settings file wrote it, and the listener keeps running.
                Assert.False(h.Worker.m_Aggregator.Enabled);
                Assert.True(h.Worker.m_NFRs[0].udp_started);
                // The same kind of request from the level-1 admin succeeds on both handlers.
                Assert.Equal(BothOk, ServiceHost.Ask(h.Client(), D.msg_aggregator_start, M.msg_aggregator_start));
            }
        }

        [Fact]
        public void ConfigurationSectionsAndServiceLog()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                Assert.All(ServiceHost.Ask(c, D.msg_get_all_service_objects, M.msg_get_all_service_objects), o =>
                {
                    // Each reply lists objects by id; the listener id and the user name viewer
                    // come from the settings file the host wrote.
                    List<string> ids = ((DF_id_classnames)o).Select(a => a.id).ToList();
                    Assert.Contains("MDB", ids);
                    Assert.Contains("00000000-0000-0000-0000-000000000001", ids);
                    Assert.Contains("viewer", ids);
                });
                Assert.All(ServiceHost.Ask(c, D.msg_get_service_log, M.msg_get_service_log), o => Assert.Contains((List<string>)o, l => l.Contains("settings load completed")));
            }
        }

        /// <summary>
        /// True when no row of /proc/net/udp has a local address ending in the port as four
        /// uppercase hex digits, e.g. 50001 as :C351. The header row holds local_address in that
        /// column and never matches, and only IPv4 sockets are listed there.
        /// </summary>
        static bool UdpPortFree(int inPort)
        {
            // the sockets of this machine bound to the port, as Linux lists them
            return !File.ReadAllLines("/proc/net/udp").Any(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1].EndsWith(":" + inPort.ToString("X4")));
        }

        [Fact]
        public void ListenersAreAddedStartedStoppedRemovedAndSaved()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                int port = ServiceHost.FreePort(SocketType.Dgram, ProtocolType.Udp);
                string id = Guid.NewGuid().ToString();
                // Adding goes through the DataContract handler and starting through the Serialize
                // one, so both are covered; the bound port shows the listener really opened a
                // socket.
                Assert.Equal(D.msg_ok, Dc(c, D.msg_add_listener, new NFC_NFlistener { id = id, Port = port }));
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_start_listener, id));
                Assert.False(UdpPortFree(port));
                Assert.All(ServiceHost.Ask(c, D.msg_get_nfr_info, M.msg_get_nfr_info, id), o => Assert.True(((NFC_NFlistener)o).Started));
                Assert.Equal(D.msg_ok, Dc(c, D.msg_stop_listener, id));
                Assert.True(UdpPortFree(port));
                string busy = Guid.NewGuid().ToString();
                // A second listener on the port the settings listener already holds can be added,
                // but starting it fails with msg_err.
                Assert.Equal(D.msg_ok, Dc(c, D.msg_add_listener, new NFC_NFlistener { id = busy, Port = h.NflPort }));
                Assert.Equal(M.msg_err, Srlz(c, M.msg_start_listener, busy));

                c.Disconnect();
                // After the restart the listener comes back with its port and is bound again, so
                // both the definition and its running state were saved.
                c = h.Restart().Client();
                Assert.Equal(port, ((NFC_NFlistener)Srlz(c, M.msg_get_nfr_info, id)).Port);
                Assert.False(UdpPortFree(port));
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_delete_listener, id));
                Assert.True(UdpPortFree(port));
                // Deleting both frees the port and takes the id out of the settings file.
                Assert.DoesNotContain(id, File.ReadAllText(h.SetFilePath));
            }
        }

        [Fact]
        public void ApplicationDefinitionsNetworkObjectsAndPortInfoFlag()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                // The stock list holds https on port 443 for both handlers.
                Assert.All(ServiceHost.Ask(c, D.msg_app_dfn_get_all, M.msg_app_dfn_get_all), o => Assert.Contains((dfAppDfnList)o, a => a.name == "https" && a.portl == 443));
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_app_dfn_add, new dfAppDfn("c1", "backup", 6, 9100, 9102)));
                // A TCP (6) lookup whose second port, 9101, lies between the 9100 and 9102 of the
                // new definition resolves to its name.
                Assert.Equal("backup", h.Worker.m_AppsTable.GetProtoInfo(6, 50000, 9101, true).name);
                // Deletion needs only the id; the other fields are left empty.
                Assert.Equal(D.msg_ok, Dc(c, D.msg_app_dfn_del, new dfAppDfn("c1", "", 0, 0, 0)));
                Assert.DoesNotContain((dfAppDfnList)Srlz(c, M.msg_app_dfn_get_all), a => a.id == "c1");

                Assert.Equal(D.msg_ok, Dc(c, D.msg_net_obj_add, new dfNetObject("n1", "Office", "", true, "10.20.0.0", 16)));
                Assert.All(ServiceHost.Ask(c, D.msg_net_obj_get_all, M.msg_net_obj_get_all), o => Assert.Contains((dfNetObjectList)o, n => n.id == "n1"));
                // The lookup returns the name lowercased, Office as office.
                Assert.Equal("office", h.Worker.m_NetObjects.GetNetObjectName("10.20.3.4"));
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_net_obj_del, new dfNetObject("n1", "", "", true, "10.20.0.0")));
                Assert.Equal("unknown private", h.Worker.m_NetObjects.GetNetObjectName("10.20.3.4"));

                Assert.Equal(BothOk, ServiceHost.Ask(c, D.msg_app_dfn_remove_port_info, M.msg_app_dfn_remove_port_info));
                Assert.Equal(new object[] { false, false }, ServiceHost.Ask(c, D.msg_app_dfn_get_port_info, M.msg_app_dfn_get_port_info));
                // With port info off, port 40000 gives unknown tcp.
                Assert.Equal("unknown tcp", h.Worker.m_AppsTable.GetProtoInfo(6, 50000, 40000, h.Worker.m_AppsTable.m_IncludePortInfo).name);
                c.Disconnect();
                // The flag stays off after the restart, so it was saved.
                Assert.False(h.Restart().Worker.m_AppsTable.m_IncludePortInfo);
            }
        }

        [Fact]
        public void UsersAreReadWithPasswordsHiddenFromLevelTwoAndSet()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC admin = h.Client();
                // Level 1 reads another user's password in plain text.
                Assert.All(ServiceHost.Ask(admin, D.msg_user_get_info, M.msg_user_get_info, "viewer"), o => Assert.Equal("v1ew", ((NFCuser)o).password));
                WPCommC viewer = h.Client("viewer", "v1ew");
                // Level 2 sees the name but an empty password.
                Assert.All(ServiceHost.Ask(viewer, D.msg_user_get_info, M.msg_user_get_info, "admin"), o => Assert.Equal(new[] { "admin", "" }, new[] { ((NFCuser)o).name, ((NFCuser)o).password }));
                Assert.Equal(M.msg_ok, Srlz(admin, M.msg_user_update, "viewer", "n3w", 2));
                // The update takes effect at once: the old password no longer logs in.
                Assert.Throws<Exception>(() => h.Client("viewer", "v1ew"));
                admin.Disconnect();
                viewer.Disconnect();
                // Logging in with the new password after the restart, without an exception, shows
                // it was saved.
                h.Restart().Client("viewer", "n3w");
            }
        }

        [Fact]
        public void AlertChannelsSensorsAndRasEntries()
        {
            // The extra XML seeds a sensor s1 that starts disabled and without channels.
            string sensors = "<sensors><sensor id=\"s1\" type=\"2\" prm=\"5\" channel=\"False\" enabled=\"False\"/></sensors>";
            using (ServiceHost h = new ServiceHost(sensors))
            {
                WPCommC admin = h.Client(), viewer = h.Client("viewer", "v1ew");
                NFCS_AlertChannel ch = new NFCS_AlertChannel { id = "c1", email = "ops@localhost", server = "127.0.0.1", login = "ops", password = "mailpw", dialup_password = "dialpw", dialup_connection = "", dialup_user = "", dialup_domain = "", dialup_number = "" };
                Assert.Equal(M.msg_ok, Srlz(admin, M.msg_channel_add, ch));
                Assert.All(ServiceHost.Ask(admin, D.msg_channel_get_info, M.msg_channel_get_info, "c1"), o => Assert.Equal("mailpw", ((NFCS_AlertChannel)o).password));
                // Level 2 gets the login but both passwords blanked.
                Assert.All(ServiceHost.Ask(viewer, D.msg_channel_get_info, M.msg_channel_get_info, "c1"), o => Assert.Equal(new[] { "ops", "", "" }, new[] { ((NFCS_AlertChannel)o).login, ((NFCS_AlertChannel)o).password, ((NFCS_AlertChannel)o).dialup_password }));
                ch.server = "127.0.0.2";
                Assert.Equal(D.msg_ok, Dc(admin, D.msg_channel_update, ch));
                Assert.Equal(BothOk, ServiceHost.Ask(admin, D.msg_channel_start, M.msg_channel_start, "c1"));
                Assert.True(h.Worker.m_Channels[0].Enabled);

                Assert.Equal(BothOk, ServiceHost.Ask(admin, D.msg_sensor_start, M.msg_sensor_start, "s1"));
                Assert.Equal(BothOk, ServiceHost.Ask(admin, D.msg_sensor_enable_channel, M.msg_sensor_enable_channel, "s1"));
                Assert.All(ServiceHost.Ask(admin, D.msg_sensor_get_info, M.msg_sensor_get_info, "s1"), o => Assert.Equal(new[] { true, true }, new[] { ((NFCS_Sensor)o).Enabled, ((NFCS_Sensor)o).UseChannels }));
                Assert.Equal(M.msg_ok, Srlz(admin, M.msg_sensor_stop, "s1"));
                Assert.Equal(M.msg_ok, Srlz(admin, M.msg_channel_stop, "c1"));

                admin.Disconnect();
                viewer.Disconnect();
                admin = h.Restart().Client();
                // After the restart the channel keeps the new server and its password but is off,
                // since it was stopped before.
                Assert.Equal(new object[] { "127.0.0.2", "mailpw", false }, new object[] { h.Worker.m_Channels[0].server, h.Worker.m_Channels[0].password, h.Worker.m_Channels[0].Enabled });
                // Stopping the sensor cleared Enabled but left UseChannels set, and both were
                // saved that way.
                Assert.Equal(new[] { false, true }, new[] { h.Worker.m_Sensors[0].Enabled, h.Worker.m_Sensors[0].UseChannels });
                Assert.Equal(M.msg_ok, Srlz(admin, M.msg_channel_remove, "c1"));
                Assert.Empty(h.Worker.m_Channels);

                string book = Path.GetTempFileName();
                File.WriteAllText(book, "alerts-line\n");
                // The worker runs in this process, so the phone book path set here is visible to
                // it; the file's single line comes back as the single entry.
                Environment.SetEnvironmentVariable("NFC_RAS_PHONEBOOK", book);
                Assert.All(ServiceHost.Ask(admin, D.msg_channel_get_ras_list, M.msg_channel_get_ras_list), o => Assert.Equal("alerts-line", ((RasEntries)o).Single().EntryName));
            }
        }

        [Fact]
        public void AggregatorShortModeAndCleanupSettings()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                Assert.Equal(BothOk, ServiceHost.Ask(c, D.msg_aggregator_start, M.msg_aggregator_start));
                Assert.Equal(BothOk, ServiceHost.Ask(c, D.msg_shortmode_start, M.msg_shortmode_start));
                // Sent only through the Serialize handler; the length 7 is read back after the
                // restart.
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_set_db_cleanup, new NFCdbCleanup { Enabled = true, Length = 7 }));
                Assert.All(ServiceHost.Ask(c, D.msg_aggregator_info, M.msg_aggregator_info), o => Assert.True(((NFCAggregator)o).Enabled));
                Assert.All(ServiceHost.Ask(c, D.msg_shortmode_info, M.msg_shortmode_info), o => Assert.True(((NFCShortMode)o).Enabled));
                c.Disconnect();
                c = h.Restart().Client();
                Assert.Equal(7, ((NFCdbCleanup)Srlz(c, M.msg_get_db_cleanup)).Length);
                // All three switches survived the restart.
                Assert.True(h.Worker.m_Aggregator.Enabled && h.Worker.m_ShortMode.Enabled && h.Worker.m_dbCleanup.Enabled);
                Assert.Equal(BothOk, ServiceHost.Ask(c, D.msg_aggregator_stop, M.msg_aggregator_stop));
                Assert.Equal(BothOk, ServiceHost.Ask(c, D.msg_shortmode_stop, M.msg_shortmode_stop));
                // Stopping on the reloaded worker turns both off.
                Assert.False(h.Worker.m_Aggregator.Enabled || h.Worker.m_ShortMode.Enabled);
            }
        }

        [Fact]
        public void LicenceRequestsEndInTheRefusal()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                // Four replies, trial and activation from each handler, and each must fail with a
                // message.
                foreach (object o in ServiceHost.Ask(c, D.msg_get_trial_lic, M.msg_get_trial_lic, "NFC 1.0")
                    .Concat(ServiceHost.Ask(c, D.msg_activate_lic, M.msg_activate_lic, "NFC 1.0", "ops@localhost", "ACT-CODE")))
                {
                    Assert.False(((NFCGetLicenseResult)o).Success);
                    Assert.NotEqual("", ((NFCGetLicenseResult)o).Message);
                }
                // No request left a registered owner behind.
                Assert.Equal("", h.Worker.m_Config.RegisteredTo);
            }
        }

        [Fact]
        public void DeviceSnmpCommunityIsKeptInTheSettingsIni()
        {
            using (ServiceHost h = new ServiceHost())
            {
                WPCommC c = h.Client();
                // A random device key is new to the service, so the first read shows the default
                // public.
                string dev = "127.0.0.9::" + Guid.NewGuid().ToString("N");
                Assert.Equal("public", ((SNMPcommInfo)Srlz(c, M.msg_channel_get_device_community, dev)).SNMPCommString);
                Assert.Equal(M.msg_ok, Srlz(c, M.msg_channel_set_device_community, dev, "private"));
                Assert.Equal("private", ((SNMPcommInfo)Srlz(c, M.msg_channel_get_device_community, dev)).SNMPCommString);
            }
        }
    }
}
