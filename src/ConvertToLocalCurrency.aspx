<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConvertToLocalCurrency.aspx.cs" Inherits="management_ConvertToLocalCurrency" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dxwgv" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Convert To Local Currency</title>
    <script type="text/javascript" src="js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr>
                <td>From</td>
                <td><dxe:ASPxDateEdit ID="DtFrom" runat="server" EditFormatString="dd-MM-yyyy" /></td>
                <td>To</td>
                <td><dxe:ASPxDateEdit ID="DtTo" runat="server" EditFormatString="dd-MM-yyyy" /></td>
            </tr>
            <tr>
                <td colspan="4">
                    <asp:RadioButtonList ID="ForGenOrDel" runat="server" RepeatDirection="Horizontal">
                        <asp:ListItem Value="G" Selected="True">Generate</asp:ListItem>
                        <asp:ListItem Value="D">Delete</asp:ListItem>
                    </asp:RadioButtonList>
                </td>
            </tr>
            <tr>
                <td colspan="4">
                    <input type="button" value="Show" onclick="GvDateDtl.PerformCallback('Show~G')" />
                    <input type="button" value="Without Check" onclick="GvDateDtl.PerformCallback('Show~A')" />
                    <input type="button" value="Convert Anyway" onclick="GvDateDtl.PerformCallback('Convert~G')" />
                    <asp:Button ID="CancelBtn" runat="server" Text="Cancel" OnClick="CancelBtn_Click" />
                </td>
            </tr>
        </table>
        <div id="divDates" style="display: none">
            <p>These dates have no FX rate:</p>
            <dxwgv:ASPxGridView ID="GvDateDtl" runat="server" OnCustomCallback="GvDateDtl_CustomCallback">
                <Columns>
                    <dxwgv:GridViewDataTextColumn FieldName="Date" Caption="Date" />
                    <dxwgv:GridViewDataTextColumn FieldName="Day" Caption="Day" />
                </Columns>
            </dxwgv:ASPxGridView>
        </div>
        <script type="text/javascript">
            if (GvDateDtl.cpDivShowHide == 'T') document.getElementById('divDates').style.display = '';
            var convertStatus = GvDateDtl.cpShowUpdateDeleteStatus;
            if (convertStatus == 'U') alert('Converted To Local Currency Successfully.');
            else if (convertStatus == 'D') alert('Conversion Deleted Successfully.');
            else if (convertStatus == 'E') alert('Error: Nothing Converted.');
        </script>
    </form>
</body>
</html>
