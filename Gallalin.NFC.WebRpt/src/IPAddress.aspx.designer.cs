namespace Gallalin.NFC.WebRpt
{
    public partial class IPAddress
    {
        protected global::System.Web.UI.Timer Timer1;
        protected global::System.Web.UI.UpdatePanel upHeader;
        protected global::System.Web.UI.WebControls.Label labelHeader;
        protected global::System.Web.UI.WebControls.Label labelDNS;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.UpdatePanel upResult;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton2;
        protected global::System.Web.UI.WebControls.DropDownList ddTopCount;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Panel panel2;
        protected global::System.Web.UI.UpdateProgress UpdateProgress2;
        protected global::System.Web.UI.UpdatePanel upResult2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart2;
        protected global::System.Web.UI.WebControls.Panel panel4;
        protected global::System.Web.UI.UpdateProgress UpdateProgress4;
        protected global::System.Web.UI.UpdatePanel upResult4;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList2;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart4;
    }
}
