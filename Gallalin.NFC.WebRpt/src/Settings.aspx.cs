/*
 * Serves the settings page: login, database connection, password change and license management,
 * shown as views of a MultiView chosen from a menu. Login stores the user name in
 * Session["LoggedUser"], and every saving action first checks that this value is non-empty. The
 * database view builds an OLE DB connection string from the form. It saves that string through
 * IntHelper and copies it into Session["ConnectionString"], where the report pages read it. The
 * license handlers refresh the license labels and then MapButtons, so the controls enabled always
 * follow the license state just loaded.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Gallalin.NFC.Types;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;

using Gallalin.NFC.WebRpt;

namespace Gallalin.NFC.WebRpt
{
    public partial class Settings : dfWebForm
    {
        /// <summary>
        /// Copies the current license fields from IntHelper's configuration into the labels. The
        /// expiry label is filled only for time-limited licenses and is blanked otherwise, so an
        /// old date does not survive a change of license type.
        /// </summary>
        protected void UpdateLicData()
        {
            NFCWorkerCfg cfg = IntHelper.GetConfig();
            txtLicProduct.Text = cfg.ConfigName;
            txtLicVersion.Text = cfg.TypedProductVersion;
            txtLicType.Text = cfg.ProdType.ToString();
            txtLicStatus.Text = cfg.ProdStatus.ToString();
            txtLicOwner.Text = cfg.RegisteredTo;
            if (cfg.TimeLimited == true)
            {
                txtLicExp.Text = cfg.BestBefore.ToShortDateString();
            }
            else
            {
                txtLicExp.Text = "";
            }
        }
        /// <summary>
        /// Disables all license inputs first, then enables by state. Unregistered with Empty status
        /// allows only requesting a trial. Unregistered with NewerRun, or Trial with Empty, allows
        /// entering an e-mail and code for activation. Every other type and status pair leaves
        /// everything disabled.
        /// </summary>
        protected void MapButtons()
        {
            NFCWorkerCfg cfg = IntHelper.GetConfig();

            btnGetTrial.Enabled = false;
            btnActivate.Enabled = false;
            txtLicEmail.Enabled = false;
            txtLicCode.Enabled = false;

            if (cfg.ProdType == NFCWorkerCfgType.Unregistered && cfg.ProdStatus == NFCWorkerCfgStatus.Empty)
            {
                btnGetTrial.Enabled = true;
            }
            if (cfg.ProdType == NFCWorkerCfgType.Unregistered && cfg.ProdStatus == NFCWorkerCfgStatus.NewerRun)
            {
                btnActivate.Enabled = true;
                txtLicEmail.Enabled = true;
                txtLicCode.Enabled = true;
            }
            if (cfg.ProdType == NFCWorkerCfgType.Trial && cfg.ProdStatus == NFCWorkerCfgStatus.Empty)
            {
                btnActivate.Enabled = true;
                txtLicEmail.Enabled = true;
                txtLicCode.Enabled = true;
            }

        }


        /// <summary>
        /// Fields are filled only on the first load, so values typed before a postback are not
        /// overwritten.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // update license data
                    UpdateLicData();
                    MapButtons();
                 
                    // update login/pass data
                    if (Session["LoggedUser"] != null && Session["LoggedUser"].ToString() != "")
                    {
                        txtLoggedAs.Text = Session["LoggedUser"].ToString();
                    }
                    
                    // update database data (for a logged user only)
                    if (Session["LoggedUser"] != null && Session["LoggedUser"].ToString() != "")
                    {
                        // The saved string is parsed with a DbConnectionStringBuilder, whose keys
                        // are case-insensitive, so "Data source" matches the "Data Source" key
                        // written by GetNewString.
                        System.Data.Common.DbConnectionStringBuilder csb = new System.Data.Common.DbConnectionStringBuilder();
                        csb.ConnectionString = IntHelper.GetConnectionString();
                        txtServer.Text = csb["Data source"].ToString();
                        txtDB.Text = csb["Initial Catalog"].ToString();
                        // With integrated security, the user and password boxes stay empty;
                        // otherwise a missing "User ID" or "Password" key throws, and the empty
                        // catch below leaves the remaining fields blank.
                        if(csb.ContainsKey("Integrated Security") && csb["Integrated Security"].ToString() == "SSPI")
                        {
                            cbxSSPI.Checked = true;
                        }
                        else
                        {
                            txtUser.Text = csb["User ID"].ToString();
                            txtPwd.Text = csb["Password"].ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Tests the new connection string before saving it: if Open throws, the message is shown
        /// and nothing is saved or placed in the session.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            try
            {


                if (Session["LoggedUser"] == null || Session["LoggedUser"].ToString() == "")
                {
                    throw new Exception("You are not logged on. Changes not saved.");
                }

                string csString = GetNewString();

                OleDbConnection cn = new OleDbConnection();
                cn.ConnectionString = csString;
                cn.Open();
                cn.Close();
                LabelMsg.Text = "Connection succsessful.";

                // The success text set just above is replaced by whatever SaveConnectionString
                // returns.
                LabelMsg.Text = IntHelper.SaveConnectionString(csString);
                // Updating the session lets the report pages use the new database in this session
                // without a new login.
                Session["ConnectionString"] = csString;
            }
            catch (Exception ex)
            {
                LabelMsg.Text = ex.Message;
            }


          
        }

        /// <summary>
        /// Builds a SQLOLEDB connection string from the form. The SSPI checkbox chooses integrated
        /// security with a trusted connection; otherwise the typed user ID and password are used.
        /// Both branches set the same catalog and "persist security info" values.
        /// </summary>
        protected string GetNewString()
        {
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
            csb["Provider"] = "SQLOLEDB";
            csb["Data Source"] = txtServer.Text;
            if(cbxSSPI.Checked)
            {
                csb["Integrated Security"] = "SSPI";
                csb["Initial Catalog"] = txtDB.Text;
                csb["persist security info"] = "False";
                csb["Trusted_Connection"] = "Yes";
            }
            else
            {
                csb["User ID"] = txtUser.Text;
                csb["Password"] = txtPwd.Text;
                csb["Initial Catalog"] = txtDB.Text;
                csb["persist security info"] = "False";
            }
            return csb.ConnectionString;
        }

        /// <summary>
        /// Saves the connection string the same way as Button1_Click but without opening a test
        /// connection first.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            try
            {
                if (Session["LoggedUser"] == null || Session["LoggedUser"].ToString() == "")
                {
                    throw new Exception("You are not logged on. Changes not saved.");
                }

                string csString = GetNewString();
                LabelMsg.Text = IntHelper.SaveConnectionString(csString);
                Session["ConnectionString"] = csString;
            }
            catch (Exception ex)
            {
                LabelMsg.Text = ex.Message;
            }     
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // Login succeeds when the string IntHelper returns for the typed login equals the
                // typed password. A failure stores an empty user, which every guard on this page
                // treats as not logged on.
                if (IntHelper.GetUserString(this.txtLogin.Text) == this.txtPassword.Text)
                {
                    Session["LoggedUser"] = this.txtLogin.Text;
                    this.txtLoggedAs.Text = Session["LoggedUser"].ToString();
                    this.labLoginMsg.Text = "&nbsp;";
                }
                else
                {
                    Session["LoggedUser"] = "";
                    this.txtLoggedAs.Text = "";
                    this.labLoginMsg.Text = "Wrong password.";
                }
            }
            catch (Exception)
            {
            }
            upSettings.Update();
        }


        protected void btnNewPwd_Click(object sender, EventArgs e)
        {
            // The old message is cleared first so a stale success text does not remain beside a
            // new error.
            this.labChangePwdMsg.Text = "&nbsp;";
            try
            {
                if (Session["LoggedUser"] == null || Session["LoggedUser"].ToString() == "")
                {
                    throw new Exception("You are not logged on. Password not changed.");
                }
                if (this.txtNewPwd1.Text != this.txtNewPwd2.Text)
                {
                    throw new Exception("Given strings are not identical. Password not changed.");
                }
                labChangePwdMsg.Text = IntHelper.SaveUserString(Session["LoggedUser"].ToString(), this.txtNewPwd1.Text);
            }
            catch (Exception ex)
            {
                labChangePwdMsg.Text = ex.Message;
            }
            upSettings.Update();
        }

        /// <summary>
        /// Requests a trial license for the "NFCWR 1.0" product. Labels and buttons are reloaded on
        /// both success and failure, so the page reflects whatever license state IntHelper now
        /// reports. On an exception, only the message is set.
        /// </summary>
        protected void btnGetTrial_Click(object sender, EventArgs e)
        {
            try
            {
                if (Session["LoggedUser"] == null || Session["LoggedUser"].ToString() == "")
                {
                    throw new Exception("You are not logged on. License not updated.");
                }



                NFCGetLicenseResult result = IntHelper.GetTrialLic("NFCWR 1.0");
                
                if (result.Success == true)
                {
                    this.txtLicResult.Text = "License received.";
                    this.UpdateLicData();
                    this.MapButtons();
                    this.upSettings.Update();
                }
                else
                {
                    this.txtLicResult.Text = result.Message;
                    this.UpdateLicData();
                    this.MapButtons();
                    this.upSettings.Update();
                }
            }
            catch (Exception ex)
            {
                this.txtLicResult.Text = ex.Message;
            }
        }

        protected void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {

                if (Session["LoggedUser"] == null || Session["LoggedUser"].ToString() == "")
                {
                    throw new Exception("You are not logged on. License not updated.");
                }
                // The activate button is disabled before the request; MapButtons later resets it
                // according to the new license state, including after an exception.
                this.btnActivate.Enabled = false;
                this.upSettings.Update();
                this.txtLicResult.Text = "";
                NFCGetLicenseResult result = IntHelper.GetComLic("NFCWR 1.0",txtLicEmail.Text,txtLicCode.Text);

                if (result.Success == true)
                {
                    this.txtLicResult.Text = "License received.";
                    this.UpdateLicData();
                    this.MapButtons();
                    this.upSettings.Update();
                }
                else
                {
                    this.txtLicResult.Text = result.Message;
                    this.UpdateLicData();
                    this.MapButtons();
                    this.upSettings.Update();
                }
            }
            catch (Exception ex)
            {
                this.txtLicResult.Text = ex.Message;
                this.UpdateLicData();
                this.MapButtons();
                this.upSettings.Update();
            }
        }

        /// <summary>
        /// Maps menu item values to MultiView indexes; any unrecognised value falls back to the
        /// login view at index 0.
        /// </summary>
        protected void Menu3_MenuItemClick(object sender, MenuEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "Login":
                    this.MultiView1.ActiveViewIndex = 0;
                    break;
                case "Database":
                    this.MultiView1.ActiveViewIndex = 1;
                    break;
                case "Password":
                    this.MultiView1.ActiveViewIndex = 2;
                    break;
                case "About":
                    this.MultiView1.ActiveViewIndex = 3;
                    break;
                default:
                    this.MultiView1.ActiveViewIndex = 0;
                    break;
            }
        }
    }
}
