<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="productdetails.aspx.cs" Inherits="management_isin_productdetails" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dxwgv" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>ISIN Details</title>
    <script type="text/javascript" src="js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="ISINDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" ProviderName="System.Data.SqlClient" />
        <dxwgv:ASPxGridView ID="grdisindetails" runat="server" DataSourceID="ISINDataSource" KeyFieldName="ISIN_Id"
            OnRowInserting="grdisindetails_RowInserting" OnRowUpdating="grdisindetails_RowUpdating" OnCustomJSProperties="grdisindetails_CustomJSProperties">
            <Columns>
                <dxwgv:GridViewCommandColumn />
                <dxwgv:GridViewDataTextColumn FieldName="isin_number" Caption="ISIN Number" />
                <dxwgv:GridViewDataTextColumn FieldName="isin_existencefrom" Caption="From" />
                <dxwgv:GridViewDataTextColumn FieldName="isin_existenceuntil" Caption="Until" />
                <dxwgv:GridViewDataTextColumn FieldName="isin_facevalue" Caption="Face Value" />
                <dxwgv:GridViewDataTextColumn FieldName="isin_paidupvalue" Caption="Paid-Up Value" />
                <dxwgv:GridViewDataTextColumn FieldName="isin_isactive" Caption="Active (Y/N)" />
            </Columns>
        </dxwgv:ASPxGridView>
        <script type="text/javascript">
            if (grdisindetails.cpInsertError && grdisindetails.cpInsertError != '3') alert(grdisindetails.cpInsertError);
        </script>
    </form>
</body>
</html>
