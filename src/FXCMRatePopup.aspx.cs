/*
 * Shows a popup form for adding or editing an FX margin rate between two currencies on one date.
 * The query-string id is either "Add" or an existing FxMargin_ID. On the first load of an edit,
 * filldata copies that record into the form and locks the date. Save validates the input, checks
 * Trans_FxMargin for an existing match, and then calls InsertFetchUpDel_FXCoversionMarginRate with
 * 16 positional parameters. The Action slot picks Insert or Edit, and the other groups get fixed
 * values. The result is shown in a client alert, and the popup closes through parent.editwin and
 * window.opener.
 */
#region Imports
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
#endregion

public partial class management_FXCMRatePopup : System.Web.UI.Page
{
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    GenericMethod Gm = new GenericMethod();
    /// <summary>
    /// Set from the query string in Page_Load before filldata or btnSave_Click read it.
    /// </summary>
    string id;
    private static string JsStringEncode(string value)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in value ?? string.Empty)
        {
            if (c < 128 && char.IsLetterOrDigit(c))
                sb.Append(c);
            else
                sb.AppendFormat("\\u{0:x4}", (int)c);
        }
        return sb.ToString();
    }
    /// <summary>
    /// Assumes the id matches a row, because Rows[0] is read without a check. Each GetFieldValue
    /// call returns a 2D array: column 0 holds the display text "Name [Code]" and column 1 holds
    /// Currency_id. The visible box gets the text, and the hidden box gets the id that
    /// btnSave_Click later reads.
    /// </summary>
    private void filldata()
    {
        // Single quotes are doubled so the id stays inside the SQL string literal.
        DataTable dt = oDBEngine.GetDataTable("select * from Trans_FxMargin where FxMargin_ID='" + id.Replace("'", "''") + "'");
        string[,] strCurrency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + dt.Rows[0]["FxMargin_CurFrom"].ToString() + "'",2);
        txtFromCurrency.Text = strCurrency[0,0].ToString().Trim();
        txtFromCurrency_hidden.Text =strCurrency[0,1].ToString().Trim();
        strCurrency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + dt.Rows[0]["FxMargin_CurTo"].ToString() + "'",2);
        txtToCurrency.Text = strCurrency[0,0].ToString().Trim();
        txtToCurrency_hidden.Text =strCurrency[0,1].ToString().Trim();
        DtAddRateDate.Value = Convert.ToDateTime(dt.Rows[0]["FxMargin_DateFrom"]);
        // The date stays locked on edit because the edit existence check matches on date,
        // from-currency and to-currency.
        DtAddRateDate.ClientEnabled = false;
        txtFXRate.Text =dt.Rows[0]["FxMargin_Rate"].ToString();

    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Gm.PageInitializer(GenericMethod.WhichCall.Insert, new string[] { "null" });
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        #region SessionCheck
        if (Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        #endregion
        #region GetParameters
        // A request without an id query value throws here, because the missing key gives null
        // before ToString.
        id = Request.QueryString["id"].ToString();
        #endregion
        #region Filling Datas

        if (!IsPostBack)
        {
            // Any id other than "Add" is treated as a record key to load.
            if (id != "Add")
            {
                filldata();
            }
        }

        #endregion
        // Each keystroke calls the client-side CallAjax lookup, using the currency list text
        // returned by Gm.GetCurrencyDetail.
        txtFromCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
        txtToCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        string fromValue = "";
        string toValue = "";
        // The hidden box may carry "id~..." text, and only the part before the first '~' is used;
        // for example, "5~x" gives "5".
        if (txtFromCurrency_hidden.Text.Contains("~"))
        {
            fromValue = txtFromCurrency_hidden.Text.Split('~')[0];
        }
        else
        {
            fromValue = txtFromCurrency_hidden.Text;
        }
        if (txtToCurrency_hidden.Text.Contains("~"))
        {
            toValue = txtToCurrency_hidden.Text.Split('~')[0];
        }
        else
        {
            toValue = txtToCurrency_hidden.Text;
        }
        // The checks run in order, and the first one that fails shows its alert, moves focus and
        // stops the save; all of them share the "fxratealert" key.
        if (txtFromCurrency.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select From Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }
        if (txtToCurrency.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select To Currency.');", true);
            txtToCurrency.Focus();
            return;
        }
        // The date counts as missing when its text is empty, its value is empty, or its text
        // equals the default "1/1/1900 12:00:00 AM".
        if (DtAddRateDate.Text.Length == 0 || DtAddRateDate.Value == "" || DtAddRateDate.Text == "1/1/1900 12:00:00 AM")
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select Rate Date.');", true);
            DtAddRateDate.Focus();
            return;
        }
        if (txtFXRate.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Insert FX Margin Rate.');", true);
            txtFXRate.Focus();
            return;
        }
        // The ids are compared as strings before they are parsed.
        if (fromValue.ToString() == toValue.ToString())
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('From Currency and To Currency can not be same.');", true);
            txtFromCurrency.Focus();
            return;
        }
        int fromId, toId;
        // The parsed integers serve only as a check; the original strings are the values later
        // built into the count conditions and sent as parameters.
        if (!int.TryParse(fromValue, out fromId) || !int.TryParse(toValue, out toId))
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select From Currency and To Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }
        {
            #region Add
            if (id == "Add")
            {
                #region Script Registration
                // This refresh-and-close script is registered before the existence check, so it is
                // still sent to the client when that check returns early.
                string Csname1 = "<script language='javascript'>window.opener.PopulateGrid('" + JsStringEncode(id) + "');window.close();</script>";
                ClientScript.RegisterStartupScript(this.GetType(), "JScript", Csname1);
                #endregion
                string msg = "";
                // The pair is matched in either direction on the same date; for example, an
                // existing 3→7 rate blocks adding 7→3 on that date.
                int existingCount = oDBEngine.getCount("Trans_FxMargin", "FxMargin_DateFrom='" + Convert.ToDateTime(DtAddRateDate.Value) + "' and (FxMargin_CurFrom=" + fromValue + " OR FxMargin_CurFrom=" + toValue + ") and (FxMargin_CurTo=" + toValue + " OR FxMargin_CurTo=" + fromValue + ")");
                if (existingCount > 0)
                {
                    msg = "alert('This Combination Already Exist. !'); parent.editwin.close();";
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, msg, true);
                    return;
                }
                // Slot 0 holds the action, slots 1–6 the insert group, slots 7–12 the update group
                // and slots 13–15 the delete group. Names, types and values must stay in the same
                // order.
                string[] fieldName = new string[16];
                string[] fieldType = new string[16];
                string[] FValue = new string[16];

                fieldName[0] = "Action";
                fieldType[0] = "V";
                FValue[0] = "Insert";

                fieldName[1] = "Insert_RateDate";
                fieldName[2] = "Insert_FromCurrency";
                fieldName[3] = "Insert_ToCurrency";
                fieldName[4] = "Insert_CreateUser";
                fieldName[5] = "Insert_CreateDateTime";
                fieldName[6] = "Insert_Rate";
                fieldType[1] = "D";
                fieldType[2] = "I";
                fieldType[3] = "I";
                fieldType[4] = "I";
                fieldType[5] = "D";
                fieldType[6] = "DE";//Decimal with Empty
                FValue[1] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
                FValue[2] = fromValue;
                FValue[3] = toValue;
                FValue[4] = Session["userid"].ToString();
                // The creation time comes from the database server clock, not the web server.
                FValue[5] = oDBEngine.GetDate().ToString();
                FValue[6] = txtFXRate.Text;


                //1 for Update_
                fieldName[7] = "Update_RateDate";
                fieldName[8] = "Update_FromCurrency";
                fieldName[9] = "Update_ToCurrency";
                fieldName[10] = "Update_ModifyUser";
                fieldName[11] = "Update_ModifyDateTime";
                fieldName[12] = "Update_Rate";
                fieldType[7] = "D";//Date
                fieldType[8] = "I";
                fieldType[9] = "I";
                fieldType[10] = "I";
                fieldType[11] = "D";
                fieldType[12] = "DE";//Decimal with Empty
                // Groups not used by Insert get the fixed date 1900-01-01 and zeros.
                FValue[7] = "1900-01-01";
                FValue[8] = "0";
                FValue[9] = "0";
                FValue[10] = "0";
                FValue[11] = "1900-01-01";
                FValue[12] = "0";

                //2 for Delete_
                fieldName[13] = "Delete_RateDate";
                fieldName[14] = "Delete_FromCurrency";
                fieldName[15] = "Delete_ToCurrency";
                fieldType[13] = "D";//Date
                fieldType[14] = "I";
                fieldType[15] = "I";
                FValue[13] = "1900-01-01";
                FValue[14] = "0";
                FValue[15] = "0";


                // The return value is not read, and the success alert below follows whenever this
                // call returns.
                SQLProcedures.SelectProcedureArr("InsertFetchUpDel_FXCoversionMarginRate", fieldName, fieldType, FValue);

                msg = "alert('Successfully Saved'); parent.editwin.close();";
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, msg, true);

            }
            #endregion
            #region Edit
            else
            {
                #region Script Registration
                string Csname1 = "<script language='javascript'>window.opener.PopulateGrid('" + JsStringEncode(id) + "');window.close();</script>";
                ClientScript.RegisterStartupScript(this.GetType(), "JScript", Csname1);
                #endregion
                string msg = "";
                // Unlike Add, this matches only the exact from→to direction. Changing a currency
                // to a pair that has no row on the locked date therefore gives the "does not
                // Exist" alert.
                int existingCount =oDBEngine.getCount("Trans_FxMargin","FxMargin_DateFrom='"+Convert.ToDateTime(DtAddRateDate.Value)+"' and FxMargin_CurFrom="+fromValue+" and FxMargin_CurTo="+toValue);
                if (existingCount == 0)
                {
                    msg = "alert('This Combination does not Exist. !'); parent.editwin.close();";
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, msg, true);
                    return;
                }

                string[] fieldName = new string[16];
                string[] fieldType = new string[16];
                string[] FValue = new string[16];

                // Same 16-slot layout as Add, but here the update group carries the form values
                // and the insert group gets the fixed values.
                fieldName[0] = "Action";
                fieldType[0] = "V";
                FValue[0] = "Edit";

                fieldName[1] = "Insert_RateDate";
                fieldName[2] = "Insert_FromCurrency";
                fieldName[3] = "Insert_ToCurrency";
                fieldName[4] = "Insert_CreateUser";
                fieldName[5] = "Insert_CreateDateTime";
                fieldName[6] = "Insert_Rate";
                fieldType[1] = "D";
                fieldType[2] = "I";
                fieldType[3] = "I";
                fieldType[4] = "I";
                fieldType[5] = "D";
                fieldType[6] = "DE";//Decimal with Empty
                FValue[1] = "1900-01-01";
                FValue[2] = "0";
                FValue[3] = "0";
                FValue[4] = "0";
                FValue[5] = "1900-01-01";
                FValue[6] = "0";


                //1 for Update_
                fieldName[7] = "Update_RateDate";
                fieldName[8] = "Update_FromCurrency";
                fieldName[9] = "Update_ToCurrency";
                fieldName[10] = "Update_ModifyUser";
                fieldName[11] = "Update_ModifyDateTime";
                fieldName[12] = "Update_Rate";
                fieldType[7] = "D";//Date
                fieldType[8] = "I";
                fieldType[9] = "I";
                fieldType[10] = "I";
                fieldType[11] = "D";
                fieldType[12] = "DE";//Decimal with Empty
                FValue[7] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
                FValue[8] = fromValue;
                FValue[9] = toValue;
                FValue[10] = Session["userid"].ToString();
                FValue[11] = oDBEngine.GetDate().ToString();
                FValue[12] = txtFXRate.Text;
                

                //2 for Delete_
                fieldName[13] = "Delete_RateDate";
                fieldName[14] = "Delete_FromCurrency";
                fieldName[15] = "Delete_ToCurrency";
                fieldType[13] = "D";//Date
                fieldType[14] = "I";
                fieldType[15] = "I";
                FValue[13] = "1900-01-01";
                FValue[14] = "0";
                FValue[15] = "0";


                SQLProcedures.SelectProcedureArr("InsertFetchUpDel_FXCoversionMarginRate", fieldName, fieldType, FValue);
                msg = "alert('Successfully Saved'); parent.editwin.close();";

                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, msg, true);
            }
            #endregion
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup through the parent's editwin handle without saving anything.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript4", "<script>parent.editwin.close();</script>");
    }
}
