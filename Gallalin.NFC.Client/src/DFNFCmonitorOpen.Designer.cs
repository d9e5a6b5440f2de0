namespace Gallalin.NFC.Client
{
	partial class DFNFCmonitorOpen
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DFNFCmonitorOpen));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
			System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
			System.Windows.Forms.DataVisualization.Charting.Title title1 = new System.Windows.Forms.DataVisualization.Charting.Title();
			System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea2 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
			System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
			System.Windows.Forms.DataVisualization.Charting.Title title2 = new System.Windows.Forms.DataVisualization.Charting.Title();
			System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea3 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
			System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
			System.Windows.Forms.DataVisualization.Charting.Series series3 = new System.Windows.Forms.DataVisualization.Charting.Series();
			System.Windows.Forms.DataVisualization.Charting.Title title3 = new System.Windows.Forms.DataVisualization.Charting.Title();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTableStyle2 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTableStyle3 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTableStyle4 = new System.Windows.Forms.DataGridTableStyle();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip1 = new GALVONOR.WP.Controls.dfContextMenu(this.components);
			this.mi_Select = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Pause = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_Open = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_TimeWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_60sec = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_180sec = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_300sec = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_600sec = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Bandwidth = new System.Windows.Forms.ToolStripMenuItem();
			this.mbitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mbitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.mbitToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.gbitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Interface = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Tables = new System.Windows.Forms.ToolStripMenuItem();
			this.applicationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.routedToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.servicesAccessedInboundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.qoSMarkingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.conversationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.knownNetworksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.unknownNetworksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_useAllProcessors = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_pauseDeselectedInterface = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.reloadDevicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuStrip4 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip2 = new GALVONOR.WP.Controls.dfContextMenu(this.components);
			this.mi_DetailsView = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiShow = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiClear = new System.Windows.Forms.ToolStripMenuItem();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.panel4 = new System.Windows.Forms.Panel();
			this.dfExpGrid1 = new GALVONOR.WP.Controls.dfExpGrid();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel6 = new System.Windows.Forms.Panel();
			this.chart3 = new System.Windows.Forms.DataVisualization.Charting.Chart();
			this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
			this.chart2 = new System.Windows.Forms.DataVisualization.Charting.Chart();
			this.panel9 = new System.Windows.Forms.Panel();
			this.label9 = new System.Windows.Forms.Label();
			this.shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
			this.rectangleShape2 = new Microsoft.VisualBasic.PowerPacks.RectangleShape();
			this.rectangleShape1 = new Microsoft.VisualBasic.PowerPacks.RectangleShape();
			this.shape2 = new Microsoft.VisualBasic.PowerPacks.RectangleShape();
			this.shape1 = new Microsoft.VisualBasic.PowerPacks.RectangleShape();
			this.label6 = new System.Windows.Forms.Label();
			this.panel5 = new System.Windows.Forms.Panel();
			this.dfGraph1 = new GALVONOR.WP.dfGraph();
			this.contextMenuStrip1.SuspendLayout();
			this.contextMenuStrip4.SuspendLayout();
			this.contextMenuStrip2.SuspendLayout();
			this.panel2.SuspendLayout();
			this.dfExpGrid1.BottomPanel.SuspendLayout();
			this.dfExpGrid1.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chart3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chart1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chart2)).BeginInit();
			this.panel9.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.DataGrid = null;
			this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// dataGridTableStyle2
			// 
			this.dataGridTableStyle2.DataGrid = null;
			this.dataGridTableStyle2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// dataGridTableStyle3
			// 
			this.dataGridTableStyle3.DataGrid = null;
			this.dataGridTableStyle3.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// dataGridTableStyle4
			// 
			this.dataGridTableStyle4.DataGrid = null;
			this.dataGridTableStyle4.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 10000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mi_Select,
			this.mi_Pause,
			this.toolStripMenuItem5,
			this.mi_Open,
			this.toolStripSeparator1,
			this.mi_TimeWindow,
			this.mi_Bandwidth,
			this.mi_Interface,
			this.mi_Tables,
			this.mi_useAllProcessors,
			this.mi_pauseDeselectedInterface,
			this.toolStripMenuItem1,
			this.reloadDevicesToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(215, 264);
			this.contextMenuStrip1._OnBuild += new System.EventHandler(this.contextMenuStrip1__OnBuild);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip3_Opening);
			// 
			// mi_Select
			// 
			this.mi_Select.Name = "mi_Select";
			this.mi_Select.Size = new System.Drawing.Size(214, 22);
			this.mi_Select.Text = "Select";
			this.mi_Select.Click += new System.EventHandler(this.mi_Select_Click);
			// 
			// mi_Pause
			// 
			this.mi_Pause.Name = "mi_Pause";
			this.mi_Pause.Size = new System.Drawing.Size(214, 22);
			this.mi_Pause.Text = "Pause";
			this.mi_Pause.Click += new System.EventHandler(this.mi_Pause_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			this.toolStripMenuItem5.Size = new System.Drawing.Size(211, 6);
			// 
			// mi_Open
			// 
			this.mi_Open.Enabled = false;
			this.mi_Open.Name = "mi_Open";
			this.mi_Open.Size = new System.Drawing.Size(214, 22);
			this.mi_Open.Text = "Open";
			this.mi_Open.Click += new System.EventHandler(this.mi_Open_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(211, 6);
			// 
			// mi_TimeWindow
			// 
			this.mi_TimeWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mi_60sec,
			this.mi_180sec,
			this.mi_300sec,
			this.mi_600sec});
			this.mi_TimeWindow.Image = ((System.Drawing.Image)(resources.GetObject("mi_TimeWindow.Image")));
			this.mi_TimeWindow.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.mi_TimeWindow.Name = "mi_TimeWindow";
			this.mi_TimeWindow.Size = new System.Drawing.Size(214, 22);
			this.mi_TimeWindow.Text = "&Time Window";
			// 
			// mi_60sec
			// 
			this.mi_60sec.Checked = true;
			this.mi_60sec.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mi_60sec.Name = "mi_60sec";
			this.mi_60sec.Size = new System.Drawing.Size(112, 22);
			this.mi_60sec.Tag = "60";
			this.mi_60sec.Text = "60 sec";
			// 
			// mi_180sec
			// 
			this.mi_180sec.Name = "mi_180sec";
			this.mi_180sec.Size = new System.Drawing.Size(112, 22);
			this.mi_180sec.Tag = "180";
			this.mi_180sec.Text = "180 sec";
			// 
			// mi_300sec
			// 
			this.mi_300sec.Name = "mi_300sec";
			this.mi_300sec.Size = new System.Drawing.Size(112, 22);
			this.mi_300sec.Tag = "300";
			this.mi_300sec.Text = "300 sec";
			// 
			// mi_600sec
			// 
			this.mi_600sec.Name = "mi_600sec";
			this.mi_600sec.Size = new System.Drawing.Size(112, 22);
			this.mi_600sec.Tag = "600";
			this.mi_600sec.Text = "600 sec";
			// 
			// mi_Bandwidth
			// 
			this.mi_Bandwidth.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mbitToolStripMenuItem,
			this.mbitToolStripMenuItem1,
			this.mbitToolStripMenuItem2,
			this.gbitToolStripMenuItem});
			this.mi_Bandwidth.Image = ((System.Drawing.Image)(resources.GetObject("mi_Bandwidth.Image")));
			this.mi_Bandwidth.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.mi_Bandwidth.Name = "mi_Bandwidth";
			this.mi_Bandwidth.Size = new System.Drawing.Size(214, 22);
			this.mi_Bandwidth.Text = "&Bandwidth";
			// 
			// mbitToolStripMenuItem
			// 
			this.mbitToolStripMenuItem.Name = "mbitToolStripMenuItem";
			this.mbitToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
			this.mbitToolStripMenuItem.Tag = "1048576";
			this.mbitToolStripMenuItem.Text = "1 Mbit";
			// 
			// mbitToolStripMenuItem1
			// 
			this.mbitToolStripMenuItem1.Checked = true;
			this.mbitToolStripMenuItem1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mbitToolStripMenuItem1.Name = "mbitToolStripMenuItem1";
			this.mbitToolStripMenuItem1.Size = new System.Drawing.Size(120, 22);
			this.mbitToolStripMenuItem1.Tag = "10485760";
			this.mbitToolStripMenuItem1.Text = "10 Mbit";
			// 
			// mbitToolStripMenuItem2
			// 
			this.mbitToolStripMenuItem2.Name = "mbitToolStripMenuItem2";
			this.mbitToolStripMenuItem2.Size = new System.Drawing.Size(120, 22);
			this.mbitToolStripMenuItem2.Tag = "104857600";
			this.mbitToolStripMenuItem2.Text = "100 Mbit";
			// 
			// gbitToolStripMenuItem
			// 
			this.gbitToolStripMenuItem.Name = "gbitToolStripMenuItem";
			this.gbitToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
			this.gbitToolStripMenuItem.Tag = "1073741824";
			this.gbitToolStripMenuItem.Text = "1 Gbit";
			// 
			// mi_Interface
			// 
			this.mi_Interface.Image = ((System.Drawing.Image)(resources.GetObject("mi_Interface.Image")));
			this.mi_Interface.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.mi_Interface.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.mi_Interface.Name = "mi_Interface";
			this.mi_Interface.ShortcutKeyDisplayString = "";
			this.mi_Interface.Size = new System.Drawing.Size(214, 22);
			this.mi_Interface.Text = "&Select Interface";
			// 
			// mi_Tables
			// 
			this.mi_Tables.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.applicationsToolStripMenuItem,
			this.routedToToolStripMenuItem,
			this.toolStripMenuItem7,
			this.toolStripMenuItem8,
			this.toolStripMenuItem3,
			this.servicesAccessedInboundToolStripMenuItem,
			this.toolStripMenuItem6,
			this.toolStripMenuItem9,
			this.toolStripMenuItem4,
			this.toolStripMenuItem2,
			this.qoSMarkingToolStripMenuItem,
			this.conversationsToolStripMenuItem,
			this.knownNetworksToolStripMenuItem,
			this.unknownNetworksToolStripMenuItem});
			this.mi_Tables.Name = "mi_Tables";
			this.mi_Tables.Size = new System.Drawing.Size(214, 22);
			this.mi_Tables.Text = "&Data Tables";
			// 
			// applicationsToolStripMenuItem
			// 
			this.applicationsToolStripMenuItem.CheckOnClick = true;
			this.applicationsToolStripMenuItem.Name = "applicationsToolStripMenuItem";
			this.applicationsToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.applicationsToolStripMenuItem.Tag = "P";
			this.applicationsToolStripMenuItem.Text = "Applications";
			this.applicationsToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// routedToToolStripMenuItem
			// 
			this.routedToToolStripMenuItem.CheckOnClick = true;
			this.routedToToolStripMenuItem.Name = "routedToToolStripMenuItem";
			this.routedToToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.routedToToolStripMenuItem.Tag = "R";
			this.routedToToolStripMenuItem.Text = "Inbound: Routed To";
			this.routedToToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.CheckOnClick = true;
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			this.toolStripMenuItem7.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem7.Tag = "G";
			this.toolStripMenuItem7.Text = "Inbound: Received From";
			this.toolStripMenuItem7.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.CheckOnClick = true;
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			this.toolStripMenuItem8.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem8.Tag = "H";
			this.toolStripMenuItem8.Text = "Inbound: Received From Networks";
			this.toolStripMenuItem8.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.CheckOnClick = true;
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem3.Tag = "D";
			this.toolStripMenuItem3.Text = "Inbound: QoS Marking";
			this.toolStripMenuItem3.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// servicesAccessedInboundToolStripMenuItem
			// 
			this.servicesAccessedInboundToolStripMenuItem.CheckOnClick = true;
			this.servicesAccessedInboundToolStripMenuItem.Name = "servicesAccessedInboundToolStripMenuItem";
			this.servicesAccessedInboundToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.servicesAccessedInboundToolStripMenuItem.Tag = "A";
			this.servicesAccessedInboundToolStripMenuItem.Text = "Inbound: Services accessed";
			this.servicesAccessedInboundToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.CheckOnClick = true;
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			this.toolStripMenuItem6.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem6.Tag = "F";
			this.toolStripMenuItem6.Text = "Outbound: Sent To";
			this.toolStripMenuItem6.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem9
			// 
			this.toolStripMenuItem9.CheckOnClick = true;
			this.toolStripMenuItem9.Name = "toolStripMenuItem9";
			this.toolStripMenuItem9.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem9.Tag = "I";
			this.toolStripMenuItem9.Text = "Outbound: Sent To Networks";
			this.toolStripMenuItem9.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.CheckOnClick = true;
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem4.Tag = "E";
			this.toolStripMenuItem4.Text = "Outbound: QoS Marking";
			this.toolStripMenuItem4.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.CheckOnClick = true;
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(256, 22);
			this.toolStripMenuItem2.Tag = "B";
			this.toolStripMenuItem2.Text = "Outbound: Services accessed";
			this.toolStripMenuItem2.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// qoSMarkingToolStripMenuItem
			// 
			this.qoSMarkingToolStripMenuItem.CheckOnClick = true;
			this.qoSMarkingToolStripMenuItem.Name = "qoSMarkingToolStripMenuItem";
			this.qoSMarkingToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.qoSMarkingToolStripMenuItem.Tag = "Q";
			this.qoSMarkingToolStripMenuItem.Text = "QoS Marking";
			this.qoSMarkingToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// conversationsToolStripMenuItem
			// 
			this.conversationsToolStripMenuItem.CheckOnClick = true;
			this.conversationsToolStripMenuItem.Name = "conversationsToolStripMenuItem";
			this.conversationsToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.conversationsToolStripMenuItem.Tag = "C";
			this.conversationsToolStripMenuItem.Text = "Conversations";
			this.conversationsToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// knownNetworksToolStripMenuItem
			// 
			this.knownNetworksToolStripMenuItem.CheckOnClick = true;
			this.knownNetworksToolStripMenuItem.Name = "knownNetworksToolStripMenuItem";
			this.knownNetworksToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.knownNetworksToolStripMenuItem.Tag = "K";
			this.knownNetworksToolStripMenuItem.Text = "Networks";
			this.knownNetworksToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// unknownNetworksToolStripMenuItem
			// 
			this.unknownNetworksToolStripMenuItem.CheckOnClick = true;
			this.unknownNetworksToolStripMenuItem.Name = "unknownNetworksToolStripMenuItem";
			this.unknownNetworksToolStripMenuItem.Size = new System.Drawing.Size(256, 22);
			this.unknownNetworksToolStripMenuItem.Tag = "U";
			this.unknownNetworksToolStripMenuItem.Text = "Unknown Networks";
			this.unknownNetworksToolStripMenuItem.Visible = false;
			this.unknownNetworksToolStripMenuItem.Click += new System.EventHandler(this.routedToToolStripMenuItem_Click_1);
			// 
			// mi_useAllProcessors
			// 
			this.mi_useAllProcessors.Checked = true;
			this.mi_useAllProcessors.CheckOnClick = true;
			this.mi_useAllProcessors.CheckState = System.Windows.Forms.CheckState.Checked;
			this.mi_useAllProcessors.Name = "mi_useAllProcessors";
			this.mi_useAllProcessors.Size = new System.Drawing.Size(214, 22);
			this.mi_useAllProcessors.Text = "Use All Processors";
			this.mi_useAllProcessors.CheckedChanged += new System.EventHandler(this.mi_useAllProcessors_CheckedChanged);
			// 
			// mi_pauseDeselectedInterface
			// 
			this.mi_pauseDeselectedInterface.CheckOnClick = true;
			this.mi_pauseDeselectedInterface.Name = "mi_pauseDeselectedInterface";
			this.mi_pauseDeselectedInterface.Size = new System.Drawing.Size(214, 22);
			this.mi_pauseDeselectedInterface.Text = "Pause Deselected Interface";
			this.mi_pauseDeselectedInterface.CheckedChanged += new System.EventHandler(this.pauseDeselectedInterfaceToolStripMenuItem_CheckedChanged);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(211, 6);
			// 
			// reloadDevicesToolStripMenuItem
			// 
			this.reloadDevicesToolStripMenuItem.Name = "reloadDevicesToolStripMenuItem";
			this.reloadDevicesToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
			this.reloadDevicesToolStripMenuItem.Text = "Refresh devices";
			this.reloadDevicesToolStripMenuItem.Click += new System.EventHandler(this.reloadDevicesToolStripMenuItem_Click);
			// 
			// imageList1
			// 
			for (int i = 0; i < 12; i++) this.imageList1.Images.Add(new System.Drawing.Bitmap(16, 16));
			this.imageList1.TransparentColor = System.Drawing.Color.Fuchsia;
			this.imageList1.Images.SetKeyName(0, "NetworkDevice.bmp");
			this.imageList1.Images.SetKeyName(1, "Card.bmp");
			this.imageList1.Images.SetKeyName(2, "Record.bmp");
			this.imageList1.Images.SetKeyName(3, "Pause (2).bmp");
			this.imageList1.Images.SetKeyName(4, "Play.bmp");
			this.imageList1.Images.SetKeyName(5, "DeleteTable.bmp");
			this.imageList1.Images.SetKeyName(6, "Warning.bmp");
			this.imageList1.Images.SetKeyName(7, "Information.bmp");
			this.imageList1.Images.SetKeyName(8, "112_UpArrowShort_Green_16x16_72.png");
			this.imageList1.Images.SetKeyName(9, "112_DownArrowShort_Orange_16x16_72.png");
			this.imageList1.Images.SetKeyName(10, "CardPaused.bmp");
			this.imageList1.Images.SetKeyName(11, "CardPaused.bmp");
			// 
			// contextMenuStrip4
			// 
			this.contextMenuStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.clearToolStripMenuItem});
			this.contextMenuStrip4.Name = "contextMenuStrip4";
			this.contextMenuStrip4.Size = new System.Drawing.Size(102, 26);
			// 
			// clearToolStripMenuItem
			// 
			this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
			this.clearToolStripMenuItem.Size = new System.Drawing.Size(101, 22);
			this.clearToolStripMenuItem.Text = "Clear";
			this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click_1);
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mi_DetailsView});
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new System.Drawing.Size(138, 26);
			this.contextMenuStrip2._OnBuild += new System.EventHandler(this.contextMenuStrip2__OnBuild);
			// 
			// mi_DetailsView
			// 
			this.mi_DetailsView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmiShow,
			this.tsmiClear});
			this.mi_DetailsView.Image = global::Gallalin.NFC.Client.Properties.Resources.Table;
			this.mi_DetailsView.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.mi_DetailsView.Name = "mi_DetailsView";
			this.mi_DetailsView.Size = new System.Drawing.Size(137, 22);
			this.mi_DetailsView.Text = "Details View";
			// 
			// tsmiShow
			// 
			this.tsmiShow.Image = global::Gallalin.NFC.Client.Properties.Resources.Play;
			this.tsmiShow.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.tsmiShow.Name = "tsmiShow";
			this.tsmiShow.Size = new System.Drawing.Size(103, 22);
			this.tsmiShow.Text = "Show";
			// 
			// tsmiClear
			// 
			this.tsmiClear.Image = global::Gallalin.NFC.Client.Properties.Resources.DeleteTable;
			this.tsmiClear.ImageTransparentColor = System.Drawing.Color.Fuchsia;
			this.tsmiClear.Name = "tsmiClear";
			this.tsmiClear.Size = new System.Drawing.Size(103, 22);
			this.tsmiClear.Text = "Clear";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label5);
			this.panel2.Controls.Add(this.panel4);
			this.panel2.Controls.Add(this.dfExpGrid1);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 24);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(760, 673);
			this.panel2.TabIndex = 101;
			this.panel2.TabStop = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.label5.Location = new System.Drawing.Point(29, 10);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(63, 13);
			this.label5.TabIndex = 100;
			this.label5.Text = " All Devices";
			// 
			// panel4
			// 
			this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel4.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.panel4.Location = new System.Drawing.Point(12, 18);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(491, 1);
			this.panel4.TabIndex = 100;
			// 
			// dfExpGrid1
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Info;
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.GrayText;
			this.dfExpGrid1._CellStyle_Column = dataGridViewCellStyle1;
			dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
			this.dfExpGrid1._CellStyle_Group = dataGridViewCellStyle2;
			dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
			this.dfExpGrid1._CellStyle_Group2 = dataGridViewCellStyle3;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
			dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Info;
			dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.InfoText;
			this.dfExpGrid1._CellStyle_Name = dataGridViewCellStyle4;
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
			this.dfExpGrid1._CellStyle_Table = dataGridViewCellStyle5;
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopRight;
			dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Info;
			dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.InfoText;
			dataGridViewCellStyle6.Format = "N0";
			dataGridViewCellStyle6.NullValue = null;
			this.dfExpGrid1._CellStyle_Value = dataGridViewCellStyle6;
			this.dfExpGrid1._ImageList = this.imageList1;
			// 
			// dfExpGrid1.panel2
			// 
			this.dfExpGrid1.BottomPanel.BackColor = System.Drawing.SystemColors.Control;
			this.dfExpGrid1.BottomPanel.Controls.Add(this.listView1);
			this.dfExpGrid1.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.dfExpGrid1.BottomPanel.Location = new System.Drawing.Point(0, 573);
			this.dfExpGrid1.BottomPanel.Name = "panel2";
			this.dfExpGrid1.BottomPanel.Size = new System.Drawing.Size(509, 100);
			this.dfExpGrid1.BottomPanel.TabIndex = 100;
			this.dfExpGrid1.ContextMenuStrip = this.contextMenuStrip1;
			this.dfExpGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dfExpGrid1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dfExpGrid1.Location = new System.Drawing.Point(0, 0);
			this.dfExpGrid1.Name = "dfExpGrid1";
			this.dfExpGrid1.Size = new System.Drawing.Size(509, 673);
			this.dfExpGrid1.TabIndex = 0;
			this.dfExpGrid1._CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dfExpGrid1__CellDoubleClick);
			this.dfExpGrid1.SizeChanged += new System.EventHandler(this.dfExpGrid1_SizeChanged);
			// 
			// listView1
			// 
			this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this.listView1.ContextMenuStrip = this.contextMenuStrip4;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(509, 100);
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.StateImageList = this.imageList1;
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Service messages";
			this.columnHeader1.Width = 435;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.label1);
			this.panel3.Controls.Add(this.panel6);
			this.panel3.Controls.Add(this.chart3);
			this.panel3.Controls.Add(this.chart1);
			this.panel3.Controls.Add(this.chart2);
			this.panel3.Controls.Add(this.panel9);
			this.panel3.Controls.Add(this.label6);
			this.panel3.Controls.Add(this.panel5);
			this.panel3.Controls.Add(this.dfGraph1);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel3.Location = new System.Drawing.Point(509, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(251, 673);
			this.panel3.TabIndex = 100;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.label1.Location = new System.Drawing.Point(35, 167);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 13);
			this.label1.TabIndex = 103;
			this.label1.Text = " Selected Interface ";
			// 
			// panel6
			// 
			this.panel6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel6.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.panel6.Location = new System.Drawing.Point(18, 175);
			this.panel6.Name = "panel6";
			this.panel6.Size = new System.Drawing.Size(220, 1);
			this.panel6.TabIndex = 102;
			// 
			// chart3
			// 
			chartArea1.AxisX2.IsReversed = true;
			chartArea1.AxisX2.LabelAutoFitMaxFontSize = 7;
			chartArea1.AxisX2.LabelAutoFitStyle = ((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles)((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.IncreaseFont | System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.DecreaseFont)));
			chartArea1.AxisX2.LabelStyle.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			chartArea1.AxisX2.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea1.AxisX2.MajorGrid.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea1.AxisX2.MajorTickMark.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea1.AxisX2.MaximumAutoSize = 85F;
			chartArea1.AxisY.LabelStyle.Enabled = false;
			chartArea1.AxisY.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea1.AxisY.MajorTickMark.Enabled = false;
			chartArea1.Name = "ChartArea1";
			this.chart3.ChartAreas.Add(chartArea1);
			this.chart3.Location = new System.Drawing.Point(11, 26);
			this.chart3.Name = "chart3";
			series1.ChartArea = "ChartArea1";
			series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar;
			series1.Color = System.Drawing.SystemColors.Highlight;
			series1.CustomProperties = "DrawSideBySide=True, BarLabelStyle=Left, EmptyPointValue=Zero, MaxPixelPointWidth=8";
			series1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
			series1.LabelBackColor = System.Drawing.Color.Transparent;
			series1.LabelForeColor = System.Drawing.Color.Navy;
			series1.Name = "Series1";
			series1.SmartLabelStyle.AllowOutsidePlotArea = System.Windows.Forms.DataVisualization.Charting.LabelOutsidePlotAreaStyle.Yes;
			series1.SmartLabelStyle.CalloutBackColor = System.Drawing.Color.Empty;
			series1.SmartLabelStyle.IsMarkerOverlappingAllowed = true;
			series1.SmartLabelStyle.MaxMovingDistance = 0D;
			series1.SmartLabelStyle.MovingDirection = System.Windows.Forms.DataVisualization.Charting.LabelAlignmentStyles.Top;
			series1.XAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
			series1.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.String;
			series1.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int64;
			this.chart3.Series.Add(series1);
			this.chart3.Size = new System.Drawing.Size(228, 132);
			this.chart3.TabIndex = 101;
			this.chart3.TabStop = false;
			this.chart3.Text = "chart3";
			title1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			title1.Name = "Title1";
			title1.Text = "Top 5. Ingress Total.";
			this.chart3.Titles.Add(title1);
			// 
			// chart1
			// 
			chartArea2.AxisX2.IsReversed = true;
			chartArea2.AxisX2.LabelAutoFitMaxFontSize = 7;
			chartArea2.AxisX2.LabelAutoFitStyle = ((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles)((System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.IncreaseFont | System.Windows.Forms.DataVisualization.Charting.LabelAutoFitStyles.DecreaseFont)));
			chartArea2.AxisX2.LabelStyle.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			chartArea2.AxisX2.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea2.AxisX2.MajorGrid.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea2.AxisX2.MajorTickMark.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea2.AxisX2.MaximumAutoSize = 85F;
			chartArea2.AxisY.LabelStyle.Enabled = false;
			chartArea2.AxisY.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea2.AxisY.MajorGrid.LineColor = System.Drawing.SystemColors.ControlLight;
			chartArea2.AxisY.MajorTickMark.Enabled = false;
			chartArea2.Name = "ChartArea1";
			this.chart1.ChartAreas.Add(chartArea2);
			this.chart1.Location = new System.Drawing.Point(11, 515);
			this.chart1.Name = "chart1";
			series2.ChartArea = "ChartArea1";
			series2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar;
			series2.CustomProperties = "EmptyPointValue=Zero, MaxPixelPointWidth=8";
			series2.Name = "Series1";
			series2.XAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
			series2.XValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.String;
			series2.YValueType = System.Windows.Forms.DataVisualization.Charting.ChartValueType.Int64;
			this.chart1.Series.Add(series2);
			this.chart1.Size = new System.Drawing.Size(228, 132);
			this.chart1.TabIndex = 100;
			this.chart1.TabStop = false;
			this.chart1.Text = "chart1";
			title2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			title2.Name = "Title1";
			title2.Text = "Conversations";
			this.chart1.Titles.Add(title2);
			// 
			// chart2
			// 
			this.chart2.BackColor = System.Drawing.SystemColors.Window;
			chartArea3.Name = "ChartArea1";
			this.chart2.ChartAreas.Add(chartArea3);
			legend1.AutoFitMinFontSize = 6;
			legend1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			legend1.Name = "Legend1";
			this.chart2.Legends.Add(legend1);
			this.chart2.Location = new System.Drawing.Point(11, 325);
			this.chart2.Name = "chart2";
			series3.ChartArea = "ChartArea1";
			series3.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
			series3.CustomProperties = "PieLabelStyle=Disabled";
			series3.Legend = "Legend1";
			series3.Name = "Series1";
			series3.YValuesPerPoint = 2;
			this.chart2.Series.Add(series3);
			this.chart2.Size = new System.Drawing.Size(228, 145);
			this.chart2.TabIndex = 100;
			this.chart2.TabStop = false;
			this.chart2.Text = "chart2";
			title3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			title3.Name = "Title1";
			title3.Text = "Applications";
			title3.TextOrientation = System.Windows.Forms.DataVisualization.Charting.TextOrientation.Horizontal;
			this.chart2.Titles.Add(title3);
			// 
			// panel9
			// 
			this.panel9.BackColor = System.Drawing.SystemColors.Window;
			this.panel9.Controls.Add(this.label9);
			this.panel9.Controls.Add(this.shapeContainer1);
			this.panel9.Location = new System.Drawing.Point(11, 470);
			this.panel9.Name = "panel9";
			this.panel9.Size = new System.Drawing.Size(228, 45);
			this.panel9.TabIndex = 100;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label9.Location = new System.Drawing.Point(84, 9);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(74, 13);
			this.label9.TabIndex = 100;
			this.label9.Text = "Input / Output";
			// 
			// shapeContainer1
			// 
			this.shapeContainer1.Location = new System.Drawing.Point(0, 0);
			this.shapeContainer1.Margin = new System.Windows.Forms.Padding(0);
			this.shapeContainer1.Name = "shapeContainer1";
			this.shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] {
			this.rectangleShape2,
			this.rectangleShape1,
			this.shape2,
			this.shape1});
			this.shapeContainer1.Size = new System.Drawing.Size(228, 45);
			this.shapeContainer1.TabIndex = 100;
			this.shapeContainer1.TabStop = false;
			// 
			// rectangleShape2
			// 
			this.rectangleShape2.BorderColor = System.Drawing.SystemColors.HotTrack;
			this.rectangleShape2.Enabled = false;
			this.rectangleShape2.FillColor = System.Drawing.SystemColors.HotTrack;
			this.rectangleShape2.FillStyle = Microsoft.VisualBasic.PowerPacks.FillStyle.Solid;
			this.rectangleShape2.Location = new System.Drawing.Point(211, 15);
			this.rectangleShape2.Name = "rectangleShape2";
			this.rectangleShape2.Size = new System.Drawing.Size(8, 7);
			// 
			// rectangleShape1
			// 
			this.rectangleShape1.BorderColor = System.Drawing.SystemColors.Highlight;
			this.rectangleShape1.Enabled = false;
			this.rectangleShape1.FillColor = System.Drawing.SystemColors.Highlight;
			this.rectangleShape1.FillStyle = Microsoft.VisualBasic.PowerPacks.FillStyle.Solid;
			this.rectangleShape1.Location = new System.Drawing.Point(7, 15);
			this.rectangleShape1.Name = "rectangleShape1";
			this.rectangleShape1.Size = new System.Drawing.Size(8, 7);
			// 
			// shape2
			// 
			this.shape2.BorderColor = System.Drawing.SystemColors.Highlight;
			this.shape2.Enabled = false;
			this.shape2.FillColor = System.Drawing.SystemColors.Highlight;
			this.shape2.FillStyle = Microsoft.VisualBasic.PowerPacks.FillStyle.Solid;
			this.shape2.Location = new System.Drawing.Point(7, 30);
			this.shape2.Name = "shape2";
			this.shape2.Size = new System.Drawing.Size(130, 7);
			// 
			// shape1
			// 
			this.shape1.BorderColor = System.Drawing.SystemColors.HotTrack;
			this.shape1.Enabled = false;
			this.shape1.FillColor = System.Drawing.SystemColors.HotTrack;
			this.shape1.FillStyle = Microsoft.VisualBasic.PowerPacks.FillStyle.Solid;
			this.shape1.Location = new System.Drawing.Point(7, 30);
			this.shape1.Name = "shape1";
			this.shape1.Size = new System.Drawing.Size(212, 7);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.label6.Location = new System.Drawing.Point(35, 10);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(54, 13);
			this.label6.TabIndex = 100;
			this.label6.Text = "Interfaces";
			// 
			// panel5
			// 
			this.panel5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel5.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.panel5.Location = new System.Drawing.Point(18, 18);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(220, 1);
			this.panel5.TabIndex = 100;
			// 
			// dfGraph1
			// 
			this.dfGraph1.BackColor = System.Drawing.SystemColors.Window;
			this.dfGraph1.Caption1 = "";
			this.dfGraph1.Caption2 = "";
			this.dfGraph1.Location = new System.Drawing.Point(11, 183);
			this.dfGraph1.maxX = 0D;
			this.dfGraph1.maxY = 0D;
			this.dfGraph1.minX = 0D;
			this.dfGraph1.minY = 0D;
			this.dfGraph1.Name = "dfGraph1";
			this.dfGraph1.Size = new System.Drawing.Size(228, 142);
			this.dfGraph1.TabIndex = 100;
			this.dfGraph1.TabStop = false;
			// 
			// DFNFCmonitorOpen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(760, 697);
			this.Controls.Add(this.panel2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DFNFCmonitorOpen";
			this.ToolStripVisible = true;
			this.Controls.SetChildIndex(this.panel2, 0);
			this.contextMenuStrip1.ResumeLayout(false);
			this.contextMenuStrip4.ResumeLayout(false);
			this.contextMenuStrip2.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.dfExpGrid1.BottomPanel.ResumeLayout(false);
			this.dfExpGrid1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chart3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chart1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chart2)).EndInit();
			this.panel9.ResumeLayout(false);
			this.panel9.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle2;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle3;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle4;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolStripMenuItem mi_60sec;
		private System.Windows.Forms.ToolStripMenuItem mi_180sec;
		private System.Windows.Forms.ToolStripMenuItem mi_300sec;
		private System.Windows.Forms.ToolStripMenuItem mi_600sec;
		private System.Windows.Forms.ToolStripMenuItem mbitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mbitToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem mbitToolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem gbitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mi_TimeWindow;
		private System.Windows.Forms.ToolStripMenuItem mi_Bandwidth;
		private System.Windows.Forms.ToolStripMenuItem mi_Interface;
		private GALVONOR.WP.Controls.dfContextMenu contextMenuStrip1;
		private GALVONOR.WP.Controls.dfContextMenu contextMenuStrip2;
		private System.Windows.Forms.ToolStripMenuItem mi_DetailsView;
		private System.Windows.Forms.ToolStripMenuItem tsmiShow;
		private System.Windows.Forms.ToolStripMenuItem tsmiClear;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip4;
		private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mi_Select;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel panel4;
		private GALVONOR.WP.Controls.dfExpGrid dfExpGrid1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
		private System.Windows.Forms.DataVisualization.Charting.Chart chart2;
		private System.Windows.Forms.Panel panel9;
		private System.Windows.Forms.Label label9;
		private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
		private Microsoft.VisualBasic.PowerPacks.RectangleShape rectangleShape2;
		private Microsoft.VisualBasic.PowerPacks.RectangleShape rectangleShape1;
		private Microsoft.VisualBasic.PowerPacks.RectangleShape shape2;
		private Microsoft.VisualBasic.PowerPacks.RectangleShape shape1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Panel panel5;
		private GALVONOR.WP.dfGraph dfGraph1;
		private System.Windows.Forms.ToolStripMenuItem mi_Pause;
		private System.Windows.Forms.ToolStripMenuItem mi_useAllProcessors;
		private System.Windows.Forms.ToolStripMenuItem mi_pauseDeselectedInterface;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.DataVisualization.Charting.Chart chart3;
		private System.Windows.Forms.ToolStripMenuItem mi_Tables;
		private System.Windows.Forms.ToolStripMenuItem routedToToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem applicationsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem qoSMarkingToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem conversationsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem knownNetworksToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem unknownNetworksToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem reloadDevicesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem servicesAccessedInboundToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem mi_Open;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
	}
}
