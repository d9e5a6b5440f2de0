/*
 * Tests of the desktop client: its tree and start page, item menus and tabs, printer list, login
 * against a ServiceHost, deleting items, and the UDP request link. Most tests pair a ServiceHost
 * with a DesktopHost and read or act on controls through DesktopHost.UI, so the work runs on the
 * window's thread. The last two tests build a workplace or a pair of dfWPComm objects directly,
 * without starting a desktop.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using DF307c;
using Gallalin.NFC.Client;
using GALVONOR.WP;
using GALVONOR.WP.WPComm;
using Xunit;
using Flow = NFC.Tests.ServiceHost.Flow;

namespace NFC.Tests
{
    /// <summary>The desktop client DF307c under Xvfb, against a worker started behind the licence.</summary>
    public class DesktopTests
    {
        [Fact]
        public void TheProgramStartsWithItsTreeAndStartPage()
        {
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                // Reads the texts of the root node, its first two children and the two children of
                // the client node. The indices fix the expected order of the tree.
                Assert.Equal(new[] { "Desktop", "Printers", "Gallalin NFC [127.0.0.1]", "Netflow Monitor", "Devices" },
                    d.UI(() => new[] { d.W.tv1.Nodes[0].Text, d.W.tv1.Nodes[0].Nodes[0].Text, d.W.tv1.Nodes[0].Nodes[1].Text, d.W.tv1.Nodes[0].Nodes[1].Nodes[0].Text, d.W.tv1.Nodes[0].Nodes[1].Nodes[1].Text }));
                Assert.Equal("Start Page", d.UI(() => d.W.tabControl1.TabPages[0].Text));
                Assert.IsType<DF307WPw>(d.WPlace.Forms[0]);
            }
        }

        [Fact]
        public void SelectingBuildsTheMenuDoubleClickOpensAndCloseRemovesTheTab()
        {
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                DFNFCmonitor monitor = d.Item<DFNFCmonitor>();
                d.UI(() => d.W.tv1.SelectedNode = monitor.TNode);
                // Selecting the node alone must fill the item menu with exactly one entry and
                // enable the menu.
                Assert.Equal(new[] { "Netflow Monitor" }, d.UI(() => d.W.miItem.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
                Assert.True(d.UI(() => d.W.miItem.Enabled));

                d.DoubleClick(monitor);
                dfItemForm form = monitor.ItemForms.Single();
                // After the double-click there must be two tabs, the start page and the monitor,
                // and the new form must sit in the selected tab.
                Assert.Equal(new object[] { 2, "Netflow Monitor", true }, d.UI(() => new object[] { d.W.tabControl1.TabPages.Count, d.W.tabControl1.SelectedTab.Text, form.Parent == d.W.tabControl1.SelectedTab }));
                // FormClose must remove the tab, drop the form from ItemForms and dispose the
                // form.
                d.UI(() => monitor.FormClose(form));
                Assert.Equal(1, d.UI(() => d.W.tabControl1.TabPages.Count));
                Assert.Empty(monitor.ItemForms);
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void PrintersAreListedAndOneIsSelected()
        {
            // The test needs at least one printer installed on the machine, and fails here without
            // one.
            Assert.NotEmpty(PrinterSettings.InstalledPrinters);
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                dfItem printers = d.WPlace.Items.Single(i => i is DF307wpPrinters);
                d.UI(() => printers.OnRefresh());
                string[] names = PrinterSettings.InstalledPrinters.Cast<string>().ToArray();
                // The printer items must list the installed printers by name, in the same order.
                Assert.Equal(names, d.UI(() => printers.Items.Select(i => i.Text).ToArray()));
                DF307wpPrinter last = (DF307wpPrinter)printers.Items.Last();
                // Selecting the last printer must make it the print dialog's printer and set its
                // image index to 20.
                d.UI(() => last.Select(null, EventArgs.Empty));
                Assert.Equal(names.Last(), d.WPlace.WPPrintDialog.PrinterSettings.PrinterName);
                Assert.Equal(20, d.UI(() => printers.Items.Last().ImageIndex));
            }
        }

        [Fact]
        public void TheClientLogsInListsTheDevicesAndShowsARefusal()
        {
            using (ServiceHost s = new ServiceHost())
            {
                // A flow is sent before the desktop starts, so the device already exists when the
                // client logs in and lists devices.
                s.Send(71, 1, new Flow());
                using (DesktopHost d = new DesktopHost(s))
                {
                    Assert.Equal(new[] { "127.0.0.1::00-00-00-47" }, d.UI(() => d.Item<DFNFCdevices>().Items.Select(i => i.TNode.Text).ToArray()));
                    // The logged-in client must hold exactly one subscription on the worker.
                    Assert.Single(s.Worker.m_SUBs);
                }
                // The second desktop rewrites the settings with a wrong password, so its login is
                // refused.
                using (DesktopHost d = new DesktopHost(s, "wrong"))
                {
                    d.DoubleClick(d.Item<DFNFCmonitor>());
                    Assert.Empty(((DFNFCmonitorOpen)d.Item<DFNFCmonitor>().ItemForms.Single()).m_Devices);
                    // On refusal the client node's text gains a suffix after the colon, the opened
                    // monitor holds no devices, and the device list stays empty.
                    Assert.StartsWith("Gallalin NFC [127.0.0.1]: ", d.UI(() => d.Client.TNode.Text));
                    Assert.Empty(d.Item<DFNFCdevices>().Items);
                    // Storing the right password, packed the way the client reads it, and then
                    // refreshing must clear that suffix from the node text.
                    d.Client.SetSettings("nfc_client", "password", dfHelper.PckString("adm1n", typeof(dfWPlace).ToString(), d.Client));
                    d.UI(() => d.Client.OnRefresh());
                    Assert.Equal("Gallalin NFC [127.0.0.1]", d.UI(() => d.Client.TNode.Text));
                }
            }
        }

        /// <summary>A form that stays open, as one whose user cancels the close.</summary>
        public class StayingForm : dfItemForm
        {
            /// <summary>
            /// Returning false refuses the close, and that refusal is what makes the delete below
            /// stop.
            /// </summary>
            public override bool dfOnCloseQuery() { return false; }
        }

        [Fact]
        public void DeletingStopsAtAChildWhoseFormStaysOpen()
        {
            // A bare workplace that is its own WPlace, holding a folder item with one child whose
            // form refuses to close.
            dfWPlace wp = new dfWPlace();
            wp.WPlace = wp;
            dfItem folder = new dfItem(), child = new dfItem();
            folder.Init(wp);
            child.Init(folder);
            child.ItemForms.Add(new StayingForm());
            // The delete runs on another task with a 10-second limit, so a hang fails the test
            // instead of blocking it. Afterwards both items must still be in place.
            Task delete = Task.Run(() => folder.OnDelete());
            Assert.True(delete.Wait(10000));
            Assert.Same(folder, wp.Items.Single());
            Assert.Same(child, folder.Items.Single());
        }

        [Fact]
        public void TheUdpLinkAnswersARequestWithItsLogin()
        {
            dfWPComm srv = new dfWPComm();
            // Binding a UdpClient to port 0 and reading its port finds a free loopback port. The
            // client is disposed before Listen, which releases the port for the server.
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                srv.m_LocalPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            // The answer handler joins the user, the password and both sent objects. The reply
            // therefore shows the request carried the client's login and its payload, in order.
            srv.OnGetAnswer = (objs, e, user, password) => user + ":" + password + ":" + objs[0] + ":" + objs[1];
            srv.Listen();
            try
            {
                dfWPComm cli = new dfWPComm { m_user = "admin", m_password = "s3cret" };
                Assert.Equal("admin:s3cret:msg:5", cli.Send("127.0.0.1", srv.m_LocalPort, new object[] { "msg", 5 }));
            }
            finally { srv.StopListen(); }
        }
    }
}
