<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FXCMRatePopup.aspx.cs" Inherits="management_FXCMRatePopup" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>FX Margin Rate</title>
    <script type="text/javascript" src="js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <table>
            <tr>
                <td>From Currency</td>
                <td><asp:TextBox ID="txtFromCurrency" runat="server" autocomplete="off" />
                    <asp:TextBox ID="txtFromCurrency_hidden" runat="server" style="display: none" /></td>
            </tr>
            <tr>
                <td>To Currency</td>
                <td><asp:TextBox ID="txtToCurrency" runat="server" autocomplete="off" />
                    <asp:TextBox ID="txtToCurrency_hidden" runat="server" style="display: none" /></td>
            </tr>
            <tr>
                <td>Rate Date</td>
                <td><dxe:ASPxDateEdit ID="DtAddRateDate" runat="server" EditFormatString="dd-MM-yyyy" /></td>
            </tr>
            <tr>
                <td>FX Margin Rate</td>
                <td><asp:TextBox ID="txtFXRate" runat="server" /></td>
            </tr>
            <tr>
                <td colspan="2">
                    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
