/*
 * Shows and maintains the ISIN history of one product series, selected by the productid and
 * seriesid query parameters. binddata points the grid's SQL data source at master_isin for that
 * pair. The insert and update handlers write rows themselves through DBEngine, cancel the grid's
 * own operation, close the editor and rebind. Inserting an active ISIN retires the newest existing
 * one, ending it the day before the new start date. Each handler leaves an outcome code in
 * InsertError, which CustomJSProperties turns into the cpInsertError message that the client
 * reads.
 */
using System;
using System.Data.SqlClient;
using System.Configuration; 
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Data;
using DevExpress.Web;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxGridView;
public partial class management_isin_productdetails : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Per-request outcome of the last insert or update: null on success, "1" when the from date is
    /// missing, and "2" when a new ISIN is not marked active.
    /// </summary>
    private string InsertError;
    const string Quote = "\x027";
    /// <summary>
    /// The access check runs on first load only, with the full request URL; field initializers have
    /// already created oDBEngine by this stage.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string URL = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(URL);
        }
    }
   
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Doubles single quotes so a value fits inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null becomes an empty string.
    /// </summary>
    private static string SqlEscape(object value)
    {
        return System.Convert.ToString(value).Replace("'", "''");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Check Session
        if (HttpContext.Current.Session["userid"] == null)
        {
            // With no userid in session the client SignOff function runs, but the rest of the page
            // still loads.
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // The height script is registered on every request, postbacks included.
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>"); 
        //End
        if (!IsPostBack)
        {
            // Runs only on first load; the handlers call binddata themselves after each write.
            binddata();
            
        }
    }
    private void binddata()
    {
        // Status shows as InActive only for N; any other stored value, including null, shows as
        // Active. Face and paid-up values are cast to two decimals for display.
        ISINDataSource.SelectCommand = "SELECT ISIN_Id,isin_productid,isin_productseriesid,isin_number, isin_existencefrom ,isin_existenceuntil, cast(isin_facevalue as numeric(28,2)) as isin_facevalue,cast(isin_paidupvalue as numeric(28,2)) as isin_paidupvalue, case when isin_isactive='N' then 'InActive' else 'Active' end as isin_isactive FROM master_isin  WHERE isin_productid='" + SqlEscape(Request.QueryString["productid"].ToString()) + "' and isin_productseriesid='" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "'";
    }
    /// <summary>
    /// Writes a new ISIN directly and cancels the grid's own insert. Only rows marked Y that have a
    /// from date are saved; otherwise InsertError is set and the editor closes with nothing
    /// written.
    /// </summary>
    protected void grdisindetails_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        this.InsertError = null;

        
                if (System.Convert.ToString(e.NewValues["isin_isactive"]) == "Y")
                {
                    if (e.NewValues["isin_existencefrom"] != null)
                    {
                        DateTime dayBefore = default(DateTime);
                        string values = "";
                        string insertValues = "";
                        string ISIN_Id = null;
                        // The value order must match the column list of the insert below: product,
                        // series, currency fixed at 1, number, from, until, face value, paid-up
                        // value, status.
                        insertValues = "'" + SqlEscape(Request.QueryString["productid"].ToString()) + "','" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "',1";
                        if (e.NewValues["isin_number"] != null)
                        {
                            insertValues = insertValues + ",'" + SqlEscape(e.NewValues["isin_number"].ToString()) + Quote;

                        }
                        else
                        {
                            // A missing number is stored as an empty string, while missing dates
                            // become null and missing amounts become 0.
                            insertValues = insertValues + ",'" + values + Quote;
                        }
                        if (e.NewValues["isin_existencefrom"] != null)
                        {
                            insertValues = insertValues + ",'" + SqlEscape(e.NewValues["isin_existencefrom"].ToString().Trim()) + Quote;
                            dayBefore = System.Convert.ToDateTime(e.NewValues["isin_existencefrom"].ToString());
                            // dayBefore is the start date minus one day with the time dropped; a
                            // start of 15 March gives 14 March, which becomes the end date of the
                            // ISIN being replaced.
                            dayBefore = System.Convert.ToDateTime(dayBefore.AddDays(-1.0).ToShortDateString());
                        }
                        else
                        {
                            insertValues = insertValues + ",null";
                        }
                        if (e.NewValues["isin_existenceuntil"] != null)
                        {
                            insertValues = insertValues + ",'" + SqlEscape(e.NewValues["isin_existenceuntil"].ToString()) + Quote;
                        }
                        else
                        {
                            insertValues = insertValues + ",null";
                        }
                        if (e.NewValues["isin_facevalue"] != null)
                        {
                            insertValues = insertValues + ",'" + SqlEscape(e.NewValues["isin_facevalue"].ToString()) + Quote;
                        }
                        else
                        {
                            insertValues = insertValues + ",'0'";
                        }
                        if (e.NewValues["isin_paidupvalue"] != null)
                        {
                            insertValues = insertValues + ",'" + SqlEscape(e.NewValues["isin_paidupvalue"].ToString()) + Quote;
                        }
                        else
                        {
                            insertValues = insertValues + ",'0'";
                        }
                        if (e.NewValues["isin_isactive"] != null)
                        {
                            insertValues = insertValues + ",'" + SqlEscape(e.NewValues["isin_isactive"].ToString()) + Quote;
                        }
                        else
                        {
                            insertValues = insertValues + ",'" + values + Quote;
                        }
                        // Picks the newest ISIN of this series by highest ISIN_Id; it is marked N
                        // and ended on dayBefore before the new row is inserted.
                        DataTable dt = oDBEngine.GetDataTable("master_isin", "top 1 ISIN_Id", "  isin_productid='" + SqlEscape(Request.QueryString["productid"].ToString()) + "'  and isin_productseriesid='" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "'", "ISIN_Id desc");
                        if (dt.Rows.Count > 0)
                        {
                            ISIN_Id = dt.Rows[0]["ISIN_Id"].ToString();
                            oDBEngine.SetFieldValue("master_isin", "isin_isactive='N',isin_existenceuntil='" + dayBefore + "'", "isin_productid='" + SqlEscape(Request.QueryString["productid"].ToString()) + "' and isin_productseriesid='" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "' and ISIN_Id='" + ISIN_Id + "'");
                        }
                        oDBEngine.InsurtFieldValue("master_isin", "isin_productid,isin_productseriesid,isin_currencyid,isin_number,isin_existencefrom,isin_existenceuntil,isin_facevalue,isin_paidupvalue,isin_isactive", insertValues);
                        // The row is already written, so the grid's own insert is cancelled and
                        // the editor closed before rebinding.
                        e.Cancel = true;
                        this.grdisindetails.CancelEdit();
                        this.binddata();
                    }
                    else
                    {
                        this.InsertError = "1";
                        e.Cancel = true;
                        this.grdisindetails.CancelEdit();
                        this.binddata();
                    }

                }
                else
                {
                    this.InsertError = "2";
                    e.Cancel = true;
                    this.grdisindetails.CancelEdit();
                    this.binddata();
                }


    }
    /// <summary>
    /// Updates the edited ISIN by its ISIN_Id key. A from date is required; without it InsertError
    /// becomes 1 and nothing is written. The status column is only changed under the rule below.
    /// </summary>
    protected void grdisindetails_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        this.InsertError = null;

        if (e.NewValues["isin_existencefrom"] != null)
        {
            DateTime dayBefore;
            string setClause = "isin_productid='" + SqlEscape(Request.QueryString["productid"].ToString()) + "',isin_productseriesid='" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "'";
            if (e.NewValues["isin_number"] != null)
            {
                // Each value is wrapped in its own quotes and then escaped; a missing number
                // clears the column to null, unlike insert, which stores an empty string.
                setClause = setClause + ",isin_number='" + SqlEscape(e.NewValues["isin_number"].ToString()) + Quote;

            }
            else
            {
                setClause = setClause + ",isin_number=null" ;
            }
            if (e.NewValues["isin_existencefrom"] != null)
            {
                setClause = setClause + ",isin_existencefrom='" + SqlEscape(e.NewValues["isin_existencefrom"].ToString()) + Quote;
                dayBefore = System.Convert.ToDateTime(e.NewValues["isin_existencefrom"].ToString());
                dayBefore = System.Convert.ToDateTime(dayBefore.AddDays(-1.0).ToShortDateString());
            }
            else
            {
                setClause = setClause + ",isin_existencefrom=null";
            }
            if (e.NewValues["isin_existenceuntil"] != null)
            {
                setClause = setClause + ",isin_existenceuntil='" + SqlEscape(e.NewValues["isin_existenceuntil"].ToString().Trim()) + Quote;
            }
            else
            {
                setClause = setClause + ",isin_existenceuntil=null";
            }
            if (e.NewValues["isin_facevalue"] != null)
            {
                setClause = setClause + ",isin_facevalue='" + SqlEscape(e.NewValues["isin_facevalue"].ToString()) + Quote;
            }
            else
            {
                setClause = setClause + ",isin_facevalue=0";
            }
            if (e.NewValues["isin_paidupvalue"] != null)
            {
                setClause = setClause + ",isin_paidupvalue='" + SqlEscape(e.NewValues["isin_paidupvalue"].ToString()) + Quote;
            }
            else
            {
                setClause = setClause + ",isin_paidupvalue='0'";
            }
            // Reads every ISIN of the series to decide whether the status may change.
            DataTable dt = oDBEngine.GetDataTable("master_isin", "ISIN_Number,isin_existenceuntil,ISIN_ISActive", "  isin_productid='" + SqlEscape(Request.QueryString["productid"].ToString()) + "' and isin_productseriesid='" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "'", "ISIN_Id desc");
            if (dt.Rows.Count > 0)
            {
                DataRow[] drow = dt.Select("ISIN_ISActive='N'");
                
                // Status is written only when all rows of the series are inactive or the new value
                // is N. For example, with three rows of which two are N and one is Y, setting Y
                // leaves the status unchanged, while setting N on any row is saved.
                if (dt.Rows.Count == drow.Length || System.Convert.ToString(e.NewValues["isin_isactive"])=="N")
                {
                      if (e.NewValues["isin_isactive"] != null)
                      {
                          setClause = setClause + ",isin_isactive='" + SqlEscape(e.NewValues["isin_isactive"].ToString()) + Quote;
                      }
                      else 
                      {
                          setClause = setClause + ",isin_isactive=null";
                      }
                }
                
                // When the series has no rows, no update runs here and e.Cancel stays unset.
                oDBEngine.SetFieldValue("master_isin", setClause, "isin_productid='" + SqlEscape(Request.QueryString["productid"].ToString()) + "' and isin_productseriesid='" + SqlEscape(Request.QueryString["seriesid"].ToString()) + "' and ISIN_Id='" + SqlEscape(e.Keys["ISIN_Id"]) + "'");
                e.Cancel = true;
            }

            // CancelEdit and binddata run whether or not a row was written, so the editor always
            // closes and the grid reloads.
            this.grdisindetails.CancelEdit();
            this.binddata();
        }
        else
        {
            this.InsertError = "1";
            e.Cancel = true;
            this.grdisindetails.CancelEdit();
            this.binddata();
        }


    }
    /// <summary>
    /// Maps InsertError to text for the client: null sends 3, 1 sends the blank-date message, and
    /// any other value sends the inactive message.
    /// </summary>
    protected void grdisindetails_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {
        if (InsertError == null)
            e.Properties["cpInsertError"] = "3";
        else if (this.InsertError == "1")
        {
            e.Properties["cpInsertError"] = "From Date Can't Be Blank";
        }
        else
        {
            e.Properties["cpInsertError"] = "You Cant Update INActive ISIN";
        }


    }
}
