/// <summary>
/// Tests the local-currency conversion page. Each test inserts a debit line of 100 in currency 2 on
/// its own date and opens the page with that date filled in. It then fires grid callbacks and reads
/// the line's local amount back from the database. Using a separate date per test keeps the tests
/// from touching each other's rows.
/// </summary>
public class ConvertToLocalCurrencyTests
{
    // A foreign-currency line of segment 1 on the given date, for 100.
    static int Line(string date) => (int)Db.Scalar("insert into Trans_JournalVoucherDetail (JournalVoucherDetail_CompanyID, JournalVoucherDetail_ExchangeSegmentID, "
        + "JournalVoucherDetail_VoucherNumber, JournalVoucherDetail_TransactionDate, JournalVoucherDetail_Currency, JournalVoucherDetail_AmountDr) "
        + "values ('COR0000001', 1, 'U0001', $1::timestamp, 2, 100) returning JournalVoucherDetail_ID", date);

    static object Local(int line) => Db.Scalar("select JournalVoucherDetail_LocalAmountDr from Trans_JournalVoucherDetail where JournalVoucherDetail_ID = $1", line);

    static async Task<Browser> Open(string date)
    {
        var browser = new Browser();
        await browser.Get("ConvertToLocalCurrency.aspx");
        // Every value equal to the current DtFrom is replaced, which also covers DtTo while both
        // still show the same date.
        browser.Html = browser.Html.Replace("value=\"" + browser.Field("DtFrom") + "\"", "value=\"" + DateTime.Parse(date).ToString("dd-MM-yyyy") + "\"");
        return browser;
    }

    [Fact]
    public async Task ListsDatesWithoutRateThenGeneratesAtTheRate()
    {
        int line = Line("2026-11-02");
        var browser = await Open("2026-11-02");
        string html = await browser.Callback("GvDateDtl", "CB:Show~G");
        Assert.Contains("\"cpDivShowHide\":\"T\"", html);
        Assert.Contains("<td>02 Nov 2026</td><td>Monday</td>", html);
        // The as cast gives null for DBNull too, so this only checks that no amount was written.
        Assert.Null(Local(line) as decimal?);

        Db.Scalar("insert into Trans_FXRate (FXRate_Date, FXRate_FromCurrency, FXRate_ToCurrency, FXRate_Rate) values ('2026-11-02', 2, 1, 83.5)");
        html = await browser.Callback("GvDateDtl", "CB:Show~G");
        Assert.Contains("\"cpShowUpdateDeleteStatus\":\"U\"", html);
        // 100 at rate 83.5 gives 8350.
        Assert.Equal(8350m, Local(line));
    }

    [Fact]
    public async Task DeleteUndoesGenerate()
    {
        int line = Line("2026-11-03");
        Db.Scalar("insert into Trans_FXRate (FXRate_Date, FXRate_FromCurrency, FXRate_ToCurrency, FXRate_Rate) values ('2026-11-03', 2, 1, 80)");
        var browser = await Open("2026-11-03");
        await browser.Callback("GvDateDtl", "CB:Show~A");
        // 100 at rate 80 gives 8000.
        Assert.Equal(8000m, Local(line));
        string html = await browser.Callback("GvDateDtl", "CB:Show~G", ("ForGenOrDel", "D"));
        Assert.Contains("\"cpShowUpdateDeleteStatus\":\"D\"", html);
        // The delete must set the column back to SQL null.
        Assert.Equal(DBNull.Value, Local(line));
    }
}
