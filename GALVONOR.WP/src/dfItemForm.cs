/*
 * Provides a borderless form, hosted inside another control, with a toolbar whose buttons call
 * overridable dfOn methods. On Load the caption is copied and dfOnCreate then dfOnRefresh run.
 * Refresh resizes the form to fill its host, rebuilds the run, print and preview menus, and maps
 * button states from the Can properties. Close and change state are passed to the owning dfItem
 * and its WPlace. The run menu mirrors menu items registered with AddToRunMenu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace GALVONOR.WP
{
	public partial class dfItemForm : Form
	{
		public dfItemForm()
		{
			InitializeComponent();
			// Every other Can flag starts false, so those buttons stay disabled until a subclass
			// sets them.
			CanClose = true;
		}
		
		public virtual bool ToolStripVisible{
			set{ toolStrip1.Visible = value; }
			get{ return toolStrip1.Visible; }
		}
		
		public virtual bool CanFileOpen{ get; set; }
		public virtual bool CanFileSave{ get; set; }
		public virtual bool CanFileSaveAs{ get; set; }
		public virtual string FileSaveAsFilter { get; set; }
		public virtual bool CanPrint{ get; set; }
		public virtual bool CanPreview{ get; set; }
		public virtual bool StayOnDesktop{ get; set; }
		public virtual bool CanRefresh{ get; set; }
		public virtual bool CanClose{ get; set; }
		public virtual string HelpLink{ get; set; }
		public virtual bool Changed{
			get{ return GetChanged(); }
			set{ SetChanged(value); }
		}
		
		public dfItem Item = null;
		private bool m_Changed = false;
		
		/// <summary>
		/// Needs Parent to be set; the form always fills its host's client area.
		/// </summary>
		public virtual void UpdateBounds(){
			Top = 0;
			Left = 0;
			Height = Parent.ClientSize.Height;
			Width = Parent.ClientSize.Width;
			base.UpdateBounds();
		}
		
		public virtual bool GetChanged(){return m_Changed;}
		/// <summary>
		/// Acts only when the value changes: it remaps buttons so Save follows the flag and tells
		/// WPlace, which requires Item to be set.
		/// </summary>
		public virtual void SetChanged(bool inChanged){
			if(m_Changed!=inChanged){
				m_Changed = inChanged; 
				dfOnMapButtons();
				Item.WPlace.OnFormChanged( this );
			}
		}
		
		private void dfItemForm_Load(object sender, EventArgs e){
			btnCaption.Text = Text;
			dfOnCreate();
			dfOnRefresh();
		}
		
		public virtual void dfOnCreate(){
		}
		
		/// <summary>
		/// dfOnMapButtons runs last, so CanPrint and CanPreview decide the print and preview
		/// buttons after the menu builders disable them.
		/// </summary>
		public virtual void dfOnRefresh(){
			Refresh();
			UpdateBounds();
			ReBuildRunMenu();
			ReBuildPrintMenu();
			dfOnBuidlPrintMenu();
			dfOnBuidlPreviewMenu();
			dfOnMapButtons();
		}
		
		public virtual void dfOnMapButtons(){
			btnSave.Enabled = GetChanged();
			// Help is enabled only for a non-empty HelpLink.
			btnHelp.Enabled = !((HelpLink=="")||(HelpLink==null));
			btnRefresh.Enabled = CanRefresh;
			btnPrint.Enabled = CanPrint;
			btnPreview.Enabled = CanPreview;
			btnClose.Enabled = CanClose;
		}
		
		public virtual void dfOnBuidlPrintMenu(){
			btnPrint.Enabled = false;
			btnPrint.DropDownItems.Clear();
			// A disabled placeholder entry stands in until a subclass builds the real print menu.
			btnPrint.DropDownItems.Add("Optional").Enabled = false;
		}
		
		public virtual void dfOnBuidlPreviewMenu(){
			btnPreview.Enabled = false;
			btnPreview.DropDownItems.Clear();
			btnPreview.DropDownItems.Add("Optional").Enabled = false;
		}
		
		protected virtual void OnPrintItemClick(object sender, EventArgs arg){
		}
		
		protected virtual void OnPreviewItemClick(object sender, EventArgs arg){
		}
		
		public virtual void dfOnFastPrint(){
			foreach(ToolStripMenuItem ti in btnPrint.DropDownItems){
				if(ti.Tag != null){
				}
			}
		}

		public virtual void dfOnPrint(){
			ShowPrintMenu();
		}

		public virtual void dfOnPreview(){
			ShowPreviewMenu();
		}

		public virtual void dfOnSave(){
		}
		
		public virtual void dfOnSaveAs( string inFileName ){
		}
		
		public virtual bool dfOnCloseQuery(){
			return true;
		}

		public virtual void dfOnClose(){
		}
		
		public virtual void dfOnHelp(){
			if(!((HelpLink=="")||(HelpLink==null))){
				// HelpLink must parse as an absolute URI, or the Uri constructor throws; the
				// result is opened by the shell.
				Process.Start( new Uri( HelpLink ).ToString() );
			}
		}
		private void btnClose_Click(object sender, EventArgs e){
			// Closing goes through the owning item, which runs the close query, the close and the
			// unregistration.
			Item.FormClose( this );
		}
		private void btnStayOnDesktop_Click(object sender, EventArgs e){
			// CheckOnClick flips Checked before Click fires, so this reads the new state.
			StayOnDesktop = btnStayOnDesktop.Checked;
		}
		private void btnHelp_Click(object sender, EventArgs e){
			dfOnHelp();
		}
		private void btnSave_Click(object sender, EventArgs e){
			dfOnSave();
		}
		private void btnRefresh_Click(object sender, EventArgs e){
			dfOnRefresh();
		}
		private void btnPrint_ButtonClick(object sender, EventArgs e){
		}
		private void btnPreview_ButtonClick(object sender, EventArgs e){
		}
		
		private void btnRun_ButtonClick(object sender, EventArgs e){
		}
		
		private void btnRun_DropDownOpening(object sender, EventArgs e){
			ReBuildRunMenu();
		}
		
		/// <summary>
		/// Source items for the run menu; each one's Owner must be a dfContextMenu.
		/// </summary>
		private List<ToolStripMenuItem> RunMenuItems = new List<ToolStripMenuItem>();
		
		public virtual void AddToRunMenu(ToolStripMenuItem inItem){
			RunMenuItems.Add(inItem);
		}

		/// <summary>
		/// Copies two levels of each source item, after its owner rebuilds it, so states are
		/// current; this also runs on every dropdown opening. Each copy's Tag holds its source. The
		/// button stays disabled when no items are registered.
		/// </summary>
		public virtual void ReBuildRunMenu(){
			btnRun.DropDownItems.Clear();
			btnRun.Enabled = false;
			foreach(ToolStripMenuItem miTop in RunMenuItems){
				btnRun.Enabled = true;
				((GALVONOR.WP.Controls.dfContextMenu)miTop.Owner).BuildMenu(miTop);
				ToolStripMenuItem mi = new ToolStripMenuItem(miTop.Text, miTop.Image);
				mi.Checked = miTop.Checked;
				mi.Enabled = miTop.Enabled;
				mi.Click += new System.EventHandler(this.OnRunMenuClick);
				mi.Tag = miTop;
				btnRun.DropDownItems.Add(mi);
				foreach(ToolStripMenuItem mii2 in miTop.DropDownItems){
					ToolStripMenuItem mi2 = new ToolStripMenuItem(mii2.Text, mii2.Image);
					mi2.Click += new System.EventHandler(this.OnRunMenuClick);
					mi2.Tag = mii2;
					mi2.Checked = mii2.Checked;
					mi2.Enabled = mii2.Enabled;
					mi.DropDownItems.Add(mi2);
				}
			}
		}
		public virtual void ReBuildPrintMenu(){
			btnPrint.DropDownItems.Clear();
			btnPrint.Enabled = false;
			btnPreview.DropDownItems.Clear();
			btnPreview.Enabled = false;
		}
		
		/// <summary>
		/// Forwards the click to the source item kept in Tag.
		/// </summary>
		private void OnRunMenuClick(object sender, EventArgs e){
			((ToolStripMenuItem)((ToolStripMenuItem)sender).Tag).PerformClick();
		}
		
		public void  ShowRunMenu(){
			btnRun.ShowDropDown();
		}
		
		public void  ShowPrintMenu(){
			btnPrint.ShowDropDown();
		}
		
		public void  ShowPreviewMenu(){
			btnPreview.ShowDropDown();
		}
		
		private void btnRun_ButtonClick_1(object sender, EventArgs e){
			btnRun.ShowDropDown();
		}
		
		private void btnPrint_ButtonClick_1(object sender, EventArgs e){
			// The print button's main part runs fast print; the run and preview main parts just
			// open their dropdowns.
			dfOnFastPrint();
		}
		
		private void btnPreview_ButtonClick_1(object sender, EventArgs e){
			btnPreview.ShowDropDown();
		}
	}
}
