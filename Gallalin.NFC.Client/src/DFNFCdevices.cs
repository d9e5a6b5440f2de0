/*
 * Tree item labelled "Devices", with separate normal and selected images and no open action.
 */
using System.Windows.Forms;
using GALVONOR.WP;

namespace Gallalin.NFC.Client
{
    public class DFNFCdevices : dfItem
    {
        public DFNFCdevices()
            : base()
        {
            this.Text = "Devices";
            this.ImageIndex = 3;
            this.ImageIndexSelected = 4;
            this.ItemType = dfItemType.itItem;
        }
    }
}
