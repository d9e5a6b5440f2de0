using System.Collections.Generic;
using GALVONOR.WP;
using System.Windows.Forms;

namespace Gallalin.NFC.Client
{
    public class DFNFCview : dfItem
    {
        /// <summary>
        /// The "type=value" pairs of the grid object it shows, from the object up to the grid root.
        /// </summary>
        public List<string> Tags = new List<string>();

        public DFNFCview()
        {
            this.Text = "Filtered View";
            // The same index is used when selected, so the icon stays the same on selection.
            this.ImageIndex = 30;
            this.ImageIndexSelected = 30;
            this.ItemType = dfItemType.itItem;
            this.CanOpen = true;
            this.DefaultAction = dfItemDefaultAction.DefActEdit;
            // The form is named by type and namespace strings, so renaming DFNFCviewOpen breaks
            // this link without a compile error.
            this.ItemFormTypes.Add(new dfNamedClass("Filtered View", "Gallalin.NFC.Client.DFNFCviewOpen", "Gallalin.NFC.Client"));
        }

    }
}
