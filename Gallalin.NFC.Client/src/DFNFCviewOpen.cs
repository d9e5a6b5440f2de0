using System.Collections.Generic;
using System.Linq;
using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.Client
{
    /// <summary>
    /// The Netflow Monitor limited to the records that match its view's tags ("type=value" pairs of
    /// a grid object and its parents).
    /// </summary>
    public class DFNFCviewOpen : DFNFCmonitorOpen
    {
        public virtual List<string> Tags
        {
            get { return ((DFNFCview)Item).Tags; }
        }

        /// <summary>
        /// A copy of the packet holding only the records that every tag accepts.
        /// </summary>
        public DFNFPacket Filter(DFNFPacket inPacket)
        {
            DFNFPacket vl_p = new DFNFPacket { Version = inPacket.Version, Header = inPacket.Header };
            vl_p.Records.AddRange(inPacket.Records.Where(r => Tags.All(t => DFNFCM_Interface.Matches(m_NFCclient, inPacket.Header, r, t.Substring(0, t.IndexOf('=')), t.Substring(t.IndexOf('=') + 1)))));
            return vl_p;
        }
    }
}
