/// <summary>
/// Tests the ISIN grid of a product series. Open grants page access, seeds one active ISIN and
/// starts a new grid row. Insert then posts that row through the grid's UPDATE callback. Each test
/// uses its own series id, from 70 to 72, so the rows it checks are its own.
/// </summary>
public class ProductDetailsTests
{
    // The ISIN page of a series that has one active ISIN from 2026-01-01.
    static async Task<Browser> Open(int series)
    {
        // The conflict clause lets every test run this same grant.
        Db.Scalar("insert into tbl_trans_PageAccess values ('1', 'productdetails.aspx') on conflict do nothing");
        // The number is built from the series id, so series 70 gives INE000A070.
        Db.Scalar("insert into Master_ISIN (ISIN_ProductID, ISIN_ProductSeriesID, ISIN_CurrencyID, ISIN_Number, ISIN_ExistenceFrom, ISIN_FaceValue, ISIN_PaidUpValue, ISIN_IsActive) "
            + "values (7, $1, 1, 'INE000A0' || $1, '2026-01-01', 10, 10, 'Y')", series);
        var browser = new Browser();
        await browser.Get("productdetails.aspx?productid=7&seriesid=" + series);
        await browser.Callback("grdisindetails", "NEW");
        return browser;
    }

    /// <summary>
    /// The face value is always 10 and the paid-up value is never posted.
    /// </summary>
    static Task<string> Insert(Browser browser, string number, string from, string active) => browser.Callback("grdisindetails", "UPDATE",
        ("grdisindetails$e$isin_number", number), ("grdisindetails$e$isin_existencefrom", from), ("grdisindetails$e$isin_facevalue", "10"), ("grdisindetails$e$isin_isactive", active));

    [Fact]
    public async Task ANewActiveIsinRetiresTheLatestOne()
    {
        var browser = await Open(70);
        // The columns are number, from, to, face value, paid-up value and status, with an empty to
        // date while the ISIN is active.
        Assert.Contains("<td>INE000A070</td><td>2026-01-01</td><td></td><td>10.00</td><td>10.00</td><td>Active</td>", browser.Html);
        string html = await Insert(browser, "INE000B070", "2026-12-01", "Y");
        // Adding an active ISIN from 2026-12-01 closes the earlier one on 2026-11-30, the day
        // before, and marks it InActive.
        Assert.Contains("<td>INE000A070</td><td>2026-01-01</td><td>2026-11-30</td><td>10.00</td><td>10.00</td><td>InActive</td>", html);
        // The paid-up value shows 0.00 because Insert does not post it.
        Assert.Contains("<td>INE000B070</td><td>2026-12-01</td><td></td><td>10.00</td><td>0.00</td><td>Active</td>", html);
    }

    [Fact]
    public async Task InactiveOrUndatedIsinIsRefused()
    {
        var browser = await Open(71);
        Assert.Contains("\"cpInsertError\":\"You Cant Update INActive ISIN\"", await Insert(browser, "INE000B071", "2026-12-01", "N"));
        // A new row is started before every retry, because each refused insert is followed by
        // another NEW.
        await browser.Callback("grdisindetails", "NEW");
        Assert.Contains("\"cpInsertError\":\"From Date Can\\u0027t Be Blank\"", await Insert(browser, "INE000B071", "", "Y"));
        await browser.Callback("grdisindetails", "NEW");
        // A blank active flag is refused just like "N".
        Assert.Contains("\"cpInsertError\":\"You Cant Update INActive ISIN\"", await Insert(browser, "INE000B071", "2026-12-01", ""));
        Assert.Equal(1L, Db.Scalar("select count(*) from Master_ISIN where ISIN_ProductSeriesID = 71"));
    }

    [Fact]
    public async Task EditingAnIsinUpdatesThatRow()
    {
        var browser = await Open(72);
        // EDIT:0 opens the first grid row, which is the seeded ISIN.
        await browser.Callback("grdisindetails", "EDIT:0");
        Assert.Contains("<td>INE000A072</td><td>2026-01-01</td><td></td><td>20.00</td><td>10.00</td><td>Active</td>",
            await browser.Callback("grdisindetails", "UPDATE", ("grdisindetails$e$isin_facevalue", "20"), ("grdisindetails$e$isin_isactive", "Y")));
        await browser.Callback("grdisindetails", "EDIT:0");
        // On edit, a blank number and a blank active flag are accepted. The row keeps its from
        // date and still shows Active.
        Assert.Contains("<td></td><td>2026-01-01</td><td></td><td>30.00</td><td>10.00</td><td>Active</td>",
            await browser.Callback("grdisindetails", "UPDATE", ("grdisindetails$e$isin_number", ""), ("grdisindetails$e$isin_facevalue", "30"), ("grdisindetails$e$isin_isactive", "")));
    }
}
