/*
 * Runs SQL text against one SQL Server database whose connection string the constructor fixes.
 * Every method opens its own connection for a single statement and closes it again, so the string
 * is all that calls share. The table and clause helpers paste their arguments into select, count,
 * delete, update and insert statements, so callers pass finished T-SQL fragments with any quoting
 * already done. Call_CheckPageaccessebility reads the signed-in user from the ASP.NET session and
 * ends the response when tbl_trans_PageAccess has no row for that user and page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

public class DBEngine
{
    #region Variables
    private string strConnection;
    #endregion

    public DBEngine(string ConnectionString)
    {
        // A null or empty argument falls back to the DBConnectionDefault app setting, the same key
        // GenericAjaxList and SQLProcedures read, so new DBEngine(string.Empty) reaches their
        // database.
        strConnection = string.IsNullOrEmpty(ConnectionString) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : ConnectionString;
    }

    #region Methods
    public DataTable GetDataTable(string SqlQuery)
    {
        DataTable dt = new DataTable();
        // The adapter gets a connection string, not a connection, so it opens and closes a
        // connection of its own around Fill; only the query's first result set lands in dt.
        using (SqlDataAdapter da = new SqlDataAdapter(SqlQuery, strConnection))
        {
            da.Fill(dt);
        }
        return dt;
    }

    public DataTable GetDataTable(string TableName, string Columns, string WhereClause)
    {
        return GetDataTable(TableName, Columns, WhereClause, null);
    }

    public DataTable GetDataTable(string TableName, string Columns, string WhereClause, string OrderBy)
    {
        // Example: ("Master_Currency", "Currency_ID", "Currency_ID=5", "Currency_Name") gives
        // "select Currency_ID from Master_Currency where Currency_ID=5 order by Currency_Name"; a
        // null or empty clause adds nothing.
        string sql = "select " + Columns + " from " + TableName;
        if (!string.IsNullOrEmpty(WhereClause)) sql += " where " + WhereClause;
        if (!string.IsNullOrEmpty(OrderBy)) sql += " order by " + OrderBy;
        return GetDataTable(sql);
    }

    public DateTime GetDate()
    {
        return Convert.ToDateTime(ExecuteScalar("select getdate()"));
    }

    // Rows of the first NoOfColumns columns; "n" in [0,0] where nothing is found.
    public string[,] GetFieldValue(string TableName, string Columns, string WhereClause, int NoOfColumns)
    {
        DataTable dt = GetDataTable(TableName, Columns, WhereClause);
        // Callers test [0,0] for "n" before reading the array; a one-row, one-column result whose
        // value is the text n looks the same.
        if (dt.Rows.Count == 0) return new string[1, 1] { { "n" } };
        // NoOfColumns must not exceed the selected column count, or the cell read throws; DBNull
        // cells become empty strings through Convert.ToString.
        string[,] values = new string[dt.Rows.Count, NoOfColumns];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < NoOfColumns; j++)
                values[i, j] = Convert.ToString(dt.Rows[i][j]);
        return values;
    }

    public int getCount(string TableName, string WhereClause)
    {
        // Here, and in the delete and update below, the where clause is required: an empty one
        // leaves a bare "where" and the statement fails.
        return Convert.ToInt32(ExecuteScalar("select count(*) from " + TableName + " where " + WhereClause));
    }

    public int DeleteValue(string TableName, string WhereClause)
    {
        return ExecuteNonQuery("delete from " + TableName + " where " + WhereClause);
    }

    public int SetFieldValue(string TableName, string SetClause, string WhereClause)
    {
        return ExecuteNonQuery("update " + TableName + " set " + SetClause + " where " + WhereClause);
    }

    public int InsurtFieldValue(string TableName, string Columns, string Values)
    {
        return ExecuteNonQuery("insert into " + TableName + " (" + Columns + ") values (" + Values + ")");
    }

    // Turns away a signed-in user whose rights hold no row for the page the URL names.
    public void Call_CheckPageaccessebility(string URL)
    {
        string page = System.IO.Path.GetFileName(new Uri(URL).AbsolutePath);
        using (SqlConnection con = new SqlConnection(strConnection))
        using (SqlCommand cmd = new SqlCommand("select count(*) from tbl_trans_PageAccess where PageAccess_UserID=@user and PageAccess_Page=@page", con))
        {
            cmd.Parameters.AddWithValue("@user", Convert.ToString(HttpContext.Current.Session["userid"]));
            cmd.Parameters.AddWithValue("@page", page);
            con.Open();
            if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
            {
                HttpResponse response = HttpContext.Current.Response;
                response.StatusCode = 403;
                response.Write("You are not authorised to open " + page + ".");
                // Response.End stops the page by throwing ThreadAbortException, so nothing after
                // the access check on the page runs; the using blocks still close the connection.
                response.End();
            }
        }
    }

    private object ExecuteScalar(string SqlQuery)
    {
        using (SqlConnection con = new SqlConnection(strConnection))
        using (SqlCommand cmd = new SqlCommand(SqlQuery, con))
        {
            con.Open();
            return cmd.ExecuteScalar();
        }
    }

    private int ExecuteNonQuery(string SqlQuery)
    {
        using (SqlConnection con = new SqlConnection(strConnection))
        using (SqlCommand cmd = new SqlCommand(SqlQuery, con))
        {
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }
    #endregion
}
