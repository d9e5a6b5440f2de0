/*
 * Builds the main window and its item tree. A DF307WP item is linked to the window and made the
 * root node. A printers item and the DFNFCclient item are then added under the root and refreshed.
 * Finally the root form and start page are shown, and the window is returned to run.
 */
using System;
using System.Windows.Forms;
using GALVONOR.WP;
using Gallalin.NFC.Client;

namespace DF307c
{
    public static class Program
    {
        /// <summary>
        /// The desktop: main window, the Desktop root with Printers and the NFC client, the start page.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(Start());
        }

        public static wGALVONOR Start()
        {
            wGALVONOR w = new wGALVONOR();
            DF307WP wp = new DF307WP(null);
            wp.WPlace = wp;
            wp.MainForm = w;
            wp.WPPrintDialog = new PrintDialog();
            w.WPlace = wp;
            wp.Init(null, w.tv1.Nodes.Add(""));
            wp.UpdateView();

            DF307wpPrinters printers = new DF307wpPrinters();
            // Children are attached to wp.TNode, so they can only be added after wp.Init has
            // created the root node.
            printers.Init(wp, wp.TNode.Nodes.Add(""));
            printers.UpdateView();
            printers.OnRefresh();

            DFNFCclient client = new DFNFCclient();
            client.Init(wp, wp.TNode.Nodes.Add(""));
            client.UpdateView();
            client.OnRefresh();
            wp.TNode.ExpandAll();

            wp.FormShow((dfNamedClass)null);
            wp.LoadStartPageFromBytes(null);
            return w;
        }
    }
}
