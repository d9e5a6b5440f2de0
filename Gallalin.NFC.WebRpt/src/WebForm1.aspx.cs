/*
 * Renders an overview dashboard for the session's date range, made of three panels. The upResult
 * panel drills down from a device list to device details, an interface summary and an
 * interface-application breakdown. Chart2 shows traffic per interface, with the direction mode
 * taken from DropDownList1. Chart3 shows daily per-interface figures for one of three metrics that
 * the LinkButton3 buttons choose. Page_Load decodes each postback and sends it to the matching
 * updateUP method, and session flags keep any one update from starting twice at once.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.DataVisualization.Charting;
using System.Data;
using Gallalin.NFC.Types;
using System.Drawing;

namespace Gallalin.NFC.WebRpt
{
    public partial class WebForm1 : dfWebForm
    {
        protected string m_QuickInfoInterface = "";
        protected string m_QuickInfoApp = "";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                NFCWorkerCfg NWCfg;
                NWCfg = IntHelper.GetConfig();
                // The configuration is checked on every request, postback or not; a time-limited
                // config expires on its BestBefore date itself, since the check uses <=.
                if (NWCfg == null || (NWCfg.TimeLimited && NWCfg.BestBefore <= System.DateTime.Now.Date))
                {
                    this.Response.Redirect("Settings.aspx");
                    return;
                }
                IntHelper.dfPostBackObject PostBack;
                if (IsPostBack)
                {
                    // The decoded Sender names the control that posted; a sender that matches no
                    // case is ignored.
                    PostBack = IntHelper.DecodePostBack(Request.Form[0]);
                    switch (PostBack.Sender)
                    {
                        case "upResult":
                            // open_dev shows the device's details and skips updateUP1, so the
                            // device list in Label1 stays in place.
                            if (PostBack.Command == "open_dev")
                            {
                                updateUP0(PostBack.Prm["devID"]);
                                break;
                            }

                            // open_if fills the interface summary and open_app the per-application
                            // view, and both need "ifIn" in Prm; any other upResult command
                            // reloads the device list.
                            if (PostBack.Command == "open_if")
                                updateUP1(PostBack.Prm["ifIn"], "");
                            else if (PostBack.Command == "open_app")
                                updateUP1(PostBack.Prm["ifIn"], PostBack.Prm["App"]);
                            else
                                updateUP1("", "");

                            break;
                        // The Chart3 link buttons are handled here through their decoded postback
                        // sender, and each maps to one metric number.
                        case "LinkButton3_1":
                            updateUP3(1);
                            break;
                        case "LinkButton3_2":
                            updateUP3(2);
                            break;
                        case "LinkButton3_3":
                            updateUP3(3);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Label1.Text = ex.Message;
                upResult.Update();
            }
            finally
            { }
        }

        public override void ResetUPs()
        {
            base.ResetUPs();
            labelHeader.Text = "Loading...";
            upHeader.Update();
        }

        /// <summary>
        /// Rebuilds every panel in the default state: the full device list, Chart2 in the
        /// drop-down's current mode and Chart3 with metric 1, then clears the header's "Loading..."
        /// text.
        /// </summary>
        public override void UpdateUPs()
        {
            base.UpdateUPs();
            updateUP1("", "");
            updateUP2("");
            updateUP3(1);
            labelHeader.Text = "";
            upHeader.Update();
        }

        /// <summary>
        /// Has no re-entry flag and no catch; an exception goes up to Page_Load's catch, which
        /// shows it in Label1.
        /// </summary>
        public void updateUP0(string inDevID)
        {
            Label2.Text = "";
            Label3.Text = "";
            Label0.Text = IntData.GetDeviceSNMPinfo(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inDevID);
            this.upResult.Update();
            return;
        }


        /// <summary>
        /// The inputs choose the drill depth: an empty interface fills Label1 with the device list
        /// and clears the rest, an interface without an app fills Label2 and clears Label3, and an
        /// interface with an app fills only Label3. Label0 is cleared on each call that passes the
        /// guard.
        /// </summary>
        public void updateUP1(string inInterface, string inApp)
        {

            // The session key "Updating" is the same one IPAddress uses, so the two pages block
            // each other within a session.
            if (Session["Updating"] != null && (string)Session["Updating"] == "1")
                return;

            Session["Updating"] = "1";

            Label0.Text = "";
            try
            {
                if (inInterface != "")
                {
                    if (inApp != "")
                        Label3.Text = IntData.GetBriefInterfaceAC_string(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inInterface, inApp);
                    else
                    {
                        Label2.Text = IntData.GetBriefInterfaceA_string(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inInterface);
                        Label3.Text = "";
                    }
                }
                else
                {
                    Label1.Text = IntData.GetDeviceList_string(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString());
                    Label2.Text = "";
                    Label3.Text = "";
                }
            }
            catch (Exception e)
            {
                Label1.Text = e.Message;
                Label2.Text = "";
                Label3.Text = "";
            }
            finally
            {
                Session["Updating"] = "0";
            }
            this.upResult.Update();
        }

        public void updateUP2(string inPrm)
        {
            // An empty value falls back to the drop-down's current mode.
            if (inPrm == "")
                inPrm = DropDownList1.SelectedValue;

            if (Session["Updating2"] != null && (string)Session["Updating2"] == "1")
                return;

            Session["Updating2"] = "1";
            try
            {
                Chart2.DataSource = IntData.GetInterfaces(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString());
                Chart2.Series[0].XValueMember = "InterfaceID";
                Chart2.Series[1].XValueMember = "InterfaceID";
                Chart2.Series[0].ToolTip = "#VALX =#VAL MB";
                Chart2.Series[1].ToolTip = "#VALX =#VAL MB";

                // The mode picks the Y columns: for example, "Outer" plots InterfaceVal_ingIN as
                // inbound and InterfaceVal_egrOUT as outbound. Any other value leaves the Y
                // members as they were set before.
                if (inPrm == "v5")
                {
                    Chart2.Series[0].YValueMembers = "InterfaceVal_ingIN";
                    Chart2.Series[1].YValueMembers = "InterfaceVal_ingOUT";
                }
                if (inPrm == "Outer")
                {
                    Chart2.Series[0].YValueMembers = "InterfaceVal_ingIN";
                    Chart2.Series[1].YValueMembers = "InterfaceVal_egrOUT";
                }
                if (inPrm == "Inner")
                {
                    Chart2.Series[0].YValueMembers = "InterfaceVal_egrIN";
                    Chart2.Series[1].YValueMembers = "InterfaceVal_ingOUT";
                }

                Chart2.DataBind();
            }
            catch (Exception)
            { }
            finally
            {
                Session["Updating2"] = "0";
            }
            // The panel is refreshed even after a swallowed error, because the catch returns
            // control here.
            this.upResult2.Update();
        }

       
        /// <summary>
        /// Builds one column series for each distinct InterfaceID. The metric is daily traffic (1),
        /// external services (2) or internal services (3); any other number changes nothing except
        /// refreshing the panel. Errors are swallowed, which can leave the chart partly built.
        /// </summary>
        public void updateUP3(int inPrm)
        {

            if (Session["Updating3"] != null && (string)Session["Updating3"] == "1")
                return;

            Session["Updating3"] = "1";

            try
            {
                DataTable dtDaily;
                switch (inPrm)
                {
                    case 1:
                        dtDaily = IntData.GetInterfacesDates(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString());
                        // Series are named after interface IDs, so the old metric's series are
                        // removed before the new set is added.
                        Chart3.Series.Clear();
                        Chart3.Titles["Title1"].Text = "Daily interface traffic, MB";
                        Chart3.Titles["Title2"].Text = "";
                        Chart3.Titles["Title3"].Text = "\nNetflow v5 mode.";
                        // Distinct matters because adding two series with the same name would
                        // throw.
                        foreach (string series in dtDaily.AsEnumerable().Select(a => a.Field<string>("InterfaceID")).Distinct())
                        {
                            Chart3.Series.Add(series);
                        }

                        foreach (System.Web.UI.DataVisualization.Charting.Series s in Chart3.Series)
                        {
                            s.ChartType = SeriesChartType.Column;
                            s.XValueType = ChartValueType.Date;
                            s.YValueType = ChartValueType.Int32;
                            s.Points.Clear();

                            // Each series takes only the rows whose InterfaceID equals its name.
                            foreach (DataRow dr in dtDaily.AsEnumerable().Where(a => a.Field<string>("InterfaceID") == s.Name))
                            {
                                // The parsed date is used only to find the weekday; the point's X
                                // value is the raw LogDate field.
                                DateTime dt = DateTime.Parse(dr["LogDate"].ToString());
                                // Sundays are highlighted only when the data has more than one
                                // distinct date. For example, a seven-day range colours its Sunday
                                // point GreenYellow, while a Sunday-only range stays uncoloured.
                                // LogDate must be typed DateTime for Field<DateTime>. AddXY
                                // returns the new point's index, which is used to colour that
                                // point.
                                if (dt.DayOfWeek == DayOfWeek.Sunday && dtDaily.AsEnumerable().Select(a => a.Field<DateTime>("LogDate")).Distinct().Count() > 1)
                                    s.Points[s.Points.AddXY(dr["LogDate"], dr["InterfaceVal"])].Color = Color.GreenYellow;
                                else
                                    s.Points.AddXY(dr["LogDate"], dr["InterfaceVal"]);
                            }
                            s.ToolTip = "#VAL";
                        }
                        break;
                    case 2:
                        // Cases 2 and 3 use the same query and differ only in the last argument,
                        // "ext" versus "int", and in the titles.
                        dtDaily = IntData.Get_u_CountServicesAccessDaily(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), "", "4", false, "ext");
                        Chart3.Series.Clear();
                        Chart3.Titles["Title1"].Text = "External services count.";
                        Chart3.Titles["Title2"].Text = "";
                        Chart3.Titles["Title3"].Text = "Number of remote service network objects, accessed by outbound interface traffic.\nTCP UDP  traffic only.\nNetflow v5 mode.";
                        foreach (string series in dtDaily.AsEnumerable().Select(a => a.Field<string>("InterfaceID")).Distinct())
                        {
                            Chart3.Series.Add(series);
                        }

                        foreach (System.Web.UI.DataVisualization.Charting.Series s in Chart3.Series)
                        {
                            s.ChartType = SeriesChartType.Column;
                            s.XValueType = ChartValueType.Date;
                            s.YValueType = ChartValueType.Int32;
                            s.Points.Clear();

                            foreach (DataRow dr in dtDaily.AsEnumerable().Where(a => a.Field<string>("InterfaceID") == s.Name))
                            {
                                DateTime dt = DateTime.Parse(dr["LogDate"].ToString());
                                if (dt.DayOfWeek == DayOfWeek.Sunday && dtDaily.AsEnumerable().Select(a => a.Field<DateTime>("LogDate")).Distinct().Count() > 1)
                                    s.Points[s.Points.AddXY(dr["LogDate"], dr["IntVal"])].Color = Color.GreenYellow;
                                else
                                    s.Points.AddXY(dr["LogDate"], dr["IntVal"]);
                            }
                            // The tooltip shows each point's date and count.
                            s.ToolTip = "#VALX =#VAL IPs";
                        }

                        break;
                    case 3:
                        dtDaily = IntData.Get_u_CountServicesAccessDaily(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), "", "4", false, "int");
                        Chart3.Series.Clear();
                        Chart3.Titles["Title1"].Text = "External network objects count accessed internal services.";
                        Chart3.Titles["Title2"].Text = "";
                        Chart3.Titles["Title3"].Text = "Number of remote network objects, accessed internal services by outbound interface traffic.\nTCP UDP  traffic only.\nNetflow v5 mode.";
                        foreach (string series in dtDaily.AsEnumerable().Select(a => a.Field<string>("InterfaceID")).Distinct())
                        {
                            Chart3.Series.Add(series);
                        }

                        foreach (System.Web.UI.DataVisualization.Charting.Series s in Chart3.Series)
                        {
                            s.ChartType = SeriesChartType.Column;
                            s.XValueType = ChartValueType.Date;
                            s.YValueType = ChartValueType.Int32;
                            s.Points.Clear();

                            foreach (DataRow dr in dtDaily.AsEnumerable().Where(a => a.Field<string>("InterfaceID") == s.Name))
                            {
                                DateTime dt = DateTime.Parse(dr["LogDate"].ToString());
                                if (dt.DayOfWeek == DayOfWeek.Sunday && dtDaily.AsEnumerable().Select(a => a.Field<DateTime>("LogDate")).Distinct().Count() > 1)
                                    s.Points[s.Points.AddXY(dr["LogDate"], dr["IntVal"])].Color = Color.GreenYellow;
                                else
                                    s.Points.AddXY(dr["LogDate"], dr["IntVal"]);
                            }
                            s.ToolTip = "#VALX =#VAL IPs";
                        }
                        break;
                }
            }
            catch (Exception)
            { }
            finally
            {
                // The flag is cleared in finally, so a failed build does not block the next
                // request.
                Session["Updating3"] = "0";
            }
            this.upResult3.Update();
        }

        /// <summary>
        /// Goes back to the top of the drill-down, showing the full device list and clearing the
        /// details.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            updateUP1("", "");
        }

        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Passes the newly chosen mode explicitly, so Chart2 is rebuilt with the new Y
            // columns.
            updateUP2(DropDownList1.SelectedValue);
            return;
        }
    }
}
