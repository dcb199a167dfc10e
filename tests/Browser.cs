/*
 * Drives the back-office site the way a browser does, for integration tests. Browser keeps one
 * cookie-carrying HttpClient and remembers the last page fetched with Get. It rebuilds that page's
 * form from the returned HTML, so Post, Callback and Upload can send the form back with chosen
 * fields changed. Each post replaces Html with the response, so the next post sends the fields of
 * the newest page. Db runs single SQL statements to seed rows and read results. Tests run one at a
 * time because they share one site and one database.
 */
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Drives a page as a browser's form posts do: GET, then POST back every field of the form.
class Browser
{
    public static readonly string Url = Environment.GetEnvironmentVariable("BACKOFFICE_URL") ?? "http://127.0.0.1:8080/";
    /// <summary>
    /// The cookie container carries the session cookie from the GET into later posts, and
    /// BaseAddress lets tests pass relative page paths.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
    /// <summary>
    /// Send posts to this path, so Get must be called before any post.
    /// </summary>
    string page;
    /// <summary>
    /// Settable so a test can edit the page before Fields reads it.
    /// </summary>
    public string Html { get; set; }

    public async Task<string> Get(string url)
    {
        page = url;
        var response = await http.GetAsync(url);
        Html = await response.Content.ReadAsStringAsync();
        // Html is kept even on failure, and the status code travels in the exception for callers
        // to check.
        return response.IsSuccessStatusCode ? Html : throw new HttpRequestException(((int)response.StatusCode) + " " + url, null, response.StatusCode);
    }

    // The form's fields as the browser would send them, with the given ones changed or added.
    public Dictionary<string, string> Fields(params (string Name, string Value)[] changes)
    {
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input\\b[^>]*>"))
        {
            // A missing type counts as text, as browsers treat it.
            string type = Attribute(input.Value, "type") ?? "text", name = Attribute(input.Value, "name");
            if (name == null || type == "submit" || type == "button" || type == "file") continue;
            // Unchecked radios and checkboxes are not sent; among radios that share a name, the
            // last checked one wins.
            if ((type == "radio" || type == "checkbox") && !input.Value.Contains("checked")) continue;
            // A repeated name keeps the last value.
            fields[name] = Attribute(input.Value, "value") ?? "";
        }
        foreach (Match select in Regex.Matches(Html, "<select\\b[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var options = Regex.Matches(select.Groups[2].Value, "<option\\b[^>]*>");
            // With nothing selected, the first option is sent, as a browser does; a select with no
            // options adds no field.
            var chosen = options.FirstOrDefault(o => o.Value.Contains("selected")) ?? options.FirstOrDefault();
            if (chosen != null) fields[WebUtility.HtmlDecode(select.Groups[1].Value)] = Attribute(chosen.Value, "value");
        }
        // Changes are applied last, so they override parsed values; submit buttons are never
        // parsed, so a button must be passed here.
        foreach (var (name, value) in changes) fields[name] = value;
        return fields;
    }

    /// <summary>
    /// Null when the current page has no such field.
    /// </summary>
    public string Field(string name) => Fields().GetValueOrDefault(name);

    // Posts the form back, as a client call (__EVENTTARGET) or a button does.
    public Task<string> Post(params (string Name, string Value)[] changes) => Send(new FormUrlEncodedContent(Fields(changes)));

    /// <summary>
    /// Target and argument come after the changes, so they win over any entry of the same name.
    /// </summary>
    public Task<string> Callback(string target, string argument, params (string, string)[] changes) =>
        Post(changes.Concat(new[] { ("__EVENTTARGET", target), ("__EVENTARGUMENT", argument) }).ToArray());

    public Task<string> Upload(string fileField, string fileName, string content, params (string Name, string Value)[] changes)
    {
        var form = new MultipartFormDataContent();
        foreach (var field in Fields(changes)) form.Add(new StringContent(field.Value), field.Key);
        // The file part goes after all form fields, with its text encoded as ASCII bytes.
        form.Add(new ByteArrayContent(System.Text.Encoding.ASCII.GetBytes(content)), fileField, fileName);
        return Send(form);
    }

    async Task<string> Send(HttpContent content)
    {
        var response = await http.PostAsync(page, content);
        // Replacing Html makes the next post use the form from the new response.
        Html = await response.Content.ReadAsStringAsync();
        // On failure, the message shown is the decoded text between exceptionMessage"> and </h2>,
        // or empty if that text is not found.
        Assert.True(response.IsSuccessStatusCode, WebUtility.HtmlDecode(Regex.Match(Html, "exceptionMessage\">(.*?)</h2>", RegexOptions.Singleline).Groups[1].Value));
        return Html;
    }

    static string Attribute(string tag, string name)
    {
        // Only double-quoted attributes are found, and the first match in the tag is used.
        var m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }
}

// The stack's PostgreSQL database, to set up reference rows and check what the pages wrote.
static class Db
{
    static readonly string Connection = Environment.GetEnvironmentVariable("BACKOFFICE_PG") ?? "Host=127.0.0.1;Port=54329;Username=postgres;Database=backoffice";

    public static object Scalar(string sql, params object[] values)
    {
        // Opens a new connection for each call and disposes it when the method returns.
        using var con = new NpgsqlConnection(Connection);
        con.Open();
        using var cmd = new NpgsqlCommand(sql, con);
        // The values are unnamed, so they bind to $1, $2 and so on in order.
        foreach (var value in values) cmd.Parameters.Add(new NpgsqlParameter { Value = value });
        // Returns the first column of the first row; an SQL null comes back as DBNull.
        return cmd.ExecuteScalar();
    }
}
