<%@ Page Language="C#" MasterPageFile="~/WebReport.Master" Inherits="Gallalin.NFC.WebRpt.IPAddress" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="upHeader" runat="server" UpdateMode="Conditional">
        <ContentTemplate><asp:Timer ID="Timer1" runat="server" Interval="500" OnTick="Timer1_Tick" /><h2><asp:Label ID="labelHeader" runat="server" /> <asp:Label ID="labelDNS" runat="server" /></h2></ContentTemplate>
    </asp:UpdatePanel>
    <asp:Panel ID="Panel1" runat="server">
        <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="upResult"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upResult" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:LinkButton ID="LinkButton1" runat="server" Text="Sent to" CommandName="SentTo" OnClick="Button1_Click" />
            <asp:LinkButton ID="LinkButton2" runat="server" Text="Received from" CommandName="RcvdFrom" OnClick="Button1_Click" />
            Top: <asp:DropDownList ID="ddTopCount" runat="server"><asp:ListItem>10</asp:ListItem><asp:ListItem>20</asp:ListItem><asp:ListItem>50</asp:ListItem><asp:ListItem>100</asp:ListItem></asp:DropDownList><br />
            <asp:Label ID="Label1" runat="server" /><asp:Label ID="Label2" runat="server" /><asp:Label ID="Label3" runat="server" /><asp:Label ID="Label4" runat="server" />
        </ContentTemplate></asp:UpdatePanel>
    </asp:Panel>
    <asp:Panel ID="panel2" runat="server">
        <asp:UpdateProgress ID="UpdateProgress2" runat="server" AssociatedUpdatePanelID="upResult2"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upResult2" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" DataValueField="DeviceID" DataTextField="DeviceID" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" /><br />
            <asp:Chart ID="Chart2" runat="server" Width="600" Height="300">
                <Series><asp:Series Name="In" /><asp:Series Name="Out" /></Series>
                <Titles><asp:Title Name="Title1" /><asp:Title Name="Title2" /><asp:Title Name="Title3" /></Titles>
            </asp:Chart>
        </ContentTemplate></asp:UpdatePanel>
    </asp:Panel>
    <asp:Panel ID="panel4" runat="server">
        <asp:UpdateProgress ID="UpdateProgress4" runat="server" AssociatedUpdatePanelID="upResult4"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
        <asp:UpdatePanel ID="upResult4" runat="server" UpdateMode="Conditional"><ContentTemplate>
            <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" DataValueField="DeviceID" DataTextField="DeviceID" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" /><br />
            <asp:Chart ID="Chart4" runat="server" Width="600" Height="300">
                <Series><asp:Series Name="In" /><asp:Series Name="Out" /></Series>
                <Titles><asp:Title Name="Title1" /><asp:Title Name="Title2" /><asp:Title Name="Title3" /></Titles>
            </asp:Chart>
        </ContentTemplate></asp:UpdatePanel>
    </asp:Panel>
</asp:Content>
