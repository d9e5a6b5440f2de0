/*
 * Feeds crafted flows through the service into NFRecords and checks what the report shows for
 * them, through pages fetched and posted back asynchronously by a Browser or, for the home page,
 * through IntData queries called directly. Put clears each exporter's earlier rows and then sends
 * its flows. The regex helpers pull tables, drill-down commands and chart tooltips out of the
 * returned HTML, so each answer supplies the command the next post sends. Each test uses its own
 * engine IDs, so the deletes in one test leave the rows of another alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Gallalin.NFC.WebRpt;
using Xunit;
using Flow = NFC.Tests.ServiceHost.Flow;

namespace NFC.Tests
{
    /// <summary>
    /// The report's figures from records the service put into NFRecords (the stand-in on 127.0.0.1:1433):
    /// the Interface, Application and IP address pages served by xsp4, and the home page's data behind the licence check.
    /// </summary>
    public class ReportDataTests
    {
        const uint KB = 1024;
        /// <summary>
        /// Chart tooltips carry the day in this short date form, so expected labels are built with
        /// the same format.
        /// </summary>
        static readonly string Day = DateTime.Today.ToShortDateString();
        /// <summary>The OLE DB string Settings saves (as its GetNewString builds it), for the data behind the pages.</summary>
        const string Cn = "Provider=SQLOLEDB;Data Source=127.0.0.1,1433;User ID=sa;Password=x;Initial Catalog=GallalinNFC;persist security info=False";

        static string Dev(uint inEngineID) { return "127.0.0.1::00-00-00-" + inEngineID.ToString("X2"); }

        /// <summary>The service (main DB set) receives each exporter's flows from 127.0.0.1 and flushes them into NFRecords; rows of earlier runs go first.</summary>
        static void Put(params KeyValuePair<uint, Flow[]>[] inPackets)
        {
            using (ServiceHost h = new ServiceHost())
            {
                DatabaseTests.UseMainDB(h.Client(), DatabaseTests.MainDB);
                foreach (var p in inPackets)
                    DatabaseTests.Scalar("Delete From NFRecords Where DeviceID = @p0", Dev(p.Key).Substring(11));
                foreach (var p in inPackets)
                    h.Send(p.Key, 1, p.Value);
                // The worker is stopped while the host still exists, before any test reads
                // NFRecords.
                h.Worker.Stop();
            }
        }

        static KeyValuePair<uint, Flow[]> Packet(uint inEngineID, params Flow[] inFlows) { return new KeyValuePair<uint, Flow[]>(inEngineID, inFlows); }

        /// <summary>A label's HTML in a page or an async answer.</summary>
        static string Label(string inHtml, string inId)
        {
            // Matches up to the first closing span; an absent label yields an empty string, which
            // one assertion relies on.
            return Regex.Match(inHtml, "id=\"ctl00_ContentPlaceHolder1_" + inId + "\">(.*?)</span>", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>The data rows of a table: the cells' text joined by '|'.</summary>
        static string[] Rows(string inTable)
        {
            // Rows without a td cell, such as header rows, are dropped; tags inside a cell are
            // stripped and entities decoded, so a cell linking to ssh becomes ssh in
            // ssh|6600|application.
            return Regex.Matches(inTable, "<tr>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().Where(m => m.Value.Contains("<td"))
                .Select(m => string.Join("|", Regex.Matches(m.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                    .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()))).ToArray();
        }

        /// <summary>The command of the link showing inText, as its href passes it to __doPostBack.</summary>
        static string Link(string inHtml, string inText)
        {
            // The text is escaped so the dots of an address match literally, and only links with
            // an empty event argument match.
            Match m = Regex.Match(inHtml, "href=\"javascript:__doPostBack\\('([^']+)',''\\)\">" + Regex.Escape(inText) + "</a>");
            Assert.True(m.Success, "no link " + inText);
            return m.Groups[1].Value;
        }

        /// <summary>The tooltips of a chart's points (its image map), series after series.</summary>
        static string[] Points(string inHtml, string inChart)
        {
            string map = Regex.Match(inHtml, "<map name=\"ctl00_ContentPlaceHolder1_" + inChart + "_map\">(.*?)</map>", RegexOptions.Singleline).Groups[1].Value;
            // Titles come in document order, so with two series of three points the first three
            // belong to the first series.
            return Regex.Matches(map, "title=\"([^\"]*)\"").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        /// <summary>The argument a click on a chart's first point posts back.</summary>
        static string Click(string inHtml, string inChart)
        {
            string map = Regex.Match(inHtml, "<map name=\"ctl00_ContentPlaceHolder1_" + inChart + "_map\">(.*?)</map>", RegexOptions.Singleline).Groups[1].Value;
            // The href is HTML-decoded before the second __doPostBack argument is read, because
            // its quotes arrive encoded.
            return Regex.Match(WebUtility.HtmlDecode(Regex.Match(map, "href=\"([^\"]*)\"").Groups[1].Value), "__doPostBack\\('[^']*','([^']*)'\\)").Groups[1].Value;
        }

        [Fact]
        public void InterfacePageTopsDrillDownChartsAndADaysBandwidth()
        {
            // interface 1 of exporter 0x61: ssh from 11 sources, smtp, egress https; ftp leaves by it
            Put(Packet(0x61, Enumerable.Range(1, 11).Select(i => new Flow { Src = "127.61.1." + i, Dst = "127.61.9.1", DstPort = 22, Out = 2, Bytes = (uint)i * 100 * KB })
                .Concat(new[] { new Flow { Src = "127.61.1.11", Dst = "127.61.9.2", DstPort = 25, Out = 2, Bytes = 2048 * KB },
                    new Flow { Src = "127.61.2.1", Dst = "127.61.9.3", DstPort = 443, Out = 2, Dir = 1, Bytes = 3072 * KB },
                    new Flow { Src = "127.61.3.1", Dst = "127.61.9.4", DstPort = 21, In = 2, Out = 1, Bytes = 1024 * KB } }).ToArray()));
            using (WebSite s = new WebSite())
            {
                s.SaveConnection();
                Browser b = new Browser(s.Url);
                string id = Dev(0x61) + "::1", up = W.P + "upResult";
                b.Get("Interface.aspx?id_i=" + id);
                string h = b.Tick();
                // Only ingress applications of interface 1 are listed: ftp just leaves by it and
                // https is egress.
                Assert.Equal(new[] { "ssh|6600|application", "smtp|2048|application" }, Rows(Label(h, "Label1")));
                // Sizes are whole MB, truncated: 6600 KB is 6.4 MB and shows as 6, and ftp's 1024
                // KB appears as 1 in the second series.
                Assert.Equal(new[] { "ssh =6 MB", "smtp =2 MB", "ftp =0 MB", "ssh =0 MB", "smtp =0 MB", "ftp =1 MB" }, Points(h, "Chart2"));
                // ssh and smtp add up to 8648 KB, 8 MB; ftp's 1024 KB gives 1 MB.
                Assert.Equal(new[] { Day + " =8 MB", Day + " =1 MB" }, Points(h, "Chart4"));
                string day = Click(h, "Chart4");
                Assert.Equal(Day, day);

                h = b.Async(up, Link(Label(h, "Label1"), "ssh"), "");
                string[] srcs = Enumerable.Range(2, 9).Reverse().Select(i => "127.61.1." + i + "|" + i * 100 + "|address").ToArray();
                Assert.Equal(new[] { "127.61.1.11|1100|address" }.Concat(srcs), Rows(Label(h, "Label2")));
                h = b.Async(up, Link(Label(h, "Label2"), "127.61.1.11"), "");
                Assert.Equal(new[] { "127.61.9.1|1100" }, Rows(Label(h, "Label3")));

                h = b.Async(up, W.P + "LinkButton2", "");
                Assert.Equal(new[] { "127.61.1.11|3148|address" }.Concat(srcs), Rows(Label(h, "Label1")));
                Assert.Equal("", Label(h, "Label2"));
                h = b.Async(up, W.P + "LinkButton2", "", W.P + "ddTopCount", "20");
                Assert.Equal("127.61.1.1|100|address", Rows(Label(h, "Label1")).Last());
                h = b.Async(up, Link(Label(h, "Label1"), "127.61.1.11"), "");
                Assert.Equal(new[] { "smtp|2048|application", "ssh|1100|application" }, Rows(Label(h, "Label2")));
                Assert.Equal(new[] { "127.61.9.2|2048" }, Rows(Label(b.Async(up, Link(Label(h, "Label2"), "smtp"), ""), "Label3")));

                // chbEgress is posted again with the following drill-down, since each async post
                // carries only the fields passed to it.
                h = b.Async(up, W.P + "LinkButton1", "", W.P + "chbEgress", "on");
                Assert.Equal(new[] { "https|3072|application" }, Rows(Label(h, "Label1")));
                Assert.Equal(new[] { "127.61.2.1|3072|address" }, Rows(Label(b.Async(up, Link(Label(h, "Label1"), "https"), "", W.P + "chbEgress", "on"), "Label2")));

                h = b.Async(W.P + "upResult4", W.P + "Chart4", day);
                // The expected figures equal KB × 8.192 ÷ 60, truncated: 6600 gives 901, 2048
                // gives 279 and 1024 gives 139, the same in both series.
                Assert.Equal(new[] { "ssh =901 kbit/sec", "smtp =279 kbit/sec", "ftp =139 kbit/sec", "ssh =901 kbit/sec", "smtp =279 kbit/sec", "ftp =139 kbit/sec" }, Points(h, "Chart4"));
                Assert.Equal(new[] { "ssh|901|901", "smtp|279|279", "ftp|139|139" }, IntData.GetBWDaily(Cn, day, day, id).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
                // LinkButton3 returns the chart to daily MB totals.
                Assert.Equal(new[] { Day + " =8 MB", Day + " =1 MB" }, Points(b.Async(W.P + "upResult4", W.P + "LinkButton3", ""), "Chart4"));
            }
        }

        [Fact]
        public void ApplicationPageInterfacesSourcesDestinationsAndCharts()
        {
            // imap on exporter 0x62 (in 1, out 2; served from 127.62.1.3; egress from 127.62.1.4) and 0x63 (in 5, out 6); pop3 is not imap
            Put(Packet(0x62, new Flow { Src = "127.62.1.1", Dst = "127.62.9.1", DstPort = 143, Out = 2, Bytes = 2048 * KB },
                    new Flow { Src = "127.62.1.1", Dst = "127.62.9.2", DstPort = 143, Out = 2, Bytes = 1024 * KB },
                    new Flow { Src = "127.62.1.2", Dst = "127.62.9.1", DstPort = 143, Out = 2, Bytes = 1536 * KB },
                    new Flow { Src = "127.62.1.3", SrcPort = 143, Dst = "127.62.9.5", DstPort = 50100, Out = 2, Bytes = 512 * KB },
                    new Flow { Src = "127.62.1.3", SrcPort = 143, Dst = "127.62.9.6", DstPort = 50100, Out = 2, Bytes = 256 * KB },
                    new Flow { Src = "127.62.1.3", SrcPort = 143, Dst = "127.62.9.9", DstPort = 50100, Out = 2, Bytes = 256 * KB },
                    new Flow { Src = "127.62.1.4", Dst = "127.62.9.7", DstPort = 143, Out = 2, Dir = 1, Bytes = 4096 * KB },
                    new Flow { Src = "127.62.1.1", Dst = "127.62.9.1", DstPort = 110, Out = 2, Bytes = 5120 * KB }),
                Packet(0x63, new Flow { Src = "127.62.1.5", Dst = "127.62.9.8", DstPort = 143, In = 5, Out = 6, Bytes = 3072 * KB }));
            using (WebSite s = new WebSite())
            {
                s.SaveConnection();
                Browser b = new Browser(s.Url);
                string d2 = Dev(0x62), d3 = Dev(0x63), up = W.P + "upResult";
                b.Get("Application.aspx?id_a=imap");
                string h = b.Tick();
                // Each flow counts as input on its In interface and output on its Out interface,
                // so 0x62's 9728 KB is in on ::1 and out on ::2.
                Assert.Equal(new[] { d2 + "::1|9728|0|interface", d2 + "::2|0|9728|interface", d3 + "::5|3072|0|interface", d3 + "::6|0|3072|interface" }, Rows(Label(h, "Label1")));
                Assert.Equal(new[] { d2 + "::1 =5 MB", d2 + "::2 =0 MB", d3 + "::5 =3 MB", d3 + "::6 =0 MB", d2 + "::1 =0 MB", d2 + "::2 =5 MB", d3 + "::5 =0 MB", d3 + "::6 =3 MB" }, Points(h, "Chart2"));
                Assert.Equal(new[] { Day + " =5 MB", Day + " =3 MB" }, Points(h, "Chart3"));

                h = b.Async(up, Link(Label(h, "Label1"), d2 + "::1"), "");
                Assert.Equal(new[] { "127.62.1.4|" + d2 + "::2|4096", "127.62.1.1|" + d2 + "::2|3072", "127.62.1.2|" + d2 + "::2|1536", "127.62.1.3|" + d2 + "::2|1024" }, Rows(Label(h, "Label2")));
                h = b.Async(up, Link(Label(h, "Label2"), "127.62.1.1"), "");
                Assert.Equal(new[] { "127.62.9.1|2048", "127.62.9.2|1024" }, Rows(Label(h, "Label3")));

                // Selecting Inner lowers ::1's first-series point from 5 MB to 4 MB and zeroes
                // 0x63's ::5.
                h = b.Async(W.P + "upResult2", W.P + "DropDownList1", "", W.P + "DropDownList1", "Inner");
                Assert.Equal(new[] { d2 + "::1 =4 MB", d2 + "::2 =0 MB", d3 + "::5 =0 MB", d3 + "::6 =0 MB", d2 + "::1 =0 MB", d2 + "::2 =5 MB", d3 + "::5 =0 MB", d3 + "::6 =3 MB" }, Points(h, "Chart2"));
                // LinkButton3_2 and LinkButton3_3 switch Chart3 to address counts, and
                // LinkButton3_1 brings back MB.
                Assert.Equal(new[] { Day + " =2 IPs", Day + " =1 IPs" }, Points(b.Async(W.P + "upResult3", W.P + "LinkButton3_2", ""), "Chart3"));
                Assert.Equal(new[] { Day + " =3 IPs" }, Points(b.Async(W.P + "upResult3", W.P + "LinkButton3_3", ""), "Chart3"));
                Assert.Equal(new[] { Day + " =5 MB", Day + " =3 MB" }, Points(b.Async(W.P + "upResult3", W.P + "LinkButton3_1", ""), "Chart3"));
            }
        }

        [Fact]
        public void IPAddressPageNameSentReceivedDrillDownAndChartsPerDevice()
        {
            // 127.0.0.1 sends https and ssh and receives smtp through exporter 0x64, sends https through 0x65
            Put(Packet(0x64, new Flow { Src = "127.0.0.1", Dst = "127.64.9.1", DstPort = 443, Out = 2, Bytes = 2048 * KB },
                    new Flow { Src = "127.0.0.1", Dst = "127.64.9.2", DstPort = 22, Out = 2, Bytes = 1024 * KB },
                    new Flow { Src = "127.64.9.3", SrcPort = 50200, Dst = "127.0.0.1", DstPort = 25, Out = 2, Bytes = 4096 * KB }),
                Packet(0x65, new Flow { Src = "127.0.0.1", Dst = "127.64.9.1", DstPort = 443, Out = 2, Bytes = 1024 * KB }));
            using (WebSite s = new WebSite())
            {
                s.SaveConnection();
                Browser b = new Browser(s.Url);
                string d4 = Dev(0x64), d5 = Dev(0x65), up = W.P + "upResult";
                b.Get("IPAddress.aspx?ip=127.0.0.1");
                // The DNS name arrives on its own async post of Timer1 to the header panel.
                Assert.Equal("localhost", W.Text(b.Async(W.P + "upHeader", W.P + "Timer1", ""), "labelDNS"));
                string h = b.Tick();
                Assert.Equal(new[] { "127.64.9.1|3072|address", "127.64.9.2|1024|address" }, Rows(Label(h, "Label1")));
                // The charts start on exporter 0x64: 4 MB of smtp received, 2 MB of https and 1 MB
                // of ssh sent; 0x65's https is absent.
                Assert.Equal(new[] { "smtp =4 MB", "https =0 MB", "ssh =0 MB", "smtp =0 MB", "https =2 MB", "ssh =1 MB" }, Points(h, "Chart2"));
                Assert.Equal(new[] { Day + " =4 MB", Day + " =3 MB" }, Points(h, "Chart4"));
                // Both exporters are offered as options, 0x64 first; Distinct collapses a device
                // listed more than once.
                Assert.Equal(new[] { d4, d5 }, Regex.Matches(h, "<option[^>]*value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).Where(v => v.StartsWith("127.")).Distinct());

                h = b.Async(up, Link(Label(h, "Label1"), "127.64.9.1"), "");
                Assert.Equal(new[] { d4 + "::1|https|2048", d5 + "::1|https|1024" }, Rows(Label(h, "Label2")));
                h = b.Async(up, W.P + "LinkButton2", "");
                // LinkButton2 switches to received traffic, whose only source is 127.64.9.3.
                Assert.Equal(new[] { "127.64.9.3|4096|address" }, Rows(Label(h, "Label1")));
                Assert.Equal(new[] { d4 + "::1|smtp|4096" }, Rows(Label(b.Async(up, Link(Label(h, "Label1"), "127.64.9.3"), ""), "Label2")));

                // Choosing 0x65 restricts the chart to that exporter's 1024 KB of https.
                Assert.Equal(new[] { "https =0 MB", "https =1 MB" }, Points(b.Async(W.P + "upResult2", W.P + "DropDownList1", "", W.P + "DropDownList1", d5), "Chart2"));
                Assert.Equal(new[] { Day + " =0 MB", Day + " =1 MB" }, Points(b.Async(W.P + "upResult4", W.P + "DropDownList2", "", W.P + "DropDownList2", d5), "Chart4"));
            }
        }

        [Fact]
        public void HomePageDataBehindTheLicenceCheck()
        {
            // exporter 0x66, interface 1 in, 2 out: https to six addresses, ssh, smtp served to four; telnet leaves by 1 (egress)
            Put(Packet(0x66, Enumerable.Range(1, 6).Select(i => new Flow { Src = "127.66.1.1", Dst = "127.66.9." + i, DstPort = 443, Out = 2, Bytes = (uint)i * 512 * KB })
                .Concat(Enumerable.Range(1, 4).Select(i => new Flow { Src = "127.66.1.3", SrcPort = 25, Dst = "127.66.8." + i, DstPort = 50300, Out = 2, Bytes = 256 * KB }))
                .Concat(new[] { new Flow { Src = "127.66.1.2", Dst = "127.66.9.7", DstPort = 22, Out = 2, Bytes = 2048 * KB },
                    new Flow { Src = "127.66.1.4", Dst = "127.66.9.9", DstPort = 23, In = 2, Out = 1, Dir = 1, Bytes = 3072 * KB } }).ToArray()));
            // the page reads the licence first: none here, so it sends every request to Settings; its data come from IntData,
            // with the session's values: the OLE DB string Settings saves (as its GetNewString builds it) and SD = ED = today
            Gallalin.NFC.Types.NFCWorkerCfg cfg = IntHelper.GetConfig();
            // Guards the premise that the licence has lapsed, which is why the data are checked
            // through IntData.
            Assert.True(cfg.TimeLimited && cfg.BestBefore <= DateTime.Now.Date);
            string cn = Cn, sd = DateTime.Today.ToString(), dev = Dev(0x66);

            string list = IntData.GetDeviceList_string(cn, sd, sd);
            string[] rows = Rows(list);
            // Each device row is followed by its interface rows, so the two rows after the
            // device's total are its interfaces.
            int at = Array.IndexOf(rows, dev + "|16896 KB");
            // Interface 1 takes 10752 + 1024 + 2048 = 13824 KB in and telnet's 3072 KB out;
            // interface 2 mirrors it.
            Assert.Equal(new[] { dev + "::1|13824|3072|interface", dev + "::2|3072|13824|interface" }, rows.Skip(at + 1).Take(2));
            // The device ID is read from the link's devID parameter, the value a click on it would
            // pass.
            string info = IntData.GetDeviceSNMPinfo(cn, sd, sd, Regex.Match(Link(list, dev), "devID=(.*)").Groups[1].Value);
            Assert.Equal(new[] { "Location|NFC test rack", dev + "::1|lo|127.0.0.1/255.0.0.0|interface" }, Rows(info).Take(2));

            string apps = IntData.GetBriefInterfaceA_string(cn, sd, sd, Regex.Match(Link(info, dev + "::1"), "ifIn=(.*)").Groups[1].Value);
            // Applications are ordered by total bytes, telnet's 3072 KB counting as output.
            Assert.Equal(new[] { "https|10752|0|application", "telnet|0|3072|application", "ssh|2048|0|application", "smtp|1024|0|application" }, Rows(apps));
            // After its first part the link command holds '|'-separated key=value pairs, giving
            // ifIn and App for the next query.
            Dictionary<string, string> app = Link(apps, "https").Split('|').Skip(1).ToDictionary(a => a.Split('=')[0], a => a.Split('=')[1]);
            Assert.Equal(Enumerable.Range(1, 6).Reverse().Select(i => "127.66.1.1|127.66.9." + i + "|" + i * 512),
                Rows(IntData.GetBriefInterfaceAC_string(cn, sd, sd, app["ifIn"], app["App"])));

            DataTable t = IntData.GetInterfaces(cn, sd, sd);
            // Values are whole MB, 13824 KB giving 13 and 3072 giving 3, on the ingress or egress
            // side by direction.
            Assert.Equal(new[] { "13 0 0 3", "0 13 3 0" }, new[] { dev + "::1", dev + "::2" }.Select(i => t.Select("InterfaceID = '" + i + "'").Single())
                .Select(r => string.Join(" ", new[] { "ingIN", "ingOUT", "egrIN", "egrOUT" }.Select(c => r["InterfaceVal_" + c]))));
            t = IntData.GetInterfacesDates(cn, sd, sd);
            // Exactly one dated row covers the device's interfaces, 13 MB for today.
            Assert.Equal(new object[] { DateTime.Today, 13 }, t.Select("InterfaceID LIKE '" + dev + "::*'").Select(r => new[] { r["LogDate"], r["InterfaceVal"] }).Single());
            foreach (var side in new[] { Tuple.Create("ext", 7), Tuple.Create("int", 4) })
            {
                // ext counts 7, the six https destinations and ssh's, and int counts 4, smtp's
                // four clients, both on interface ::2.
                t = IntData.Get_u_CountServicesAccessDaily(cn, sd, sd, "", "4", false, side.Item1);
                Assert.Equal(new object[] { dev + "::2", DateTime.Today, side.Item2 }, t.Select("InterfaceID LIKE '" + dev + "::*'").Select(r => new[] { r["InterfaceID"], r["LogDate"], r["IntVal"] }).Single());
            }
        }
    }
}
