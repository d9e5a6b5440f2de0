/*
 * Tests the desktop client's monitor windows against a ServiceHost. It covers the Netflow
 * Monitor's grid, message list, recalculated tables and charts, its menus and saved settings, and
 * the device and filtered views that show only their own records. F, Call, SelectRow and GridRows
 * reach private controls, fields and handlers by reflection, so they depend on those names. A
 * typical test opens a monitor by double-click and sends traffic. Recalc then waits for the
 * interface's records and runs the form's tick by hand before the assertions read the tables.
 * Control access goes through DesktopHost.UI so it runs on the window's thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Gallalin.NFC.Client;
using GALVONOR.WP;
using GALVONOR.WP.Controls;
using Xunit;
using Flow = NFC.Tests.ServiceHost.Flow;

namespace NFC.Tests
{
    /// <summary>The Netflow Monitor, Device Monitor and Filtered View of DF307c under Xvfb.</summary>
    public class MonitorTests
    {
        /// <summary>
        /// Searches the runtime type and then each base type for an instance field of any
        /// visibility. A private field declared in a base class is not found through the derived
        /// type. Throws MissingFieldException when no type in the chain has the field.
        /// </summary>
        static T F<T>(object inObj, string inName)
        {
            for (Type t = inObj.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(inName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(inObj);
            }
            throw new MissingFieldException(inName);
        }

        static void Call(object inObj, string inMethod, params object[] inArgs)
        {
            // Looks the handler up on DFNFCmonitorOpen, not on the object's own type, and invokes
            // it with the given sender and event args.
            typeof(DFNFCmonitorOpen).GetMethod(inMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(inObj, inArgs);
        }

        static DFNFCmonitorOpen Open(DesktopHost d, dfItem inItem)
        {
            d.DoubleClick(inItem);
            // Double-clicking the item must leave exactly one form in its ItemForms.
            return (DFNFCmonitorOpen)inItem.ItemForms.Single();
        }

        /// <summary>Waits until the form holds records of the interface, then runs its 10-second tick.</summary>
        static DFNFCM_Interface Recalc(DesktopHost d, DFNFCmonitorOpen m, string inInterfaceID)
        {
            DFNFCM_Interface iface = null;
            // Polls up to 200 times at 100 ms, about 20 seconds, reading on the UI thread until
            // the interface exists and has records. Assert.NotNull fails if the interface never
            // appears.
            for (int i = 0; i < 200 && (iface == null || iface.Records.Count == 0); i++, Thread.Sleep(100))
                iface = d.UI(() => m.m_Devices.SelectMany(a => a.Interfaces).FirstOrDefault(a => a.InterfaceInfo.InterfaceID == inInterfaceID));
            Assert.NotNull(iface);
            // Runs the tick on the UI thread at once, so the test need not wait for the timer.
            d.UI(() => Call(m, "timer1_Tick", null, EventArgs.Empty));
            return iface;
        }

        /// <summary>Expands the grid down to the row the user picks, selects it and opens its context menu.</summary>
        static void SelectRow(DFNFCmonitorOpen m, Func<dfExpGridItem, bool> inWhere)
        {
            dfExpGrid grid = F<dfExpGrid>(m, "dfExpGrid1");
            // Takes the first grid row whose tag is a grid item matching the predicate. Rows
            // without such a tag are skipped.
            dfExpGridItem item = grid.dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => r.Tag as dfExpGridItem).First(i => i != null && inWhere(i));
            List<dfExpGridItem> up = new List<dfExpGridItem>();
            // Collects the ancestors from the top down, leaving out the root item that has no
            // parent, and expands them in that order. This makes the row visible before it becomes
            // the current cell, and DataGridView refuses a current cell in a hidden row.
            for (dfExpGridItem a = item.Parent; a != null && a.Parent != null; a = a.Parent) up.Insert(0, a);
            foreach (dfExpGridItem a in up) a.Expanded = true;
            grid.dataGridView1.CurrentCell = item.HeaderRow.Cells[1];
            // Calls the context menu's Opening handler by hand for the row that is now current.
            Call(m, "contextMenuStrip3_Opening", null, new CancelEventArgs());
        }

        static string[] GridRows(DesktopHost d, DFNFCmonitorOpen m)
        {
            // Each tagged row becomes type=value from its grid item, as in Protocol=https.
            // Untagged rows are left out.
            return d.UI(() => F<dfExpGrid>(m, "dfExpGrid1").dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => r.Tag != null)
                .Select(r => ((dfExpGridItem)r.Tag).RefObjectType + "=" + ((dfExpGridItem)r.Tag).RefObjectValue).ToArray());
        }

        static Flow[] Traffic(string inSrc)
        {
            // Three flows for one source: https with 3000 bytes and dns with 1000 bytes, both with
            // In 1, and a 500-byte dns reply with In and Out swapped. Interface 1 therefore sees
            // 4000 bytes one way and 500 the other, 4500 in all.
            return new[] { new Flow { Src = inSrc, DstPort = 443, Bytes = 3000, In = 1, Out = 2 }, new Flow { Src = inSrc, Dst = "10.1.0.8", DstPort = 53, Proto = 17, Bytes = 1000, In = 1, Out = 2 },
                new Flow { Src = "10.1.0.8", Dst = inSrc, SrcPort = 53, DstPort = 50001, Proto = 17, Bytes = 500, In = 2, Out = 1 } };
        }

        [Fact]
        public void PacketsFillTheGridAndServiceMessagesTheList()
        {
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                DFNFCmonitorOpen m = Open(d, d.Item<DFNFCmonitor>());
                s.Send(81, 1, Traffic("127.0.0.81"));
                Recalc(d, m, "127.0.0.1::00-00-00-51::1");
                string[] rows = GridRows(d, m);
                Assert.Contains("device=127.0.0.1::00-00-00-51", rows);
                Assert.Contains("interface=127.0.0.1::00-00-00-51::1", rows);
                Assert.Contains("table=Applications", rows);
                Assert.Contains("Protocol=https", rows);
                Assert.Contains("Conversation=10.1.0.8 - 127.0.0.81", rows);

                // Sequence 9 after 1 for the same device leaves a gap, which must show up as a
                // missing-packet line in the message list.
                s.Send(81, 9, new Flow());
                ListView list = F<ListView>(m, "listView1");
                // Waits up to about 10 seconds for the first message.
                for (int i = 0; i < 100 && d.UI(() => list.Items.Count) == 0; i++) Thread.Sleep(100);
                Assert.Equal("missing packet(s) from device 127.0.0.1::00-00-00-51", d.UI(() => list.Items[0].Text));
                // The Clear item must empty the list.
                d.UI(() => F<ToolStripMenuItem>(m, "clearToolStripMenuItem").PerformClick());
                Assert.Equal(0, d.UI(() => list.Items.Count));
            }
        }

        [Fact]
        public void AGridRowShowsANullValueAsAnEmptyCell()
        {
            dfExpGrid grid = new dfExpGrid();
            // A row whose middle value is null must show an empty string in that cell. The three
            // values land in cells 1 to 3.
            dfExpGridItem row = grid.Items.Add(null, new object[] { "eth0", null, "up" }, null, "interface", "eth0");
            Assert.Equal(new object[] { "eth0", "", "up" }, new[] { 1, 2, 3 }.Select(i => row.HeaderRow.Cells[i].Value).ToArray());
        }

        [Fact]
        public void RecalculationUpdatesTablesChartsBarAndGraph()
        {
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                DFNFCmonitorOpen m = Open(d, d.Item<DFNFCmonitor>());
                s.Send(82, 1, Traffic("127.0.0.82"));
                DFNFCM_Interface iface = Recalc(d, m, "127.0.0.1::00-00-00-52::1");
                // The recalculated interface must become the selected one.
                Assert.Same(iface, m.m_SelectedIf);
                DataTable apps = iface.InterfaceInfo.DataTables.Single(t => t.TableName == "Applications");
                // https sums to 3000 in both columns. dns has 1500 in the first column (1000 +
                // 500) and 1000 in the second.
                Assert.Equal(new object[] { "https", 3000L, 3000L }, apps.Select("Protocol = 'https'")[0].ItemArray);
                Assert.Equal(new object[] { "dns", 1500L, 1000L }, apps.Select("Protocol = 'dns'")[0].ItemArray);
                // The last row of the all-interfaces table must be the all over row with 0. The
                // interface's own row must carry 4500 (3000 + 1000 + 500).
                Assert.Equal(new object[] { "all over", 0L }, m.m_dtAllIfs.Rows[m.m_dtAllIfs.Rows.Count - 1].ItemArray);
                Assert.Contains(m.m_dtAllIfs.Rows.Cast<DataRow>(), r => (string)r[0] == "127.0.0.1::00-00-00-52::1" && (long)r[1] == 4500L);
                Microsoft.VisualBasic.PowerPacks.RectangleShape shape1 = F<Microsoft.VisualBasic.PowerPacks.RectangleShape>(m, "shape1"), shape2 = F<Microsoft.VisualBasic.PowerPacks.RectangleShape>(m, "shape2");
                // shape2's width is shape1's scaled by 4000 of 4500, with integer division after
                // the multiply. A width of 450, for example, gives 400.
                Assert.Equal(shape1.Width * 4000 / 4500, shape2.Width);
            }
        }

        [Fact]
        public void MenusSetTheWindowTablesInterfacePauseAndRefreshDevices()
        {
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                DFNFCmonitorOpen m = Open(d, d.Item<DFNFCmonitor>());
                s.Send(83, 1, Traffic("127.0.0.83"));
                DFNFCM_Interface if1 = Recalc(d, m, "127.0.0.1::00-00-00-53::1");
                dfContextMenu menu = F<dfContextMenu>(m, "contextMenuStrip1");
                d.UI(() =>
                {
                    // BuildMenu fills each submenu before an item in it is clicked. The clicks set
                    // a 180-second window, a bandwidth of 104857600 (100 × 1048576) and the
                    // conversations table, and toggle the use of all processors.
                    menu.BuildMenu(F<ToolStripMenuItem>(m, "mi_TimeWindow"));
                    F<ToolStripMenuItem>(m, "mi_180sec").PerformClick();
                    menu.BuildMenu(F<ToolStripMenuItem>(m, "mi_Bandwidth"));
                    F<ToolStripMenuItem>(m, "mbitToolStripMenuItem2").PerformClick();
                    menu.BuildMenu(F<ToolStripMenuItem>(m, "mi_Tables"));
                    F<ToolStripMenuItem>(m, "conversationsToolStripMenuItem").PerformClick();
                    F<ToolStripMenuItem>(m, "mi_useAllProcessors").PerformClick();
                });
                // After the clicks the table list must be PRA and the interface must have the
                // three tables in the order shown. The same values must be saved under nf_monitor
                // as strings.
                Assert.Equal(new object[] { 180, 104857600, false, "PRA" }, new object[] { m.m_Devices.m_TTL, m.m_Devices.m_Bandwidth, m.m_Devices.m_UseAllProcs, m.m_TableList });
                Assert.Equal(new[] { "Applications", "In Routed To", "In Services accessed" }, if1.InterfaceInfo.DataTables.Select(t => t.TableName));
                Assert.Equal(new[] { "180", "104857600", "PRA" }, new[] { "tw", "bw", "tables" }.Select(k => d.Client.GetSettings("nf_monitor", k, "")));

                ToolStripMenuItem miIf = F<ToolStripMenuItem>(m, "mi_Interface");
                d.UI(() => menu.BuildMenu(miIf));
                // The Interface menu lists interfaces by ID, with the interface object as each
                // entry's Tag. Clicking the entry for interface 2 must select it.
                DFNFCM_Interface if2 = d.UI(() => (DFNFCM_Interface)miIf.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "127.0.0.1::00-00-00-53::2").Tag);
                d.UI(() => miIf.DropDownItems.Cast<ToolStripItem>().Single(i => i.Tag == if2).PerformClick());
                Assert.Same(if2, m.m_SelectedIf);

                dfExpGrid grid = F<dfExpGrid>(m, "dfExpGrid1");
                d.UI(() =>
                {
                    // Pausing on interface 1's row must set SuspendRecalc and change that row's
                    // image index to 11.
                    SelectRow(m, i => i.RefObject == if1);
                    F<ToolStripMenuItem>(m, "mi_Pause").PerformClick();
                });
                Assert.True(if1.SuspendRecalc);
                Assert.Equal(11, d.UI(() => grid.dataGridView1.Rows.Cast<DataGridViewRow>().Where(r => r.Tag != null && ((dfExpGridItem)r.Tag).RefObject == if1).Select(r => ((dfExpGridItem)r.Tag).ImageIndex).First()));

                // Reloading devices must post the SNMP success notice and clear the selected
                // interface.
                d.UI(() => F<ToolStripMenuItem>(m, "reloadDevicesToolStripMenuItem").PerformClick());
                ListView list = F<ListView>(m, "listView1");
                for (int i = 0; i < 100 && d.UI(() => list.Items.Count) == 0; i++) Thread.Sleep(100);
                Assert.Equal("SNMP info update successful", d.UI(() => list.Items[0].Text));
                Assert.Null(m.m_SelectedIf);
            }
        }

        [Fact]
        public void FilteredViewAndDeviceMonitorShowOnlyTheirOwnRecords()
        {
            using (ServiceHost s = new ServiceHost())
            {
                // A flow sent before the desktop starts makes this device the only entry under
                // Devices, and opening that entry gives a device monitor.
                s.Send(84, 1, new Flow());
                using (DesktopHost d = new DesktopHost(s))
                {
                    DFNFCmonitorOpen m = Open(d, d.Item<DFNFCmonitor>());
                    Assert.Single(d.Item<DFNFCdevices>().Items);
                    DFNFCmonitorOpen dev = Open(d, d.Item<DFNFCdevices>().Items[0]);
                    Assert.IsType<DFNFCdeviceOpen>(dev);
                    s.Send(84, 2, Traffic("127.0.0.84"));
                    s.Send(85, 1, Traffic("127.0.0.85"));
                    Recalc(d, m, "127.0.0.1::00-00-00-54::1");
                    Recalc(d, m, "127.0.0.1::00-00-00-55::1");
                    Recalc(d, dev, "127.0.0.1::00-00-00-54::1");
                    // Both devices send traffic, but the device monitor must hold only its own
                    // device.
                    Assert.Equal(new[] { "127.0.0.1::00-00-00-54" }, d.UI(() => dev.m_Devices.Select(a => a.DeviceInfo.DeviceID).ToArray()));

                    d.UI(() =>
                    {
                        // Opens a filtered view from the https row under interface 1 of the second
                        // device. The view's tags must list that row and its ancestors, from the
                        // row up to an empty root entry.
                        SelectRow(m, i => i.RefObjectValue == "https" && i.Parent.Parent.RefObjectValue == "127.0.0.1::00-00-00-55::1");
                        F<ToolStripMenuItem>(m, "mi_Open").PerformClick();
                    });
                    DFNFCview view = (DFNFCview)d.Client.Items.Single(i => i is DFNFCview);
                    Assert.Equal(new[] { "Protocol=https", "table=Applications", "interface=127.0.0.1::00-00-00-55::1", "device=127.0.0.1::00-00-00-55", "=" }, view.Tags);
                    DFNFCmonitorOpen v = (DFNFCmonitorOpen)view.ItemForms.Single();
                    s.Send(85, 2, Traffic("127.0.0.85"));
                    s.Send(84, 3, Traffic("127.0.0.84"));
                    // The filtered view must hold only that device, and only records with
                    // destination port 443.
                    DFNFCM_Interface vif = Recalc(d, v, "127.0.0.1::00-00-00-55::1");
                    Assert.Equal(new[] { "127.0.0.1::00-00-00-55" }, d.UI(() => v.m_Devices.Select(a => a.DeviceInfo.DeviceID).ToArray()));
                    Assert.Equal(new ulong[] { 443 }, vif.Records.Select(r => (ulong)r.Record.v4dstPort).Distinct());
                }
            }
        }

        [Fact]
        public void ClosingTheMonitorSavesItsSettingsAndDetachesIt()
        {
            using (ServiceHost s = new ServiceHost())
            using (DesktopHost d = new DesktopHost(s))
            {
                DFNFCmonitor item = d.Item<DFNFCmonitor>();
                DFNFCmonitorOpen m = Open(d, item);
                Assert.Same(m, d.Client.m_MonitorForm);
                // The port is changed in memory before the close. The saved value 1 checked below
                // shows that closing writes the client settings.
                d.Client.m_WPComm.server_port = 1;
                d.UI(() => item.FormClose(m));
                // Closing must also clear the client's reference to the monitor form.
                Assert.Null(d.Client.m_MonitorForm);
                Assert.Equal("1", d.Client.GetSettings("nfc_client", "port", ""));
            }
        }
    }
}
