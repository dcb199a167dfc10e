public partial class management_isin_productdetails
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected DevExpress.Web.ASPxGridView.ASPxGridView grdisindetails;
    protected System.Web.UI.WebControls.SqlDataSource ISINDataSource;
}
