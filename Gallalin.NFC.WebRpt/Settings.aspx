<%@ Page Language="C#" MasterPageFile="~/WebReport.Master" Inherits="Gallalin.NFC.WebRpt.Settings" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="upHeader" runat="server" UpdateMode="Conditional">
        <ContentTemplate><h2><asp:Label ID="labelHeader" runat="server" Text="Settings" /></h2></ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
    <asp:UpdatePanel ID="upSettings" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Menu ID="Menu3" runat="server" RenderingMode="Table" Orientation="Horizontal" OnMenuItemClick="Menu3_MenuItemClick">
                <Items>
                    <asp:MenuItem Text="Login" Value="Login" />
                    <asp:MenuItem Text="Database" Value="Database" />
                    <asp:MenuItem Text="Password" Value="Password" />
                    <asp:MenuItem Text="About" Value="About" />
                </Items>
            </asp:Menu>
            <asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
                <asp:View ID="View1" runat="server">
                    <asp:Panel ID="PanelLogin" runat="server">
                        Logged as: <asp:TextBox ID="txtLoggedAs" runat="server" ReadOnly="true" /><br />
                        User: <asp:TextBox ID="txtLogin" runat="server" /><br />
                        Password: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
                        <asp:Button ID="btnLogin" runat="server" Text="Log in" OnClick="btnLogin_Click" />
                        <asp:Label ID="labLoginMsg" runat="server" />
                    </asp:Panel>
                </asp:View>
                <asp:View ID="View2" runat="server">
                    <asp:Panel ID="PanelDBC" runat="server">
                        Server: <asp:TextBox ID="txtServer" runat="server" /><br />
                        <asp:CheckBox ID="cbxSSPI" runat="server" Text="Windows authentication (SSPI)" /><br />
                        User: <asp:TextBox ID="txtUser" runat="server" /><br />
                        Password: <asp:TextBox ID="txtPwd" runat="server" /><br />
                        Database: <asp:TextBox ID="txtDB" runat="server" /><br />
                        <asp:Button ID="Button1" runat="server" Text="Test and save" OnClick="Button1_Click" />
                        <asp:Button ID="Button2" runat="server" Text="Save" OnClick="Button2_Click" />
                        <asp:Label ID="LabelMsg" runat="server" />
                    </asp:Panel>
                </asp:View>
                <asp:View ID="View3" runat="server">
                    <asp:Panel ID="PanelChangePassword" runat="server">
                        New password: <asp:TextBox ID="txtNewPwd1" runat="server" TextMode="Password" /><br />
                        Repeat: <asp:TextBox ID="txtNewPwd2" runat="server" TextMode="Password" /><br />
                        <asp:Button ID="btnNewPwd" runat="server" Text="Change password" OnClick="btnNewPwd_Click" />
                        <asp:Label ID="labChangePwdMsg" runat="server" />
                    </asp:Panel>
                </asp:View>
                <asp:View ID="View4" runat="server">
                    <asp:Panel ID="PanelLicense" runat="server">
                        Product: <asp:Label ID="txtLicProduct" runat="server" /><br />
                        Version: <asp:Label ID="txtLicVersion" runat="server" /><br />
                        Type: <asp:Label ID="txtLicType" runat="server" /><br />
                        Status: <asp:Label ID="txtLicStatus" runat="server" /><br />
                        Registered to: <asp:Label ID="txtLicOwner" runat="server" /><br />
                        Expires: <asp:Label ID="txtLicExp" runat="server" /><br />
                        <asp:Button ID="btnGetTrial" runat="server" Text="Get trial licence" OnClick="btnGetTrial_Click" /><br />
                        E-mail: <asp:TextBox ID="txtLicEmail" runat="server" />
                        Activation code: <asp:TextBox ID="txtLicCode" runat="server" />
                        <asp:Button ID="btnActivate" runat="server" Text="Activate" OnClick="btnActivate_Click" /><br />
                        <asp:Label ID="txtLicResult" runat="server" />
                    </asp:Panel>
                </asp:View>
            </asp:MultiView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
