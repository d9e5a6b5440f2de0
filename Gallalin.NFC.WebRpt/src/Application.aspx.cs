/*
 * Renders the per-application traffic report: an interface and device text pane, a per-interface
 * traffic chart and a daily chart. All three panes are keyed by the "id_a" request value and by
 * the session's connection string and "SD"/"ED" values. UpdateUPs fills all panes at once. Later
 * partial postbacks are decoded in Page_Load and routed to updateUP1 or updateUP3, while the
 * drop-down event drives updateUP2. Each updater guards itself with its own session flag
 * ("Updating", "Updating2", "Updating3"). While that flag reads "1", the call returns without
 * touching its panel, and the flag is reset to "0" in a finally block.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.DataVisualization.Charting;
using System.Collections.Generic;
using Gallalin.NFC.Types;
using System.Data.OleDb;
using System.Data.SqlClient;


using Gallalin.NFC.WebRpt;

namespace Gallalin.NFC.WebRpt
{
    public partial class Application : Gallalin.NFC.WebRpt.dfWebForm
    {
        /// <summary>
        /// On a first (non-postback) load nothing is done here; a postback is identified by
        /// decoding the first posted form field into a sender name, a command and a parameter
        /// dictionary.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {
                if (this.IsPostBack)
                {
                    // Получили обратный вызов. Нужно определить кто его вызвал.
                    IntHelper.dfPostBackObject pBack = IntHelper.DecodePostBack(Request.Form[0]);

                    // Requests from the result pane carry the interface in the "ifIn" parameter.
                    // "open_if" passes no parameter dictionary, so updateUP1 fills the interface
                    // IP list. "open_dsts" passes the whole dictionary, so updateUP1 fills only
                    // the destination list.
                    if (pBack.Sender == "upResult")
                    {
                        if (pBack.Command == "open_if")
                        {
                            // Request["id_a"].ToString() throws when "id_a" is absent; the catch
                            // below then shows that message in Label1.
                            updateUP1(pBack.Prm["ifIn"],Request["id_a"].ToString(),null);
                        }
                        if (pBack.Command == "open_dsts")
                        {
                            updateUP1(pBack.Prm["ifIn"], Request["id_a"].ToString(), pBack.Prm);
                        }
                    }

                    // Each of the three link buttons selects one daily view of Chart3 by number: 1
                    // traffic, 2 external IP counts, 3 internal service access counts.
                    if (pBack.Sender == "LinkButton3_1")
                    {
                        updateUP3(1);
                    }

                    if (pBack.Sender == "LinkButton3_2")
                    {
                        updateUP3(2);
                    }

                    if (pBack.Sender == "LinkButton3_3")
                    {
                        updateUP3(3);
                    }



                }
            }
            catch (Exception ex)
            {
                // Decoding or dispatch errors are shown in the result pane, which is refreshed
                // explicitly so a partial postback shows the message.
                Label1.Text = ex.Message;
                upResult.Update();
            }

        }
        public override void ResetUPs()
        {
            // Base reset runs first; the header then shows a placeholder until UpdateUPs writes
            // the application name.
            base.ResetUPs();
            labelHeader.Text = "Loading...";
            upHeader.Update();
        }
        public override void UpdateUPs()
        {
            base.UpdateUPs();

            // The empty interface argument makes updateUP1 take its device-list branch, and the
            // empty mode makes updateUP2 read the drop-down's current value.
            updateUP1("",Request["id_a"],null);
            updateUP2("");
            updateUP3(1);

            // The application id comes straight from the request, so it is HTML-encoded before
            // being put into the label.
            labelHeader.Text = HttpUtility.HtmlEncode(Request["id_a"]);
            upHeader.Update();
        
        }

        /// <summary>
        /// Picks one of three outputs from its arguments. An empty inIfIn puts the application's
        /// device list into Label1 and clears the other two labels. A non-empty inIfIn with a
        /// non-empty inApp and no parameters fills Label2 with the interface's IPs and clears
        /// Label3. With parameters, only Label3 is set. A non-empty inIfIn with an empty inApp
        /// changes nothing.
        /// </summary>
        public void updateUP1(string inIfIn, string inApp, Dictionary<string,string> inPrms)
        {
            // A missing flag counts as "not updating", so the first call in a session always
            // proceeds.
            if (Session["Updating"] != null && (string)Session["Updating"] == "1")
            {
                return;
            }
            else
            {
                Session["Updating"] = "1";
                try
                {
                    if (inIfIn != "")
                    {
                        if (inApp != "")
                        {
                            if (inPrms != null)
                            {
                                Label3.Text = IntData.GetInterfaceInIP2outIP_string(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inPrms);
                                // Returning here still runs the finally block that clears the
                                // flag, but leaves the method before upResult.Update() is reached.
                                return;
                            }
                            else
                            {
                                Label2.Text = IntData.GetInterfaceInIPs_string(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inIfIn, inApp, "");
                                Label3.Text = "";
                            }
                        }
                    }
                    else
                    {
                        Label1.Text = IntData.GetAppAllDevices_string(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), inApp);
                        Label2.Text = "";
                        Label3.Text = "";

                    }
                }
                catch (Exception ex)
                {

                    // Any data or session error replaces the device list with the message and
                    // blanks the dependent labels, so no stale IP lists remain beside it.
                    Label1.Text = ex.Message;
                    Label2.Text = "";
                    Label3.Text = "";

                }
                finally
                {
                    Session["Updating"] = "0";
                }
                this.upResult.Update();
            }
        }
        /// <summary>
        /// Binds Chart2 to the application's per-interface totals, with two series sharing
        /// InterfaceID on the X axis. The mode chooses the pair of Y columns. "v5" uses ingress in
        /// and out, "Outer" uses ingress in and egress out, and "Inner" uses egress in and ingress
        /// out. Any other value leaves the Y members as they were before binding.
        /// </summary>
        public void updateUP2(string inPrm)
        {
            if (inPrm == "")
            {
                inPrm = this.DropDownList1.SelectedValue;
            }
            if (Session["Updating2"] != null && (string)Session["Updating2"] == "1")
            {
                return;
            }
            else
            {
                Session["Updating2"] = "1";
                try
                {
                    Chart2.Titles["Title2"].Text = "Application: " + Request["id_a"];
                    Chart2.DataSource = IntData.GetAppInterfaces(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), Request["id_a"].ToString());
                    Chart2.Series[0].XValueMember = "InterfaceID";
                    Chart2.Series[1].XValueMember = "InterfaceID";
                    Chart2.Series[0].ToolTip = "#VALX =#VAL MB";
                    Chart2.Series[1].ToolTip = "#VALX =#VAL MB";
                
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
                    
                     // Binding happens only after the Y members are chosen; exceptions are
                     // swallowed below, so a failed query leaves the chart as it was while the
                     // panel is still refreshed.
                     Chart2.DataBind();
                }
                catch (Exception)
                {
                
                }
                finally
                {
                    Session["Updating2"] = "0";
                }

                this.upResult2.Update();
            }
        }
        /// <summary>
        /// Rebuilds Chart3 from scratch as one column series per distinct InterfaceID, with one
        /// point per LogDate row. View 1 plots InterfaceVal in MB. Views 2 and 3 query the same
        /// method with "ext" or "int" and plot IntVal as an IP count. An unknown view number leaves
        /// the chart unchanged but still refreshes the panel.
        /// </summary>
        public void updateUP3(int inPrm)
        {
            if (Session["Updating3"] != null && (string)Session["Updating3"] == "1")
            {
                return;
            }
            else
            {
                Session["Updating3"] = "1";
                try
                {
                    DataTable dt;
                    switch (inPrm)
                    {
                        case 1:
                            dt = IntData.GetAppInterfacesDates(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), Request["id_a"].ToString());
                            // Clearing first matters because the series names come from the new
                            // data; leftover series from another view would otherwise keep their
                            // old points.
                            Chart3.Series.Clear();
                            Chart3.Titles["Title1"].Text = "Daily traffic, MB.";
                            Chart3.Titles["Title2"].Text = "Application: " + Request["id_a"];
                            Chart3.Titles["Title3"].Text = "Daily Application traffic on an interfaces.\nNetflow v5 mode.";
                            foreach (string s in dt.AsEnumerable().Select(a => a.Field<string>("InterfaceID")).Distinct())
                            {
                                Chart3.Series.Add(s);
                            }
                            foreach (Series s in Chart3.Series)
                            {
                                s.ChartType = SeriesChartType.Column;
                                s.XValueType = ChartValueType.Date;
                                s.YValueType = ChartValueType.Int32;
                                s.Points.Clear();

                                foreach (DataRow dt_row in dt.AsEnumerable().Where(a => a.Field<string>("InterfaceID") == s.Name))
                                {
                                    DateTime dt_date = DateTime.Parse(dt_row["LogDate"].ToString());
                                    // Sunday rows are coloured GreenYellow only when the table
                                    // holds more than one distinct LogDate. For example, a range
                                    // covering only a single Sunday draws that column in the
                                    // default colour, while a week-long range highlights its
                                    // Sunday.
                                    if (dt_date.DayOfWeek == DayOfWeek.Sunday)
                                    {

                                        // This distinct-date count is recomputed over the whole
                                        // table for every Sunday row, not once per chart.
                                        if (dt.AsEnumerable().Select(a => a.Field<DateTime>("LogDate")).Distinct().Count() > 1)
                                        {
                                            // AddXY returns the new point's index, which is used
                                            // to colour that point; continue skips the plain add
                                            // below so the row is not plotted twice.
                                            s.Points[s.Points.AddXY(dt_row["LogDate"], dt_row["InterfaceVal"])].Color = System.Drawing.Color.GreenYellow;
                                            continue;
                                        }
                                    }
                                    s.Points.AddXY(dt_row["LogDate"], dt_row["InterfaceVal"]);

                                }
                                s.ToolTip = "#VALX =#VAL MB";
                            }
                            break;


                        case 2:
                            {
                                // The "4" and false arguments are passed unchanged to the query;
                                // only the final "ext"/"int" argument differs between views 2 and
                                // 3.
                                dt = IntData.Get_u_CountServicesAccessDaily(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), Request["id_a"].ToString(), "4", false, "ext");
                                Chart3.Series.Clear();
                                Chart3.Titles["Title1"].Text = "External IPs accessed by Application.";
                                Chart3.Titles["Title2"].Text = "Application: " + Request["id_a"];
                                Chart3.Titles["Title3"].Text = "Number of remote service IPs, accessed by outbound interface traffic.\nTCP UDP  traffic only.\nNetflow v5 mode.";
                                foreach (string s in dt.AsEnumerable().Select(a => a.Field<string>("InterfaceID")).Distinct())
                                {
                                    Chart3.Series.Add(s);
                                }

                                foreach (Series s in Chart3.Series)
                                {
                                    s.ChartType = SeriesChartType.Column;
                                    s.XValueType = ChartValueType.Date;
                                    s.YValueType = ChartValueType.Int32;
                                    s.Points.Clear();

                                    foreach (DataRow dt_row in dt.AsEnumerable().Where(a => a.Field<string>("InterfaceID") == s.Name))
                                    {
                                        DateTime dt_date = DateTime.Parse(dt_row["LogDate"].ToString());
                                        if (dt_date.DayOfWeek == DayOfWeek.Sunday)
                                        {

                                            if (dt.AsEnumerable().Select(a => a.Field<DateTime>("LogDate")).Distinct().Count() > 1)
                                            {
                                                s.Points[s.Points.AddXY(dt_row["LogDate"], dt_row["IntVal"])].Color = System.Drawing.Color.GreenYellow;
                                                continue;
                                            }
                                        }
                                        s.Points.AddXY(dt_row["LogDate"], dt_row["IntVal"]);

                                    }
                                    s.ToolTip = "#VALX =#VAL IPs";
                                }
                                break;
                            }

                        case 3:
                            {
                                dt = IntData.Get_u_CountServicesAccessDaily(Session["ConnectionString"].ToString(), Session["SD"].ToString(), Session["ED"].ToString(), Request["id_a"].ToString(), "4", false, "int");
                                Chart3.Series.Clear();
                                Chart3.Titles["Title1"].Text = "External IPs accessed internal services by Application.";
                                Chart3.Titles["Title2"].Text = "Application: " + Request["id_a"];
                                Chart3.Titles["Title3"].Text = "Number of remote IPs, accessed internal services by outbound interface traffic.\nTCP UDP  traffic only.\nNetflow v5 mode.";
                                foreach (string s in dt.AsEnumerable().Select(a => a.Field<string>("InterfaceID")).Distinct())
                                {
                                    Chart3.Series.Add(s);
                                }

                                foreach (Series s in Chart3.Series)
                                {
                                    s.ChartType = SeriesChartType.Column;
                                    s.XValueType = ChartValueType.Date;
                                    s.YValueType = ChartValueType.Int32;
                                    s.Points.Clear();

                                    foreach (DataRow dt_row in dt.AsEnumerable().Where(a => a.Field<string>("InterfaceID") == s.Name))
                                    {
                                        DateTime dt_date = DateTime.Parse(dt_row["LogDate"].ToString());
                                        if (dt_date.DayOfWeek == DayOfWeek.Sunday)
                                        {

                                            if (dt.AsEnumerable().Select(a => a.Field<DateTime>("LogDate")).Distinct().Count() > 1)
                                            {
                                                s.Points[s.Points.AddXY(dt_row["LogDate"], dt_row["IntVal"])].Color = System.Drawing.Color.GreenYellow;
                                                continue;
                                            }
                                        }
                                        s.Points.AddXY(dt_row["LogDate"], dt_row["IntVal"]);

                                    }
                                    s.ToolTip = "#VALX =#VAL IPs";
                                }
                                break;
                            }
                    
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    Session["Updating3"] = "0";
                }
                this.upResult3.Update();
            }
        }


        /// <summary>
        /// Reloads the device list for the current application, which also clears the interface and
        /// destination labels.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            updateUP1("", Request["id_a"], null);
        }
        /// <summary>
        /// Passes the selected mode explicitly, so updateUP2 does not need its empty-string
        /// fallback.
        /// </summary>
        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateUP2(this.DropDownList1.SelectedValue);
        }
    }
}
