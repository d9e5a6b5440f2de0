using System.Collections.Generic;

namespace Gallalin.NFC.Client
{
    /// <summary>
    /// The Netflow Monitor limited to the device its DFNFCdevice item stands for.
    /// </summary>
    public class DFNFCdeviceOpen : DFNFCviewOpen
    {
        public override List<string> Tags
        {
            get { return new List<string> { "device=" + Item.id }; }
        }
    }
}
