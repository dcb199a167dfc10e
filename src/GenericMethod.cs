using System;
using System.Web;

public class GenericMethod
{
    public enum WhichCall { Insert }

    #region Methods
    // Turns away a user who may not open the current page.
    public void PageInitializer(WhichCall Call, string[] Parameters)
    {
        new DBEngine(string.Empty).Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());
    }

    // The look-up key that GenericAjaxList.ashx answers for currencies.
    public string GetCurrencyDetail()
    {
        return "Currency";
    }
    #endregion
}
