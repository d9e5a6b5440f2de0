/*
 * Tree item labelled "Netflow Monitor" whose default action opens a DFNFCmonitorOpen form, the
 * type whose m_TableList the device interfaces use to build their tables.
 */
using System.Windows.Forms;
using GALVONOR.WP;

namespace Gallalin.NFC.Client
{
    public class DFNFCmonitor : dfItem
    {
        public DFNFCmonitor()
            : base()
        {
            this.Text = "Netflow Monitor";
            this.ImageIndex = 21;
            this.ImageIndexSelected = 21;
            this.ItemType = dfItemType.itItem;
            this.CanOpen = true;
            this.DefaultAction = dfItemDefaultAction.DefActOpen;
            this.ItemFormTypes.Add(new dfNamedClass("Netflow Monitor", "Gallalin.NFC.Client.DFNFCmonitorOpen", "Gallalin.NFC.Client"));
        }
    }
}
