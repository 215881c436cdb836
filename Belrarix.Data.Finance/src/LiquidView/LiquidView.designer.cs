#pragma warning disable 1591

namespace Belrarix.Data.Finance.LiquidView
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="LiquidView")]
	public class LiquidViewLinqDataContext : System.Data.Linq.DataContext
	{
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public LiquidViewLinqDataContext() : 
				base(global::Belrarix.Properties.Settings.Default.LiquidViewConnectionString, mappingSource)
		{
		}
		
		public LiquidViewLinqDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public LiquidViewLinqDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public LiquidViewLinqDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public LiquidViewLinqDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}

        public System.Data.Linq.Table<ViewInstrumentsStocksListing> ViewInstrumentsStocksListings
        {
            get
			{
				return this.GetTable<ViewInstrumentsStocksListing>();
			}
        }

        public System.Data.Linq.Table<TickSize> TickSizes
        {
            get
			{
				return this.GetTable<TickSize>();
			}
        }

        public System.Data.Linq.Table<TickSizeValue> TickSizeValues
        {
            get
			{
				return this.GetTable<TickSizeValue>();
			}
        }

        public System.Data.Linq.Table<ViewStrategySpikeArbSetting> ViewStrategySpikeArbSettings
        {
            get
            {
                return this.GetTable<ViewStrategySpikeArbSetting>();
            }
        }

        public System.Data.Linq.Table<StrategySettingsSpikeArb> StrategySettingsSpikeArbs
        {
            get
            {
                return this.GetTable<StrategySettingsSpikeArb>();
            }
        }

        public System.Data.Linq.Table<ViewInstrumentsStock> ViewInstrumentsStocks
        {
            get
            {
                return this.GetTable<ViewInstrumentsStock>();
            }
        }
	}

    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ViewInstrumentsStocksListings")]
	public class ViewInstrumentsStocksListing : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _ExchangeMIC;
		
		private string _ListingCurrency;
		
		private int _TickSizeId;
		
		private string _LocalSymbol;
		
		private string _BloombergListing;
		
		private string _ReutersListing;
		
		private string _ISIN;
		
		private string _Sedol;
		
		private string _UMTF;
		
		private int _SettlementDays;
		
		private string _BloombergSecurity;
		
		private string _ReutersSecurity;
		
		private string _SecurityCurrency;
		
		private string _Symbol;
		
		private int _ListingId;
		
		private int _StockId;
		
		private int _InstrumentId;
		
		private System.Nullable<int> _CurrencyId;
		
		private string _eSignal;
		
		private string _SterlingTrader;
		
		private string _GoogleFinance;
		
		private string _YahooFinance;
		
		private string _IndexId;
		
		private int _IndustrySubId;
		
		private string _Cusip;
		
		private string _MarketMIC;
		
		private EntityRef<TickSize> _TickSize;
		
		public ViewInstrumentsStocksListing()
		{
			this._TickSize = default(EntityRef<TickSize>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExchangeMIC", DbType="Char(4) NOT NULL", CanBeNull=false)]
		public string ExchangeMIC
		{
			get
			{
				return this._ExchangeMIC;
			}
			set
			{
				if ((this._ExchangeMIC != value))
				{
					this.SendPropertyChanging();
					this._ExchangeMIC = value;
					this.SendPropertyChanged("ExchangeMIC");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ListingCurrency", DbType="VarChar(20) NOT NULL", CanBeNull=false)]
		public string ListingCurrency
		{
			get
			{
				return this._ListingCurrency;
			}
			set
			{
				if ((this._ListingCurrency != value))
				{
					this.SendPropertyChanging();
					this._ListingCurrency = value;
					this.SendPropertyChanged("ListingCurrency");
				}
			}
		}
		

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_StockId", DbType = "Int NOT NULL")]
        public int StockId
        {
            get
            {
                return this._StockId;
            }
            set
            {
                if ((this._StockId != value))
                {
                    this.SendPropertyChanging();
                    this._StockId = value;
                    this.SendPropertyChanged("StockId");
                }
            }
        }

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TickSizeId", DbType="Int NOT NULL")]
		public int TickSizeId
		{
			get
			{
				return this._TickSizeId;
			}
			set
			{
				if ((this._TickSizeId != value))
				{
					if (this._TickSize.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._TickSizeId = value;
					this.SendPropertyChanged("TickSizeId");
				}
			}
		}


        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_LocalSymbol", DbType = "VarChar(20) NOT NULL", CanBeNull = false)]
        public string LocalSymbol
        {
            get
            {
                return this._LocalSymbol;
            }
            set
            {
                if ((this._LocalSymbol != value))
                {
                    this.SendPropertyChanging();
                    this._LocalSymbol = value;
                    this.SendPropertyChanged("LocalSymbol");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_BloombergListing", DbType = "VarChar(20)")]
        public string BloombergListing
        {
            get
            {
                return this._BloombergListing;
            }
            set
            {
                if ((this._BloombergListing != value))
                {
                    this.SendPropertyChanging();
                    this._BloombergListing = value;
                    this.SendPropertyChanged("BloombergListing");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ReutersListing", DbType = "VarChar(20)")]
        public string ReutersListing
        {
            get
            {
                return this._ReutersListing;
            }
            set
            {
                if ((this._ReutersListing != value))
                {
                    this.SendPropertyChanging();
                    this._ReutersListing = value;
                    this.SendPropertyChanged("ReutersListing");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ISIN", DbType = "Char(12)")]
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
                    this.SendPropertyChanging();
                    this._ISIN = value;
                    this.SendPropertyChanged("ISIN");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Sedol", DbType = "VarChar(7)")]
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
                    this.SendPropertyChanging();
                    this._Sedol = value;
                    this.SendPropertyChanged("Sedol");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_UMTF", DbType = "VarChar(10)")]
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
                    this.SendPropertyChanging();
                    this._UMTF = value;
                    this.SendPropertyChanged("UMTF");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_SettlementDays", DbType = "Int NOT NULL")]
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
                    this.SendPropertyChanging();
                    this._SettlementDays = value;
                    this.SendPropertyChanged("SettlementDays");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_BloombergSecurity", DbType = "VarChar(20)")]
        public string BloombergSecurity
        {
            get
            {
                return this._BloombergSecurity;
            }
            set
            {
                if ((this._BloombergSecurity != value))
                {
                    this.SendPropertyChanging();
                    this._BloombergSecurity = value;
                    this.SendPropertyChanged("BloombergSecurity");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ReutersSecurity", DbType = "VarChar(20)")]
        public string ReutersSecurity
        {
            get
            {
                return this._ReutersSecurity;
            }
            set
            {
                if ((this._ReutersSecurity != value))
                {
                    this.SendPropertyChanging();
                    this._ReutersSecurity = value;
                    this.SendPropertyChanged("ReutersSecurity");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_SecurityCurrency", DbType = "VarChar(20) NOT NULL", CanBeNull = false)]
        public string SecurityCurrency
        {
            get
            {
                return this._SecurityCurrency;
            }
            set
            {
                if ((this._SecurityCurrency != value))
                {
                    this.SendPropertyChanging();
                    this._SecurityCurrency = value;
                    this.SendPropertyChanged("SecurityCurrency");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Symbol", DbType = "VarChar(20) NOT NULL", CanBeNull = false)]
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
                    this.SendPropertyChanging();
                    this._Symbol = value;
                    this.SendPropertyChanged("Symbol");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ListingId", DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int ListingId
        {
            get
            {
                return this._ListingId;
            }
            set
            {
                if ((this._ListingId != value))
                {
                    this.SendPropertyChanging();
                    this._ListingId = value;
                    this.SendPropertyChanged("ListingId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_InstrumentId", DbType = "Int NOT NULL")]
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
                    this.SendPropertyChanging();
                    this._InstrumentId = value;
                    this.SendPropertyChanged("InstrumentId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_CurrencyId", DbType = "Int")]
        public int? CurrencyId
        {
            get
            {
                return this._CurrencyId;
            }
            set
            {
                if ((this._CurrencyId != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencyId = value;
                    this.SendPropertyChanged("CurrencyId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_eSignal", DbType = "VarChar(20)")]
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
                    this.SendPropertyChanging();
                    this._eSignal = value;
                    this.SendPropertyChanged("eSignal");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_SterlingTrader", DbType = "VarChar(20)")]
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
                    this.SendPropertyChanging();
                    this._SterlingTrader = value;
                    this.SendPropertyChanged("SterlingTrader");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_GoogleFinance", DbType = "VarChar(20)")]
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
                    this.SendPropertyChanging();
                    this._GoogleFinance = value;
                    this.SendPropertyChanged("GoogleFinance");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_YahooFinance", DbType = "VarChar(20)")]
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
                    this.SendPropertyChanging();
                    this._YahooFinance = value;
                    this.SendPropertyChanged("YahooFinance");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IndexId", DbType = "VarChar(20) NOT NULL", CanBeNull = false)]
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
                    this.SendPropertyChanging();
                    this._IndexId = value;
                    this.SendPropertyChanged("IndexId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IndustrySubId", DbType = "Int NOT NULL")]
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
                    this.SendPropertyChanging();
                    this._IndustrySubId = value;
                    this.SendPropertyChanged("IndustrySubId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Cusip", DbType = "Char(9)")]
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
                    this.SendPropertyChanging();
                    this._Cusip = value;
                    this.SendPropertyChanged("Cusip");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_MarketMIC", DbType = "Char(4) NOT NULL", CanBeNull = false)]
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
                    this.SendPropertyChanging();
                    this._MarketMIC = value;
                    this.SendPropertyChanged("MarketMIC");
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TickSize_ViewInstrumentsStocksListing", Storage="_TickSize", ThisKey="TickSizeId", OtherKey="TickSizeId", IsForeignKey=true)]
		public TickSize TickSize
		{
			get
			{
				return this._TickSize.Entity;
			}
			set
			{
				TickSize previousValue = this._TickSize.Entity;
				if (((previousValue != value) 
							|| (this._TickSize.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._TickSize.Entity = null;
						previousValue.ViewInstrumentsStocksListings.Remove(this);
					}
					this._TickSize.Entity = value;
					if ((value != null))
					{
						value.ViewInstrumentsStocksListings.Add(this);
						this._TickSizeId = value.TickSizeId;
					}
					else
					{
						this._TickSizeId = default(int);
					}
					this.SendPropertyChanged("TickSize");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

    }

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TickSizes")]
	public class TickSize : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _TickSizeId;
		
		private string _TickSizeName;
		
		private string _ExchangeMIC;
		
		private bool _IsDynamic;
		
		private EntitySet<ViewInstrumentsStocksListing> _ViewInstrumentsStocksListings;
		
		private EntitySet<TickSizeValue> _TickSizeValues;
		
		public TickSize()
		{
			this._ViewInstrumentsStocksListings = new EntitySet<ViewInstrumentsStocksListing>(new Action<ViewInstrumentsStocksListing>(this.attach_ViewInstrumentsStocksListings), new Action<ViewInstrumentsStocksListing>(this.detach_ViewInstrumentsStocksListings));
			this._TickSizeValues = new EntitySet<TickSizeValue>(new Action<TickSizeValue>(this.attach_TickSizeValues), new Action<TickSizeValue>(this.detach_TickSizeValues));
		}

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_ExchangeMIC", DbType = "Char(4) NOT NULL", CanBeNull = false)]
        public string ExchangeMIC
        {
            get
            {
                return this._ExchangeMIC;
            }
            set
            {
                if ((this._ExchangeMIC != value))
                {
                    this.SendPropertyChanging();
                    this._ExchangeMIC = value;
                    this.SendPropertyChanged("ExchangeMIC");
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TickSizeId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int TickSizeId
		{
			get
			{
				return this._TickSizeId;
			}
			set
			{
				if ((this._TickSizeId != value))
				{
					this.SendPropertyChanging();
					this._TickSizeId = value;
					this.SendPropertyChanged("TickSizeId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TickSizeName", DbType="VarChar(255) NOT NULL", CanBeNull=false)]
		public string TickSizeName
		{
			get
			{
				return this._TickSizeName;
			}
			set
			{
				if ((this._TickSizeName != value))
				{
					this.SendPropertyChanging();
					this._TickSizeName = value;
					this.SendPropertyChanged("TickSizeName");
				}
			}
		}
		

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsDynamic", DbType = "Bit NOT NULL")]
        public bool IsDynamic
        {
            get
            {
                return this._IsDynamic;
            }
            set
            {
                if ((this._IsDynamic != value))
                {
                    this.SendPropertyChanging();
                    this._IsDynamic = value;
                    this.SendPropertyChanged("IsDynamic");
                }
            }
        }
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TickSize_ViewInstrumentsStocksListing", Storage="_ViewInstrumentsStocksListings", ThisKey="TickSizeId", OtherKey="TickSizeId")]
		public EntitySet<ViewInstrumentsStocksListing> ViewInstrumentsStocksListings
		{
			get
			{
				return this._ViewInstrumentsStocksListings;
			}
			set
			{
				this._ViewInstrumentsStocksListings.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TickSize_TickSizeValue", Storage="_TickSizeValues", ThisKey="TickSizeId", OtherKey="TickSizeId")]
		public EntitySet<TickSizeValue> TickSizeValues
		{
			get
			{
				return this._TickSizeValues;
			}
			set
			{
				this._TickSizeValues.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_ViewInstrumentsStocksListings(ViewInstrumentsStocksListing entity)
		{
			this.SendPropertyChanging();
			entity.TickSize = this;
		}
		
		private void detach_ViewInstrumentsStocksListings(ViewInstrumentsStocksListing entity)
		{
			this.SendPropertyChanging();
			entity.TickSize = null;
		}
		
		private void attach_TickSizeValues(TickSizeValue entity)
		{
			this.SendPropertyChanging();
			entity.TickSize = this;
		}
		
		private void detach_TickSizeValues(TickSizeValue entity)
		{
			this.SendPropertyChanging();
			entity.TickSize = null;
		}
	}
}
#pragma warning restore 1591
