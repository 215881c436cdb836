/*
 * Holds one row of the view dbo.ViewStrategySpikeArbSettings for reading: a stock's identifiers,
 * classification, venue flags and four bands of settings. StockId is marked as the primary key so
 * that the mapper can treat rows as entities with identity and so the one-to-many association with
 * StrategySettingsSpikeArb can match children on StockId. Setters store only a differing value and
 * raise no events. The EntitySet is built with attach and detach callbacks that set or clear each
 * child's ViewStrategySpikeArbSetting reference, so both sides of the association stay in step
 * when the set changes.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Belrarix.Data.Finance.LiquidView
{
	/// <summary>
	/// Maps dbo.ViewStrategySpikeArbSettings: each stock's SpikeArb settings with the stock's
	/// symbols, market, currency, index and industry. The settings themselves are saved through
	/// StrategySettingsSpikeArb, its association by StockId.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ViewStrategySpikeArbSettings")]
	public class ViewStrategySpikeArbSetting
	{
		
		/// <summary>
		/// Key of the row and the value every associated StrategySettingsSpikeArb is matched on.
		/// </summary>
		private int _StockId;
		
		private string _SterlingTrader;
		
		private string _MarketMIC;
		
		private string _Currency;
		
		private string _IndexId;
		
		private string _ISIN;
		
		private string _Sector;
		
		private string _IndustryGroup;
		
		private string _Industry;
		
		/// <summary>
		/// Three venue flags, each a NOT NULL bit, so each reads back as only true or false.
		/// </summary>
		private bool _IsEnabledPrimary;
		
		private bool _IsEnabledChix;
		
		private bool _IsEnabledBATE;
		
		/// <summary>
		/// Each of the four bands has the same four fields: an enabled flag, a value, a percent and
		/// a window, with the same column types from band to band.
		/// </summary>
		private bool _Band1Enabled;
		
		private decimal _Band1Value;
		
		private decimal _Band1Percent;
		
		private decimal _Band1Window;
		
		private bool _Band2Enabled;
		
		private decimal _Band2Value;
		
		private decimal _Band2Percent;
		
		private decimal _Band2Window;
		
		private bool _Band3Enabled;
		
		private decimal _Band3Value;
		
		private decimal _Band3Percent;
		
		private decimal _Band3Window;
		
		private bool _Band4Enabled;
		
		private decimal _Band4Value;
		
		private decimal _Band4Percent;
		
		private decimal _Band4Window;
		
		/// <summary>
		/// Children whose StockId equals this row's StockId.
		/// </summary>
		private EntitySet<StrategySettingsSpikeArb> _StrategySettingsSpikeArbs;
		
		public ViewStrategySpikeArbSetting()
		{
			// The callbacks are bound to this instance, so adding to the set points the child at
			// this row and removing it clears that link.
			this._StrategySettingsSpikeArbs = new EntitySet<StrategySettingsSpikeArb>(new Action<StrategySettingsSpikeArb>(this.attach_StrategySettingsSpikeArbs), new Action<StrategySettingsSpikeArb>(this.detach_StrategySettingsSpikeArbs));
		}
		
		/// <summary>
		/// IsPrimaryKey on a view column: the mapper uses it for identity and for the association,
		/// not for a constraint in the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StockId", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
					this._StockId = value;
				}
			}
		}
		
		/// <summary>
		/// One of only two nullable string columns here, along with ISIN; all the other strings are
		/// NOT NULL and marked CanBeNull=false.
		/// </summary>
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
		
		/// <summary>
		/// Char(4) is fixed length, so a shorter code is stored padded with trailing spaces and
		/// comes back with them; compare after trimming, or use codes of exactly four characters.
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
		
		/// <summary>
		/// VarChar(20) NOT NULL: up to 20 characters, and null is not allowed for this member.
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
		
		/// <summary>
		/// Char(12) is fixed length, so a shorter value is padded with spaces to 12; null is
		/// allowed.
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
		/// Sector, industry group and industry each take up to 255 characters and are NOT NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sector", DbType="VarChar(255) NOT NULL", CanBeNull=false)]
		public string Sector
		{
			get
			{
				return this._Sector;
			}
			set
			{
				if ((this._Sector != value))
				{
					this._Sector = value;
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsEnabledPrimary", DbType="Bit NOT NULL")]
		public bool IsEnabledPrimary
		{
			get
			{
				return this._IsEnabledPrimary;
			}
			set
			{
				if ((this._IsEnabledPrimary != value))
				{
					this._IsEnabledPrimary = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsEnabledChix", DbType="Bit NOT NULL")]
		public bool IsEnabledChix
		{
			get
			{
				return this._IsEnabledChix;
			}
			set
			{
				if ((this._IsEnabledChix != value))
				{
					this._IsEnabledChix = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsEnabledBATE", DbType="Bit NOT NULL")]
		public bool IsEnabledBATE
		{
			get
			{
				return this._IsEnabledBATE;
			}
			set
			{
				if ((this._IsEnabledBATE != value))
				{
					this._IsEnabledBATE = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band1Enabled", DbType="Bit NOT NULL")]
		public bool Band1Enabled
		{
			get
			{
				return this._Band1Enabled;
			}
			set
			{
				if ((this._Band1Enabled != value))
				{
					this._Band1Enabled = value;
				}
			}
		}
		
		/// <summary>
		/// Decimal(6,0) holds whole numbers only, from -999999 to 999999; a fractional part cannot
		/// be stored.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band1Value", DbType="Decimal(6,0) NOT NULL")]
		public decimal Band1Value
		{
			get
			{
				return this._Band1Value;
			}
			set
			{
				if ((this._Band1Value != value))
				{
					this._Band1Value = value;
				}
			}
		}
		
		/// <summary>
		/// Decimal(6,4) leaves two digits before the point and four after, so the largest value is
		/// 99.9999 and 0.01505 has one more decimal place than the column holds.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band1Percent", DbType="Decimal(6,4) NOT NULL")]
		public decimal Band1Percent
		{
			get
			{
				return this._Band1Percent;
			}
			set
			{
				if ((this._Band1Percent != value))
				{
					this._Band1Percent = value;
				}
			}
		}
		
		/// <summary>
		/// Decimal(6,5) leaves one digit before the point and five after, so values range up to
		/// 9.99999.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band1Window", DbType="Decimal(6,5) NOT NULL")]
		public decimal Band1Window
		{
			get
			{
				return this._Band1Window;
			}
			set
			{
				if ((this._Band1Window != value))
				{
					this._Band1Window = value;
				}
			}
		}
		
		/// <summary>
		/// Band 2 repeats band 1's layout: bit flag, Decimal(6,0) value, Decimal(6,4) percent,
		/// Decimal(6,5) window.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band2Enabled", DbType="Bit NOT NULL")]
		public bool Band2Enabled
		{
			get
			{
				return this._Band2Enabled;
			}
			set
			{
				if ((this._Band2Enabled != value))
				{
					this._Band2Enabled = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band2Value", DbType="Decimal(6,0) NOT NULL")]
		public decimal Band2Value
		{
			get
			{
				return this._Band2Value;
			}
			set
			{
				if ((this._Band2Value != value))
				{
					this._Band2Value = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band2Percent", DbType="Decimal(6,4) NOT NULL")]
		public decimal Band2Percent
		{
			get
			{
				return this._Band2Percent;
			}
			set
			{
				if ((this._Band2Percent != value))
				{
					this._Band2Percent = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band2Window", DbType="Decimal(6,5) NOT NULL")]
		public decimal Band2Window
		{
			get
			{
				return this._Band2Window;
			}
			set
			{
				if ((this._Band2Window != value))
				{
					this._Band2Window = value;
				}
			}
		}
		
		/// <summary>
		/// Band 3, same layout and ranges as bands 1 and 2.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band3Enabled", DbType="Bit NOT NULL")]
		public bool Band3Enabled
		{
			get
			{
				return this._Band3Enabled;
			}
			set
			{
				if ((this._Band3Enabled != value))
				{
					this._Band3Enabled = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band3Value", DbType="Decimal(6,0) NOT NULL")]
		public decimal Band3Value
		{
			get
			{
				return this._Band3Value;
			}
			set
			{
				if ((this._Band3Value != value))
				{
					this._Band3Value = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band3Percent", DbType="Decimal(6,4) NOT NULL")]
		public decimal Band3Percent
		{
			get
			{
				return this._Band3Percent;
			}
			set
			{
				if ((this._Band3Percent != value))
				{
					this._Band3Percent = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band3Window", DbType="Decimal(6,5) NOT NULL")]
		public decimal Band3Window
		{
			get
			{
				return this._Band3Window;
			}
			set
			{
				if ((this._Band3Window != value))
				{
					this._Band3Window = value;
				}
			}
		}
		
		/// <summary>
		/// Band 4, the last, again with the same layout and ranges.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band4Enabled", DbType="Bit NOT NULL")]
		public bool Band4Enabled
		{
			get
			{
				return this._Band4Enabled;
			}
			set
			{
				if ((this._Band4Enabled != value))
				{
					this._Band4Enabled = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band4Value", DbType="Decimal(6,0) NOT NULL")]
		public decimal Band4Value
		{
			get
			{
				return this._Band4Value;
			}
			set
			{
				if ((this._Band4Value != value))
				{
					this._Band4Value = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band4Percent", DbType="Decimal(6,4) NOT NULL")]
		public decimal Band4Percent
		{
			get
			{
				return this._Band4Percent;
			}
			set
			{
				if ((this._Band4Percent != value))
				{
					this._Band4Percent = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Band4Window", DbType="Decimal(6,5) NOT NULL")]
		public decimal Band4Window
		{
			get
			{
				return this._Band4Window;
			}
			set
			{
				if ((this._Band4Window != value))
				{
					this._Band4Window = value;
				}
			}
		}
		
		/// <summary>
		/// No IsForeignKey here: this row is the one side, and each StrategySettingsSpikeArb holds
		/// the foreign key and points back.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ViewStrategySpikeArbSetting_StrategySettingsSpikeArb", Storage="_StrategySettingsSpikeArbs", ThisKey="StockId", OtherKey="StockId")]
		public EntitySet<StrategySettingsSpikeArb> StrategySettingsSpikeArbs
		{
			get
			{
				return this._StrategySettingsSpikeArbs;
			}
			set
			{
				// Assign replaces the contents of the existing set and not the field, so the
				// callbacks wired in the constructor stay attached and run for every item that is
				// added or removed.
				this._StrategySettingsSpikeArbs.Assign(value);
			}
		}
		
		private void attach_StrategySettingsSpikeArbs(StrategySettingsSpikeArb entity)
		{
			// Runs when an entity joins the set; it sets the back reference so that the child
			// points at this row.
			entity.ViewStrategySpikeArbSetting = this;
		}
		
		private void detach_StrategySettingsSpikeArbs(StrategySettingsSpikeArb entity)
		{
			// Runs when an entity leaves the set; it clears the back reference, so the child no
			// longer points at this row.
			entity.ViewStrategySpikeArbSetting = null;
		}
	}
}
