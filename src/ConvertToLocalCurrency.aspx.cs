/*
 * Lets a user pick a date range and then either generate or delete local-currency conversions
 * through the Convert_To_Local_Currency stored procedure. Page_Load puts the database server's
 * date into both date pickers on the first load. Grid custom callbacks send a "Action~Mode"
 * string. In mode "G" the page first looks for transaction dates in the range that have no FX
 * rate, and that result decides whether the procedure runs. The outcome reaches the client only
 * through the grid's JS properties: cpDivShowHide is T or F, and cpShowUpdateDeleteStatus is U, D,
 * E or N.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxGridView;

public partial class management_ConvertToLocalCurrency : System.Web.UI.Page
{
    private string strCon = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"].ToString();
    DBEngine oDBEngine;
    /// <summary>
    /// Filled only by DetailOfDatesAndDays; a new empty table is created for every request, so rows
    /// from an earlier callback are not kept.
    /// </summary>
    DataTable DT = new DataTable();
    string CurrentDateTime = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        #region SessionCheck
        if (Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        #endregion

        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        oDBEngine = new DBEngine(strCon);
        // Formatting to yyyy-MM-dd and parsing it back below drops the time part, so both pickers
        // get midnight of the server date.
        CurrentDateTime = oDBEngine.GetDate().ToString("yyyy-MM-dd");
        // DetailOfDatesAndDays creates its own DBEngine, so this instance is released right after
        // use.
        oDBEngine = null;
        if (!IsPostBack)
        {
            DtFrom.Date = Convert.ToDateTime(CurrentDateTime);
            DtTo.Date = Convert.ToDateTime(CurrentDateTime);
        }

        if (DT.Rows.Count > 0)
        {
            GvDateDtl.DataSource = DT;
            GvDateDtl.DataBind();
        }
    }

    /// <summary>
    /// Sends seven positional parameters whose type codes (V, I, D, D, V, I, C) must stay in the
    /// same order as the names. A first result cell of "1" counts as success and maps generation
    /// "G" to "U" and deletion "D" to "D". An empty result, no table or any other cell value gives
    /// "E", and any other selected type gives "N". For example, "G" with cell "1" gives "U", and
    /// "G" with zero rows gives "E".
    /// </summary>
    private void GenerateDeleteCurrencyConversion()
    {
        string[] fieldNameArr = new string[7] { "Company", "SegmentID", "DateFrom", "DateTo", "FinYear", "User", "GenrationType" };
        string[] fieldTypeArr = new string[7] { "V", "I", "D", "D", "V", "I", "C" };
        string[] fieldValueArr = new string[7] { Session["LastCompany"].ToString(), Session["UserSegID"].ToString(), DtFrom.Date.ToString(), DtTo.Date.ToString(), Session["LastFinYear"].ToString(), Session["UserID"].ToString(), ForGenOrDel.SelectedItem.Value };
        // This local DataSet hides the DT field, so the field's list of dates is left unchanged.
        DataSet DT = SQLProcedures.SelectProcedureArrDS("Convert_To_Local_Currency", fieldNameArr, fieldTypeArr, fieldValueArr);
        if (fieldValueArr[6] == "G")
        {
            if (DT.Tables.Count > 0)
            {
                if (DT.Tables[0].Rows.Count > 0)
                {
                    if (DT.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "U";
                    }
                    else
                    {
                        GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "E";
                    }
                }
                else
                {
                    GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "E";
                }
            }
            else
            {
                GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "E";
            }
        }
        else if (fieldValueArr[6] == "D")
        {
            if (DT.Tables.Count > 0)
            {
                if (DT.Tables[0].Rows.Count > 0)
                {
                    if (DT.Tables[0].Rows[0][0].ToString() == "1")
                    {
                        GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "D";
                    }
                    else
                    {
                        GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "E";
                    }
                }
                else
                {
                    GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "E";
                }
            }
            else
            {
                GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "E";
            }
        }
        else
        {
            GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = "N";
        }
        DT.Dispose();
    }

    private void DetailOfDatesAndDays()
    {
        oDBEngine = new DBEngine(strCon);
        string UserSegID = Session["UserSegID"].ToString();
        // Builds a derived table of distinct transaction dates for the user's segment in the
        // range. It keeps rows with currency 2, treating null as 2, and voucher numbers starting
        // with U to Z. It then removes every date that already has a Trans_FXRate entry from
        // currency 2 in the same range.
        string TableName = "(select distinct JournalVoucherDetail_TransactionDate [Date] from Trans_JournalVoucherDetail where JournalVoucherDetail_ExchangeSegmentID="+ UserSegID +"\r\n        and JournalVoucherDetail_TransactionDate between '"+ DtFrom.Date +"' and '"+ DtTo.Date +"'\r\n        and ISNULL(Journalvoucherdetail_currency,2)=2\r\n        and LEFT(JournalVoucherDetail_VoucherNumber,1) in ('U','V','W','X','Y','Z')\r\n        Except\r\n        Select FXRate_Date from Trans_FXRate Where FXRate_Date between '"+ DtFrom.Date +"' and '"+ DtTo.Date +"'\r\n        and FXRate_FromCurrency=2)T1";
        // Style 106 renders the date as "dd mon yyyy"; the day name comes from dbo.udf_DayOfWeek.
        string Columns = "convert(varchar,Date,106) Date,dbo.udf_DayOfWeek([Date]) Day";
        string WhereClause = null;
        DT = oDBEngine.GetDataTable(TableName, Columns, WhereClause);
        oDBEngine = null;
    }

    protected void GvDateDtl_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        // Clearing both properties keeps values from an earlier callback from reaching the client
        // when a branch below sets neither one.
        GvDateDtl.JSProperties["cpDivShowHide"] = null;
        GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = null;

        // The client must send at least one '~', because Value[1] is read in both branches.
        string[] Value = e.Parameters.Split('~');
        string WhatToDo = Value[0];
        if (WhatToDo == "Show")
        {
            string Grid_All = Value[1];
            if (Grid_All == "G")
            {
                DetailOfDatesAndDays();
                if (DT.Rows.Count > 0)
                {
                    GvDateDtl.DataSource = DT;
                    GvDateDtl.DataBind();
                    GvDateDtl.JSProperties["cpDivShowHide"] = "T";
                }
                else
                {
                    GvDateDtl.JSProperties["cpDivShowHide"] = "F";
                }

                // On Show, the procedure runs only when no dates lack a rate; otherwise the grid
                // lists those dates and the status property stays null.
                if (DT.Rows.Count == 0)
                {
                    GenerateDeleteCurrencyConversion();
                }
            }
            else
            {
                // Any mode other than "G" skips the missing-rate check and runs the procedure
                // straight away.
                GenerateDeleteCurrencyConversion();
                GvDateDtl.JSProperties["cpDivShowHide"] = "F";
            }
        }
        else
        {
            string Grid_All = Value[1];
            if (Grid_All == "G")
            {
                DetailOfDatesAndDays();
                // For any action other than Show, the procedure runs only when dates lacking a
                // rate exist, which is the reverse of the Show branch.
                if (DT.Rows.Count > 0)
                {
                    GenerateDeleteCurrencyConversion();
                    GvDateDtl.JSProperties["cpDivShowHide"] = "F";
                }
            }
        }
    }
    protected void CancelBtn_Click(object sender, EventArgs e)
    {
        // Resets both pickers to the server date captured in Page_Load on this request.
        DtFrom.Date = Convert.ToDateTime(CurrentDateTime);
        DtTo.Date = Convert.ToDateTime(CurrentDateTime);
    }
}
