-- Database belrarix (PostgreSQL): the table BelrarixDataContext maps, with its columns in the order
-- BelrarixDataInterface's bulk copy writes them (SqlBulkCopy maps columns by position).
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE IF NOT EXISTS dbo.dravilio_PricesIntraday (
  UpdateDate date NOT NULL,
  UpdateTime time NOT NULL,
  Symbol varchar(20) NOT NULL,
  Phase varchar(100),
  LastPrice numeric(19,6) NOT NULL,
  LastVolume bigint NOT NULL,
  LastUpdated boolean NOT NULL,
  BidPrice numeric(19,6) NOT NULL,
  BidVolume bigint NOT NULL,
  BidHasChanged boolean NOT NULL,
  AskPrice numeric(19,6) NOT NULL,
  AskVolume bigint NOT NULL,
  AskHasChanged boolean NOT NULL,
  VolumeTotal bigint,
  PriceId bigserial PRIMARY KEY
);
