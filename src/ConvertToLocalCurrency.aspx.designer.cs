public partial class management_ConvertToLocalCurrency
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DtFrom;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DtTo;
    protected System.Web.UI.WebControls.RadioButtonList ForGenOrDel;
    protected System.Web.UI.WebControls.Button CancelBtn;
    protected DevExpress.Web.ASPxGridView.ASPxGridView GvDateDtl;
}
