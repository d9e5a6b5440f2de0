/*
 * Code-behind for a per-interface traffic report whose three update panels are filled in a second,
 * asynchronous step. The master page first calls ResetUPs to show a loading header. Its timer then
 * calls UpdateUPs, which reads the interface from id_i and fills the results table, the
 * application chart and the daily chart. Later postbacks either drill into deeper table levels
 * through the value decoded in Page_Load, or come from chart clicks that swap the daily chart for
 * one day's bandwidth. Session flags stop a panel update from starting while the same session is
 * already running one.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.DataVisualization.Charting;
using System.Collections.Generic;
using Gallalin.NFC.Types;

namespace Gallalin.NFC.WebRpt
{
    public partial class Interface : dfWebForm
    {
        /// <summary>
        /// Starts empty and is reread from the id_i request value before each use.
        /// </summary>
        protected string m_InterfaceID = "";

        #region override
        /// <summary>
        /// First loading stage, called from the master's UpdateContentPage: shows a placeholder
        /// header until the timer tick calls UpdateUPs.
        /// </summary>
        public override void ResetUPs()
        {
            base.ResetUPs();
            this.labelHeader.Text = "Loading...";
            upHeader.Update();
        }

        public override void UpdateUPs()
        {
            base.UpdateUPs();
            
            m_InterfaceID = Request["id_i"];

            updateUP1("Apps", m_InterfaceID, null);
            updateUP2(m_InterfaceID);
            updateUP4(m_InterfaceID);
            
            // Encoded because the identifier comes straight from the request and the label renders
            // its text as HTML.
            labelHeader.Text = HttpUtility.HtmlEncode(m_InterfaceID);
            upHeader.Update();

        }

        #endregion

        #region Page event handlers
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (IsPostBack)
                {
                    // The first posted form field is decoded into sender, command and parameters.
                    // Any failure here is swallowed, so the postback continues with no refresh.
                    IntHelper.dfPostBackObject dfPostBackObject = IntHelper.DecodePostBack(Request.Form[0]);
                    if (dfPostBackObject.Sender == "upResult")
                    {
                        // No interface is passed, so drill-down context must travel in the decoded
                        // parameters.
                        updateUP1(dfPostBackObject.Command, "", dfPostBackObject.Prm);
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region UpdatePanel updates

        #region updateUP1
        /// <summary>
        /// "Apps" and "Srcs" rebuild the top-level table in Label1, while "open_dtls" builds one
        /// drill-down level from inPrms. Any other command changes no label but still refreshes the
        /// panel.
        /// </summary>
        public void updateUP1(string inCmd, string inInterface, Dictionary<string, string> inPrms)
        {
            // While a call is running for this session, another call returns at once without
            // touching labels or the panel.
            if (Session["Updating"] != null && (string)Session["Updating"] == "1") { return; };
            Session["Updating"] = "1";
            try
            {
                if (inCmd == "Apps")
                {
                    Label1.Text = IntData.Get_i_InboundByApps(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inInterface, this.ddTopCount.SelectedValue, this.chbEgress.Checked);
                    Label2.Text = "";
                    Label3.Text = "";
                    return;
                }

                if (inCmd == "Srcs")
                {
                    Label1.Text = IntData.Get_i_InboundBySrcIPs(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inInterface, this.ddTopCount.SelectedValue, this.chbEgress.Checked);
                    Label2.Text = "";
                    Label3.Text = "";
                    return;
                }

                if (inCmd == "open_dtls")
                {
                    // Direction is set to "1" if the egress box is checked and to "0" otherwise. A
                    // null inPrms fails here and is reported by the catch block.
                    if (inPrms.ContainsKey("Direction"))
                        inPrms["Direction"] = Convert.ToInt32(this.chbEgress.Checked).ToString();
                    else
                        inPrms.Add("Direction", Convert.ToInt32(this.chbEgress.Checked).ToString());

                    string strResult = IntData.GetTable(Session["ConnectionString"].ToString(), inPrms["Template"], Session["SD"].ToString(), Session["ED"].ToString(), inPrms["NextLevel"],this.ddTopCount.SelectedValue, inPrms);
                    // Level "1" goes to Label2 and clears Label3 and Label4. Level "2" goes to
                    // Label3 and clears Label4. Any other level fills Label4 only.
                    switch (inPrms["NextLevel"])
                    {
                        case "1":
                            Label2.Text = strResult;
                            Label3.Text = "";
                            Label4.Text = "";
                            break;
                        case "2":
                            Label3.Text = strResult;
                            Label4.Text = "";
                            break;
                        default:
                            Label4.Text = strResult;
                            break;
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                // The error replaces the top-level table and every detail label is emptied.
                Label1.Text = ex.Message;
                Label2.Text = "";
                Label3.Text = "";
                Label4.Text = "";
            }
            finally
            {
                Session["Updating"] = "0";
                this.upResult.Update();
            }
        }
        #endregion

        #region updateUP2
        /// <summary>
        /// In the tooltips, #VALX and #VAL become each point's X and Y values. Errors leave the
        /// chart unchanged.
        /// </summary>
        public void updateUP2(string inInterface)
        {
            if (Session["Updating2"] != null && (string)Session["Updating2"] == "1") { return; };
            Session["Updating2"] = "1";
            try
            {
                Chart2.DataSource = IntData.GetApps(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inInterface);
                Chart2.Series[0].XValueMember = "Application";
                Chart2.Series[1].XValueMember = "Application";
                Chart2.Series[0].YValueMembers = "Val_in";
                Chart2.Series[1].YValueMembers = "Val_out";
                Chart2.Series[0].ToolTip = "#VALX =#VAL MB";
                Chart2.Series[1].ToolTip = "#VALX =#VAL MB";
                Chart2.Titles["Title1"].Text = "Application traffic, MB.";
                Chart2.Titles["Title2"].Text = "Interface: " + Request["id_i"];
                Chart2.Titles["Title3"].Text = "Netflow v5 mode.";
                Chart2.DataBind();
            }
            catch (Exception)
            {
            }
            finally { Session["Updating2"] = "0"; }
            upResult2.Update();
        }
        #endregion

        #region updateUP4
        /// <summary>
        /// Binds the daily chart and hides LinkButton3, the return link that Chart4_Click shows.
        /// </summary>
        public void updateUP4(string inInterface)
        {
            if (Session["Updating4"] != null && (string)Session["Updating4"] == "1") { return; };
            Session["Updating4"] = "1";
            try
            {
                Chart4.DataSource = IntData.GetTDaily(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inInterface);
                Chart4.Series[0].XValueMember = "LogDate";
                Chart4.Series[0].XValueType = ChartValueType.Date;
                Chart4.Series[1].XValueMember = "LogDate";
                Chart4.Series[1].XValueType = ChartValueType.Date;

                Chart4.Series[0].YValueMembers = "InterfaceVal_ingIN";
                Chart4.Series[1].YValueMembers = "InterfaceVal_ingOUT";

                // Clicking a point posts its date back, and Chart4_Click receives it as
                // e.PostBackValue.
                Chart4.Series[0].PostBackValue = "#VALX";
                Chart4.Series[1].PostBackValue = "#VALX";

                Chart4.Series[0].ToolTip = "#VALX =#VAL MB";
                Chart4.Series[1].ToolTip = "#VALX =#VAL MB";
                Chart4.Titles["Title1"].Text = "Daily traffic, MB.";
                Chart4.Titles["Title2"].Text = "Interface: " + Request["id_i"];
                Chart4.Titles["Title3"].Text = "Netflow v5 mode.\nClick chart to display bandwidth info.";

                Chart4.DataBind();

                LinkButton3.Visible = false;
            }
            catch (Exception) { }
            finally { Session["Updating4"] = "0"; }
            upResult4.Update();
        }
        #endregion

        #endregion

        #region Event handlers

        #region UP1

        /// <summary>
        /// The clicked LinkButton's CommandName selects the updateUP1 branch.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (sender is LinkButton)
            {
                m_InterfaceID = Request["id_i"];
                updateUP1(((LinkButton)sender).CommandName, m_InterfaceID, null);
            }
        }

        #endregion

        #region UP4
        /// <summary>
        /// Reuses Chart4 to show per-application bandwidth for the clicked date, which is passed as
        /// both start and end. There is no session guard or try block, so query errors are not
        /// caught here.
        /// </summary>
        protected void Chart4_Click(object sender, ImageMapEventArgs e)
        {
            Chart4.DataSource = IntData.Get_i_BWbyDate(Session["ConnectionString"].ToString(), e.PostBackValue, e.PostBackValue, Request["id_i"]);

            Chart4.Series[0].XValueMember = "Application";
            Chart4.Series[0].XValueType = ChartValueType.String;
            Chart4.Series[1].XValueMember = "Application";
            Chart4.Series[1].XValueType = ChartValueType.String;

            Chart4.Series[0].YValueMembers = "BW_max";
            Chart4.Series[1].YValueMembers = "BW_avg";

            Chart4.Series[0].ToolTip = "#VALX =#VAL kbit/sec";
            Chart4.Series[0].Name = "BW max, kbit/sec";
            Chart4.Series[1].ToolTip = "#VALX =#VAL kbit/sec";
            Chart4.Series[1].Name = "BW avg, kbit/sec";
            Chart4.Series[0].ChartType = SeriesChartType.Bar;
            Chart4.Series[1].ChartType = SeriesChartType.Bar;
            Chart4.Titles["Title1"].Text = "Bandwidth, kbit/sec. " + e.PostBackValue.ToString();
            Chart4.Titles["Title2"].Text = "Interface: " + Request["id_i"];
            Chart4.Titles["Title3"].Text = "Top 8 applications by traffic volume.\n1 minute sampling. Neflow v5 mode.";
            Chart4.DataBind();

            LinkButton3.Visible = true;

        }

        /// <summary>
        /// updateUP4 restores the daily chart and hides this link again.
        /// </summary>
        protected void LinkButton3_Click(object sender, EventArgs e)
        {
            this.updateUP4(Request["id_i"]);
        }
        #endregion

        #endregion
    }
}
