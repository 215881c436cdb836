#pragma warning disable 1591

namespace Belrarix.Data.Finance.BelrarixData
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System;


	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="Belrarix")]
	public class BelrarixDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// One static AttributeMappingSource is shared by every context built without its own
		/// mapping source, so the mapping read from the attributes below is built once, not once
		/// per context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Takes its connection string from the application settings, so the database this context
		/// reaches depends on configuration, not on the caller.
		/// </summary>
		public BelrarixDataContext() : 
				base(global::Belrarix.Properties.Settings.Default.BelrarixConnectionString, mappingSource)
		{
		}
		
		public BelrarixDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// Uses a connection the caller already holds instead of opening one from a string.
		/// </summary>
		public BelrarixDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// The caller's mapping source replaces the shared attribute mapping for this context only.
		/// </summary>
		public BelrarixDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public BelrarixDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		/// <summary>
		/// Each read calls GetTable, and queries on the result are turned into SQL against
		/// dbo.dravilio_PricesIntraday and run only when enumerated.
		/// </summary>
		public System.Data.Linq.Table<dravilio_PricesIntraday> dravilio_PricesIntradays
		{
			get
			{
				return this.GetTable<dravilio_PricesIntraday>();
			}
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.dravilio_PricesIntraday")]
	public class dravilio_PricesIntraday
	{
		
		/// <summary>
		/// The timestamp is kept as two columns, a Date for the day and a Time for the time of day.
		/// </summary>
		private System.DateTime _UpdateDate;
		
		private System.TimeSpan _UpdateTime;
		
		private string _Symbol;
		
		private string _Phase;
		
		/// <summary>
		/// Decimal(19,6) holds up to 13 digits before the point and 6 after, the same type used for
		/// the bid and ask prices.
		/// </summary>
		private decimal _LastPrice;
		
		private long _LastVolume;
		
		private bool _LastUpdated;
		
		private decimal _BidPrice;
		
		private long _BidVolume;
		
		private bool _BidHasChanged;
		
		private decimal _AskPrice;
		
		private long _AskVolume;
		
		private bool _AskHasChanged;
		
		/// <summary>
		/// VolumeTotal is the only nullable number, so null maps to SQL NULL for a row with no
		/// total.
		/// </summary>
		private System.Nullable<long> _VolumeTotal;
		
		private long _PriceId;

		
		public dravilio_PricesIntraday()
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
				// The value is stored only when it differs. The class raises no change events, so
				// the DataContext finds edits by comparing against the values it kept when the row
				// was loaded.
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
		/// CanBeNull=false makes LINQ to SQL treat a null Symbol as invalid for this NOT NULL
		/// column.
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
		/// Phase has no NOT NULL, so a row may carry a null phase.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Phase", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BidHasChanged", DbType="Bit NOT NULL")]
		public bool BidHasChanged
		{
			get
			{
				return this._BidHasChanged;
			}
			set
			{
				if ((this._BidHasChanged != value))
				{
					this._BidHasChanged = value;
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_AskHasChanged", DbType="Bit NOT NULL")]
		public bool AskHasChanged
		{
			get
			{
				return this._AskHasChanged;
			}
			set
			{
				if ((this._AskHasChanged != value))
				{
					this._AskHasChanged = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VolumeTotal", DbType="BigInt")]
		public System.Nullable<long> VolumeTotal
		{
			get
			{
				return this._VolumeTotal;
			}
			set
			{
				if ((this._VolumeTotal != value))
				{
					this._VolumeTotal = value;
				}
			}
		}
		
		/// <summary>
		/// The database assigns PriceId as an identity, and AutoSync.Always reads the value back
		/// after each insert and update, so any value set before a submit is overwritten.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PriceId", AutoSync=AutoSync.Always, DbType="BigInt NOT NULL IDENTITY", IsDbGenerated=true)]
		public long PriceId
		{
			get
			{
				return this._PriceId;
			}
			set
			{
				if ((this._PriceId != value))
				{
					this._PriceId = value;
				}
			}
		}
	}
}
#pragma warning restore 1591
