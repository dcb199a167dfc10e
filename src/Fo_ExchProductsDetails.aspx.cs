/*
 * Lists and edits the series rows of one futures-and-options product in master_equity, keyed by
 * the id query parameter. Procedure runs a stored procedure: its first table feeds the grid and
 * its second supplies the FOIdentifier and Series used on save. Both tables are kept in ViewState,
 * so postbacks rebind without a database trip. Grid callbacks delete rows or change filtering,
 * while the callback panel loads, clears and saves an edit form after checking for duplicate
 * series and ticker codes. Results reach the browser through the cpLast and cpfast properties and
 * through registered startup scripts.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxEditors;
public partial class management_Fo_ExchProductsDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Set on every request from the id query parameter; it is the product whose series are read
    /// and to which new rows are attached.
    /// </summary>
    string ProductID=string.Empty;
    Converter OConvert = new Converter();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; a null value becomes an empty string.
    /// </summary>
    private static string SqlEscape(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
       
        // The page requires an id parameter; without it ToString throws before anything else runs.
        ProductID = Request.QueryString["id"].ToString();
        txtExpDate.EditFormatString = OConvert.GetDateFormat("Date");
        // First load fetches from the database; postbacks rebind from ViewState so the grid has
        // its rows before its events fire.
        if (!IsPostBack)
        {
            Procedure();
        }
        else
        {
            GridBind();
        }
    }

    /// <summary>
    /// Loads the product's data and rebinds the grid; it is called on first load and after every
    /// change so the grid shows the saved state.
    /// </summary>
    public void Procedure()
    {
        DataSet Ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "Fetch_FoExchProductsDetails";
            cmd.Parameters.AddWithValue("@Module", "SelExchange");
            cmd.Parameters.AddWithValue("@ProductID", ProductID);
            cmd.CommandType = CommandType.StoredProcedure;
            // A timeout of zero lets the command run with no time limit.
            cmd.CommandTimeout = 0;
            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            da.Fill(Ds);
            // Table order matters: index 0 holds the grid's rows, and index 1 must hold
            // FOIdentifier and Series, which SaveNew and SaveOld read from its row 0.
            this.ViewState["DatasetMain"] = Ds.Tables[0];
            this.ViewState["DatasetP"] = Ds.Tables[1];
            GridBind();
        }
        // Registered on every call, so each load and each callback that reloads runs the client
        // selecttion function.
        System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct1", "selecttion();", true);
    }
    /// <summary>
    /// Binds the grid from the cached main table; when the cache is empty it calls Procedure, which
    /// fills the cache before calling back here, so the recursion stops after one round.
    /// </summary>
    protected void GridBind()
    {
        if (this.ViewState["DatasetMain"] != null)
        {
            DataTable dtMain = (DataTable)this.ViewState["DatasetMain"];
            this.grdExchDetails.DataSource = dtMain;
            this.grdExchDetails.DataBind();
            // Column index 4 is hidden for FUTURE products, so this index depends on the grid's
            // column order in markup; the Type parameter must be present or ToString throws.
            if (Request.QueryString["Type"].ToString() == "FUTURE")
            {
                this.grdExchDetails.Columns[4].Visible = false;
            }
        }
        else
        {
            Procedure(); 
        }
    }
    /// <summary>
    /// DataEx and DataV start empty on each request and only the panel callback sets them;
    /// CustomJSProperties passes them to the client as cpfast and cpLast. DataEx becomes Y when a
    /// duplicate series is found and N after a save, and DataV becomes N when a FUTURE form is
    /// opened.
    /// </summary>
    string DataEx = "";
    string DataV = "";
    /// <summary>
    /// Parameters arrive as command~argument. Delete~seriesId removes that master_equity row, s
    /// shows the filter row and All clears the filter; Procedure then reloads in every case so a
    /// deletion shows at once.
    /// </summary>
    protected void grdExchDetails_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters != null)
        {
            string[] data = e.Parameters.Split('~');
            if (data[0] == "Delete")
            {
                oDBEngine.DeleteValue(" master_equity", " Equity_seriesID ='" + SqlEscape(data[1]) + "'");
            }
            else if (data[0].ToString() == "s")
            {
                grdExchDetails.Settings.ShowFilterRow = true;
            }
            else if (data[0].ToString() == "All")
            {
                grdExchDetails.FilterExpression = string.Empty;
            }
        }
        this.Procedure();
    }
    protected void ASPxCallbackPanel1_CustomJSProperties(object sender, DevExpress.Web.ASPxClasses.CustomJSPropertiesEventArgs e)
    {
        e.Properties["cpLast"] = DataV;
        e.Properties["cpfast"] = DataEx;
    }
    /// <summary>
    /// Drives the edit form. The parameter is Edit~seriesId, AddNew, SaveNew or SaveOld~seriesId;
    /// both cached tables must be in ViewState, since the save branches read their first rows.
    /// </summary>
    protected void ASPxCallbackPanel1_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        DataTable FDP = (DataTable)this.ViewState["DatasetP"];
        DataTable dtMain = (DataTable)this.ViewState["DatasetMain"];
        string[] strSplitCommand = e.Parameter.Split(new Char[] { '~' });
        //EDit Button Click
        if (strSplitCommand[0] == "Edit")
        {
            // Expects the series to exist; an unknown id leaves DT empty and Rows[0] throws.
            DataTable DT = oDBEngine.GetDataTable("master_equity", " Equity_EffectUntil,Equity_StrikePrice,Equity_TradingLot,Equity_TickerSymbol,Equity_TickerCode", "Equity_Seriesid='" + SqlEscape(strSplitCommand[1]) + "'");

            if (Request.QueryString["Type"].ToString() == "FUTURE")
            {
                // For FUTURE products the strike field is hidden and forced to 0.0, and DataV
                // tells the client about it.
                txtStrike.Visible = false;
                txtStrikePrice.Text = "0.0";
                DataV = "N";
            }
            else
            {
                txtStrike.Visible = true;
                txtStrikePrice.Text = DT.Rows[0]["Equity_StrikePrice"].ToString();
            }

            txtExpDate.Value = Convert.ToDateTime(DT.Rows[0]["Equity_EffectUntil"].ToString());
            txtLOT.Text = DT.Rows[0]["Equity_TradingLot"].ToString();
            txtTickerSysmbol.Text = DT.Rows[0]["Equity_TickerSymbol"].ToString();
            txtTickerCode.Text = DT.Rows[0]["Equity_TickerCode"].ToString();
            // Kept in session so SaveOld can tell whether the user changed the ticker code and
            // skip the uniqueness check when not.
            Session["OldTcode"] = DT.Rows[0]["Equity_TickerCode"].ToString();
        }


        else if (strSplitCommand[0] == "AddNew")
        {

            if (Request.QueryString["Type"].ToString() == "FUTURE")
            {
                txtStrike.Visible = false;
                txtStrikePrice.Text = "0.0";
                txtLOT.Text = "";
                DataV = "N";
            }
            else
            {
                txtStrike.Visible = true;
                txtStrikePrice.Text = "";
                txtLOT.Text = "";
            }

            txtExpDate.Value = "";
            txtTickerSysmbol.Text = "";
            txtTickerCode.Text = "";


        }

        else if (strSplitCommand[0] == "SaveNew" && FDP.Rows.Count > 0)
        {
            string strprice = "";
            // A blank strike is stored as 0, so a blank and a typed 0 match the same rows in the
            // duplicate check below.
            if (txtStrikePrice.Text.Trim() == "")
            {
                strprice = "0";
            }
            else
            {
                strprice = txtStrikePrice.Text.Trim();
            }
        
            // Looks for an existing series with the same expiry, symbol, identifier, strike and
            // series; any hit blocks the insert and sets DataEx to Y.
            DataTable dtIN = oDBEngine.GetDataTable("master_equity ", "Equity_ProductID", "Equity_EffectUntil='" + txtExpDate.Value + "'  and Equity_TickerSymbol='" + SqlEscape(txtTickerSysmbol.Text.Trim()) + "' and Equity_FOIdentifier='" + FDP.Rows[0]["FOIdentifier"].ToString() + "' and Equity_StrikePrice='" + SqlEscape(strprice) + "' and Equity_Series='" + FDP.Rows[0]["Series"].ToString() + "'");
            string tradlot = "";

            // A blank lot becomes 0; e.g. a blank strike and a lot of 50 give strprice 0 and
            // tradlot 50.
            if (txtLOT.Text.ToString() == "")
            {
                tradlot = "0";
            }
            else
            {
                tradlot = txtLOT.Text.ToString();
            }

            if (dtIN.Rows.Count == 0)
            {
                if (Request.QueryString["Type"].ToString() == "FUTURE")
                {
                    txtStrike.Visible = false;
                    txtStrikePrice.Text = "0.0";
                }

                if (FDP.Rows.Count > 0)
                {
                    // Ticker codes must be unique within the exchange segment, which is taken from
                    // the first grid row. The row is inserted only when the lookup's first cell is
                    // "n"; otherwise the error label is set and nothing is written.
                    string[,] TickerDTnew = oDBEngine.GetFieldValue("Master_Equity", "Equity_TickerCode", "Equity_ExchSegmentID=" + dtMain.Rows[0]["Equity_ExchSegmentID"].ToString() + " and Equity_TickerCode='" + SqlEscape(txtTickerCode.Text.Trim()) + "'",1);
                    if(TickerDTnew[0,0]=="n")
                    {
                        // Units, currency, price units and the 0.05 tick are fixed values; only
                        // product, segment, expiry, symbol, identifier, series, strike, lot and
                        // ticker code come from the page and the cache.
                        oDBEngine.InsurtFieldValue("Master_Equity ", "Equity_ProductID,Equity_ExchSegmentID,Equity_EffectUntil,Equity_TickerSymbol,Equity_FOIdentifier,Equity_Series,Equity_StrikePrice,Equity_TradingLot,Equity_TradingUOM,Equity_DeliveryUOM,Equity_QuoteCurrencyID,Equity_PriceUnits,Equity_PriceUOM,Equity_PriceTick,Equity_TickerCode", "'" + SqlEscape(ProductID) + "'," + dtMain.Rows[0]["Equity_ExchSegmentID"].ToString() + ",'" + txtExpDate.Value + "','" + SqlEscape(txtTickerSysmbol.Text.Trim()) + "','" + FDP.Rows[0]["FOIdentifier"].ToString() + "','" + FDP.Rows[0]["Series"].ToString() + "','" + SqlEscape(strprice) + "','" + SqlEscape(tradlot) + "','Number','Number','1','1','Number','0.05','" + SqlEscape(txtTickerCode.Text.Trim()) + "'");
                        lblErrMsg.Text = "";
                        // Reloads before DataEx is set, so the grid and the cache show the new row
                        // in the same callback.
                        this.Procedure();
                        DataEx = "N";
                    }
                    else
                    {
                        lblErrMsg.Text = "Ticker Code Already Exists";
                    }
                }


            }
            else
            {
                DataEx = "Y";
            }
        }
        else if (strSplitCommand[0] == "SaveOld")
        {
            string tradlot = "";
            if (txtLOT.Text.ToString() == "")
            {
                tradlot = "0";
            }
            else
            {
                tradlot = txtLOT.Text.ToString();
            }


            // Same duplicate test as SaveNew, but it excludes the row being edited so that saving
            // a row unchanged does not match itself; here the strike text is used as typed,
            // without the blank-to-0 step.
            DataTable dtIN = oDBEngine.GetDataTable("master_equity ", "Equity_ProductID", "Equity_EffectUntil='" + txtExpDate.Value + "'  and Equity_TickerSymbol='" + SqlEscape(txtTickerSysmbol.Text.Trim()) + "' and Equity_FOIdentifier='" + FDP.Rows[0]["FOIdentifier"].ToString() + "' and Equity_Series='" + FDP.Rows[0]["Series"].ToString() + "' and Equity_StrikePrice='" + SqlEscape(txtStrikePrice.Text) + "' and Equity_Seriesid <> '" + SqlEscape(strSplitCommand[1]) + "' ");

            if (dtIN.Rows.Count == 0)
            {
                if (Request.QueryString["Type"].ToString() == "FUTURE")
                {
                    txtStrike.Visible = false;
                    txtStrikePrice.Text = "0.0";
                }

                // The uniqueness lookup runs only when the ticker code differs from the one loaded
                // by Edit; an unchanged code is written straight back.
                if (System.Convert.ToString(Session["OldTcode"]) != txtTickerCode.Text.Trim())
			{
                    string[,] TickerDTnew = oDBEngine.GetFieldValue("Master_Equity", "Equity_TickerCode", "Equity_ExchSegmentID=" + dtMain.Rows[0]["Equity_ExchSegmentID"].ToString() + " and Equity_TickerCode='" + SqlEscape(txtTickerCode.Text.Trim()) + "'",1);
                     if(TickerDTnew[0,0]=="n")
                    {
                        oDBEngine.SetFieldValue("Master_Equity", "Equity_EffectUntil='" + txtExpDate.Value + "',Equity_StrikePrice='" + SqlEscape(txtStrikePrice.Text) + "',Equity_TradingLot='" + SqlEscape(tradlot) + "',Equity_TickerSymbol='" + SqlEscape(txtTickerSysmbol.Text.Trim()) + "',Equity_TickerCode='" + SqlEscape(txtTickerCode.Text.Trim()) + "'", "Equity_Seriesid='" + SqlEscape(strSplitCommand[1]) + "'");
                    lblErrMsg.Text = "";
                        // Clearing the saved code and running btnCancel_Click on the client close
                        // the editor after a successful update.
                        Session["OldTcode"] = null;
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "jscript12", " btnCancel_Click();", true);
                        this.Procedure();
                        DataEx = "N";
                    }
                    else
                    {
                        lblErrMsg.Text = "Ticker Code Already Exists";
                    }

                    }
                    else
                    {
                        oDBEngine.SetFieldValue("Master_Equity", "Equity_EffectUntil='" + txtExpDate.Value + "',Equity_StrikePrice='" + SqlEscape(txtStrikePrice.Text) + "',Equity_TradingLot='" + SqlEscape(tradlot) + "',Equity_TickerSymbol='" + SqlEscape(txtTickerSysmbol.Text.Trim()) + "',Equity_TickerCode='" + SqlEscape(txtTickerCode.Text.Trim()) + "'", "Equity_Seriesid='" + SqlEscape(strSplitCommand[1]) + "'");
                    lblErrMsg.Text = "";
                        Session["OldTcode"] = null;
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "jscript12", " btnCancel_Click();", true);
                        this.Procedure();
                        DataEx = "N";
                }
                

            }
            else
            {
                // A duplicate leaves the row untouched; DataEx Y and the Validate script report it
                // on the client.
                DataEx = "Y";
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "jscript13", "Validate();", true);
            }
        }
    }
}
