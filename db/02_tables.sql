-- The tables the pages use, in their plainest form.
create table tbl_trans_PageAccess (
    PageAccess_UserID varchar(50) not null,
    PageAccess_Page varchar(200) not null,
    primary key (PageAccess_UserID, PageAccess_Page));

create table Master_Currency (
    Currency_ID serial primary key,
    Currency_Name varchar(100) not null,
    Currency_AlphaCode varchar(10));

create table Trans_FXRate (
    FXRate_ID serial primary key,
    FXRate_Date timestamp not null,
    FXRate_FromCurrency int not null,
    FXRate_ToCurrency int not null,
    FXRate_Rate numeric(28,6) not null);

create table Trans_JournalVoucherDetail (
    JournalVoucherDetail_ID serial primary key,
    JournalVoucherDetail_CompanyID varchar(20),
    JournalVoucherDetail_FinYear varchar(20),
    JournalVoucherDetail_ExchangeSegmentID int,
    JournalVoucherDetail_VoucherNumber varchar(50),
    JournalVoucherDetail_TransactionDate timestamp,
    JournalVoucherDetail_Currency int,
    JournalVoucherDetail_AmountDr numeric(28,4) default 0,
    JournalVoucherDetail_AmountCr numeric(28,4) default 0,
    JournalVoucherDetail_FXRate numeric(28,6),
    JournalVoucherDetail_LocalAmountDr numeric(28,4),
    JournalVoucherDetail_LocalAmountCr numeric(28,4),
    JournalVoucherDetail_ModifyUser int);

create table Trans_FxMargin (
    FxMargin_ID serial primary key,
    FxMargin_DateFrom timestamp not null,
    FxMargin_CurFrom int not null,
    FxMargin_CurTo int not null,
    FxMargin_Rate numeric(28,6),
    FxMargin_CreateUser int,
    FxMargin_CreateDateTime timestamp,
    FxMargin_ModifyUser int,
    FxMargin_ModifyDateTime timestamp);

create table Master_Products (
    Products_ID serial primary key,
    Products_Name varchar(100),
    Products_FOIdentifier varchar(20),
    Products_Series varchar(20),
    Products_ExchSegmentID int);

create table Master_Equity (
    Equity_SeriesID serial primary key,
    Equity_ProductID int,
    Equity_ExchSegmentID int,
    Equity_EffectUntil timestamp,
    Equity_TickerSymbol varchar(50),
    Equity_FOIdentifier varchar(20),
    Equity_Series varchar(20),
    Equity_StrikePrice numeric(28,4) default 0,
    Equity_TradingLot numeric(28,4) default 0,
    Equity_TradingUOM varchar(20),
    Equity_DeliveryUOM varchar(20),
    Equity_QuoteCurrencyID int,
    Equity_PriceUnits numeric(28,4),
    Equity_PriceUOM varchar(20),
    Equity_PriceTick numeric(28,4),
    Equity_TickerCode varchar(50));

create table Master_ISIN (
    ISIN_Id serial primary key,
    ISIN_ProductID int,
    ISIN_ProductSeriesID int,
    ISIN_CurrencyID int,
    ISIN_Number varchar(20),
    ISIN_ExistenceFrom timestamp,
    ISIN_ExistenceUntil timestamp,
    ISIN_FaceValue numeric(28,4),
    ISIN_PaidUpValue numeric(28,4),
    ISIN_IsActive char(1));

create table Tbl_master_Contact (
    Cnt_InternalID varchar(20) primary key,
    Cnt_UCC varchar(20),
    Cnt_FirstName varchar(100),
    Cnt_BranchID int);

create table Master_Terminal (
    Terminal_ID varchar(20),
    Terminal_ExchSegmentID int);

create table Trans_ExchangeTrades (
    ExchangeTrades_ID serial primary key,
    ExchangeTrades_CompanyID varchar(20),
    ExchangeTrades_Segment int,
    ExchangeTrades_TradeDate timestamp,
    ExchangeTrades_SettlementNumber varchar(20),
    ExchangeTrades_SettlementType varchar(10),
    ExchangeTrades_CustomerUCC varchar(20),
    ExchangeTrades_CustomerID varchar(20),
    ExchangeTrades_BranchID int,
    ExchangeTrades_TerminalID varchar(20),
    ExchangeTrades_SecurityCode varchar(50),
    ExchangeTrades_SecuritySymbol varchar(50),
    ExchangeTrades_SecurityType varchar(20),
    ExchangeTrades_SecurityExpiry timestamp,
    ExchangeTrades_SecuritySeries varchar(20),
    ExchangeTrades_SecurityStrikePrice numeric(28,4),
    ExchangeTrades_ProductSeriesID int,
    ExchangeTrades_BuySell char(1),
    ExchangeTrades_Quantity numeric(28,4),
    ExchangeTrades_Price numeric(28,4),
    ExchangeTrades_ModifyUser varchar(20));
