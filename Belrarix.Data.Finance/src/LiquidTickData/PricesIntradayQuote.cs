/*
 * Holds one row of dbo.PricesIntradayQuotes as a plain LINQ to SQL entity. Each ColumnAttribute
 * names a private field as Storage, so the mapper reads and writes that field directly and does
 * not go through the property setter. The setters store a value only when it differs and raise no
 * change events, so nothing outside the object learns of an edit.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrarix.Data.Finance.LiquidTickData
{
	/// <summary>
	/// Maps one quote row of dbo.PricesIntradayQuotes: last, bid and ask prices, each with its volume
	/// and an updated flag, in the column order the bulk copy of quotes writes. Read only (no key).
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PricesIntradayQuotes")]
	public class PricesIntradayQuote
	{
		
		/// <summary>
		/// Date NOT NULL column: only the calendar day is kept, so any time of day on this DateTime
		/// is dropped when it is written; the time of the quote goes in UpdateTime.
		/// </summary>
		private System.DateTime _UpdateDate;
		
		/// <summary>
		/// Time NOT NULL column, which holds 00:00:00 up to 23:59:59.9999999; a TimeSpan of a whole
		/// day or more, or a negative one, has no value there.
		/// </summary>
		private System.TimeSpan _UpdateTime;
		
		private string _Symbol;
		
		private string _Phase;
		
		private decimal _LastPrice;
		
		private long _LastVolume;
		
		private bool _LastUpdated;
		
		private decimal _BidPrice;
		
		private long _BidVolume;
		
		private bool _BidUpdated;
		
		private decimal _AskPrice;
		
		private long _AskVolume;
		
		private bool _AskUpdated;
		
		public PricesIntradayQuote()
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
				// Assigns only when the value differs; in both cases no event is raised, unlike
				// TickSizeValue, whose setters notify before and after each write.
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
		
		/// <summary>
		/// CanBeNull=false marks null as not allowed for this member, matching the NOT NULL column;
		/// VarChar(20) holds at most 20 characters.
		/// </summary>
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
		
		/// <summary>
		/// Same rules as Symbol, but with room for up to 100 characters.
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
		
		/// <summary>
		/// Decimal(19,6) keeps 13 digits before the point and 6 after, so a price like 12.3456789
		/// has one more decimal place than the column can hold.
		/// </summary>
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
		
		/// <summary>
		/// BigInt and long are both 64-bit, so any volume the column holds fits here exactly.
		/// </summary>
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
		/// Bit NOT NULL reads back only as true or false, which is why the property is a plain bool
		/// and not bool?.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastUpdated", DbType="Bit NOT NULL")]
		public bool LastUpdated
		{
			get
			{
				return this._LastUpdated;
			}
			set
			{
				if ((this._LastUpdated != value))
				{
					this._LastUpdated = value;
				}
			}
		}
		
		/// <summary>
		/// The bid and ask triples below have the same price, volume and flag layout as the last
		/// triple above.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BidPrice", DbType="Decimal(19,6) NOT NULL")]
		public decimal BidPrice
		{
			get
			{
				return this._BidPrice;
			}
			set
			{
				if ((this._BidPrice != value))
				{
					this._BidPrice = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BidVolume", DbType="BigInt NOT NULL")]
		public long BidVolume
		{
			get
			{
				return this._BidVolume;
			}
			set
			{
				if ((this._BidVolume != value))
				{
					this._BidVolume = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BidUpdated", DbType="Bit NOT NULL")]
		public bool BidUpdated
		{
			get
			{
				return this._BidUpdated;
			}
			set
			{
				if ((this._BidUpdated != value))
				{
					this._BidUpdated = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AskPrice", DbType="Decimal(19,6) NOT NULL")]
		public decimal AskPrice
		{
			get
			{
				return this._AskPrice;
			}
			set
			{
				if ((this._AskPrice != value))
				{
					this._AskPrice = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AskVolume", DbType="BigInt NOT NULL")]
		public long AskVolume
		{
			get
			{
				return this._AskVolume;
			}
			set
			{
				if ((this._AskVolume != value))
				{
					this._AskVolume = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AskUpdated", DbType="Bit NOT NULL")]
		public bool AskUpdated
		{
			get
			{
				return this._AskUpdated;
			}
			set
			{
				if ((this._AskUpdated != value))
				{
					this._AskUpdated = value;
				}
			}
		}
	}
}
