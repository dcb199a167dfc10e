/// <summary>
/// Deletes the page's access row, keyed by the path without its query string, then expects Get to
/// throw with status Forbidden.
/// </summary>
public class PageAccessTests
{
    // FXCMRatePopup checks through GenericMethod.PageInitializer, productdetails through DBEngine itself.
    [Theory]
    [InlineData("FXCMRatePopup.aspx?id=Add")]
    [InlineData("productdetails.aspx?productid=7&seriesid=72")]
    public async Task UserWithoutRightsIsTurnedAway(string url)
    {
        Db.Scalar("delete from tbl_trans_PageAccess where PageAccess_Page = $1", url.Split('?')[0]);
        var error = await Assert.ThrowsAsync<HttpRequestException>(() => new Browser().Get(url));
        Assert.Equal(System.Net.HttpStatusCode.Forbidden, error.StatusCode);
    }
}
