namespace Gallalin.NFC.WebRpt
{
    public partial class Application
    {
        protected global::System.Web.UI.UpdatePanel upHeader;
        protected global::System.Web.UI.WebControls.Label labelHeader;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.UpdateProgress UpdateProgress2;
        protected global::System.Web.UI.UpdatePanel upResult;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Panel panel2;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.UpdatePanel upResult2;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart2;
        protected global::System.Web.UI.WebControls.Panel panel3;
        protected global::System.Web.UI.UpdateProgress UpdateProgress3;
        protected global::System.Web.UI.UpdatePanel upResult3;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton3_1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton3_2;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton3_3;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart3;
    }
}
