<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="management_Tradesiframe.aspx.cs" Inherits="management_Tradesiframe" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Trade Import</title>
    <script type="text/javascript" src="js/common.js"></script>
    <script type="text/javascript">
        function hide() {
            document.getElementById('trTerminal').style.display = 'none';
            document.getElementById('tr_CustCheck').style.display = 'none';
        }
        function show() { document.getElementById('trTerminal').style.display = ''; }
        function showtr_Cust() { document.getElementById('tr_CustCheck').style.display = ''; }
        function OnLinkButtonClick() { document.getElementById('divStatus').scrollIntoView(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Panel ID="Panelmain" runat="server">
                    <table>
                        <tr>
                            <td><asp:Label ID="Label1" runat="server" Text="File Type" /></td>
                            <td>
                                <asp:DropDownList ID="ddlFileList" runat="server">
                                    <asp:ListItem Value="1">BSE CDX Trades (CSV)</asp:ListItem>
                                    <asp:ListItem Value="2">BoltPlus</asp:ListItem>
                                    <asp:ListItem Value="3">Combined RTS</asp:ListItem>
                                    <asp:ListItem Value="4">Flash</asp:ListItem>
                                    <asp:ListItem Value="5">Odin</asp:ListItem>
                                    <asp:ListItem Value="6">Flash Admin</asp:ListItem>
                                    <asp:ListItem Value="7">NOW</asp:ListItem>
                                    <asp:ListItem Value="8">Greek</asp:ListItem>
                                    <asp:ListItem Value="9">Influx</asp:ListItem>
                                    <asp:ListItem Value="10">Odin TXT</asp:ListItem>
                                    <asp:ListItem Value="11">ATIN</asp:ListItem>
                                    <asp:ListItem Value="12">uTrade</asp:ListItem>
                                </asp:DropDownList>
                            </td>
                        </tr>
                        <tr>
                            <td>Trade File</td>
                            <td><asp:FileUpload ID="OFDSelectFile" runat="server" /> <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td>
                        </tr>
                        <tr>
                            <td colspan="2"><asp:Label ID="lblMessage" runat="server" /> <asp:Label ID="importstatus" runat="server" ForeColor="Red" /></td>
                        </tr>
                        <tr id="trYesNo" runat="server">
                            <td colspan="2">
                                <asp:Label ID="lblYesNo" runat="server" />
                                <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                                <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" />
                            </td>
                        </tr>
                        <tr>
                            <td colspan="2"><div id="divStatus" runat="server"></div></td>
                        </tr>
                        <tr>
                            <td colspan="2"><div id="divCust" runat="server"></div></td>
                        </tr>
                        <tr id="tr_CustCheck" runat="server">
                            <td colspan="2">
                                <asp:DropDownList ID="ddlClient" runat="server"><asp:ListItem Value="C">Client</asp:ListItem></asp:DropDownList>
                                <asp:TextBox ID="txtClient" runat="server" autocomplete="off" onkeyup="CallAjax(this,'GenericAjaxList',event,'Client')" />
                                <asp:TextBox ID="txtClient_hidden" runat="server" style="display: none" />
                                <asp:Button ID="btnCust" runat="server" Text="Assign Client" OnClick="btnCust_Click" />
                                <asp:Button ID="btnRemove" runat="server" Text="Remove" OnClick="btnRemove_Click" />
                            </td>
                        </tr>
                        <tr id="trTerminal">
                            <td colspan="2">
                                <div id="divterminalID" runat="server"></div>
                                <asp:Button ID="btnTerminalYes" runat="server" Text="Yes" OnClick="btnTerminalYes_Click" />
                                <asp:Button ID="btnTerminalNo" runat="server" Text="No" OnClick="btnTerminalNo_Click" />
                            </td>
                        </tr>
                    </table>
                    <asp:HiddenField ID="hdfname" runat="server" />
                    <asp:HiddenField ID="hdnDate" runat="server" />
                    <asp:HiddenField ID="hdnTerminalID" runat="server" />
                </asp:Panel>
            </ContentTemplate>
            <Triggers>
                <asp:PostBackTrigger ControlID="BtnSave" />
            </Triggers>
        </asp:UpdatePanel>
    </form>
</body>
</html>
