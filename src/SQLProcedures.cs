/*
 * Calls stored procedures described by parallel arrays of parameter names, type codes and string
 * values. Each value is turned into a typed SqlParameter, and all result sets are filled into a
 * DataSet, or the first table is returned alone. Every call opens its own connection from the
 * DBConnectionDefault app setting.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

public static class SQLProcedures
{
    #region Methods
    public static DataTable SelectProcedureArr(string ProcedureName, string[] InputName, string[] InputType, string[] InputValue)
    {
        DataSet ds = SelectProcedureArrDS(ProcedureName, InputName, InputType, InputValue);
        // A procedure that returns no result set gives an empty DataTable, not null.
        return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
    }

    public static DataSet SelectProcedureArrDS(string ProcedureName, string[] InputName, string[] InputType, string[] InputValue)
    {
        string OutPut = null;
        return SelectProcedureArrDS(ProcedureName, InputName, null, InputType, null, InputValue, ref OutPut);
    }

    // OutputName, where given, is an output parameter of OutputType whose value comes back in OutPut.
    public static DataSet SelectProcedureArrDS(string ProcedureName, string[] InputName, string OutputName, string[] InputType, string OutputType, string[] InputValue, ref string OutPut)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(ProcedureName, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            // Zero means no time limit, so a slow procedure holds the request until it finishes.
            cmd.CommandTimeout = 0;
            // InputType and InputValue are read at the same index as InputName, so they must be at
            // least as long.
            for (int i = 0; i < InputName.Length; i++)
            {
                // A null name skips its slot, so callers can keep array positions fixed.
                if (InputName[i] == null) continue;
                // Example: name "UserID", type "I", value "12" becomes @UserID as int 12.
                SqlParameter p = cmd.Parameters.Add("@" + InputName[i], ParameterType(InputType[i]));
                p.Value = ParameterValue(InputType[i], InputValue[i]);
            }
            SqlParameter output = null;
            if (OutputName != null)
            {
                output = cmd.Parameters.Add("@" + OutputName, ParameterType(OutputType), 4000);
                output.Direction = ParameterDirection.Output;
            }
            new SqlDataAdapter(cmd).Fill(ds);
            // SqlClient fills output parameters only once the results are consumed, which Fill has
            // done by this point.
            if (output != null) OutPut = Convert.ToString(output.Value);
        }
        return ds;
    }

    // Type codes: V varchar, I int, D date and time, C char, DE decimal (empty as null).
    private static SqlDbType ParameterType(string Type)
    {
        switch (Type)
        {
            case "I": return SqlDbType.Int;
            case "D": return SqlDbType.DateTime2;
            case "C": return SqlDbType.Char;
            case "DE": return SqlDbType.Decimal;
            default: return SqlDbType.VarChar;
        }
    }

    private static object ParameterValue(string Type, string Value)
    {
        // A null value is DBNull for every type; a blank one is DBNull for I, D and DE, but stays
        // "" for V and C.
        if (Value == null || (Value.Trim() == "" && Type != "V" && Type != "C")) return DBNull.Value;
        switch (Type)
        {
            // These conversions use the thread's current culture, so how a text such as
            // "05-04-2015" reads as a date depends on the server's culture.
            case "I": return Convert.ToInt32(Value);
            case "D": return Convert.ToDateTime(Value);
            case "DE": return Convert.ToDecimal(Value);
            default: return Value;
        }
    }
    #endregion
}
