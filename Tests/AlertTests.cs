/*
 * xUnit tests that start the service through ServiceHost with sensor XML, feed it flows and watch
 * its posts, log and channels. The first test checks that overload and silence alerts reach a
 * subscribed client with the expected text and icon, and that silence is logged. The second
 * registers three alert channels, then checks the dial-up, the mail captured by a local SMTP
 * helper script, the hang-up and the logged failure of a channel whose phone book entry is
 * missing.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Gallalin.Net;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;
using JALNERO.Network.WinRAS;
using Xunit;
using M = Gallalin.NFC.Types.GallalinNFCmsgs;
using static NFC.Tests.ServiceHost;
using Flow = NFC.Tests.ServiceHost.Flow;

namespace NFC.Tests
{
    /// <summary>Sensors' alerts reach the subscribers and the log; channels dial up and send e-mail.</summary>
    public class AlertTests
    {
        [Fact]
        public void SilenceAndOverloadAlertsReachSubscribersAndTheLog()
        {
            // Two enabled sensors, ids quiet and load. The test expects load to report overload
            // and quiet to report silence.
            string sensors = "<sensors><sensor id=\"quiet\" type=\"1\" prm=\"2\" enabled=\"True\"/><sensor id=\"load\" type=\"3\" prm=\"50\" enabled=\"True\"/></sensors>";
            using (ServiceHost h = new ServiceHost(sensors))
            {
                BlockingCollection<object> posts = Subscribe(h.Client());
                h.Send(21, 1, new Flow { In = 3, Out = 3, Bytes = 700000 });
                NFCS_ServiceMessage load = Next(posts, "Overload");
                Assert.Equal("Overload detected on interface 127.0.0.1::00-00-00-15::3 (93 kbit/s)", load.Message);
                NFCS_ServiceMessage quiet = Next(posts, "Silence detected on interface 127.0.0.1::00-00-00-15::3");
                Assert.Equal(NFCS_ServiceMessageIcon.Warning, quiet.Icon);
                // A second packet with traffic on interface 3 must end the silence with an
                // Information message.
                h.Send(21, 2, new Flow { In = 3, Out = 3, Bytes = 10 });
                Assert.Equal(NFCS_ServiceMessageIcon.Information, Next(posts, "Silent interface back online 127.0.0.1::00-00-00-15::3").Icon);
                Assert.Contains(h.Worker.m_ServiceLog, l => l.EndsWith("Silence detected on interface 127.0.0.1::00-00-00-15::3"));
            }
        }

        [Fact]
        public void ChannelDialsUpSendsTheAlertByMailAndHangsUp()
        {
            // mail collects what the SMTP helper receives, and book is a phone book listing only
            // alerts-line.
            string mail = Path.GetTempFileName(), book = Path.GetTempFileName();
            File.WriteAllText(book, "alerts-line\n");
            Environment.SetEnvironmentVariable("NFC_RAS_PHONEBOOK", book);
            Process smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "smtp_server.py 25 ops s3cret " + mail)
            { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Reading the helper's "ready" line blocks until it is listening, so no alert is sent
            // before the server is up.
            Assert.Equal("ready", smtp.StandardOutput.ReadLine());
            string sensors = "<sensors><sensor id=\"scan\" type=\"2\" prm=\"2\" channel=\"True\" enabled=\"True\"/></sensors>";
            try
            {
                using (ServiceHost h = new ServiceHost(sensors))
                {
                    WPCommC c = h.Client();
                    // Channel mail is enabled to send e-mail and to dial the alerts-line entry
                    // that the phone book lists.
                    Assert.Equal(M.msg_ok, c.Send(null, Header_DataFormat.Serialize, new object[] { M.msg_channel_add, new NFCS_AlertChannel { id = "mail", email = "noc@localhost", server = "127.0.0.1",
                        login = "ops", password = "s3cret", AuthNeeded = true, SendEmail = true, MakeCall = true, Enabled = true,
                        dialup_connection = "alerts-line", dialup_number = "555", dialup_user = "u", dialup_password = "p", dialup_domain = "" } }));
                    // Channel off leaves Enabled unset, and the checks below expect no mail
                    // addressed to it.
                    Assert.Equal(M.msg_ok, c.Send(null, Header_DataFormat.Serialize, new object[] { M.msg_channel_add, new NFCS_AlertChannel { id = "off", email = "off@localhost", server = "127.0.0.1", SendEmail = true } }));
                    // Channel lost dials lost-line, which the phone book lacks. The test expects a
                    // logged failure, yet still a mail to its address.
                    Assert.Equal(M.msg_ok, c.Send(null, Header_DataFormat.Serialize, new object[] { M.msg_channel_add, new NFCS_AlertChannel { id = "lost", email = "lost@localhost", server = "127.0.0.1",
                        login = "ops", password = "s3cret", AuthNeeded = true, SendEmail = true, MakeCall = true, Enabled = true, dialup_connection = "lost-line", dialup_number = "", dialup_user = "", dialup_password = "", dialup_domain = "" } }));

                    // Sending on another thread lets this thread poll the dial-up state while the
                    // alert is being handled; the connection must be gone afterwards.
                    Thread sender = new Thread(() => h.Send(22, 1, new Flow { Src = "127.0.0.9", DstPort = 21 }, new Flow { Src = "127.0.0.9", DstPort = 22 }));
                    sender.Start();
                    bool dialled = false;
                    // Up to 100 polls 100 ms apart, about ten seconds, stopping at the first
                    // connection seen.
                    for (int i = 0; i < 100 && !dialled; i++, Thread.Sleep(100))
                        dialled = new DFWinRASi().IsConnected();
                    sender.Join();
                    Assert.True(dialled);
                    // Waits up to about ten seconds for the channel at index 2 to record a run,
                    // then 200 ms more, before reading the log and the mail file.
                    for (int i = 0; i < 100 && h.Worker.m_Channels[2].LastRun == DateTime.MinValue; i++)
                        Thread.Sleep(100);
                    Thread.Sleep(200);
                    Assert.Single(h.Worker.m_ServiceLog.ToArray(), l => l.Contains("Port scanner"));
                    Assert.False(new DFWinRASi().IsConnected());
                    string got = File.ReadAllText(mail);
                    Assert.StartsWith("LOGIN ops", got);
                    Assert.Contains("To: noc@localhost", got);
                    Assert.Contains("Port scanner(s) detected: 127.0.0.9 on 127.0.0.1::00-00-00-16 (2);", got);
                    Assert.DoesNotContain("off@localhost", got);
                    Assert.Contains("To: lost@localhost", got);
                    Assert.Contains(h.Worker.m_ServiceLog.ToArray(), l => l.EndsWith("alert channel lost failed: The phone book entry for this connection could not be found."));
                    Assert.True(h.Worker.m_Channels[0].LastRun > DateTime.Now.AddMinutes(-1));
                }
            }
            finally
            {
                // In finally, so the helper is released even when an assertion fails; the wait is
                // capped at five seconds.
                smtp.StandardInput.Close();
                smtp.WaitForExit(5000);
            }
        }
    }
}
