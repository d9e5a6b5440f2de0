/*
 * Hosts each item form as a page in the main window's tab control and reads the current item and
 * form from that window's tree view and tab control. Invoke calls run on the main window's thread
 * unless the workplace is closing. A per-name tally of enabled create-new types rises as items
 * initialise and falls as they are deleted. A printers item rebuilds one child per installed
 * printer on refresh, and choosing Select on a child sets the print dialog's printer, which the
 * children's icons then mark.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Printing;
using GALVONOR.WP;

namespace DF307c
{
    class DF307WP : dfWPlace
    {
        // Standard Messages
        public DF307WP.ItemCreateNewEntries m_ItemCreateNewEntries = new DF307WP.ItemCreateNewEntries();

        public DF307WP(dfItem inParent):base()
        {
            Text = "Desktop";
            ImageIndex = 1;
            ImageIndexSelected = 1;

            ItemFormTypes.Add(new dfNamedClass("Start Page", "DF307c.DF307WPw", "DF307c"));
            ItemFormTypes[0].Enabled = false;
        }

        public override dfItem SelectedItem
        {
            get
            {
                try
                {
                    // Any failure, such as no selected node or a tag that is not a dfItem, makes
                    // the property return null instead of throwing.
                    return (dfItem)((wGALVONOR)MainForm).tv1.SelectedNode.Tag;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        // *********************  Selected Form  **************************************
        public override dfItemForm SelectedForm
        {
            get
            {
                // A form matches when its parent tab page is the selected tab; with no match the
                // result is null.
                foreach (dfItemForm f in Forms)
                {
                    if (((wGALVONOR)MainForm).tabControl1.SelectedTab == f.Parent)
                    {
                        return f;
                    }
                }
                return null;
            }
        }
        //**********************  Form Events **********************************

        public override void FormAdd(dfItemForm inForm)
        {
            base.FormAdd(inForm);
            // A Windows Forms form must stop being top-level before it can be placed inside a
            // TabPage, which the later Parent assignment does.
            inForm.TopLevel = false;

            if (inForm.Item == this)
            {
                ((wGALVONOR)MainForm).tabControl1.TabPages.Add("Start Page");
            }
            else
            {
                ((wGALVONOR)MainForm).tabControl1.TabPages.Add(inForm.Item.TextDsp);
            }
            // The page just added is the last one, so the form is parented to it.
            inForm.Parent = ((wGALVONOR)MainForm).tabControl1.TabPages[((wGALVONOR)MainForm).tabControl1.TabPages.Count - 1];
            inForm.Show();
            inForm.UpdateBounds();

            Forms.Add(inForm);
            FormShow(inForm);
        }

        public override void FormShow(dfItemForm inForm)
        {
            // Forms not yet registered in Forms are ignored; otherwise the tab holding the form is
            // selected and the form repainted.
            if (Forms.IndexOf(inForm) >= 0)
            {
                ((wGALVONOR)MainForm).tabControl1.SelectedIndex = ((wGALVONOR)MainForm).tabControl1.TabPages.IndexOf((TabPage)inForm.Parent); 
                inForm.Refresh();
            }
        }

        public override void FormRemove(dfItemForm inForm)
        {
            if (Forms.IndexOf(inForm) >= 0)
            {
                // The page before the removed one is selected first; removing the first page gives
                // an index of -1.
                TabPage tabpage = (TabPage)inForm.Parent;
                ((wGALVONOR)MainForm).tabControl1.SelectedIndex = ((wGALVONOR)MainForm).tabControl1.TabPages.IndexOf(tabpage) - 1;
                ((wGALVONOR)MainForm).tabControl1.TabPages.Remove((TabPage)inForm.Parent);
                inForm.Parent = null;
                Forms.Remove(inForm);
            }
            base.FormRemove(inForm);
        }

        public override object Invoke(Delegate method, object[] args)
        {
            if (Closing)
            {
                return null;
            }
            else
            {
                return ((wGALVONOR)MainForm).Invoke(method, args);
            }
        }

        public override void OnItemItit(dfItem inItem)
        {
            base.OnItemItit(inItem);
            // Count All New Item Create Lists
            foreach (dfNamedClass nclass in inItem.ItemCreateNewTypes)
            {
                if (nclass.Enabled)
                {
                    // Counts are stored as strings. A missing key reads as null, and
                    // Convert.ToInt32 of null is 0, so the first enabled type named "Folder" is
                    // stored as "1", the next as "2".
                    m_ItemCreateNewEntries[nclass.TextDsp] = Convert.ToString(Convert.ToInt32(m_ItemCreateNewEntries[nclass.TextDsp]) +1);
                }
            }
        }

        public override void OnItemDeleted(dfItem inItem)
        {
            base.OnItemDeleted(inItem);
            // Count All New Item Create Lists
            foreach (dfNamedClass nclass in inItem.ItemCreateNewTypes)
            {
                if (nclass.Enabled)
                {
                    // Lowers the same tally that item initialisation raises, for each enabled
                    // create-new type.
                    m_ItemCreateNewEntries[nclass.TextDsp] = Convert.ToString(Convert.ToInt32(m_ItemCreateNewEntries[nclass.TextDsp])-1);
                }
            }
       }

        public override void OnFormCreated(dfItemForm inForm)
        {
            base.OnFormCreated(inForm);
        }

        public override void OnFormShow(dfItemForm inForm)
        {
            base.OnFormShow(inForm);
        }

        public override void FormRefresh(dfItemForm inForm)
        {
            base.FormRefresh(inForm);
        }

        public override void LoadStartPageFromBytes(byte[] inBytes)
        {
            try
            {
                string path = System.AppDomain.CurrentDomain.BaseDirectory;
                string localpath = "file://" + path.Replace(@"\","/");
                ((DF307WPw)Forms[0]).webBrowser1.Navigate(localpath + "GallalinNFC.mht");
            }
            catch (Exception e)
            {
            }
        }

        public override void OnFormChanged(dfItemForm inForm)
        {
            // The main menu is rebuilt with a null argument after every form change.
            base.OnFormChanged(inForm);
            ((wGALVONOR)MainForm).BuildMainMenu(null);
        }
        
        /// <summary>
        /// Maps a create-new type's display text to its count, kept as a string.
        /// </summary>
        public class ItemCreateNewEntries : System.Collections.Specialized.NameValueCollection
        {

        }
    }//end of DF307WP

    public class DF307wpPrinters : dfItem
    {
        public DF307wpPrinters()
        {
            m_text = "Printers";
            ImageIndex = 18;
            ImageIndexSelected = 18;

            CanRefresh = true;
        }

        public override bool OnRefresh()
        {
            base.OnRefresh();
            // Existing children are cleared first, so repeated refreshes do not duplicate
            // printers.
            CleanUpChildren();
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                DF307wpPrinter printer = new DF307wpPrinter();
                // Each installed printer gets a new tree node under this item's node.
                printer.Init(this, TNode.Nodes.Add(printerName));
                printer.Text = printerName;
            }
            return true;
        }
    }

    public class DF307wpPrinter : dfItem
    {
        public override void BuildMenu(ToolStripMenuItem menuItem)
        {
            base.BuildMenu(menuItem);
            menuItem.DropDownItems.Add("Select", null, Select);
            menuItem.Enabled = true;
        }

        public virtual void Select(object sender, EventArgs e)
        {
            WPlace.WPPrintDialog.PrinterSettings.PrinterName = m_text;
            // Refreshing the parent rebuilds all printer children after the selection changes.
            Parent.OnRefresh();
        }

        public override void UpdateView()
        {
            base.UpdateView();
            // Image 20 marks the printer whose name equals the print dialog's printer name; every
            // other printer gets 19.
            if (m_text == WPlace.WPPrintDialog.PrinterSettings.PrinterName)
            {
                ImageIndex = ImageIndexSelected = 20;
            }
            else
            {
                ImageIndex = ImageIndexSelected = 19;
            }
        }
    }
}//end of namespace
