public partial class management_Tradesiframe
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblYesNo;
    protected System.Web.UI.WebControls.Button btnYes;
    protected System.Web.UI.WebControls.Button btnNo;
    protected System.Web.UI.HtmlControls.HtmlTableRow trYesNo;
    protected System.Web.UI.WebControls.Label importstatus;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divStatus;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divCust;
    protected System.Web.UI.WebControls.DropDownList ddlClient;
    protected System.Web.UI.HtmlControls.HtmlTableRow tr_CustCheck;
    protected System.Web.UI.WebControls.TextBox txtClient;
    protected System.Web.UI.WebControls.Button btnCust;
    protected System.Web.UI.WebControls.Button btnRemove;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divterminalID;
    protected System.Web.UI.WebControls.Button btnTerminalYes;
    protected System.Web.UI.WebControls.Button btnTerminalNo;
    protected System.Web.UI.WebControls.DropDownList ddlFileList;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected System.Web.UI.WebControls.Button BtnSave;
    protected System.Web.UI.WebControls.Panel Panelmain;
    protected System.Web.UI.WebControls.HiddenField hdfname;
    protected System.Web.UI.WebControls.HiddenField hdnDate;
    protected System.Web.UI.WebControls.HiddenField hdnTerminalID;
    protected System.Web.UI.WebControls.TextBox txtClient_hidden;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
}
