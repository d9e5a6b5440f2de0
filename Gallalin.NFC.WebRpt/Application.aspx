<%@ Page Language="C#" MasterPageFile="~/WebReport.Master" Inherits="Gallalin.NFC.WebRpt.Application" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="upHeader" runat="server" UpdateMode="Conditional">
        <ContentTemplate><h2><asp:Label ID="labelHeader" runat="server" /></h2></ContentTemplate>
    </asp:UpdatePanel>
    <asp:Panel ID="Panel1" runat="server">
        <asp:UpdateProgress ID="UpdateProgress2" runat="server" AssociatedUpdatePanelID="upResult"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upResult" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:LinkButton ID="LinkButton1" runat="server" Text="Refresh" OnClick="Button1_Click" /><br />
            <asp:Label ID="Label1" runat="server" /><asp:Label ID="Label2" runat="server" /><asp:Label ID="Label3" runat="server" />
        </ContentTemplate></asp:UpdatePanel>
    </asp:Panel>
    <asp:Panel ID="panel2" runat="server">
        <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="upResult2"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upResult2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged"><asp:ListItem>v5</asp:ListItem><asp:ListItem>Outer</asp:ListItem><asp:ListItem>Inner</asp:ListItem></asp:DropDownList><br />
            <asp:Chart ID="Chart2" runat="server" Width="600" Height="300">
                <Series><asp:Series Name="In" /><asp:Series Name="Out" /></Series>
                <Titles><asp:Title Name="Title1" /><asp:Title Name="Title2" /><asp:Title Name="Title3" /></Titles>
            </asp:Chart>
        </ContentTemplate></asp:UpdatePanel>
    </asp:Panel>
    <asp:Panel ID="panel3" runat="server">
        <asp:UpdateProgress ID="UpdateProgress3" runat="server" AssociatedUpdatePanelID="upResult3"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upResult3" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:LinkButton ID="LinkButton3_1" runat="server" Text="Daily traffic" />
            <asp:LinkButton ID="LinkButton3_2" runat="server" Text="External services" />
            <asp:LinkButton ID="LinkButton3_3" runat="server" Text="Internal services" /><br />
            <asp:Chart ID="Chart3" runat="server" Width="600" Height="300">
                <Series><asp:Series Name="In" /><asp:Series Name="Out" /></Series>
                <Titles><asp:Title Name="Title1" /><asp:Title Name="Title2" /><asp:Title Name="Title3" /></Titles>
            </asp:Chart>
        </ContentTemplate></asp:UpdatePanel>
    </asp:Panel>
</asp:Content>
