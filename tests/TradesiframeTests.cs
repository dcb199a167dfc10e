/// <summary>
/// Tests trade file import. Upload posts a CSV of the fixed header plus the given rows through the
/// page's Import button. The page then reports unknown clients, terminals and products with a
/// settlement summary and asks Yes or No. Posting Yes stores the trades, and a later Assign Client
/// post links a client that was unknown.
/// </summary>
public class TradesiframeTests
{
    /// <summary>
    /// Every row must follow this column order.
    /// </summary>
    const string Header = "TradeDate,SettlementNo,SettlementType,ClientCode,TerminalID,TickerCode,Symbol,InstrumentType,Expiry,Series,StrikePrice,BuySell,Quantity,Price\n";

    static async Task<Browser> Upload(string file)
    {
        var browser = new Browser();
        await browser.Get("Tradesiframe.aspx");
        await browser.Upload("OFDSelectFile", "trades.csv", Header + file, ("ddlFileList", "1"), ("BtnSave", "Import"));
        return browser;
    }

    [Fact]
    public async Task ImportsAFileAndSettlesWhatItLeavesOver()
    {
        // Only client CL1, terminal TM1 and ticker TK1 are known, so CL2, TM9 and TK2 in the file
        // are reported.
        Db.Scalar("insert into Tbl_master_Contact values ('CNT001', 'CL1', 'Known Client', 2)");
        Db.Scalar("insert into Master_Terminal values ('TM1', 1)");
        Db.Scalar("insert into Master_Equity (Equity_ExchSegmentID, Equity_TickerCode) values (1, 'TK1')");
        var browser = await Upload("2026-12-10,2026234,N,CL1,TM1,TK1,USDINR,FUTCUR,2026-12-29,XX,0,B,10,5.5\n"
            + "2026-12-10,2026234,N,CL2,TM1,TK1,USDINR,FUTCUR,2026-12-29,XX,0,S,4,6\n"
            + "2026-12-10,2026234,N,CL1,TM9,TK2,EURINR,FUTCUR,2026-12-29,XX,0,B,1,90\n");
        string html = browser.Html;
        Assert.Contains("Some ProductIds Are Missing.", html);
        Assert.Contains("<td>CL2</td>", html);
        // Summary for settlement 2026234: three trades, buys of 10 × 5.5 + 1 × 90 = 145, sells of
        // 4 × 6 = 24, and a net of 24 − 145 = −121.
        Assert.Contains("<td align=\"left\">2026234</td><td align=\"left\">N</td><td align=\"right\">3</td><td align=\"right\">145.00</td><td align=\"right\">24.00</td><td align=\"right\" nowrap>-121.00</td>", html);
        Assert.Contains("<td>TM9</td>", html);
        Assert.Contains("<tr id=\"trYesNo\">", html);

        Assert.Contains("Data Updated Successfully", await browser.Post(("btnYes", "Yes")));
        // After Yes, the TK2 trade is joined to a series with ticker TK2, so the import made that
        // series.
        Assert.Equal(1L, Db.Scalar("select count(*) from Trans_ExchangeTrades t join Master_Equity e on e.Equity_SeriesID = t.ExchangeTrades_ProductSeriesID where e.Equity_TickerCode = 'TK2'"));

        Db.Scalar("insert into Tbl_master_Contact values ('CNT002', 'CL2', 'New Client', 3)");
        await browser.Post(("txtClient", "New Client [CL2]"), ("txtClient_hidden", "CNT002"), ("btnCust", "Assign Client"));
        // The trade takes branch 3, the last value of the contact row inserted above.
        Assert.Equal(3, Db.Scalar("select ExchangeTrades_BranchID from Trans_ExchangeTrades where ExchangeTrades_CustomerUCC = 'CL2' and ExchangeTrades_CustomerID = 'CNT002'"));
    }

    [Fact]
    public async Task ALockedTradeDateImportsNothing()
    {
        var browser = await Upload("2020-03-02,2020044,N,CL1,TM1,TK1,USDINR,FUTCUR,2020-03-27,XX,0,B,1,75\n");
        // A trade dated 2 March 2020 falls inside the locked period, so the whole file is refused.
        Assert.Contains("Trades up to 31 Mar 2020 are locked. Nothing imported.", browser.Html);
        Assert.Equal(0L, Db.Scalar("select count(*) from Trans_ExchangeTrades where ExchangeTrades_TradeDate = '2020-03-02'"));
    }

    [Fact]
    public async Task AProductThatCannotBeMadeIsReported()
    {
        // The expiry is blank, so no product can be made for TK3.
        var browser = await Upload("2026-12-11,2026235,N,CL1,TM1,TK3,GBPINR,FUTCUR,,XX,0,B,1,100\n");
        string html = await browser.Post(("btnYes", "Yes"));
        // The failure shows as an error message, not as success.
        Assert.DoesNotContain("Data Updated Successfully", html);
        Assert.Contains("Error importing.", html);
    }
}
