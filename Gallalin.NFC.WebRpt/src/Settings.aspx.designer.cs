namespace Gallalin.NFC.WebRpt
{
    public partial class Settings
    {
        protected global::System.Web.UI.UpdatePanel upHeader;
        protected global::System.Web.UI.WebControls.Label labelHeader;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.UpdatePanel upSettings;
        protected global::System.Web.UI.WebControls.Menu Menu3;
        protected global::System.Web.UI.WebControls.MultiView MultiView1;
        protected global::System.Web.UI.WebControls.View View1;
        protected global::System.Web.UI.WebControls.Panel PanelLogin;
        protected global::System.Web.UI.WebControls.TextBox txtLoggedAs;
        protected global::System.Web.UI.WebControls.TextBox txtLogin;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.Button btnLogin;
        protected global::System.Web.UI.WebControls.Label labLoginMsg;
        protected global::System.Web.UI.WebControls.View View2;
        protected global::System.Web.UI.WebControls.Panel PanelDBC;
        protected global::System.Web.UI.WebControls.TextBox txtServer;
        protected global::System.Web.UI.WebControls.CheckBox cbxSSPI;
        protected global::System.Web.UI.WebControls.TextBox txtUser;
        protected global::System.Web.UI.WebControls.TextBox txtPwd;
        protected global::System.Web.UI.WebControls.TextBox txtDB;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.WebControls.Label LabelMsg;
        protected global::System.Web.UI.WebControls.View View3;
        protected global::System.Web.UI.WebControls.Panel PanelChangePassword;
        protected global::System.Web.UI.WebControls.TextBox txtNewPwd1;
        protected global::System.Web.UI.WebControls.TextBox txtNewPwd2;
        protected global::System.Web.UI.WebControls.Button btnNewPwd;
        protected global::System.Web.UI.WebControls.Label labChangePwdMsg;
        protected global::System.Web.UI.WebControls.View View4;
        protected global::System.Web.UI.WebControls.Panel PanelLicense;
        protected global::System.Web.UI.WebControls.Label txtLicProduct;
        protected global::System.Web.UI.WebControls.Label txtLicVersion;
        protected global::System.Web.UI.WebControls.Label txtLicType;
        protected global::System.Web.UI.WebControls.Label txtLicStatus;
        protected global::System.Web.UI.WebControls.Label txtLicOwner;
        protected global::System.Web.UI.WebControls.Label txtLicExp;
        protected global::System.Web.UI.WebControls.Button btnGetTrial;
        protected global::System.Web.UI.WebControls.TextBox txtLicEmail;
        protected global::System.Web.UI.WebControls.Button btnActivate;
        protected global::System.Web.UI.WebControls.TextBox txtLicCode;
        protected global::System.Web.UI.WebControls.Label txtLicResult;
    }
}
