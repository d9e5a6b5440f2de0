/*
 * Shows live flow statistics for the devices and interfaces fed in by a client. OnPacket and
 * OnServiceMessage may be called off the UI thread; they marshal onto it with Invoke, and packets
 * are handed to m_Devices. Every ten seconds the timer recalculates each interface and calls
 * UpdateViews, which rebuilds the grid, the top-five ingress chart and, for the selected
 * interface, its rate graph and its application and conversation charts. m_SelectedIf is shared
 * state: SelectInterface sets it, BuildTable picks the first interface when it is null, and an
 * SNMP update message resets it. m_Devices is created in dfOnCreate, and every handler that reads
 * it relies on that call having run. Menu choices for time window, bandwidth scale and data tables
 * are stored through the client's settings under "nf_monitor".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Microsoft.VisualBasic.PowerPacks;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using JALNERO.Network.Netflow;
using System.Linq;
using JALNERO.Network;
using JALNERO.Network.Netflow.Int;
using Gallalin.NFC.Client.Properties;
using GALVONOR.WP;
using GALVONOR.WP.Controls;
using Gallalin.NFC.Types;
using Gallalin.PRT.Net;

namespace Gallalin.NFC.Client
{
	public partial class DFNFCmonitorOpen : dfItemForm
	{
		/// <summary>
		/// Client that supplies settings, lookups and the communication channel. It holds a
		/// back-reference to this form from dfOnCreate until dfOnClose.
		/// </summary>
		public DFNFCclient m_NFCclient;
		public DFNFCM_Devices m_Devices;
		/// <summary>
		/// Interface whose graph and charts are drawn. Null until BuildTable or a menu selects one,
		/// and reset to null after an SNMP update message.
		/// </summary>
		public DFNFCM_Interface m_SelectedIf;
		public bool m_ShowDetails;
		public bool m_ShowDetailsPaused;
		/// <summary>
		/// Rows bound to chart3: the top five interfaces by ingress bytes plus one "all over"
		/// remainder row, rebuilt on every UpdateViews.
		/// </summary>
		public DataTable m_dtAllIfs = new DataTable("Interfaces");
		/// <summary>
		/// Concatenated one-letter tags, each equal to the Tag of a Data Tables menu item. The
		/// stored default "RPCA" checks Routed To, Applications, Conversations and Services
		/// accessed inbound.
		/// </summary>
		public string m_TableList = "";

		public DFNFCmonitorOpen()
		{
			InitializeComponent();

			m_dtAllIfs.Columns.AddRange(new[] { new DataColumn("Interface"), new DataColumn("Total") });
			// Int64 so the summed byte counts fit and match the Int64 Y values declared for
			// chart3's series.
			m_dtAllIfs.Columns[1].DataType = Type.GetType("System.Int64");
			chart3.DataSource = m_dtAllIfs;
		}

		public override void dfOnCreate()
		{
			base.dfOnCreate();

			HelpLink = "http://help.example/OnlineHelp.aspx?IDR=12895&IDN=109&V=1.0.35";

			// The client is the item's parent (a device item's grandparent). It keeps a reference
			// back to this form until dfOnClose.
			m_NFCclient = (DFNFCclient)(Item.Parent as DFNFCclient ?? Item.Parent.Parent);
			m_NFCclient.m_MonitorForm = this;

			m_Devices = new DFNFCM_Devices();
			m_Devices.ParentDFNFCclient = m_NFCclient;
			m_Devices.Owner = this;

			AddToRunMenu(mi_TimeWindow);
			AddToRunMenu(mi_Bandwidth);
			AddToRunMenu(mi_Tables);
			AddToRunMenu(mi_Interface);
			AddToRunMenu(mi_useAllProcessors);
			AddToRunMenu(mi_pauseDeselectedInterface);

			m_NFCclient.ReloadAppDfn();
			m_NFCclient.ReloadNetObjects();

			// The defaults for time window and bandwidth are m_Devices' current values, so a
			// missing setting leaves them unchanged; a stored value must parse as an integer.
			m_TableList = m_NFCclient.GetSettings("nf_monitor", "tables", "RPCA");
			m_Devices.m_TTL = Convert.ToInt32(m_NFCclient.GetSettings("nf_monitor", "tw", m_Devices.m_TTL.ToString()));
			m_Devices.m_Bandwidth = Convert.ToInt32(m_NFCclient.GetSettings("nf_monitor", "bw", m_Devices.m_Bandwidth.ToString()));

		}
		public override void dfOnClose()
		{
			// Persists the settings changed through the menus and clears the back-reference set in
			// dfOnCreate.
			m_NFCclient.SaveSettings();
			m_NFCclient.m_MonitorForm = null;
		}
		public override void UpdateBounds()
		{
			base.UpdateBounds();
		}
		public void OnServiceMessage(NFCS_ServiceMessage inMsg)
		{
			// Invoke blocks the calling thread until OnServiceMessageLand has run on the UI
			// thread.
			Invoke(new OnServiceMessageLandHandler(OnServiceMessageLand), inMsg);
		}
		private delegate void OnServiceMessageLandHandler(NFCS_ServiceMessage inMsg);
		public void OnServiceMessageLand(NFCS_ServiceMessage inMsg)
		{
			// Information messages use image index 6, every other kind uses 7.
			int icon;
			if (inMsg.Icon == NFCS_ServiceMessageIcon.Information)
				icon = 6;
			else
				icon = 7;
			// Inserting at index 0 keeps the newest message at the top.
			listView1.Items.Insert(0, new ListViewItem(inMsg.Message, icon));
			// Only a successful SNMP update message clears the visible grid rows, the device
			// list and the selected interface, so all are rebuilt from fresh data.
			if (inMsg.Message.Contains("SNMP") && inMsg.Message.Contains("update") && inMsg.Message.Contains("successful")) 
			{
				// Walks backwards so RemoveAt does not shift rows not yet visited; only visible
				// rows are removed.
				for (int i = dfExpGrid1.dataGridView1.Rows.Count-1; i >= 0; i--)
				{
					if(dfExpGrid1.dataGridView1.Rows[i].Visible)
						dfExpGrid1.dataGridView1.Rows.RemoveAt(i);
				}
				m_Devices.Clear();
				m_SelectedIf = null;
			}
		}
		public void OnPacket(DFNFPacket inPacket)
		{
			// Same synchronous marshalling as OnServiceMessage, so packet processing and view
			// building never run at the same time.
			Invoke(new OnPacketLandHandler(OnPacketLand), inPacket);
		}
		private delegate void OnPacketLandHandler(DFNFPacket inPacket);
		public void OnPacketLand(DFNFPacket inPacket)
		{
			m_Devices.ProcessPacket(inPacket);
			DispatchPacket(inPacket);
		}
		public void DispatchPacket(DFNFPacket inPacket)
		{
		}

		/// <summary>
		/// If nothing is selected, BuildTable selects the first interface, and SelectInterface
		/// calls UpdateViews again. That nested pass already sees a selection, so the recursion
		/// stops after one level.
		/// </summary>
		public void UpdateViews()
		{
			BuildTable();
			BuildChartCommon();
			if (m_SelectedIf != null)
			{
				BuildGraph(m_SelectedIf.InterfaceInfo.InterfaceID, m_SelectedIf, m_Devices.m_TTL, m_Devices.m_Bandwidth);
				BuildChart(m_SelectedIf.InterfaceInfo.InterfaceID, m_SelectedIf, m_Devices.m_TTL, m_Devices.m_Bandwidth);
			}
		}

		public virtual void BuildChartCommon()
		{
			// Deferred query: each interface's total is the sum of InBytes over records with
			// direction 0, and it is re-evaluated by every Sum and by the loop below.
			var ifs = from device in m_Devices
					  from iface in device.Interfaces
					  select new
					  {
						  InterfaceID = iface.InterfaceInfo.InterfaceID,
						  Total = (from a in iface.Records where a.Record.direction == 0 select (long)a.Record.InBytes).Sum()
					  };
			long interfaceSum = ifs.Sum(a => a.Total);
			ifs = ifs.OrderByDescending(a1 => a1.Total);
			ifs = ifs.Take(5);
			// Example: totals 50, 40, 30, 20, 10 and 5 give interfaceSum 155 and top5Sum 150, so
			// the "all over" row gets 5.
			long top5Sum = ifs.Sum(a => a.Total);

			m_dtAllIfs.Rows.Clear();
			foreach (var iface in ifs)
			{
				// The rows were just cleared, so an existing row is found only when two of the top
				// five interfaces share an InterfaceID; the later total then overwrites the
				// earlier one.
				if (m_dtAllIfs.AsEnumerable().Where(c => c.Field<string>("Interface") == iface.InterfaceID).FirstOrDefault() == null)
					m_dtAllIfs.Rows.Add(iface.InterfaceID, iface.Total);
				else
					m_dtAllIfs.AsEnumerable().Where(c => c.Field<string>("Interface") == iface.InterfaceID).FirstOrDefault()[1] = iface.Total;
			}
			// Added even when the remainder is zero, for example with five or fewer interfaces.
			m_dtAllIfs.Rows.Add("all over", interfaceSum - top5Sum);
			chart3.Series[0].XValueMember = "Interface";
			chart3.Series[0].YValueMembers = "Total";
			chart3.DataBind();
		}

		/// <summary>
		/// Adds grid items for each device, its interfaces, and each data table of an interface
		/// that is not paused. Each table gets an optional caption row and one item per data row.
		/// The last two arguments of Items.Add are the type and value strings that the context menu
		/// compares against.
		/// </summary>
		public virtual void BuildTable()
		{
			foreach (DFNFCM_Device device in m_Devices)
			{
				var deviceItem = dfExpGrid1.Items.Add(null, new object[] { device.DeviceInfo.DeviceID, device.DeviceInfo.SNMPname, device.DeviceInfo.SNMPlocation }, device, "device", device.DeviceInfo.DeviceID);
				deviceItem.HeaderRow.DefaultCellStyle = dfExpGrid1._CellStyle_Group;
				deviceItem.ImageIndex = 0;
				foreach (DFNFCM_Interface iface in device.Interfaces)
				{
					if (m_SelectedIf == null)
						SelectInterface(iface);
					// SNMP status "1" shows as Up, "2" as Down, and anything else as Unknown.
					string adminOper = "Admin:" + (iface.InterfaceInfo.SNMPAdminStatus == "1" ? "Up" : iface.InterfaceInfo.SNMPAdminStatus == "2" ? "Down" : "Unknown") +
					"; Oper:" + (iface.InterfaceInfo.SNMPOperStatus == "1" ? "Up" : iface.InterfaceInfo.SNMPOperStatus == "2" ? "Down" : "Unknown");
					string ipAddr = iface.InterfaceInfo.IPs.Count() > 0 ? iface.InterfaceInfo.IPs[0].ip : "";
					string linkSpeed = "";
					try
					{
					// Speeds above 1,000,000 are shown in whole Mb, so "100000000" gives "100 Mb",
					// while "1000000" is shown as is. Text that does not convert to Int32 throws,
					// and the catch leaves an empty cell.
					if(Convert.ToInt32(iface.InterfaceInfo.SNMPlinkSpeed) > 1000000)
					    { linkSpeed = string.Concat(Convert.ToString(Convert.ToInt32(iface.InterfaceInfo.SNMPlinkSpeed) / 1000000), " Mb");}
					else
					    {linkSpeed = Convert.ToString(Convert.ToInt32(iface.InterfaceInfo.SNMPlinkSpeed));}
					}
					catch (Exception) {}
					
					var ifaceItem = dfExpGrid1.Items.Add(deviceItem, new object[] { iface.InterfaceInfo.InterfaceID, iface.InterfaceInfo.SNMPname, iface.InterfaceInfo.InterfaceDesc, ipAddr, adminOper, linkSpeed }, iface, "interface", iface.InterfaceInfo.InterfaceID);
					ifaceItem.HeaderRow.DefaultCellStyle = dfExpGrid1._CellStyle_Group2;
					// Icon 11 for a paused interface, 1 otherwise. Icon 10 overrides both when
					// either the admin or the oper status is "2".
					ifaceItem.ImageIndex = iface.SuspendRecalc ? 11 : 1;
					ifaceItem.ImageIndex = (iface.InterfaceInfo.SNMPAdminStatus == "2" || iface.InterfaceInfo.SNMPOperStatus == "2") ? 10 : ifaceItem.ImageIndex;
					if (!iface.SuspendRecalc)
					{
						foreach (DataTable table in iface.InterfaceInfo.DataTables)
						{
							{
								var tableItem = dfExpGrid1.Items.Add(ifaceItem, new object[] { table.TableName }, table, "table", table.TableName);
								// A first column captioned "no header" suppresses the caption row.
								if (table.Columns.Count > 0 && table.Columns[0].Caption != "no header")
								{
									var captions = new List<string>();
									for (int j = 0; j < table.Columns.Count; j++) captions.Add(table.Columns[j].Caption);
									var captionItem = dfExpGrid1.Items.Add(tableItem, captions.ToArray(), table, "table", table.TableName);
									// Cell 1 of a header row holds the first table column, so grid
									// cell j shows table column j-1.
									captionItem.HeaderRow.Cells[1].Style.ApplyStyle(dfExpGrid1._CellStyle_Name);
									for (int j = 1; j <= table.Columns.Count; j++) captionItem.HeaderRow.Cells[j].Style.ApplyStyle(dfExpGrid1._CellStyle_Column);
								}
								foreach (DataRow row in table.Rows)
								{
									// The first column's caption and the first cell's text become
									// the row's type and value, for example a "Protocol" row,
									// which the context menu uses to enable Open.
									var rowItem = dfExpGrid1.Items.Add(tableItem, row.ItemArray, row, table.Columns[0].Caption, row[0].ToString());
									rowItem.HeaderRow.Cells[1].Style.ApplyStyle(dfExpGrid1._CellStyle_Name);
									for (int j = 2; j <= table.Columns.Count; j++)
									{
										rowItem.HeaderRow.Cells[j].Style.ApplyStyle(dfExpGrid1._CellStyle_Value);
										// When a value column is hidden, its text becomes the
										// tooltip of the cell to its left.
										if (!dfExpGrid1._Columns[j].Visible)
											if (rowItem.HeaderRow.Cells[j].Value.ToString() != "")
												rowItem.HeaderRow.Cells[j - 1].ToolTipText = rowItem.HeaderRow.Cells[j].Value.ToString();
									}
								}
							}
						}
					}
				}
			}
		}

		public virtual void BuildChart(string inCaption, DFNFCM_Interface inIf, int inSec, int inBandwidth)
		{
			// The pie chart binds Protocol against Total. The I/O bar scales shape2 to the inbound
			// share of shape1: 300 inbound of 1200 total on a width of 212 gives 53.
			DataTable dt = inIf.InterfaceInfo.DataTables.FirstOrDefault(a => a.TableName == "Applications");
			if (dt != null)
			{
				chart2.DataSource = dt;
				chart2.Series[0].XValueMember = "Protocol";
				chart2.Series[0].YValueMembers = "Total";
				chart2.DataBind();
				try
				{
					// Compute returns DBNull on an empty table, and the cast to long then throws;
					// the catch leaves the bar at its previous width.
					var total = (long)dt.Compute("Sum(Total)", "");
					var inboundTotal = (long)dt.Compute("Sum(Inbound)", "");
					if (total != 0)
						shape2.Width = Convert.ToInt32(shape1.Width * inboundTotal / total);
				}
				catch (Exception) {}
			}

			dt = inIf.InterfaceInfo.DataTables.FirstOrDefault(a => a.TableName == "Conversations");
			if (dt != null)
			{
				chart1.DataSource = dt;
				chart1.Series[0].XValueMember = "Conversation";
				chart1.Series[0].YValueMembers = "Traffic";
				chart1.DataBind();
			}
		}

		public virtual void BuildGraph(string inCaption, DFNFCM_Interface inIf, int inSec, int inBandwidth)
		{
			var records = inIf.Records;
			dfGraph1.Caption1 = inIf.InterfaceInfo.InterfaceID;
			// Bandwidth below 1,073,741,824 is shown in Mbit, so 10485760 gives "10Mbit/s";
			// 1073741824 gives "1Gbit/s".
			if (inBandwidth < 1024 * 1024 * 1024)
				dfGraph1.Caption2 = inSec.ToString() + " sec. " + (inBandwidth / 1024 / 1024).ToString() + "Mbit/s.  [" + inIf.InterfaceInfo.SNMPname + "]";
			else
				dfGraph1.Caption2 = inSec.ToString() + " sec. " + (inBandwidth / 1024 / 1024 / 1024).ToString() + "Gbit/s.  [" + inIf.InterfaceInfo.SNMPname + "]";
			dfGraph1.Reset();
			if (records.Count <= 0)
				return;

			// Seconds since the last packet arrived (ticks / 10000 gives ms, / 1000 gives s).
			// Adding this to the X range keeps the window moving when packets stop.
			long localDiff = (int)((DateTime.Now.Ticks - inIf.LastPacketLocalTime.Ticks) / 10000 / 1000);

			uint max_uptime = records.Max(nfr => nfr.Header.sys_uptime);
			// The window ends at the newest record's sys_uptime in ms. With a max of 500000 and
			// inSec 60, the X range is 440 to 500 seconds plus localDiff.
			long min_uptime = max_uptime - (inSec * 1000);
			dfGraph1.minX = (min_uptime / 1000) + localDiff;
			dfGraph1.maxX = (max_uptime / 1000) + localDiff;
			dfGraph1.minY = 0;
			dfGraph1.maxY = inBandwidth;

			// Groups records by the second of last_switched and sums each record's bit rate over
			// its duration. Example: 1000 bytes with first 4000 and last 4999 gives 8000 / 1.0 =
			// 8000 bit/s under key 4. The +1 ms prevents division by zero when first equals last.
			var rates =
				from rec in records
				group rec by (long)(rec.Record.last_switched / 1000)
					into grouping
					select new
					{
						Key = grouping.Key,
						value = (from a in grouping where a.Record.first_switched < (grouping.Key + 1) * 1000 & a.Record.last_switched >= grouping.Key * 1000 select a.Record.InBytes * 8.0 / ((a.Record.last_switched + 1.0 - a.Record.first_switched) / 1000.0)).Sum()
					};
			if (rates.Count() > 0)
				foreach (var rate in rates)
					dfGraph1[rate.Key] = rate.value;
		}

		public void SelectInterface(DFNFCM_Interface inIf)
		{
			if (inIf != null)
			{
				// With "Pause Deselected Interface" checked, the interface being left is paused.
				// The new one is always resumed, so reselecting the current interface leaves it
				// running.
				if (m_SelectedIf != null && mi_pauseDeselectedInterface.Checked)
					m_SelectedIf.SuspendRecalc = true;

				m_SelectedIf = inIf;
				m_SelectedIf.SuspendRecalc = false;
			}
			// Runs even for a null argument, which only refreshes the views.
			UpdateViews();
			dfExpGrid1.Refresh();
		}

		//contextmenu
		private void contextMenuStrip3_Opening(object sender, CancelEventArgs e)
		{
			//build
			mi_Select.Enabled = false;
			mi_Pause.Enabled = false;
			mi_Open.Enabled = false;
			if (dfExpGrid1._SelectedObject != null)
			{
				if (dfExpGrid1._SelectedObject.RefObject != null)
				    if (dfExpGrid1._SelectedObject.RefObject.GetType() == typeof(DFNFCM_Interface))
					{
						// Select and Pause apply only to interface rows. The last assignment
						// disables Pause for the interface currently shown, overriding the line
						// before it.
						mi_Select.Enabled = true;
						mi_Pause.Text = ((DFNFCM_Interface)dfExpGrid1._SelectedObject.RefObject).SuspendRecalc ? "Resume" : "Pause";
						mi_Pause.Enabled = true;
						mi_Pause.Enabled = (DFNFCM_Interface)dfExpGrid1._SelectedObject.RefObject != m_SelectedIf;
					}
				if (dfExpGrid1._SelectedObject.RefObject != null)
				{
					// Open is offered only for these row types, and below that, never for the "all
					// other" row.
					if (dfExpGrid1._SelectedObject.RefObjectType == "device" ||
						dfExpGrid1._SelectedObject.RefObjectType == "interface" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Protocol" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Destination IP" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Source IP" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Destination Network" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Source Network" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Network" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Destination IP : Service" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Inbound Interface" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Outbound Interface" ||
						dfExpGrid1._SelectedObject.RefObjectType == "ToS - Source IP : Application" ||
						dfExpGrid1._SelectedObject.RefObjectType == "Conversation"
						)
					{
						if (dfExpGrid1._SelectedObject.RefObjectValue != "all other")
						{
							var tags = new List<string>();
							// Collects "type=value" pairs from the clicked item up to its root
							// device, clicked item first, for mi_Open_Click to pass on.
							for(var item = dfExpGrid1._SelectedObject; item != null; item = item.Parent)
								tags.Add(item.RefObjectType + "=" + item.RefObjectValue);
							mi_Open.Tag = tags;
							mi_Open.Enabled = true;
						}
					}
				}
			}
		}

		private void mi_Select_Click(object sender, EventArgs e)
		{
			// The double-click handler ignores its event arguments and acts on the grid's current
			// selection.
			dfExpGrid1__CellDoubleClick(sender, new DataGridViewCellEventArgs(0, 0));
		}

		private void dfExpGrid1__CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (dfExpGrid1._SelectedObject != null)
			    if (dfExpGrid1._SelectedObject.RefObject != null)
				    if (dfExpGrid1._SelectedObject.RefObject.GetType() == typeof(DFNFCM_Interface))
					    SelectInterface((DFNFCM_Interface)dfExpGrid1._SelectedObject.RefObject);
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Stopping the timer during the pass and re-enabling it afterwards makes the
			// ten-second interval count from the end of each rebuild.
			timer1.Enabled = false;
			foreach (DFNFCM_Interface iface in from device in m_Devices from iface in device.Interfaces select iface)
				iface.RecalcInfo();
			UpdateViews();
			timer1.Enabled = true;
		}

		private void mi_Interface_Click(object sender, EventArgs e)
		{
			SelectInterface((DFNFCM_Interface)((ToolStripMenuItem)sender).Tag);
			// Unchecks every entry so only the chosen interface stays checked.
			foreach (ToolStripMenuItem item in mi_Interface.DropDownItems)
				item.Checked = false;
			((ToolStripMenuItem)sender).Checked = true;
		}

		//menu
		private void contextMenuStrip1__OnBuild(object sender, EventArgs e)
		{
			if (sender == mi_Interface)
			{
				mi_Interface.DropDownItems.Clear();
				mi_Interface.Enabled = false;
				// Blocks the UI thread in 100 ms steps while any interface reports RecordsLocked,
				// then lists every interface. The submenu stays disabled when there are none.
				while (m_Devices.SelectMany(a => a.Interfaces).Count(b => b.RecordsLocked) > 0)
					Thread.Sleep(100);
				foreach (DFNFCM_Device device in m_Devices)
					foreach (DFNFCM_Interface iface in device.Interfaces)
					{
						mi_Interface.Enabled = true;
						var item = (ToolStripMenuItem)mi_Interface.DropDownItems.Add(iface.InterfaceInfo.InterfaceID, null, mi_Interface_Click);
						item.Tag = iface;
						if (m_SelectedIf == iface)
							item.Checked = true;
					}
			}

			if (sender == mi_TimeWindow)
			{
				foreach (ToolStripMenuItem item in mi_TimeWindow.DropDownItems)
				{
					// Checks the entry whose Tag equals the current value. The handler is removed
					// before being added so repeated builds keep exactly one subscription.
					item.Checked = (string)item.Tag == m_Devices.m_TTL.ToString();
					item.Click -= new EventHandler(mi_TimeWindowClick);
					item.Click += new EventHandler(mi_TimeWindowClick);
				}
			}
			if (sender == mi_Bandwidth)
			{
				foreach (ToolStripMenuItem item in mi_Bandwidth.DropDownItems)
				{
					item.Checked = (string)item.Tag == m_Devices.m_Bandwidth.ToString();
					item.Click -= new EventHandler(mi_BandwidthClick);
					item.Click += new EventHandler(mi_BandwidthClick);
				}
			}
			if (sender == mi_Tables)
			{
				// A table entry is checked when its tag letter occurs in m_TableList.
				foreach (ToolStripMenuItem item in mi_Tables.DropDownItems)
					item.Checked = m_TableList.Contains(item.Tag.ToString());

			}
		}

		private void mi_TimeWindowClick(object sender, EventArgs e)
		{
			// Takes effect on the next UpdateViews and is stored for the next session.
			m_Devices.m_TTL = Convert.ToInt32(((ToolStripMenuItem)sender).Tag.ToString());
			m_NFCclient.SetSettings("nf_monitor", "tw",m_Devices.m_TTL.ToString());
		}

		private void mi_BandwidthClick(object sender, EventArgs e)
		{
			m_Devices.m_Bandwidth = Convert.ToInt32(((ToolStripMenuItem)sender).Tag.ToString());
			m_NFCclient.SetSettings("nf_monitor", "bw",m_Devices.m_Bandwidth.ToString());
		}
		private void contextMenuStrip2__OnBuild(object sender, EventArgs e)
		{
			if (sender == mi_DetailsView)
			{
				if (m_ShowDetails)
				{
					// Image 9 is shown while details are on, image 8 while they are off.
					tsmiShow.Text = "Hide";
					tsmiShow.Image = imageList1.Images[9];
				}
				else
				{
					tsmiShow.Text = "Show";
					tsmiShow.Image = imageList1.Images[8];
				}
			}
		}
		private void label4_DoubleClick(object sender, EventArgs e)
		{

		}

		private void textBox2_TextChanged(object sender, EventArgs e)
		{

		}
		
		private void clearToolStripMenuItem_Click_1(object sender, EventArgs e)
		{
			listView1.Items.Clear();
		}

		private void listView1_SizeChanged(object sender, EventArgs e)
		{
			// Keeps the single column 44 pixels narrower than the list.
			listView1.Columns[0].Width = listView1.Size.Width - 44;
		}

		private void dfExpGrid1_SizeChanged(object sender, EventArgs e)
		{
			listView1.Columns[0].Width = dfExpGrid1.panel2.Size.Width - 44;
		}
		private void mi_Pause_Click(object sender, EventArgs e)
		{
			if (dfExpGrid1._SelectedObject != null)
				if (dfExpGrid1._SelectedObject.RefObject != null)
					if (dfExpGrid1._SelectedObject.RefObject.GetType() == typeof(DFNFCM_Interface))
					{
						((DFNFCM_Interface)dfExpGrid1._SelectedObject.RefObject).SuspendRecalc = !((DFNFCM_Interface)dfExpGrid1._SelectedObject.RefObject).SuspendRecalc;
						UpdateViews();
						dfExpGrid1.Refresh();
					}
		}

		private void mi_useAllProcessors_CheckedChanged(object sender, EventArgs e)
		{
			m_Devices.m_UseAllProcs = mi_useAllProcessors.Checked;
		}

		private void pauseDeselectedInterfaceToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{

		}

		private void pictureBox1_Click(object sender, EventArgs e)
		{

		}

		private void label3_Click(object sender, EventArgs e)
		{

		}

		private void routedToToolStripMenuItem_Click_1(object sender, EventArgs e)
		{
			// Rebuilds the tag string from the checked items in menu order, so checking
			// Applications and Conversations gives "PC". Each interface is then given the new
			// list, which is also stored.
			m_TableList = "";
			foreach (ToolStripMenuItem item in mi_Tables.DropDownItems)
				if (item.Checked)
					m_TableList += item.Tag.ToString();
			foreach (DFNFCM_Device device in m_Devices)
				foreach (DFNFCM_Interface iface in device.Interfaces)
					iface.BuildTableList(m_TableList);
			m_NFCclient.SetSettings("nf_monitor", "tables", m_TableList);
		}

		private void reloadDevicesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			m_NFCclient.ReloadAppDfn();
			m_NFCclient.ReloadNetObjects();
			// Asks the service through m_WPComm to update SNMP information. OnServiceMessageLand
			// clears the grid only when a reply message contains "SNMP", "update" and
			// "successful".
			m_NFCclient.m_WPComm.Send(null, Header_DataFormat.Serialize, new object[]{ GallalinNFCmsgs.msg_update_snmp_info });
		}

		private void mi_Open_Click(object sender, EventArgs e)
		{
			if (dfExpGrid1._SelectedObject != null)
				if (dfExpGrid1._SelectedObject.RefObject != null)
				{
					// Passes the selected row's type together with the tag chain collected when
					// the menu opened.
					m_NFCclient.OpenObject(dfExpGrid1._SelectedObject.RefObjectType, (List<string>)mi_Open.Tag);
				}
		}
	}
}
