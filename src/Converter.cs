using System;
using System.Globalization;

public class Converter
{
    #region Methods
    // The .NET format string of the back office's date boxes.
    public string GetDateFormat(string Type)
    {
        return "dd-MM-yyyy";
    }

    // Two decimals, or four where the value has more than two.
    public string getFormattedvaluecheckorginaldecimaltwoorfour(decimal Value)
    {
        return Value.ToString(decimal.Round(Value, 2) == Value ? "N2" : "N4", CultureInfo.InvariantCulture);
    }
    #endregion
}
