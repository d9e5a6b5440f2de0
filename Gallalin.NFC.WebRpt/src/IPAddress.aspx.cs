/*
 * Builds a report page for the single IP address given in the "ip" request value. UpdateUPs fills
 * the header, the sent-to list in Label1 and two device-filtered charts, one of application
 * traffic and one of daily traffic. Later postbacks come in three ways: a decoded upResult
 * postback in Page_Load, link-button clicks and drop-down changes, and each of them re-runs one of
 * the updateUP methods. Every query takes the session's ConnectionString, SD and ED values, and
 * the session flags "Updating", "Updating2" and "Updating4" stop an update from starting while one
 * is already running. Timer1 resolves the host name once.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.Web.UI.DataVisualization.Charting;

namespace Gallalin.NFC.WebRpt
{
    public partial class IPAddress : dfWebForm
    {
        /// <summary>
        /// State object for a DNS lookup; GetHostEntryCallback casts IAsyncResult.AsyncState to
        /// this type, so any begin call it completes must pass an instance.
        /// </summary>
        public class ResolveState
        {
            public string ip, hostName;
            public ResolveState(string inIP){ip = inIP;}
        }

        /// <summary>
        /// Refreshes only upHeader, so the result panels keep their old content until UpdateUPs
        /// runs.
        /// </summary>
        public override void ResetUPs()
        {
            base.ResetUPs();
            labelHeader.Text = "Loading...";
            upHeader.Update();
        }

        /// <summary>
        /// Passing "" to updateUP2 and updateUP4 makes them reload their device drop-downs and
        /// chart whichever device is then selected.
        /// </summary>
        public override void UpdateUPs()
        {
            base.UpdateUPs();
            updateHeader();
            updateUP1("SentTo", Request["ip"], null);
            updateUP2("");
            updateUP4("");
        }

        /// <summary>
        /// Only postbacks whose decoded sender is upResult are handled here; drop-down, link-button
        /// and timer postbacks reach their own event handlers.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (IsPostBack)
                {
                    IntHelper.dfPostBackObject PostBack;
                    // Request.Form[0] must hold the encoded postback object; a decode failure is
                    // swallowed by the empty catch and the request just falls through.
                    PostBack = IntHelper.DecodePostBack(Request.Form[0]);
                    if (PostBack.Sender == "upResult")
                    {
                        // The address is passed empty because the open_dtls branch reads its
                        // filters only from PostBack.Prm.
                        updateUP1(PostBack.Command, "", PostBack.Prm);
                        return;
                    }
                }
            }
            catch (Exception)
            { }
            finally
            { }
        }

        public void updateHeader()
        {
            // The query-string value is HTML-encoded before it is shown in the label.
            labelHeader.Text = HttpUtility.HtmlEncode(Request["ip"]);
            upHeader.Update();
        }

        /// <summary>
        /// Labels form a drill-down chain: Label1 holds the top list, Label2 level 1, Label3 level
        /// 2 and Label4 deeper levels; a command that matches no branch changes no label but still
        /// refreshes upResult.
        /// </summary>
        public void updateUP1(string inCmd, string inIPAddress, Dictionary<string, string> inPrms)
        {
            // The flag lives in session state, so it is shared with every page of the same session
            // that uses the "Updating" key, WebForm1 included.
            if (Session["Updating"] != null && (string)Session["Updating"] == "1")
                return;

            Session["Updating"] = "1";

            try
            {
                if (inCmd == "SentTo")
                {
                    Label1.Text = IntData.Get_ip_SentTo(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inIPAddress);
                    Label2.Text = "";
                    Label3.Text = "";
                    // Returning inside try still runs the finally block, which clears the flag and
                    // refreshes the panel.
                    return;
                }
                if (inCmd == "RcvdFrom")
                {
                    Label1.Text = IntData.Get_ip_RcvdFrom(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inIPAddress);
                    Label2.Text = "";
                    Label3.Text = "";
                    return;
                }
                if (inCmd == "open_dtls")
                {
                    string res;
                    // inPrms must contain "Template" and "NextLevel"; when it is null, as from
                    // UpdateUPs or Button1_Click, this branch throws and the catch shows the
                    // message in Label1.
                    res = IntData.GetTable(Session["ConnectionString"].ToString(), inPrms["Template"], Session["SD"].ToString(), Session["ED"].ToString(), inPrms["NextLevel"],
                        ddTopCount.SelectedValue, inPrms);
                    // Shallower levels clear the deeper labels: NextLevel "1" fills Label2 and
                    // empties Label3 and Label4, "2" fills Label3 and empties Label4, and any
                    // other value such as "3" fills only Label4.
                    switch (inPrms["NextLevel"])
                    {
                        case "1":
                            Label2.Text = res;
                            Label3.Text = "";
                            Label4.Text = "";
                            break;
                        case "2":
                            Label3.Text = res;
                            Label4.Text = "";
                            break;
                        default:
                            Label4.Text = res;
                            break;
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // The error message takes the place of the top list, and every drill-down level is
                // cleared.
                Label1.Text = ex.Message;
                Label2.Text = "";
                Label3.Text = "";
                Label4.Text = "";
            }
            finally
            {
                // The flag is reset on every path, including early returns and exceptions, so a
                // failed query cannot block later updates.
                Session["Updating"] = "0";
                this.upResult.Update();
            }
        }

        public void updateUP2(string inDeviceID)
        {
            // The device list is re-bound before the re-entry check, so even a call that is then
            // skipped reloads the drop-down.
            if (inDeviceID == "")
            {
                DropDownList1.DataSource = IntData.Get_ip_Apps_DeviceList(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), Request["ip"]);
                DropDownList1.DataBind();
                inDeviceID = DropDownList1.SelectedValue;
            }

            if (Session["Updating2"] != null && (string)Session["Updating2"] == "1")
                return;

            Session["Updating2"] = "1";
            try
            {
                Chart2.DataSource = IntData.Get_ip_Apps(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inDeviceID,  Request["ip"]);
                // Both series plot the same Application column, with series 0 taking inbound
                // values and series 1 outbound ones; the chart markup must define two series and
                // the titles Title1 to Title3, or the error is swallowed and the chart stays as it
                // was.
                Chart2.Series[0].XValueMember = "Application";
                Chart2.Series[1].XValueMember = "Application";

                Chart2.Series[0].YValueMembers = "Val_in";
                Chart2.Series[1].YValueMembers = "Val_out";
                // #VALX and #VAL are chart keywords that are replaced with each point's X and Y
                // values.
                Chart2.Series[0].ToolTip = "#VALX =#VAL MB";
                Chart2.Series[1].ToolTip = "#VALX =#VAL MB";
                Chart2.Titles["Title1"].Text = "Application traffic, MB.";
                Chart2.Titles["Title2"].Text = "IP Address: " + Request["ip"];
                Chart2.Titles["Title3"].Text = "Netflow v9 mode. Outer traffic selected.";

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

        public void updateUP4(string inDeviceID)
        {
            // Works like updateUP2, but uses DropDownList2 and the daily-traffic query.
            if (inDeviceID == "")
            {
                DropDownList2.DataSource = IntData.Get_ip_Apps_DeviceList(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), Request["ip"]);
                DropDownList2.DataBind();
                inDeviceID = DropDownList2.SelectedValue;
            }

            if (Session["Updating4"] != null && (string)Session["Updating4"] == "1")
                return;

            Session["Updating4"] = "1";
            try
            {
                Chart4.DataSource = IntData.Get_ip_TDaily(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inDeviceID, Request["ip"]);
                Chart4.Series[0].XValueMember = "LogDate";
                // The X values are typed as dates so that LogDate plots on a date axis.
                Chart4.Series[0].XValueType = ChartValueType.Date;
                Chart4.Series[1].XValueMember = "LogDate";
                Chart4.Series[1].XValueType = ChartValueType.Date;

                Chart4.Series[0].YValueMembers = "InterfaceVal_ingIN";
                Chart4.Series[1].YValueMembers = "InterfaceVal_ingOUT";
                Chart4.Series[0].ToolTip = "#VALX =#VAL MB";
                Chart4.Series[1].ToolTip = "#VALX =#VAL MB";
                Chart4.Titles["Title1"].Text = "Daily traffic, MB.";
                Chart4.Titles["Title2"].Text = "IP Address: " + Request["ip"];
                Chart4.Titles["Title3"].Text = "Netflow v9 mode. Outer traffic selected.";

                Chart4.DataBind();
            }
            catch (Exception)
            { }
            finally
            {
                Session["Updating4"] = "0";
            }
            this.upResult4.Update();
        }

        /// <summary>
        /// Shared handler for the link buttons: the CommandName picks the SentTo or RcvdFrom branch
        /// of updateUP1. Senders that are not LinkButtons are ignored.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            if (sender is LinkButton)
            {
                updateUP1(((LinkButton)sender).CommandName, Request["ip"], null);
            }
        }

        /// <summary>
        /// Finishes an asynchronous DNS lookup; if it fails, the exception message is shown in
        /// place of the host name.
        /// </summary>
        public void GetHostEntryCallback(IAsyncResult ar)
        {
            ResolveState resState = (ResolveState)ar.AsyncState;
            try
            {
                IPHostEntry hostEntry = Dns.EndGetHostEntry(ar);
                labelDNS.Text = hostEntry.HostName;
                upHeader.Update();
            }
            catch (Exception e) { labelDNS.Text = e.Message; upHeader.Update(); }
        }

        protected void Timer1_Tick(object sender, EventArgs e)
        {
            // The timer disables itself first, so the lookup runs only once per page.
            Timer1.Enabled = false;
            labelHeader.Text = HttpUtility.HtmlEncode(Request["ip"]);
            try
            {
                // Only addresses for which IP2Int returns a positive value are looked up, and all
                // others show "N/A"; the lookup is synchronous, so this tick waits for DNS.
                if (JALNERO.Network.Netflow.Int.dfSubnetParser.IP2Int(Request["ip"]) > 0)
                    labelDNS.Text = Dns.GetHostEntry(Request["ip"]).HostName;
                else
                    labelDNS.Text = "N/A";
            }
            catch (Exception ex) { labelDNS.Text = "DNS Error"; labelDNS.ToolTip = ex.Message;}
            upHeader.Update();
        }

        /// <summary>
        /// Passing the selected value skips the device-list rebind in updateUP2, so the user's
        /// choice is kept.
        /// </summary>
        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateUP2(DropDownList1.SelectedValue);
            return;
        }
        protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateUP4(DropDownList2.SelectedValue);
            return;
        }
    }
}
