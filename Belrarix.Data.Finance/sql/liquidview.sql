-- Database liquidview (PostgreSQL): the tables LiquidTickDataTEST01DataContext and
-- LiquidViewLinqDataContext map, and the SpikeArb settings view. The bulk-copied tables keep their
-- columns in the order LiquidTickDataInterface writes them (SqlBulkCopy maps columns by position).
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.PricesIntradayTrades (
  UpdateDate date NOT NULL,
  UpdateTime time NOT NULL,
  Symbol varchar(20) NOT NULL,
  LastPrice numeric(19,6) NOT NULL,
  LastVolume bigint NOT NULL,
  Phase varchar(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.PricesIntradayQuotes (
  UpdateDate date NOT NULL,
  UpdateTime time NOT NULL,
  Symbol varchar(20) NOT NULL,
  Phase varchar(100) NOT NULL,
  LastPrice numeric(19,6) NOT NULL,
  LastVolume bigint NOT NULL,
  LastUpdated boolean NOT NULL,
  BidPrice numeric(19,6) NOT NULL,
  BidVolume bigint NOT NULL,
  BidUpdated boolean NOT NULL,
  AskPrice numeric(19,6) NOT NULL,
  AskVolume bigint NOT NULL,
  AskUpdated boolean NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.TickSizes (
  TickSizeId serial PRIMARY KEY,
  TickSizeName varchar(255) NOT NULL,
  ExchangeMIC char(4) NOT NULL,
  IsDynamic boolean NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.TickSizeValues (
  TickSizeValueId serial PRIMARY KEY,
  TickSizeId int NOT NULL REFERENCES dbo.TickSizes,
  LowerPriceLimit numeric(19,6),
  TickValue numeric(19,6) NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.ViewInstrumentsStocks (
  InstrumentId int PRIMARY KEY,
  AssetId int NOT NULL,
  Symbol varchar(20) NOT NULL,
  Name varchar(250) NOT NULL,
  MarketMIC char(4) NOT NULL,
  CurrencyId int,
  ISIN char(12),
  Sedol varchar(7),
  SettlementDays int NOT NULL,
  UMTF varchar(10),
  Cusip char(9),
  IndexId varchar(20) NOT NULL,
  IndustrySubId int NOT NULL,
  Bloomberg varchar(20),
  Reuters varchar(20),
  Currency varchar(20) NOT NULL,
  eSignal varchar(20),
  SterlingTrader varchar(20),
  GoogleFinance varchar(20),
  YahooFinance varchar(20),
  IndustrySub varchar(255) NOT NULL,
  Industry varchar(255) NOT NULL,
  IndustryGroup varchar(255) NOT NULL,
  IndustryGroupSector varchar(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.ViewInstrumentsStocksListings (
  ListingId int PRIMARY KEY,
  StockId int NOT NULL,
  InstrumentId int NOT NULL REFERENCES dbo.ViewInstrumentsStocks,
  ExchangeMIC char(4) NOT NULL,
  ListingCurrency varchar(20) NOT NULL,
  TickSizeId int NOT NULL REFERENCES dbo.TickSizes,
  LocalSymbol varchar(20) NOT NULL,
  BloombergListing varchar(20),
  ReutersListing varchar(20),
  ISIN char(12),
  Sedol varchar(7),
  UMTF varchar(10),
  SettlementDays int NOT NULL,
  BloombergSecurity varchar(20),
  ReutersSecurity varchar(20),
  SecurityCurrency varchar(20) NOT NULL,
  Symbol varchar(20) NOT NULL,
  CurrencyId int,
  eSignal varchar(20),
  SterlingTrader varchar(20),
  GoogleFinance varchar(20),
  YahooFinance varchar(20),
  IndexId varchar(20) NOT NULL,
  IndustrySubId int NOT NULL,
  Cusip char(9),
  MarketMIC char(4) NOT NULL
);

CREATE TABLE IF NOT EXISTS dbo.StrategySettingsSpikeArb (
  StockId int PRIMARY KEY,
  IsEnabledPrimary boolean NOT NULL,
  IsEnabledChix boolean NOT NULL,
  IsEnabledBATE boolean NOT NULL,
  Band1Enabled boolean NOT NULL,
  Band1Percent numeric(6,4) NOT NULL,
  Band1Value numeric(6,0) NOT NULL,
  Band1Window numeric(6,5) NOT NULL,
  Band2Enabled boolean NOT NULL,
  Band2Percent numeric(6,4) NOT NULL,
  Band2Value numeric(6,0) NOT NULL,
  Band2Window numeric(6,5) NOT NULL,
  Band3Enabled boolean NOT NULL,
  Band3Percent numeric(6,4) NOT NULL,
  Band3Value numeric(6,0) NOT NULL,
  Band3Window numeric(6,5) NOT NULL,
  Band4Enabled boolean NOT NULL,
  Band4Percent numeric(6,4) NOT NULL,
  Band4Value numeric(6,0) NOT NULL,
  Band4Window numeric(6,5) NOT NULL
);

-- Each stock's SpikeArb settings with the stock's own data, found through its listings.
CREATE OR REPLACE VIEW dbo.ViewStrategySpikeArbSettings AS
SELECT s.*, i.SterlingTrader, i.MarketMIC, i.Currency, i.IndexId, i.ISIN,
       i.IndustryGroupSector AS Sector, i.IndustryGroup, i.Industry
FROM dbo.StrategySettingsSpikeArb s
JOIN (SELECT DISTINCT StockId, InstrumentId FROM dbo.ViewInstrumentsStocksListings) l ON l.StockId = s.StockId
JOIN dbo.ViewInstrumentsStocks i ON i.InstrumentId = l.InstrumentId;
