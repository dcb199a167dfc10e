/// <summary>
/// Tests the F&amp;O exchange product series page end to end. Each test calls Open, which seeds one
/// product and one series and then loads the page with that product's id and type. The test then
/// drives the page's callbacks, reading results from the page HTML or the callback response and
/// checking the stored rows through Series or direct queries. Tests start from different ticker
/// codes, so their rows stay apart.
/// </summary>
public class FoExchProductsDetailsTests
{
    // A product of segment 5 with one series, its ticker code given.
    static async Task<(Browser, int)> Open(string type, string tickerCode)
    {
        // The identifier follows the type: "FUTURE" gives FUTCUR and any other type, such as
        // "OPTION", gives OPTCUR. The same choice is repeated for the series row so that product
        // and series agree.
        int product = (int)Db.Scalar("insert into Master_Products (Products_Name, Products_FOIdentifier, Products_Series, Products_ExchSegmentID) values ('USDINR', $1, 'XX', 5) returning Products_ID", type == "FUTURE" ? "FUTCUR" : "OPTCUR");
        // The seeded series expires on 2026-12-29 with strike 85 and lot 1000. The refusal test
        // resubmits exactly that expiry and strike to hit an existing series.
        Db.Scalar("insert into Master_Equity (Equity_ProductID, Equity_ExchSegmentID, Equity_EffectUntil, Equity_TickerSymbol, Equity_FOIdentifier, Equity_Series, Equity_StrikePrice, Equity_TradingLot, Equity_TickerCode) "
            + "values ($1, 5, '2026-12-29', 'USDINR', $2, 'XX', 85, 1000, $3)", product, type == "FUTURE" ? "FUTCUR" : "OPTCUR", tickerCode);
        var browser = new Browser();
        // The Type in the query string decides whether the grid shows a Strike Price column: it is
        // absent for FUTURE and present for OPTION.
        await browser.Get("Fo_ExchProductsDetails.aspx?id=" + product + "&Type=" + type);
        return (browser, product);
    }

    /// <summary>
    /// The series id comes back as an object, so callers cast it. The delete test expects null once
    /// the row is gone.
    /// </summary>
    static object Series(int product, string tickerCode) => Db.Scalar("select Equity_SeriesID from Master_Equity where Equity_ProductID = $1 and Equity_TickerCode = $2", product, tickerCode);

    [Fact]
    public async Task ListsAddsEditsAndDeletesSeries()
    {
        var (browser, product) = await Open("FUTURE", "T100");
        Assert.Contains("<td>T100</td>", browser.Html);
        Assert.DoesNotContain("Strike Price</th>", browser.Html);

        await browser.Callback("ASPxCallbackPanel1", "CB:AddNew");
        // The expiry date is typed as day-month-year, and the grid shows it as 2027-01-26 on the
        // next line.
        await browser.Callback("ASPxCallbackPanel1", "CB:SaveNew", ("txtExpDate", "26-01-2027"), ("txtLOT", "1000"), ("txtTickerSysmbol", "USDINR"), ("txtTickerCode", "T101"));
        int added = (int)Series(product, "T101");
        Assert.Contains("<td>T101</td><td>XX</td><td>2027-01-26</td>", browser.Html);

        await browser.Callback("ASPxCallbackPanel1", "CB:Edit~" + added);
        Assert.Equal("T101", browser.Field("txtTickerCode"));
        // Only the lot and the ticker code are posted. The query below finds lot 2000 and code
        // T102 under the same series id, so the edit changes the existing row and does not add
        // one.
        await browser.Callback("ASPxCallbackPanel1", "CB:SaveOld~" + added, ("txtLOT", "2000"), ("txtTickerCode", "T102"));
        Assert.Equal(2000m, Db.Scalar("select Equity_TradingLot from Master_Equity where Equity_SeriesID = $1 and Equity_TickerCode = 'T102'", added));

        // Delete goes through the grid's callback, not the panel's.
        await browser.Callback("grdExchDetails", "CB:Delete~" + added);
        Assert.Null(Series(product, "T102"));
        Assert.DoesNotContain("<td>T102</td>", browser.Html);
    }

    [Fact]
    public async Task RefusesATakenTickerCodeAndAnExistingSeries()
    {
        var (browser, product) = await Open("OPTION", "T200");
        Assert.Contains("Strike Price</th>", browser.Html);
        // T200 already belongs to the seeded series, so the save is refused by its ticker code.
        string html = await browser.Callback("ASPxCallbackPanel1", "CB:SaveNew", ("txtExpDate", "29-12-2026"), ("txtStrikePrice", "86"), ("txtTickerSysmbol", "USDINR"), ("txtTickerCode", "T200"));
        Assert.Contains("Ticker Code Already Exists", html);
        // The ticker code is new, but expiry 29-12-2026 with strike 85 matches the seeded series,
        // and the refusal is signalled only by cpfast being "Y" in the response.
        html = await browser.Callback("ASPxCallbackPanel1", "CB:SaveNew", ("txtExpDate", "29-12-2026"), ("txtStrikePrice", "85"), ("txtTickerSysmbol", "USDINR"), ("txtTickerCode", "T201"));
        Assert.Contains("\"cpfast\":\"Y\"", html);
        // A count of one means neither save added a row.
        Assert.Equal(1L, Db.Scalar("select count(*) from Master_Equity where Equity_ProductID = $1", product));
    }

    [Fact]
    public async Task ABlankStrikePriceSavesAsZero()
    {
        var (browser, product) = await Open("OPTION", "T300");
        await browser.Callback("ASPxCallbackPanel1", "CB:SaveNew", ("txtExpDate", "29-12-2026"), ("txtStrikePrice", ""), ("txtTickerSysmbol", "USDINR"), ("txtTickerCode", "T301"));
        // An empty strike price is stored as 0.
        Assert.Equal(0m, Db.Scalar("select Equity_StrikePrice from Master_Equity where Equity_ProductID = $1 and Equity_TickerCode = 'T301'", product));
    }
}
