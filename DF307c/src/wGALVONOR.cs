/*
 * Main window built in code: an item tree on the left, a splitter, a tab area filling the rest,
 * and a top menu strip. Tree events and menu clicks are routed to the dfItem kept in each node's
 * Tag and to the WPlace. Several handlers dereference WPlace and the selected item without a
 * check, so WPlace must be set before the user can act. Selecting a node rebuilds the menu from
 * the selected item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALVONOR.WP;

namespace DF307c
{
    /// <summary>
    /// Main window: the item tree, the tabs of the open forms and the menu of the selected item.
    /// </summary>
    public class wGALVONOR : Form
    {
        public TreeView tv1 = new TreeView();
        public TabControl tabControl1 = new TabControl();
        public MenuStrip menuStrip1 = new MenuStrip();
        public ToolStripMenuItem miItem = new ToolStripMenuItem("Item");
        public ToolStripMenuItem miNew = new ToolStripMenuItem("New");
        public ToolStripMenuItem miRefresh = new ToolStripMenuItem("Refresh");
        public ToolStripMenuItem miRename = new ToolStripMenuItem("Rename");
        public ToolStripMenuItem miDelete = new ToolStripMenuItem("Delete");
        public dfWPlace WPlace;

        public wGALVONOR()
        {
            Text = "Gallalin NFC";
            Size = new Size(1024, 700);
            tv1.ImageList = new ImageList();
            // Thirty-two blank 16x16 bitmaps make any item image index from 0 to 31 valid for the
            // tree.
            for (int i = 0; i < 32; i++)
                tv1.ImageList.Images.Add(new Bitmap(16, 16));
            tv1.Dock = DockStyle.Left;
            tv1.Width = 240;
            tv1.HideSelection = false;
            tv1.LabelEdit = true;
            tabControl1.Dock = DockStyle.Fill;
            menuStrip1.Items.AddRange(new ToolStripItem[] { miItem, miNew, miRefresh, miRename, miDelete });
            // WinForms docks the last-added control first. So the menu takes the top, the tree the
            // left edge, the splitter sits beside it, and the tab control fills the remaining
            // space.
            Controls.Add(tabControl1);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(tv1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;

            tv1.AfterSelect += (s, e) => BuildMainMenu(null);
            tv1.NodeMouseDoubleClick += (s, e) => { dfItem item = e.Node.Tag as dfItem; if (item != null && item.CanOpen) item.FormShow(null); };
            // A null label means the edit was abandoned. The edit is always cancelled, so the
            // node's text changes only through the item's Text.
            tv1.AfterLabelEdit += (s, e) => { if (e.Label != null) ((dfItem)e.Node.Tag).Text = e.Label; e.CancelEdit = true; };
            tv1.BeforeLabelEdit += (s, e) => e.CancelEdit = !((dfItem)e.Node.Tag).CanRename;
            miRefresh.Click += (s, e) => { WPlace.SelectedItem.OnRefresh(); BuildMainMenu(null); };
            miRename.Click += (s, e) => tv1.SelectedNode.BeginEdit();
            miDelete.Click += (s, e) => WPlace.SelectedItem.OnDelete();
            tabControl1.Resize += (s, e) => { if (WPlace != null && WPlace.SelectedForm != null) WPlace.SelectedForm.UpdateBounds(); };
            // The window closes only if CloseQuery agrees, and WPlace.Closing records whether
            // closing goes ahead.
            FormClosing += (s, e) => { e.Cancel = !WPlace.CloseQuery(); WPlace.Closing = !e.Cancel; };
        }

        /// <summary>
        /// Builds the menu of the selected item.
        /// </summary>
        public void BuildMainMenu(object inSender)
        {
            // Every entry is disabled first, so with no workplace or no selection the whole menu
            // stays off. Item and New are enabled only if the item added sub-entries to them.
            dfItem item = WPlace == null ? null : WPlace.SelectedItem;
            foreach (ToolStripMenuItem mi in new[] { miItem, miNew, miRefresh, miRename, miDelete })
                mi.Enabled = false;
            if (item == null) return;
            item.BuildMenu(miItem);
            item.BuildMenuCreateNew(miNew);
            miItem.Enabled = miItem.DropDownItems.Count > 0;
            miNew.Enabled = miNew.DropDownItems.Count > 0;
            miRefresh.Enabled = item.CanRefresh;
            miRename.Enabled = item.CanRename;
            miDelete.Enabled = item.CanDelete;
        }
    }
}
