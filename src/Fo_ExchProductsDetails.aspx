<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Fo_ExchProductsDetails.aspx.cs" Inherits="management_Fo_ExchProductsDetails" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dxwgv" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxCallbackPanel" TagPrefix="dxcp" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Contract Series</title>
    <script type="text/javascript" src="js/common.js"></script>
    <script type="text/javascript">
        // The series being edited, kept across the page's postbacks.
        function EditSeries(id) { sessionStorage.setItem('editSeries', id); ASPxCallbackPanel1.PerformCallback('Edit~' + id); }
        function DeleteSeries(id) { if (confirm('Delete this series?')) grdExchDetails.PerformCallback('Delete~' + id); }
        function AddNew() { sessionStorage.removeItem('editSeries'); ASPxCallbackPanel1.PerformCallback('AddNew'); }
        function Save() {
            var id = sessionStorage.getItem('editSeries');
            ASPxCallbackPanel1.PerformCallback(id ? 'SaveOld~' + id : 'SaveNew');
        }
        function btnCancel_Click() { sessionStorage.removeItem('editSeries'); }
        function selecttion() { sessionStorage.removeItem('editSeries'); }
        function Validate() { document.getElementById('divExists').style.display = ''; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <input type="button" value="Add New" onclick="AddNew()" />
        <input type="button" value="Show Filter" onclick="grdExchDetails.PerformCallback('s')" />
        <input type="button" value="All Records" onclick="grdExchDetails.PerformCallback('All')" />
        <dxwgv:ASPxGridView ID="grdExchDetails" runat="server" KeyFieldName="Equity_SeriesID" OnCustomCallback="grdExchDetails_CustomCallback">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TickerSymbol" Caption="Ticker Symbol" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TickerCode" Caption="Ticker Code" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_Series" Caption="Series" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_EffectUntil" Caption="Expiry" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_StrikePrice" Caption="Strike Price" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TradingLot" Caption="Lot" />
                <dxwgv:GridViewDataTextColumn Caption="Action">
                    <DataItemTemplate>
                        <a href="javascript:void(0)" onclick="EditSeries('<%# Eval("Equity_SeriesID") %>')">Edit</a>
                        <a href="javascript:void(0)" onclick="DeleteSeries('<%# Eval("Equity_SeriesID") %>')">Delete</a>
                    </DataItemTemplate>
                </dxwgv:GridViewDataTextColumn>
            </Columns>
        </dxwgv:ASPxGridView>
        <dxcp:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" OnCallback="ASPxCallbackPanel1_Callback" OnCustomJSProperties="ASPxCallbackPanel1_CustomJSProperties">
            <table>
                <tr>
                    <td>Expiry Date</td>
                    <td><dxe:ASPxDateEdit ID="txtExpDate" runat="server" /></td>
                </tr>
                <tr id="txtStrike" runat="server">
                    <td>Strike Price</td>
                    <td><asp:TextBox ID="txtStrikePrice" runat="server" /></td>
                </tr>
                <tr>
                    <td>Lot</td>
                    <td><asp:TextBox ID="txtLOT" runat="server" /></td>
                </tr>
                <tr>
                    <td>Ticker Symbol</td>
                    <td><asp:TextBox ID="txtTickerSysmbol" runat="server" /></td>
                </tr>
                <tr>
                    <td>Ticker Code</td>
                    <td><asp:TextBox ID="txtTickerCode" runat="server" /></td>
                </tr>
                <tr>
                    <td colspan="2">
                        <asp:Label ID="lblErrMsg" runat="server" ForeColor="Red" />
                        <span id="divExists" style="display: none; color: red">This Series Already Exists.</span>
                    </td>
                </tr>
                <tr>
                    <td colspan="2"><input type="button" value="Save" onclick="Save()" /></td>
                </tr>
            </table>
        </dxcp:ASPxCallbackPanel>
        <script type="text/javascript">
            if (ASPxCallbackPanel1.cpfast == 'Y') Validate();
        </script>
    </form>
</body>
</html>
