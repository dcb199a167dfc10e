/*
 * Takes an uploaded trade file, runs the database import procedure picked in ddlFileList on it,
 * and then lets the user resolve what that import reported. BtnSave_Click saves the upload and
 * copies it to a second configured folder, whose path goes to the procedure. The returned tables
 * go to ShowSummary, which renders the summaries and fills the hidden fields hdnDate and
 * hdnTerminalID. Later postbacks from the Yes, Remove, Terminal and Customer buttons read those
 * hidden fields, plus the session user, segment and company, to create missing products, delete
 * trades or relink trades for that trade date. Every procedure call shares the three parallel
 * parameter arrays, so each caller resets them with ClearArray before filling them.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
public partial class management_Tradesiframe : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Variables
    /// <summary>
    /// Used only in ShowSummary, to format the buy, sell and net obligation amounts.
    /// </summary>
    Converter oconverter = new Converter();
    /// <summary>
    /// Parallel parameter buffers: slot i of InputName, InputType and InputValue together describe
    /// one procedure parameter. The type strings are passed through to SQLProcedures unchanged.
    /// BulkImportPID fills the most slots, 12 of the 20.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    FileInfo FFIXCSV;
    FileInfo scriptxt;
    string OutPut;
    string UploadPath;
    String path = "";

    /// <summary>
    /// Holds the trade rows whose product ids are missing, as returned in ImportBSEScrip; each row
    /// drives one BulkImportPID call.
    /// </summary>
    DataTable dt1 = new DataTable();
    DBEngine oDBEngine = new DBEngine(string.Empty);



    #endregion
    #region Methods
    protected void Page_Load(object sender, EventArgs e)
    {
        // On the first request the Yes/No prompt row starts hidden. It only appears after
        // ShowSummary removes its display style.
        if (!IsPostBack)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "height();", true);
            lblYesNo.Text = "";
            trYesNo.Style["display"] = "none";
        }
        // Registered on every request, postbacks included. ShowSummary may add show() and
        // showtr_Cust() under other keys later in the same request, so all of these scripts are
        // emitted.
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        Page.ClientScript.RegisterStartupScript(this.GetType(), "hide1", "<script>hide();</script>");
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {

            string sFileExtension = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string sPath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);

            string ssFileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // Only the bare file name is kept, so the client's folder path is dropped before the
            // file is placed under the configured SaveCSV virtual folder.
            UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + ssFileName);
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            FFIXCSV = new FileInfo(UploadPath);

            // This second location is the path handed to the procedure as FilePath. The copy below
            // overwrites any earlier file with the same name.
            string sqlfilepath = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], ssFileName); ;

            FFIXCSV = new FileInfo(UploadPath);

            System.IO.File.Copy(UploadPath, sqlfilepath, true);

            if (OFDSelectFile.HasFile)
            {
                // Without a userid in session no procedure runs, but both saved copies are still
                // deleted below.
                if (Session["userid"] != null)
                {
                    // Clears values left by any earlier call on this page instance before the six
                    // import parameters are written.
                    ClearArray();
                    InputName[0] = "ModifyUser";
                    InputName[1] = "ExcSegmt";
                    InputName[2] = "FilePath";
                    InputName[3] = "ExchangeTrades_CompanyID";
                    InputName[4] = "LckTradeDate";
                    InputName[5] = "ExpireDate";


                    InputType[0] = "V";
                    InputType[1] = "I";
                    InputType[2] = "V";
                    InputType[3] = "C";
                    InputType[4] = "D";
                    InputType[5] = "D";
                    

                    InputValue[0] = Session["userid"].ToString();
                    InputValue[1] = System.Web.HttpContext.Current.Session["usersegid"].ToString();
                    InputValue[2] = sqlfilepath.ToString().Trim();
                    InputValue[3] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
                    // When no lock date is in session, 1900-01-01 is sent instead.
                    if (Session["LCKTRADE"] != null)
                    {
                        InputValue[4] = Convert.ToDateTime(Session["LCKTRADE"]).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        InputValue[4] = "1900-01-01";
                    }
                    // Convert.ToDateTime of a null session value yields DateTime.MinValue, so a
                    // missing ExpireDate is sent as 0001-01-01.
                    InputValue[5] = Convert.ToDateTime(Session["ExpireDate"]).ToString("yyyy-MM-dd");

                    DataSet Ds = null;

                    // Each list value from 1 to 12 selects one import procedure for one file
                    // format. All of them take the same six inputs and a LockMsg output, whose
                    // text comes back in OutPut.
                    if (ddlFileList.SelectedValue == "1")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_CSV]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "2")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_BoltPlus]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "3")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_CombinedRTS_BSECDX]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "4")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_Flash]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "5")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_Odin]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "6")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_FlashAdmin]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "7")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_Now]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "8")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_Greek]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "9")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_Influx]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "10")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_OdinTXT]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "11")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDX_ATIN]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }
                    else if (ddlFileList.SelectedValue == "12")
                    {
                        Ds = SQLProcedures.SelectProcedureArrDS("[Import_BSECDXTrades_uTrade]", InputName, "LockMsg", InputType, "V", InputValue, ref OutPut);
                    }

                    // A non-empty OutPut is a message from the procedure. It is shown as the
                    // status in place of the summary, and the session result is left as it was.
                    if (OutPut != "")
                    {
                        importstatus.Text = OutPut.ToString();
                    }
                    else
                    {
                        // The result set is kept in session so that later requests can read it;
                        // ShowSummary then renders it for this response.
                        Session["ImportDetails"] = null;
                        Session["ImportDetails"] = Ds;
                        ShowSummary(Ds);


                    }
                }


                // Both copies are removed once the procedure has run, whether or not it returned a
                // message.
                if (System.IO.File.Exists(UploadPath))
                {
                    System.IO.File.Delete(UploadPath);
                }
                if (System.IO.File.Exists(sqlfilepath))
                {
                    System.IO.File.Delete(sqlfilepath);
                }

            }
        }
        catch (Exception ex)
        {
            // Any exception from saving, copying or the procedure shows its message followed by a
            // generic retry line.
            importstatus.Text = ex.Message.ToString() + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }

    }
    /// <summary>
    /// Expects at least five tables in this order: missing products, unidentified clients,
    /// settlement summary, unknown terminal IDs, and trade date. Each non-empty table turns on its
    /// own follow-up UI.
    /// </summary>
    private void ShowSummary(DataSet ds)
    {
        // Any row here means some trades had no matching product. The status text explains this,
        // and the Yes/No row is shown; its Yes button runs btnYes_Click.
        if (ds.Tables[0].Rows.Count > 0)
        {

            importstatus.Text += "Some ProductIds Are Missing.<br>";
            importstatus.Text += "Please import the Latest BSE-FO ContractMaster File <br>";
            importstatus.Text += "before running trade-processing routine<br>";
            lblYesNo.Text = "Create the missing products from the trades and link them?";
            trYesNo.Style.Remove("display");
        }
        // Lists unidentified client codes so the user can open those clients or link the trades
        // through btnCust_Click.
        if (ds.Tables[1].Rows.Count > 0)
        {
            string str = string.Empty;

            int colmRows = ds.Tables[1].Rows.Count;
            str = "<table width=\"100%\" border=" + Convert.ToChar(34) + "1" + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
            str = str + "<tr style=\"background-color: #DBEEF3;\">";
            str = str + "<td align=\"center\" colspan='" + colmRows + "' style=\"width:400px; \"style=\"Color:blue;\">Following Clients were not Identified.</td>";
            str = str + "</tr>";
            str = str + "<tr style=\"background-color: lavender ;text-align:left\">";

            // Starts a new table row after every 10 cells. For example, 23 clients give rows of
            // 10, 10 and 3 cells.
            int cnt = 0;
            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
            {
                if (cnt >= 10)
                {
                    str = str + "</tr>";
                    str = str + "<tr style=\"background-color: lavender ;text-align:left\">";
                    cnt = 0;
                }

                // Values from the result set are HTML-encoded before they are placed in the
                // markup.
                str = str + "<td>" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[1].Rows[i]["COMEXCHANGETRADES_CUSTOMERUCC"])) + "</td>";
                cnt++;
            }
            str = str + "</tr>";
            str = str + "<tr style=\"background-color: white;\">";
            str = str + "<td align=\"center\" colspan=" + colmRows + " style=\"Color:blue;\">Please open these clients and re-import the trade file again..</td>";
            str = str + "</tr>";
            str = str + "</table>";


            divCust.InnerHtml = str;
            Page.ClientScript.RegisterStartupScript(this.GetType(), "showTr_Cust", "<script>showtr_Cust();</script>");


        }
        // The settlement summary is always rendered; with zero rows it shows only the heading and
        // column titles.
        string strA = string.Empty;
        int colmRowsA = ds.Tables[2].Rows.Count;
        strA = "<table width=\"100%\" border=" + Convert.ToChar(34) + "1" + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
        strA = strA + "<tr style=\"background-color: white;\">";
        strA = strA + "<td align=\"right\" colspan=2 style=\"width:400px; \"style=\"Color:blue;\">Import Summary:.</td>";
        strA = strA + "<td colspan=4><a href=javascript:void(0); style=\"Color:red;\" onClick=javascript:OnLinkButtonClick()>Click Here To Go To Import Details</a></td>";
        strA = strA + "</tr>";
        strA = strA + "<tr style=\"background-color: #DBEEF3;\">";
        strA = strA + "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Sett.No.</td>";
        strA = strA + "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Sett.Type</td>";
        strA = strA + "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Records</td>";
        strA = strA + "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Buy Obligation</td>";
        strA = strA + "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Sell Obligation</td>";
        strA = strA + "<td align=\"center\"  style=\"width:400px; \"style=\"Color:blue;\">Net Obligation</td>";
        strA = strA + "</tr>";

        for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
        {
            strA = strA + "<tr style=\"background-color: lavender ;text-align:left\">";
            strA = strA + "<td align=\"left\">" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[2].Rows[i]["Sett.No"])) + "</td>";
            strA = strA + "<td align=\"left\">" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[2].Rows[i]["Sett.Type"])) + "</td>";
            strA = strA + "<td align=\"right\">" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[2].Rows[i]["Records"])) + "</td>";
            // Convert.ToDecimal needs a numeric value in each obligation column before the
            // converter formats it.
            strA = strA + "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[2].Rows[i]["Buy Obligation"])) + "</td>";
            strA = strA + "<td align=\"right\">" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[2].Rows[i]["Sell Obligation"])) + "</td>";
            strA = strA + "<td align=\"right\" nowrap>" + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[2].Rows[i]["Net Obligation"])) + "</td>";
            strA = strA + "</tr>";



        }
        strA = strA + "</table>";
        divStatus.InnerHtml = strA;


        if (ds.Tables[3].Rows.Count > 0)
        {
            string str1 = string.Empty;
            String terminals = string.Empty;
            // Builds a quoted, comma-separated list for btnTerminalYes_Click. For example, rows T1
            // and T2 give 'T1','T2', once the trailing comma is removed below.
            foreach (DataRow r in ds.Tables[3].Rows)
            {
                terminals += "\'" + r["TerminalID"].ToString() + "\',";

            }
            // Safe to cut one character here because the rows check above guarantees at least one
            // entry, so the string always ends with a comma.
            terminals = terminals.Substring(0, terminals.Length - 1);
            hdnTerminalID.Value = terminals;

            int colmRows = ds.Tables[3].Rows.Count;
            str1 = "<table width=\"100%\" border=" + Convert.ToChar(34) + "1" + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";
            str1 = str1 + "<tr style=\"background-color: #DBEEF3;\">";
            str1 = str1 + "<td align=\"center\" colspan='" + colmRows + "' style=\"width:400px; \"style=\"Color:blue;\">Following Terminal IDs Are Not Present In Table.</td>";
            str1 = str1 + "</tr>";
            str1 = str1 + "<tr style=\"background-color: lavender ;text-align:left\">";

            int cnt = 0;
            for (int j = 0; j < ds.Tables[3].Rows.Count; j++)
            {
                if (cnt >= 10)
                {
                    str1 = str1 + "</tr>";
                    str1 = str1 + "<tr style=\"background-color: lavender ;text-align:left\">";
                    cnt = 0;
                }

                str1 = str1 + "<td>" + HttpUtility.HtmlEncode(Convert.ToString(ds.Tables[3].Rows[j]["TERMINALID"])) + "</td>";
                cnt++;
            }
            str1 = str1 + "</tr>";
            str1 = str1 + "<tr style=\"background-color: white;\">";
            // Answering yes runs btnTerminalYes_Click, which reads the list stored in
            // hdnTerminalID.
            str1 = str1 + "<td align=\"center\" colspan=" + colmRows + " style=\"Color:blue;\">Want To Remove Above Terminal IDs AND Re-import the The File ?</td>";
            str1 = str1 + "</tr>";
            str1 = str1 + "</table>";


            divterminalID.InnerHtml = str1;
            Page.ClientScript.RegisterStartupScript(this.GetType(), "heightO", "<script>show();</script>");

        }
        if (ds.Tables[4].Rows.Count > 0)
        {

            // Only the first row's TradeDate is kept. Every later button handler filters trades by
            // this date, so the follow-up actions depend on a summary having been shown first.
            hdnDate.Value = Convert.ToDateTime(ds.Tables[4].Rows[0]["TradeDate"]).ToString("yyyy-MM-dd");

        }
    }
    /// <summary>
    /// Reports false and sets the status message when the file's full name is empty; otherwise
    /// returns true.
    /// </summary>
    private bool IsValidFile(FileInfo FICSV)
    {
        if (FICSV.FullName.Length <= 0)
        {
            importstatus.Text = "No File Selected!";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Array.Clear is given Length - 1 as the count, so it resets slots 0 to 18 of each buffer, and
    /// the shown callers never write slot 19.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    public void ImportBSEScrip()
    {

        // Builds the path of the fixed scrip file name in the SaveCSVsql folder; BulkImportPID
        // builds the same path again for each row.
        string sqlfilepath = System.IO.Path.GetFullPath(ConfigurationManager.AppSettings["SaveCSVsql"].ToString() + "BSECDXscrip.csv");
        scriptxt = new FileInfo(sqlfilepath);
        ClearArray();

        InputName[0] = "Module";
        InputName[1] = "Segment";
        InputName[2] = "tradedate";
        InputType[0] = "V";
        InputType[1] = "V";
        InputType[2] = "V";
        // Tells SP_SelectTradeProductBSE which query to run, together with the current segment and
        // the trade date held in hdnDate.
        InputValue[0] = "SelectBSECDXNullPId";
        InputValue[1] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
        InputValue[2] = hdnDate.Value;


        dt1 = SQLProcedures.SelectProcedureArr("SP_SelectTradeProductBSE", InputName, InputType, InputValue);

        StringBuilder strsql = new StringBuilder();
        foreach (DataRow dr in dt1.Rows)
        {
            // Rows with a null symbol are skipped, and each remaining row creates and links one
            // product through its own procedure call.
            if (dr["ExchangeTrades_SecuritySymbol"] != System.DBNull.Value)
            {
                BulkImportPID(dr["exchangetrades_securityCode"].ToString(), dr["ExchangeTrades_SecuritySymbol"].ToString(), dr["ExchangeTrades_SecurityType"].ToString(), dr["ExchangeTrades_SecurityExpiry"].ToString(), dr["ExchangeTrades_SecuritySeries"].ToString(), dr["ExchangeTrades_SecurityStrikePrice"].ToString());

            }

        }

    }
    /// <summary>
    /// Sends one trade's security details to Import_BSECDXSCRIPT so a product can be created and
    /// linked. Failures are caught per row, so one bad row does not stop the loop in
    /// ImportBSEScrip.
    /// </summary>
    public void BulkImportPID(string strtickercode,string strSymbol, string strType, string strExpiry, string strSeries, string strStrikePrice)
    {
        {

            ClearArray();
            path = System.IO.Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"].ToString() + "BSECDXscrip.csv");

            try
            {
                InputName[0] = "ModifyUser";
                InputName[1] = "ExcSegmt";
                InputName[2] = "FilePath";
                InputName[3] = "TickerCode";
                InputName[4] = "CompanyID";
                InputName[5] = "TradeDate";
                InputName[6] = "Symbol"; InputName[7] = "SecurityType"; InputName[8] = "Expiry"; InputName[9] = "Series";
                InputName[10] = "StrikePrice"; InputName[11] = "FileType";
                InputType[0] = "V";
                InputType[1] = "V";
                InputType[2] = "V";
                InputType[3] = "V";
                InputType[4] = "V";
                InputType[5] = "V";
                InputType[6] = "V";
                InputType[7] = "V";
                InputType[8] = "V";
                InputType[9] = "V";
                InputType[10] = "V";
                InputType[11] = "V";

                InputValue[0] = Session["userid"].ToString();
                InputValue[1] = System.Web.HttpContext.Current.Session["usersegid"].ToString();
                InputValue[2] = path.ToString().Trim();
                // An empty ticker code is sent as a null parameter rather than an empty string.
                if (strtickercode.ToString() == "")
                    InputValue[3] = null;
                else
                    InputValue[3] = strtickercode.ToString().Trim();
                InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
                InputValue[5] = hdnDate.Value;
                InputValue[6] = strSymbol.ToString().Trim();
                InputValue[7] = strType.ToString().Trim();
                InputValue[8] = Convert.ToDateTime(strExpiry).ToString("yyy-MM-dd");
                InputValue[9] = strSeries.ToString().Trim();
                InputValue[10] = strStrikePrice.ToString().Trim();
                // Passes the same file-type value used for the original import, so the procedure
                // receives the format of the trades it links.
                InputValue[11] = ddlFileList.SelectedValue;
                SQLProcedures.SelectProcedureArr("Import_BSECDXSCRIPT", InputName, InputType, InputValue);

            }
            catch (Exception ex)
            {
                // Appending rather than replacing lets btnYes_Click see a non-empty status and
                // treat the whole run as failed.
                importstatus.Text += ex.Message + "<br>";

            }

        }

    }
    /// <summary>
    /// Clearing the status first means it stays empty after ImportBSEScrip only if no row failed.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";
        ImportBSEScrip();
        // For example, with no errors the status becomes "Data Updated Successfully". If two rows
        // fail, it shows both messages followed by the retry line.
        importstatus.Text = importstatus.Text == "" ? "Data Updated Successfully" : importstatus.Text + "Error importing. Please try again";
        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
    }
    protected void btnNo_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";
        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
    }
    /// <summary>
    /// Deletes trades for the summary's date, the current company and segment whose customer is
    /// still null, which are the trades of the unidentified clients.
    /// </summary>
    protected void btnRemove_Click(object sender, EventArgs e)
    {
        oDBEngine.DeleteValue("trans_ExchangeTrades", "ExchangeTrades_Tradedate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ExchangeTrades_CompanyID='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() + "' AND ExchangeTrades_Segment='" + System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim() + "'AND ExchangeTrades_CustomerID is null");
        Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Removed Successfully!');</script>");
    }
    protected void btnTerminalYes_Click(object sender, EventArgs e)
    {
        // Deletes trades for the same date, company and segment whose terminal ID is in the list
        // kept from the summary. The list is rebuilt by QuoteTerminalList before it is put into
        // the IN clause.
        oDBEngine.DeleteValue("trans_ExchangeTrades", "ExchangeTrades_Tradedate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ExchangeTrades_CompanyID='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() + "' AND ExchangeTrades_Segment='" + System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim() + "'AND ExchangeTrades_TerminalID IN(" + QuoteTerminalList(hdnTerminalID.Value) + ")");
    }
    /// <summary>
    /// Splits the list on commas, trims spaces and surrounding single quotes from each item,
    /// doubles any quote inside it, and wraps the item in quotes again. For example, 'T1', 'T2'
    /// becomes 'T1','T2', and O'K becomes 'O''K'. Null or empty input gives one empty item, ''.
    /// </summary>
    private string QuoteTerminalList(string terminals)
    {
        StringBuilder quoted = new StringBuilder();
        foreach (string item in (terminals ?? string.Empty).Split(','))
        {
            if (quoted.Length > 0)
                quoted.Append(",");
            quoted.Append("'" + item.Trim().Trim('\'').Replace("'", "''") + "'");
        }
        return quoted.ToString();
    }
    protected void btnTerminalNo_Click(object sender, EventArgs e)
    {
    }
    #endregion

    /// <summary>
    /// Runs only when the visible client box has text, but the ID written to the trades comes from
    /// txtClient_hidden.
    /// </summary>
    protected void btnCust_Click(object sender, EventArgs e)
    {
        if (txtClient.Text != "")
        {
            // Doubles any single quote in the client ID before it is placed inside the quoted
            // value.
            string clientId = txtClient_hidden.Text.Replace("'", "''");
            // Assigns the chosen client to every trade on the summary's date, company and segment
            // that still has no customer.
            oDBEngine.SetFieldValue("trans_ExchangeTrades", "ExchangeTrades_CustomerID='" + clientId + "'", "ExchangeTrades_Tradedate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ExchangeTrades_CompanyID='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() + "' AND ExchangeTrades_Segment='" + System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim() + "' and ExchangeTrades_CustomerID is null");
            // Then fills a still-null branch on trades of that date, company and segment from
            // Tbl_master_Contact, using the contact whose Cnt_InternalID matches the same client
            // ID.
            oDBEngine.SetFieldValue("trans_ExchangeTrades", "ExchangeTrades_BranchID=Cnt_BranchID from Tbl_master_Contact", "ExchangeTrades_Tradedate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ExchangeTrades_CompanyID='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() + "' AND ExchangeTrades_Segment='" + System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim() + "' and ExchangeTrades_BranchID is null and Cnt_InternalID='" + clientId + "'");
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Updated Successfully!');</script>");
        }
    }
}
