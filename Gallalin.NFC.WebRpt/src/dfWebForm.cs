/*
 * Base page that gives report forms two no-op hooks, ResetUPs and UpdateUPs, for resetting and
 * refilling panels.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using JALNERO.Network.Netflow.Int;

namespace Gallalin.NFC.WebRpt
{
    public class dfWebForm : System.Web.UI.Page
    {
        public virtual void ResetUPs() { }
        public virtual void UpdateUPs() { }
    }
}
