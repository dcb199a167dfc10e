-- A product's contract series (table 0) and the product's FOIdentifier and Series (table 1).
create function Fetch_FoExchProductsDetails(module text, productid int) returns setof refcursor language plpgsql as $$
declare series refcursor := 'series'; product refcursor := 'product';
begin
    open series for select Equity_SeriesID, Equity_ExchSegmentID, Equity_TickerSymbol, Equity_TickerCode, Equity_Series,
        Equity_EffectUntil, Equity_StrikePrice, Equity_TradingLot
        from Master_Equity where Equity_ProductID = productid order by Equity_EffectUntil, Equity_StrikePrice, Equity_SeriesID;
    return next series;
    open product for select Products_FOIdentifier as FOIdentifier, Products_Series as Series from Master_Products where Products_ID = productid;
    return next product;
end $$;
