/*
 * Holds one row of dbo.PricesIntradayTrades: the date and time, the symbol, the last price and
 * volume, and the phase. Each column maps to its private field through Storage, and the setters
 * only store a differing value without raising any event. Phase follows the volume here, but in
 * the quote row it comes before the prices, so the two tables do not share one column order.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrarix.Data.Finance.LiquidTickData
{
	/// <summary>
	/// Maps one trade row of dbo.PricesIntradayTrades, in the column order the bulk copy of lasts
	/// writes. There is no primary key, so the rows are read only.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PricesIntradayTrades")]
	public class PricesIntradayTrade
	{
		
		/// <summary>
		/// Date NOT NULL: only the day is stored, and the time of the trade goes in the separate
		/// Time column.
		/// </summary>
		private System.DateTime _UpdateDate;
		
		private System.TimeSpan _UpdateTime;
		
		private string _Symbol;
		
		/// <summary>
		/// Decimal(19,6): six decimal places and up to 13 whole digits.
		/// </summary>
		private decimal _LastPrice;
		
		private long _LastVolume;
		
		private string _Phase;
		
		public PricesIntradayTrade()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdateDate", DbType="Date NOT NULL")]
		public System.DateTime UpdateDate
		{
			get
			{
				return this._UpdateDate;
			}
			set
			{
				if ((this._UpdateDate != value))
				{
					this._UpdateDate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdateTime", DbType="Time NOT NULL")]
		public System.TimeSpan UpdateTime
		{
			get
			{
				return this._UpdateTime;
			}
			set
			{
				if ((this._UpdateTime != value))
				{
					this._UpdateTime = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Symbol", DbType="VarChar(20) NOT NULL", CanBeNull=false)]
		public string Symbol
		{
			get
			{
				return this._Symbol;
			}
			set
			{
				if ((this._Symbol != value))
				{
					this._Symbol = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastPrice", DbType="Decimal(19,6) NOT NULL")]
		public decimal LastPrice
		{
			get
			{
				return this._LastPrice;
			}
			set
			{
				if ((this._LastPrice != value))
				{
					this._LastPrice = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastVolume", DbType="BigInt NOT NULL")]
		public long LastVolume
		{
			get
			{
				return this._LastVolume;
			}
			set
			{
				if ((this._LastVolume != value))
				{
					this._LastVolume = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false matches NOT NULL; up to 100 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Phase", DbType="VarChar(100) NOT NULL", CanBeNull=false)]
		public string Phase
		{
			get
			{
				return this._Phase;
			}
			set
			{
				if ((this._Phase != value))
				{
					this._Phase = value;
				}
			}
		}
	}
}
