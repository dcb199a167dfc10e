public partial class management_Fo_ExchProductsDetails
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected DevExpress.Web.ASPxGridView.ASPxGridView grdExchDetails;
    protected DevExpress.Web.ASPxCallbackPanel.ASPxCallbackPanel ASPxCallbackPanel1;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit txtExpDate;
    protected System.Web.UI.HtmlControls.HtmlTableRow txtStrike;
    protected System.Web.UI.WebControls.TextBox txtStrikePrice;
    protected System.Web.UI.WebControls.TextBox txtLOT;
    protected System.Web.UI.WebControls.TextBox txtTickerSysmbol;
    protected System.Web.UI.WebControls.TextBox txtTickerCode;
    protected System.Web.UI.WebControls.Label lblErrMsg;
}
