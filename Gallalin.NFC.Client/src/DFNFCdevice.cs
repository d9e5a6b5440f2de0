/*
 * Tree item for a single device that opens a "Device Monitor" form of type DFNFCdeviceOpen by
 * default, with image 31 in both states.
 */
using System.Windows.Forms;
using GALVONOR.WP;

namespace Gallalin.NFC.Client
{
    public class DFNFCdevice : dfItem
    {
        public DFNFCdevice()
            : base()
        {
            this.ImageIndex = 31;
            this.ImageIndexSelected = 31;
            this.ItemType = dfItemType.itItem;
            this.CanOpen = true;
            this.DefaultAction = dfItemDefaultAction.DefActOpen;
            this.ItemFormTypes.Add(new dfNamedClass("Device Monitor", "Gallalin.NFC.Client.DFNFCdeviceOpen", "Gallalin.NFC.Client"));
        }
    }
}
