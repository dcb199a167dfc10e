// Stand-in for the back office's sign-in, which is not in this project: each new session gets the keys the pages read, from Web.config's appSettings.
using System;
using System.Configuration;

public class Global : System.Web.HttpApplication
{
    protected void Session_Start(object sender, EventArgs e)
    {
        foreach (string key in new string[] { "userid", "usersegid", "LastCompany", "LastFinYear", "LCKTRADE" })
            Session[key] = ConfigurationManager.AppSettings[key];
    }
}
