/*
 * Maps rows of dbo.ViewInstrumentsStocks to plain LINQ to SQL objects that describe a stock. Each
 * row holds its ids, symbol and name, market code, currency, a set of optional code columns, and a
 * four-level industry classification. No column is marked as the primary key, so LINQ to SQL can
 * query these rows but refuses to insert, update or delete them through SubmitChanges. The class
 * raises no change notifications. Each setter stores the new value only when it differs from the
 * current one, so assigning an equal value does nothing.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace Belrarix.Data.Finance.LiquidView
{
	/// <summary>
	/// With no key column, rows read through this mapping have no identity to match on, so each
	/// query builds its own objects.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ViewInstrumentsStocks")]
	public class ViewInstrumentsStock
	{
		
		private int _InstrumentId;
		
		private int _AssetId;
		
		private string _Symbol;
		
		private string _Name;
		
		private string _MarketMIC;
		
		/// <summary>
		/// Nullable because the column allows NULL; a row without a currency id reads back as null,
		/// not 0.
		/// </summary>
		private System.Nullable<int> _CurrencyId;
		
		private string _ISIN;
		
		private string _Sedol;
		
		private int _SettlementDays;
		
		private string _UMTF;
		
		private string _Cusip;
		
		private string _IndexId;
		
		private int _IndustrySubId;
		
		private string _Bloomberg;
		
		private string _Reuters;
		
		private string _Currency;
		
		private string _eSignal;
		
		private string _SterlingTrader;
		
		private string _GoogleFinance;
		
		private string _YahooFinance;
		
		private string _IndustrySub;
		
		private string _Industry;
		
		private string _IndustryGroup;
		
		private string _IndustryGroupSector;
		
		public ViewInstrumentsStock()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InstrumentId", DbType="Int NOT NULL")]
		public int InstrumentId
		{
			get
			{
				return this._InstrumentId;
			}
			set
			{
				if ((this._InstrumentId != value))
				{
					this._InstrumentId = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AssetId", DbType="Int NOT NULL")]
		public int AssetId
		{
			get
			{
				return this._AssetId;
			}
			set
			{
				if ((this._AssetId != value))
				{
					this._AssetId = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false marks the string columns that are NOT NULL in the database; Symbol,
		/// Name, MarketMIC, IndexId, Currency and the four industry columns carry it.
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
				// String != compares contents, so storing an equal string keeps the existing
				// instance.
				if ((this._Symbol != value))
				{
					this._Symbol = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(250) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this._Name = value;
				}
			}
		}
		
		/// <summary>
		/// Char(4) is fixed width: the database pads a shorter value with trailing spaces, so a
		/// three-letter code reads back with a space at the end.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MarketMIC", DbType="Char(4) NOT NULL", CanBeNull=false)]
		public string MarketMIC
		{
			get
			{
				return this._MarketMIC;
			}
			set
			{
				if ((this._MarketMIC != value))
				{
					this._MarketMIC = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyId", DbType="Int")]
		public System.Nullable<int> CurrencyId
		{
			get
			{
				return this._CurrencyId;
			}
			set
			{
				// Nullable comparison: null != 5 is true and null != null is false, so a change to
				// or from null is stored and a repeated null is not.
				if ((this._CurrencyId != value))
				{
					this._CurrencyId = value;
				}
			}
		}
		
		/// <summary>
		/// ISIN and Cusip are fixed-width Char columns, 12 and 9 wide, but unlike MarketMIC they
		/// may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ISIN", DbType="Char(12)")]
		public string ISIN
		{
			get
			{
				return this._ISIN;
			}
			set
			{
				if ((this._ISIN != value))
				{
					this._ISIN = value;
				}
			}
		}
		
		/// <summary>
		/// VarChar(7), so values keep their own length without padding.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sedol", DbType="VarChar(7)")]
		public string Sedol
		{
			get
			{
				return this._Sedol;
			}
			set
			{
				if ((this._Sedol != value))
				{
					this._Sedol = value;
				}
			}
		}
		
		/// <summary>
		/// A required int with no range enforced here; it holds 0 until a value is loaded or set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SettlementDays", DbType="Int NOT NULL")]
		public int SettlementDays
		{
			get
			{
				return this._SettlementDays;
			}
			set
			{
				if ((this._SettlementDays != value))
				{
					this._SettlementDays = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UMTF", DbType="VarChar(10)")]
		public string UMTF
		{
			get
			{
				return this._UMTF;
			}
			set
			{
				if ((this._UMTF != value))
				{
					this._UMTF = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Cusip", DbType="Char(9)")]
		public string Cusip
		{
			get
			{
				return this._Cusip;
			}
			set
			{
				if ((this._Cusip != value))
				{
					this._Cusip = value;
				}
			}
		}
		
		/// <summary>
		/// A required string of up to 20 characters, unlike the int id columns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndexId", DbType="VarChar(20) NOT NULL", CanBeNull=false)]
		public string IndexId
		{
			get
			{
				return this._IndexId;
			}
			set
			{
				if ((this._IndexId != value))
				{
					this._IndexId = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndustrySubId", DbType="Int NOT NULL")]
		public int IndustrySubId
		{
			get
			{
				return this._IndustrySubId;
			}
			set
			{
				if ((this._IndustrySubId != value))
				{
					this._IndustrySubId = value;
				}
			}
		}
		
		/// <summary>
		/// Bloomberg and Reuters here, and eSignal through YahooFinance below, are nullable
		/// VarChar(20) columns, so any of them may be missing for a given stock.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Bloomberg", DbType="VarChar(20)")]
		public string Bloomberg
		{
			get
			{
				return this._Bloomberg;
			}
			set
			{
				if ((this._Bloomberg != value))
				{
					this._Bloomberg = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reuters", DbType="VarChar(20)")]
		public string Reuters
		{
			get
			{
				return this._Reuters;
			}
			set
			{
				if ((this._Reuters != value))
				{
					this._Reuters = value;
				}
			}
		}
		
		/// <summary>
		/// Required text, while CurrencyId beside it is nullable, so a row can have a currency
		/// string but no currency id.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Currency", DbType="VarChar(20) NOT NULL", CanBeNull=false)]
		public string Currency
		{
			get
			{
				return this._Currency;
			}
			set
			{
				if ((this._Currency != value))
				{
					this._Currency = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_eSignal", DbType="VarChar(20)")]
		public string eSignal
		{
			get
			{
				return this._eSignal;
			}
			set
			{
				if ((this._eSignal != value))
				{
					this._eSignal = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SterlingTrader", DbType="VarChar(20)")]
		public string SterlingTrader
		{
			get
			{
				return this._SterlingTrader;
			}
			set
			{
				if ((this._SterlingTrader != value))
				{
					this._SterlingTrader = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GoogleFinance", DbType="VarChar(20)")]
		public string GoogleFinance
		{
			get
			{
				return this._GoogleFinance;
			}
			set
			{
				if ((this._GoogleFinance != value))
				{
					this._GoogleFinance = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_YahooFinance", DbType="VarChar(20)")]
		public string YahooFinance
		{
			get
			{
				return this._YahooFinance;
			}
			set
			{
				if ((this._YahooFinance != value))
				{
					this._YahooFinance = value;
				}
			}
		}
		
		/// <summary>
		/// The four industry columns are each required VarChar(255) values; nothing here enforces
		/// how the levels relate to one another.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndustrySub", DbType="VarChar(255) NOT NULL", CanBeNull=false)]
		public string IndustrySub
		{
			get
			{
				return this._IndustrySub;
			}
			set
			{
				if ((this._IndustrySub != value))
				{
					this._IndustrySub = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Industry", DbType="VarChar(255) NOT NULL", CanBeNull=false)]
		public string Industry
		{
			get
			{
				return this._Industry;
			}
			set
			{
				if ((this._Industry != value))
				{
					this._Industry = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndustryGroup", DbType="VarChar(255) NOT NULL", CanBeNull=false)]
		public string IndustryGroup
		{
			get
			{
				return this._IndustryGroup;
			}
			set
			{
				if ((this._IndustryGroup != value))
				{
					this._IndustryGroup = value;
				}
			}
		}
		
		/// <summary>
		/// Like the other setters this one only assigns, so a bound view is not told about the
		/// change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndustryGroupSector", DbType="VarChar(255) NOT NULL", CanBeNull=false)]
		public string IndustryGroupSector
		{
			get
			{
				return this._IndustryGroupSector;
			}
			set
			{
				if ((this._IndustryGroupSector != value))
				{
					this._IndustryGroupSector = value;
				}
			}
		}
	}
}
#pragma warning restore 1591
