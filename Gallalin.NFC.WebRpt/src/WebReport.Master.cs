/*
 * Shared layout that owns the reporting date range and drives two-stage loading of each content
 * page. On a session's first request it puts today's start and end dates, the range label and the
 * connection string into session state, which content pages read later. Each range change rewrites
 * SD and ED, refreshes the range display and calls UpdateContentPage. That call resets the page
 * and arms Timer1, and the tick then loads the data. Content pages must derive from dfWebForm,
 * because the master casts Page to it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;

namespace Gallalin.NFC.WebRpt
{
    public partial class WebReport : System.Web.UI.MasterPage
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Menu clicks and timer ticks then run as asynchronous postbacks.
            Scriptmanager1.RegisterAsyncPostBackControl(Menu2);
            Scriptmanager1.RegisterAsyncPostBackControl(Timer1);
            if (Session["NotFirstLoad"] == null)
            {
                Session["NotFirstLoad"] = "1";
                Session["SD"] = DateTime.Now.Date;
                Session["ED"] = DateTime.Now.Date;
                Session["DateRangeText"] = "Today";
                // The timeout is in minutes, so 525600 equals 365 days.
                Session.Timeout = 525600;
                Session["ConnectionString"] = IntHelper.GetConnectionString();
            }

            if (!IsPostBack)
            {
                UpdateDateRangePanel();
                UpdateContentPage();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["ConnectionString"] == null || (string)Session["ConnectionString"] == "")
            {
                // A single space makes the value non-empty, so the next request passes this check.
                Session["ConnectionString"] = " ";
                Response.Redirect("~/Settings.aspx", true);
            }
        }

        #region UpdateDateRangePanel
        protected void UpdateDateRangePanel()
        {
            Menu2.Items[0].Text = Session["DateRangeText"].ToString();
            // SD and ED are read back by parsing their string form.
            if (Session["DateRangeText"].ToString() == "Today")
                Label1.InnerHtml = DateTime.Parse(Session["SD"].ToString()).Date.ToLongDateString();
            else
                Label1.InnerHtml = DateTime.Parse(Session["SD"].ToString()).Date.ToLongDateString() + " - " + DateTime.Parse(Session["ED"].ToString()).Date.ToLongDateString();
        }
        #endregion

        #region UpdateContentPage
        /// <summary>
        /// The data query is deferred to the next Timer1 tick.
        /// </summary>
        protected void UpdateContentPage()
        {
            ((dfWebForm)Page).ResetUPs();
            Timer1.Enabled = true;
        }
        protected void Timer1_Tick(object sender, EventArgs e)
        {
            // Disabled first so that each arming fires only one tick.
            Timer1.Enabled = false;
            ((dfWebForm)Page).UpdateUPs();
        }

        #endregion

        #region Event Handlers
        protected void Menu2_MenuItemClick(object sender, MenuEventArgs e)
        {
            // Opens the picker only; the dates change only on OK.
            if (e.Item.Value == "Date Range")
            { ChooseDateRange(); return; }

            if (e.Item.Value == "Today")
            {
                Session["SD"] = DateTime.Now.Date;
                Session["ED"] = DateTime.Now.Date;
            }
            if (e.Item.Value == "This Week")
            {
                // Sunday-to-Saturday is shifted by FirstDayOfWeek (Sunday 0, Monday 1). On a
                // Sunday with Monday first, the start would be tomorrow, so it moves back to last
                // Monday.
                int first = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                DateTime sd = DateTime.Now.Date.Subtract(new TimeSpan((int)DateTime.Now.DayOfWeek, 0, 0, 0));
                DateTime ed = DateTime.Now.Date.Add(new TimeSpan(6 - (int)DateTime.Now.DayOfWeek, 0, 0, 0));
                sd = sd.Add(new TimeSpan(first, 0, 0, 0));
                ed = ed.Add(new TimeSpan(first, 0, 0, 0));

                if (sd > DateTime.Now.Date)
                {
                    sd = sd.Subtract(new TimeSpan(7, 0, 0, 0));
                    ed = ed.Subtract(new TimeSpan(7, 0, 0, 0));
                }
                Session["SD"] = sd;
                Session["ED"] = ed;
            }
            if (e.Item.Value == "This Month")
            {
                DateTime sd = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                DateTime ed = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
                Session["SD"] = sd;
                Session["ED"] = ed;
            }
            DateRangePicker1.Visible = false;
            // Values other than the three handled above keep the old dates but still become the
            // label.
            Session["DateRangeText"] = e.Item.Value;
            UpdateDateRangePanel();
            upTimeRange.Update();
            UpdateContentPage();
        }

        protected void Menu1_MenuItemClick(object sender, MenuEventArgs e)
        {
        }

        #region DateRangePicker event handlers

        protected void ChooseDateRange()
        {
            DateRangePicker1.Visible = true;
            Calendar1.SelectedDate = DateTime.Parse(Session["SD"].ToString());
            Calendar2.SelectedDate = DateTime.Parse(Session["ED"].ToString());
        }

        protected void Calendar1_SelectionChanged(object sender, EventArgs e)
        {
            labelDRP.Text = "Date Range: " + Calendar1.SelectedDate.Date.ToLongDateString() + " - " + Calendar2.SelectedDate.Date.ToLongDateString();
            // OK is enabled only while the start is not after the end.
            if (Calendar1.SelectedDate.Date > Calendar2.SelectedDate.Date)
            {
                btnDRPok.Enabled = false; ;
            }
            else
                btnDRPok.Enabled = true;
        }

        protected void btnDRPok_Click(object sender, EventArgs e)
        {
            DateRangePicker1.Visible = false;
            Session["SD"] = Calendar1.SelectedDate;
            Session["ED"] = Calendar2.SelectedDate;
            // Set to "Date Range" so that UpdateDateRangePanel shows both dates.
            Session["DateRangeText"] = "Date Range";
            UpdateDateRangePanel();
            upTimeRange.Update();
            UpdateContentPage();
        }
        protected void btnDRPcancel_Click(object sender, EventArgs e)
        {
            DateRangePicker1.Visible = false;
        }
        #endregion
        #endregion
    }
}
