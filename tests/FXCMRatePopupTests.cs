/// <summary>
/// Tests the FX rate popup. The type initializer inserts two currencies once and keeps their IDs.
/// Open grants page access first, because PageAccessTests deletes that row. Then it loads the popup
/// in add mode or for an existing ID. Each test posts the form and checks both the page's alert and
/// the row written to Trans_FxMargin.
/// </summary>
public class FXCMRatePopupTests
{
    static readonly int Dollar = (int)Db.Scalar("insert into Master_Currency (Currency_Name, Currency_AlphaCode) values ('US Dollar', 'USD') returning Currency_ID");
    static readonly int Euro = (int)Db.Scalar("insert into Master_Currency (Currency_Name, Currency_AlphaCode) values ('Euro', 'EUR') returning Currency_ID");

    static async Task<Browser> Open(string id)
    {
        // on conflict makes repeated grants harmless.
        Db.Scalar("insert into tbl_trans_PageAccess values ('1', 'FXCMRatePopup.aspx') on conflict do nothing");
        var browser = new Browser();
        await browser.Get("FXCMRatePopup.aspx?id=" + id);
        return browser;
    }

    [Fact]
    public async Task AddsARateThenEditsIt()
    {
        var browser = new Browser();
        // The autocomplete list must pair the display text with the currency ID.
        Assert.Contains("[\"US Dollar [USD]\",\"" + Dollar + "\"]", await browser.Get("GenericAjaxList.ashx?key=Currency&text=US"));
        browser = await Open("Add");
        // Each currency needs both its display text and its hidden ID field.
        string html = await browser.Post(("txtFromCurrency", "US Dollar [USD]"), ("txtFromCurrency_hidden", Dollar.ToString()), ("txtToCurrency", "Euro [EUR]"),
            ("txtToCurrency_hidden", Euro.ToString()), ("DtAddRateDate", "01-12-2026"), ("txtFXRate", "1.25"), ("btnSave", "Save"));
        Assert.Contains("alert('Successfully Saved')", html);
        // The cast throws if the save wrote no matching row.
        int id = (int)Db.Scalar("select FxMargin_ID from Trans_FxMargin where FxMargin_CurFrom = $1 and FxMargin_CurTo = $2 and FxMargin_DateFrom = '2026-12-01' and FxMargin_Rate = 1.25", Dollar, Euro);

        browser = await Open(id.ToString());
        Assert.Equal("US Dollar [USD]", browser.Field("txtFromCurrency"));
        // In edit mode the date is shown read-only.
        Assert.Contains("value=\"01-12-2026\" readonly=\"readonly\"", browser.Html);
        // Only the rate changes; every other field comes from the loaded form.
        html = await browser.Post(("txtFXRate", "1.5"), ("btnSave", "Save"));
        Assert.Contains("alert('Successfully Saved')", html);
        // The edit must also record modifying user 1.
        Assert.Equal(1.5m, Db.Scalar("select FxMargin_Rate from Trans_FxMargin where FxMargin_ID = $1 and FxMargin_ModifyUser = 1", id));
    }

    [Fact]
    public async Task SameCurrencyTwiceIsRefused()
    {
        var browser = await Open("Add");
        string html = await browser.Post(("txtFromCurrency", "Euro [EUR]"), ("txtFromCurrency_hidden", Euro.ToString()), ("txtToCurrency", "Euro [EUR]"),
            ("txtToCurrency_hidden", Euro.ToString()), ("DtAddRateDate", "02-12-2026"), ("txtFXRate", "1"), ("btnSave", "Save"));
        Assert.Contains("alert('From Currency and To Currency can not be same.')", html);
        // count(*) returns bigint, which arrives as long.
        Assert.Equal(0L, Db.Scalar("select count(*) from Trans_FxMargin where FxMargin_DateFrom = '2026-12-02'"));
    }
}
