using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace NFC.Tests
{
    /// <summary>The report site (005) in a temp copy, served by the xsp4 stand-in on a free 127.0.0.1 port.</summary>
    public class WebSite : IDisposable
    {
        /// <summary>
        /// Each site gets its own temp root, so sites never share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "nfc-web-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        readonly Process m_xsp;

        public WebSite()
        {
            // The repository root is three levels above the test output directory.
            string repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
            string site = Path.Combine(repo, "Gallalin.NFC.WebRpt");
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            // Only pages, master, web.config, bin and Res are copied, so a fresh site starts with
            // no saved connection, user file or licence file.
            foreach (string f in Directory.GetFiles(site, "*.aspx").Concat(new[] { site + "/WebReport.Master", site + "/web.config" }))
                File.Copy(f, Path.Combine(Root, Path.GetFileName(f)));
            foreach (string f in Directory.GetFiles(Path.Combine(site, "bin")))
                File.Copy(f, Path.Combine(Root, "bin", Path.GetFileName(f)));
            Directory.CreateDirectory(Path.Combine(Root, "Res"));
            foreach (string f in Directory.GetFiles(Path.Combine(site, "Res")))
                File.Copy(f, Path.Combine(Root, "Res", Path.GetFileName(f)));
            // The OS picks a free loopback port. It is released again before xsp4 binds it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            ProcessStartInfo psi = new ProcessStartInfo("mono", repo + "/stubs/xsp4/bin/Debug/xsp4.exe --address 127.0.0.1 --port " + port + " --root " + Root) { UseShellExecute = false, RedirectStandardOutput = true };
            // Mono then ignores case and backslashes in paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            m_xsp = Process.Start(psi);
            // This blocks until xsp4 prints its first line, so no request is sent before it is
            // running.
            m_xsp.StandardOutput.ReadLine();
            Url = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Logs in on Settings (no user.bin yet: empty password) and saves the database connection.</summary>
        public void SaveConnection()
        {
            Browser b = new Browser(Url);
            b.Get("Settings.aspx");
            b.Async(W.U, W.P + "btnLogin", null, W.P + "txtLogin", "admin", W.P + "txtPassword", "");
            b.Async(W.U, W.P + "Menu3", "1");
            Assert.Equal("Saved", W.Text(b.Async(W.U, W.P + "Button2", null, W.P + "txtServer", "127.0.0.1,1433", W.P + "txtUser", "sa", W.P + "txtPwd", "x", W.P + "txtDB", "GallalinNFC"), "LabelMsg"));
        }

        public void Dispose()
        {
            // The server must stop before its root is deleted.
            m_xsp.Kill();
            m_xsp.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>Posts as the browser does: full GETs, and async postbacks of the AJAX script (ScriptManager field first).</summary>
    public class Browser
    {
        readonly string m_base;
        readonly CookieContainer m_cookies = new CookieContainer();
        Dictionary<string, string> m_hidden = new Dictionary<string, string>();
        public string Url;

        public Browser(string inBase) { m_base = inBase; }

        public string Get(string inPath) { return Send(m_base + inPath, null); }

        /// <summary>An async postback from inPanel; a null argument clicks the button inTarget; a target holding '|' is a link's command.</summary>
        public string Async(string inPanel, string inTarget, string inArg, params string[] inFields)
        {
            // a link's __doPostBack('cmd|k=v',''): the master's script posts "panel|cmd|k=v" first, in a field of its own, and the panel as the source
            List<string> f = inTarget.Contains("|") ? new List<string> { "cmd", inPanel + "|" + inTarget, "ctl00$Scriptmanager1", inPanel + "|" + inPanel, "__EVENTTARGET", inTarget, "__EVENTARGUMENT", inArg ?? "" }
                : new List<string> { "ctl00$Scriptmanager1", inPanel + "|" + inTarget, "__EVENTTARGET", inArg == null ? "" : inTarget, "__EVENTARGUMENT", inArg ?? "" };
            // Earlier hidden fields are posted back, except the event target and argument, which
            // are already set above; a duplicate would send two values.
            f.AddRange(m_hidden.Where(a => a.Key != "__EVENTTARGET" && a.Key != "__EVENTARGUMENT").SelectMany(a => new[] { a.Key, a.Value }));
            f.AddRange(inFields);
            // A clicked button is posted as its own name=value pair, the way a browser posts a
            // submit button. With an argument, the target goes in __EVENTTARGET instead.
            if (inArg == null) f.AddRange(new[] { inTarget, "x" });
            f.AddRange(new[] { "__ASYNCPOST", "true" });
            // f holds names and values in turn, so it always has an even count.
            string body = string.Join("&", Enumerable.Range(0, f.Count / 2).Select(i => Uri.EscapeDataString(f[2 * i]) + "=" + Uri.EscapeDataString(f[2 * i + 1])));
            string delta = Send(Url, body);
            // Each delta entry is "length|type|id|content|". The length is the field before
            // "|hiddenField|", and the content is cut by that length because it may contain '|'.
            // For an entry at the very start, LastIndexOf gives -1, so the length starts at 0.
            foreach (Match m in Regex.Matches(delta, @"\|hiddenField\|(\w+)\|"))
            {
                int at = m.Index + m.Length, len = int.Parse(delta.Substring(delta.LastIndexOf('|', m.Index - 1) + 1, m.Index - delta.LastIndexOf('|', m.Index - 1) - 1));
                m_hidden[m.Groups[1].Value] = delta.Substring(at, len);
            }
            return delta;
        }

        /// <summary>The master's Timer1 ticks (it sits in upTimeRange).</summary>
        public string Tick() { return Async("ctl00$upTimeRange", "ctl00$Timer1", ""); }

        string Send(string inUrl, string inBody)
        {
            HttpWebRequest r = (HttpWebRequest)WebRequest.Create(inUrl);
            r.CookieContainer = m_cookies;
            r.Timeout = 120000;
            if (inBody != null)
            {
                r.Method = "POST";
                r.ContentType = "application/x-www-form-urlencoded";
                // This header makes the server answer with a partial-update delta instead of a
                // full page.
                r.Headers["X-MicrosoftAjax"] = "Delta=true";
                byte[] b = Encoding.UTF8.GetBytes(inBody);
                r.GetRequestStream().Write(b, 0, b.Length);
            }
            using (HttpWebResponse resp = (HttpWebResponse)r.GetResponse())
            using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
            {
                // This is the URL after redirects, which is how the tests see a redirect to
                // Settings.aspx.
                Url = resp.ResponseUri.ToString();
                string text = sr.ReadToEnd();
                // Only a full GET replaces the hidden fields. The pattern needs name, id and value
                // in that order, and the values are HTML-decoded.
                if (inBody == null)
                    m_hidden = Regex.Matches(text, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
                return text;
            }
        }
    }

    static class W
    {
        public const string P = "ctl00$ContentPlaceHolder1$", U = P + "upSettings";

        /// <summary>The text of a page control (master controls with "ctl00_" given whole).</summary>
        public static string Text(string inHtml, string inId)
        {
            // Only the text up to the first '<' is captured. Null means the control is not in the
            // response.
            Match m = Regex.Match(inHtml, "id=\"" + (inId.StartsWith("ctl00_") ? inId : "ctl00_ContentPlaceHolder1_" + inId) + "\"[^>]*>([^<]*)<");
            return m.Success ? m.Groups[1].Value : null;
        }
    }

    /// <summary>The report site's pages served by xsp4 on 127.0.0.1.</summary>
    public class WebReportTests
    {
        const string Iface = "Interface.aspx?id_i=127.0.0.1::0::1";

        /// <summary>
        /// Label1 reads "start - end", parsed in the current culture.
        /// </summary>
        static DateTime[] Range(string inHtml) { return W.Text(inHtml, "ctl00_Label1").Split(new[] { " - " }, StringSplitOptions.None).Select(DateTime.Parse).ToArray(); }

        [Fact]
        public void MasterSetsTodayAndSendsToSettingsWithoutConnectionThenRangeMenuAndDeferredFill()
        {
            using (WebSite s = new WebSite())
            {
                Browser b = new Browser(s.Url);
                string h = b.Get(Iface);
                // Without a saved connection, a report page redirects to Settings, and the master
                // has already set the range to today.
                Assert.EndsWith("/Settings.aspx", b.Url);
                Assert.Equal(DateTime.Today.ToLongDateString(), W.Text(h, "ctl00_Label1"));
                s.SaveConnection();
                b = new Browser(s.Url);
                h = b.Get(Iface);
                // The first load shows "Loading...", and the header is filled on the next timer
                // tick.
                Assert.Equal(new object[] { b.Url, "Loading..." }, new object[] { s.Url + Iface, W.Text(h, "labelHeader") });
                Assert.Equal("127.0.0.1::0::1", W.Text(b.Tick(), "labelHeader"));
                h = b.Async("ctl00$upTimeRange", "ctl00$Menu2", "0_1");
                // Menu item 0_1 is a range of 7 days (6 days from start to end) that includes
                // today.
                Assert.Equal(new object[] { 6.0, true, "Loading..." }, new object[] { (Range(h)[1] - Range(h)[0]).TotalDays, Range(h)[0] <= DateTime.Today && DateTime.Today <= Range(h)[1], W.Text(h, "labelHeader") });
                Assert.Equal("127.0.0.1::0::1", W.Text(b.Tick(), "labelHeader"));
                h = b.Async("ctl00$upTimeRange", "ctl00$Menu2", "0_2");
                // This is the first day of the current month, and the range runs to the month's
                // last day.
                DateTime first = DateTime.Today.AddDays(1 - DateTime.Today.Day);
                Assert.Equal(new[] { first, first.AddMonths(1).AddDays(-1) }, Range(h));
                Assert.Equal(DateTime.Today.ToLongDateString(), W.Text(b.Async("ctl00$upTimeRange", "ctl00$Menu2", "0_0"), "ctl00_Label1"));
                Assert.Contains("ctl00$Calendar1", b.Async("ctl00$upTimeRange", "ctl00$Menu2", "0_3"));
                Assert.Null(W.Text(b.Async("ctl00$upTimeRange", "ctl00$btnDRPcancel", null), "ctl00_labelDRP"));
                b.Async("ctl00$upTimeRange", "ctl00$Menu2", "0_3");
                // The Calendar postback argument is the number of days since 1 January 2000.
                h = b.Async("ctl00$upTimeRange", "ctl00$Calendar1", (first - new DateTime(2000, 1, 1)).Days.ToString());
                Assert.Equal("Date Range: " + first.ToLongDateString() + " - " + DateTime.Today.ToLongDateString(), W.Text(h, "ctl00_labelDRP"));
                Assert.Equal(new[] { first, DateTime.Today }, Range(b.Async("ctl00$upTimeRange", "ctl00$btnDRPok", null)));
                // The chosen range carries to another page fetched with the same cookies, and the
                // menu then reads "Date Range".
                h = b.Get("Application.aspx?id_a=HTTP");
                Assert.Equal(new object[] { first, "Date Range" }, new object[] { Range(h)[0], W.Text(h, "ctl00_Menu2_0l") });
            }
        }

        [Fact]
        public void SettingsTabsLoginPasswordAndDatabaseSaveWhileLicenceRequestsAreRefused()
        {
            using (WebSite s = new WebSite())
            {
                Browser b = new Browser(s.Url);
                b.Get("Settings.aspx");
                Assert.Contains("btnGetTrial", b.Async(W.U, W.P + "Menu3", "3"));
                // Without a login, licence requests and database saves are refused with these
                // messages.
                Assert.Equal("You are not logged on. License not updated.", W.Text(b.Async(W.U, W.P + "btnGetTrial", null), "txtLicResult"));
                Assert.Equal("You are not logged on. License not updated.", W.Text(b.Async(W.U, W.P + "btnActivate", null), "txtLicResult"));
                b.Async(W.U, W.P + "Menu3", "1");
                Assert.Equal("You are not logged on. Changes not saved.", W.Text(b.Async(W.U, W.P + "Button1", null, W.P + "txtServer", "127.0.0.1,1433", W.P + "txtUser", "sa", W.P + "txtDB", "GallalinNFC"), "LabelMsg"));
                Assert.Contains("btnLogin", b.Async(W.U, W.P + "Menu3", "0"));
                // With no password set yet, an empty password logs in.
                Assert.Contains("value=\"admin\"", b.Async(W.U, W.P + "btnLogin", null, W.P + "txtLogin", "admin", W.P + "txtPassword", ""));
                Assert.Contains("txtNewPwd1", b.Async(W.U, W.P + "Menu3", "2"));
                Assert.Equal("Saved", W.Text(b.Async(W.U, W.P + "btnNewPwd", null, W.P + "txtNewPwd1", "pw1", W.P + "txtNewPwd2", "pw1"), "labChangePwdMsg"));
                b = new Browser(s.Url);
                b.Get("Settings.aspx");
                // After the change, the empty password is refused.
                Assert.Equal("Wrong password.", W.Text(b.Async(W.U, W.P + "btnLogin", null, W.P + "txtLogin", "admin", W.P + "txtPassword", ""), "labLoginMsg"));
                Assert.Contains("value=\"admin\"", b.Async(W.U, W.P + "btnLogin", null, W.P + "txtLogin", "admin", W.P + "txtPassword", "pw1"));
                Assert.Contains("txtServer", b.Async(W.U, W.P + "Menu3", "1"));
                // With SSPI checked, no user or password is posted.
                Assert.Equal("Saved", W.Text(b.Async(W.U, W.P + "Button2", null, W.P + "txtServer", "127.0.0.1,1433", W.P + "cbxSSPI", "on", W.P + "txtDB", "GallalinNFC"), "LabelMsg"));
                b = new Browser(s.Url);
                b.Get(Iface);
                // The saved connection means the report page no longer redirects.
                Assert.Equal(s.Url + Iface, b.Url);
                b.Get("Settings.aspx");
                // A browser that is not logged in is not shown the saved server.
                Assert.DoesNotContain("127.0.0.1,1433", b.Async(W.U, W.P + "Menu3", "1"));
            }
        }

        [Fact]
        public void HomePageStaysBehindTheLicenceCheck()
        {
            using (WebSite s = new WebSite())
            {
                s.SaveConnection();
                Browser b = new Browser(s.Url);
                b.Get("");
                // The root and WebForm1 both redirect while no licence file exists, and the check
                // creates none.
                Assert.EndsWith("/Settings.aspx", b.Url);
                b.Get("WebForm1.aspx");
                Assert.EndsWith("/Settings.aspx", b.Url);
                Assert.False(File.Exists(Path.Combine(s.Root, "Gallalin.NFCWR.lic")));
            }
        }

        [Fact]
        public void InterfaceApplicationAndIPAddressPagesOpenAndFillTheirPanels()
        {
            using (WebSite s = new WebSite())
            {
                s.SaveConnection();
                Browser b = new Browser(s.Url);
                // Each page has its own third result panel besides upResult and upResult2.
                foreach (string[] p in new[] { new[] { Iface, "127.0.0.1::0::1", "upResult4" }, new[] { "Application.aspx?id_a=HTTP", "HTTP", "upResult3" }, new[] { "IPAddress.aspx?ip=127.0.0.1", "127.0.0.1", "upResult4" } })
                {
                    Assert.Equal("Loading...", W.Text(b.Get(p[0]), "labelHeader"));
                    string h = b.Tick();
                    Assert.Equal(p[1], W.Text(h, "labelHeader"));
                    Assert.All(new[] { "upResult", "upResult2", p[2] }, a => Assert.Contains("|updatePanel|ctl00_ContentPlaceHolder1_" + a + "|", h));
                }
                Assert.Equal("localhost", W.Text(b.Async(W.P + "upHeader", W.P + "Timer1", ""), "labelDNS"));
                b.Get("Application.aspx?id_a=HTTP");
                Assert.Contains("|updatePanel|ctl00_ContentPlaceHolder1_upResult3|", b.Async(W.P + "upResult3", W.P + "LinkButton3_2", ""));
                b.Get(Iface);
                Assert.Contains("|updatePanel|ctl00_ContentPlaceHolder1_upResult|", b.Async(W.P + "upResult", W.P + "LinkButton2", ""));
                // Clicking the chart at today's date shows LinkButton3, and clicking LinkButton3
                // hides it again.
                Assert.NotNull(W.Text(b.Async(W.P + "upResult4", W.P + "Chart4", DateTime.Today.ToShortDateString()), "LinkButton3"));
                Assert.Null(W.Text(b.Async(W.P + "upResult4", W.P + "LinkButton3", ""), "LinkButton3"));
            }
        }
    }
}
