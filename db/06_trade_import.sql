-- Trade import. Every file kind is read in one CSV layout (README): a header line, then
-- TradeDate,SettlementNo,SettlementType,ClientCode,TerminalID,TickerCode,Symbol,InstrumentType,Expiry,Series,StrikePrice,BuySell,Quantity,Price
create function day_trades(d timestamp, segment int, company text) returns setof Trans_ExchangeTrades language sql as $$
    select * from Trans_ExchangeTrades t where t.ExchangeTrades_TradeDate = d and t.ExchangeTrades_Segment = segment and t.ExchangeTrades_CompanyID = company $$;

-- Back: LockMsg where the file's trade date is on or before lcktradedate, else '' and five tables: products missing,
-- clients not identified, the summary per settlement, terminal ids not present, the trade date.
create function import_trades(modifyuser text, excsegmt int, filepath text, exchangetrades_companyid text, lcktradedate timestamp, expiredate timestamp)
    returns table(lockmsg text, r1 refcursor, r2 refcursor, r3 refcursor, r4 refcursor, r5 refcursor) language plpgsql as $$
#variable_conflict use_column
declare d timestamp; company text := exchangetrades_companyid;
    products refcursor := 'products'; clients refcursor := 'clients'; summary refcursor := 'summary'; terminals refcursor := 'terminals'; tradedate refcursor := 'tradedate';
begin
    create temp table trade_file (trade_date date, settno text, setttype text, clientcode text, terminalid text, tickercode text, symbol text,
        instrumenttype text, expiry date, series text, strike numeric, buysell text, quantity numeric, price numeric) on commit drop;
    execute format('copy trade_file from %L with (format csv, header)', filepath);
    select max(trade_date) into d from trade_file;
    if d <= lcktradedate then
        return query select 'Trades up to ' || to_char(lcktradedate, 'DD Mon YYYY') || ' are locked. Nothing imported.', null::refcursor, null::refcursor, null::refcursor, null::refcursor, null::refcursor;
        return;
    end if;
    delete from Trans_ExchangeTrades t where t.ExchangeTrades_TradeDate = d and t.ExchangeTrades_Segment = excsegmt and t.ExchangeTrades_CompanyID = company;
    insert into Trans_ExchangeTrades (ExchangeTrades_CompanyID, ExchangeTrades_Segment, ExchangeTrades_TradeDate, ExchangeTrades_SettlementNumber,
        ExchangeTrades_SettlementType, ExchangeTrades_CustomerUCC, ExchangeTrades_CustomerID, ExchangeTrades_BranchID, ExchangeTrades_TerminalID,
        ExchangeTrades_SecurityCode, ExchangeTrades_SecuritySymbol, ExchangeTrades_SecurityType, ExchangeTrades_SecurityExpiry, ExchangeTrades_SecuritySeries,
        ExchangeTrades_SecurityStrikePrice, ExchangeTrades_ProductSeriesID, ExchangeTrades_BuySell, ExchangeTrades_Quantity, ExchangeTrades_Price, ExchangeTrades_ModifyUser)
    select company, excsegmt, f.trade_date, f.settno, f.setttype, f.clientcode, c.Cnt_InternalID, c.Cnt_BranchID, f.terminalid, f.tickercode, f.symbol,
        f.instrumenttype, f.expiry, f.series, f.strike,
        (select min(e.Equity_SeriesID) from Master_Equity e where e.Equity_TickerCode = f.tickercode and e.Equity_ExchSegmentID = excsegmt),
        f.buysell, f.quantity, f.price, modifyuser
    from trade_file f left join Tbl_master_Contact c on c.Cnt_UCC = f.clientcode;
    open products for select distinct ExchangeTrades_SecurityCode from day_trades(d, excsegmt, company) where ExchangeTrades_ProductSeriesID is null;
    open clients for select distinct ExchangeTrades_CustomerUCC as COMEXCHANGETRADES_CUSTOMERUCC from day_trades(d, excsegmt, company) where ExchangeTrades_CustomerID is null;
    open summary for select ExchangeTrades_SettlementNumber as "Sett.No", ExchangeTrades_SettlementType as "Sett.Type", count(*) as "Records",
        sum(case when ExchangeTrades_BuySell = 'B' then ExchangeTrades_Quantity * ExchangeTrades_Price else 0 end) as "Buy Obligation",
        sum(case when ExchangeTrades_BuySell = 'S' then ExchangeTrades_Quantity * ExchangeTrades_Price else 0 end) as "Sell Obligation",
        sum(case when ExchangeTrades_BuySell = 'S' then 1 else -1 end * ExchangeTrades_Quantity * ExchangeTrades_Price) as "Net Obligation"
        from day_trades(d, excsegmt, company) group by 1, 2 order by 1, 2;
    open terminals for select distinct ExchangeTrades_TerminalID as TerminalID from day_trades(d, excsegmt, company) where ExchangeTrades_TerminalID not in
        (select m.Terminal_ID from Master_Terminal m where m.Terminal_ExchSegmentID = excsegmt);
    open tradedate for select d as TradeDate;
    return query select ''::text, products, clients, summary, terminals, tradedate;
end $$;

do $$
declare p text;
begin
    foreach p in array array['Import_BSECDXTrades_CSV', 'Import_BSECDXTrades_BoltPlus', 'Import_CombinedRTS_BSECDX', 'Import_BSECDXTrades_Flash',
        'Import_BSECDXTrades_Odin', 'Import_BSECDXTrades_FlashAdmin', 'Import_BSECDXTrades_Now', 'Import_BSECDXTrades_Greek', 'Import_BSECDXTrades_Influx',
        'Import_BSECDXTrades_OdinTXT', 'Import_BSECDX_ATIN', 'Import_BSECDXTrades_uTrade'] loop
        execute format('create function %s(modifyuser text, excsegmt int, filepath text, exchangetrades_companyid text, lcktradedate timestamp, expiredate timestamp) '
            || 'returns table(lockmsg text, r1 refcursor, r2 refcursor, r3 refcursor, r4 refcursor, r5 refcursor) language sql as %L', p,
            'select * from import_trades(modifyuser, excsegmt, filepath, exchangetrades_companyid, lcktradedate, expiredate)');
    end loop;
end $$;

-- The day's trades whose product is missing.
create function SP_SelectTradeProductBSE(module text, segment int, tradedate timestamp) returns table(ExchangeTrades_SecurityCode text,
    ExchangeTrades_SecuritySymbol text, ExchangeTrades_SecurityType text, ExchangeTrades_SecurityExpiry timestamp, ExchangeTrades_SecuritySeries text,
    ExchangeTrades_SecurityStrikePrice numeric) language sql as $$
    select distinct t.ExchangeTrades_SecurityCode, t.ExchangeTrades_SecuritySymbol, t.ExchangeTrades_SecurityType, t.ExchangeTrades_SecurityExpiry,
        t.ExchangeTrades_SecuritySeries, t.ExchangeTrades_SecurityStrikePrice
    from Trans_ExchangeTrades t
    where t.ExchangeTrades_TradeDate = tradedate and t.ExchangeTrades_Segment = segment and t.ExchangeTrades_ProductSeriesID is null $$;

-- Makes the product and series of a traded ticker code and links that day's trades of it.
create function Import_BSECDXSCRIPT(modifyuser text, excsegmt int, filepath text, tickercode text, companyid text, tradedate timestamp, symbol text,
    securitytype text, expiry timestamp, series text, strikeprice numeric, filetype text) returns void language plpgsql as $$
declare product int; created int;
begin
    select Products_ID into product from Master_Products where Products_Name = symbol and Products_FOIdentifier = securitytype and Products_ExchSegmentID = excsegmt;
    if product is null then
        insert into Master_Products (Products_Name, Products_FOIdentifier, Products_Series, Products_ExchSegmentID)
        values (symbol, securitytype, series, excsegmt) returning Products_ID into product;
    end if;
    insert into Master_Equity (Equity_ProductID, Equity_ExchSegmentID, Equity_EffectUntil, Equity_TickerSymbol, Equity_FOIdentifier, Equity_Series,
        Equity_StrikePrice, Equity_TickerCode)
    values (product, excsegmt, expiry, symbol, securitytype, series, strikeprice, tickercode) returning Equity_SeriesID into created;
    update Trans_ExchangeTrades set ExchangeTrades_ProductSeriesID = created
    where ExchangeTrades_TradeDate = tradedate and ExchangeTrades_Segment = excsegmt and ExchangeTrades_CompanyID = companyid
        and ExchangeTrades_SecurityCode = tickercode and ExchangeTrades_ProductSeriesID is null;
end $$;
