/*
 * Answers an autocomplete request. The key query value picks one of two fixed queries, and the
 * text value becomes a prefix pattern matched against the name and code columns. The rows go back
 * as a JSON array of [display, id] pairs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.Script.Serialization;

// The look-up behind CallAjax: ?key=Currency|Client&text=typed → [[name, id], ...] as JSON.
public class GenericAjaxList : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        string sql;
        switch (context.Request.QueryString["key"])
        {
            case "Currency":
                sql = "select isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_ID from Master_Currency where Currency_Name like @text or Currency_AlphaCode like @text order by Currency_Name";
                break;
            case "Client":
                sql = "select isnull(rtrim(Cnt_FirstName),'')+' ['+isnull(rtrim(Cnt_UCC),'')+']',Cnt_InternalID from Tbl_master_Contact where Cnt_FirstName like @text or Cnt_UCC like @text order by Cnt_FirstName";
                break;
            default:
                // An unknown or missing key ends here with 404, before any database work.
                throw new HttpException(404, "No such look-up.");
        }
        List<string[]> items = new List<string[]>();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            // The appended % makes a prefix match, so text=Ind finds "Indian Rupee"; a missing
            // text gives just "%", which lists every row.
            cmd.Parameters.AddWithValue("@text", context.Request.QueryString["text"] + "%");
            con.Open();
            using (SqlDataReader reader = cmd.ExecuteReader())
                while (reader.Read())
                    items.Add(new string[] { reader.GetString(0), Convert.ToString(reader[1]) });
        }
        context.Response.ContentType = "application/json";
        context.Response.Write(new JavaScriptSerializer().Serialize(items));
    }
}
