/*
 * Context menu strip that, each time it opens, raises _OnBuild once per top-level
 * ToolStripMenuItem, so subscribers can fill or adjust that item just before display.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace GALVONOR.WP.Controls
{
  public class dfContextMenu:ContextMenuStrip
  {
    public event EventHandler _OnBuild = null;

    public dfContextMenu() { InitializeComponent(); }

    public dfContextMenu(IContainer container)
    {
      container.Add(this);

      InitializeComponent();
    }

    /// <summary>
    /// The menu item is passed as the event sender; an override can build items itself and raises
    /// the event only if it calls the base method.
    /// </summary>
    public virtual void BuildMenu(ToolStripMenuItem inMenuItem)
    {
      if (_OnBuild != null) _OnBuild(inMenuItem, new EventArgs ());
    }

    private void dfContextMenu_Opening(object sender, CancelEventArgs e)
    {
      // OfType skips separators and other non-menu-item entries, and nested submenu items are not
      // visited.
      foreach (ToolStripMenuItem D in Items.OfType<ToolStripMenuItem>())
      {
        BuildMenu(D);
      }
    }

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
      this.SuspendLayout();
      // 
      // dfContextMenu
      // 
      this.Opening += new CancelEventHandler(this.dfContextMenu_Opening);
      this.ResumeLayout(false);

    }

    private System.ComponentModel.IContainer components;

  }
}
