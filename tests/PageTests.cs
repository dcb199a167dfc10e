/// <summary>
/// The conversion page must open with both date fields set to the database's current date, in
/// dd-MM-yyyy format.
/// </summary>
public class PageTests
{
    [Fact]
    public async Task ConvertToLocalCurrency_OpensWithTheDatabaseDate()
    {
        var browser = new Browser();
        await browser.Get("ConvertToLocalCurrency.aspx");
        string today = ((DateTime)Db.Scalar("select getdate()")).ToString("dd-MM-yyyy");
        Assert.Equal(today, browser.Field("DtFrom"));
        Assert.Equal(today, browser.Field("DtTo"));
    }
}
