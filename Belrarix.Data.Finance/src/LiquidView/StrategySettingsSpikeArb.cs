/*
 * Maps one row of dbo.StrategySettingsSpikeArb, keyed by StockId, to an object that LINQ to SQL
 * can load, track and write back. A row holds three venue switches and four bands, and each band
 * has an enabled flag, a percent, a value and a window. Each column setter first compares the new
 * value with the stored one. On a real change it raises PropertyChanging, stores the field and
 * then raises PropertyChanged, so a listener sees the old state first. StockId is also the foreign
 * key to a ViewStrategySpikeArbSetting parent, and the association setter keeps the key, the
 * reference and the parent's child collection in step.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;

namespace Belrarix.Data.Finance.LiquidView
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.StrategySettingsSpikeArb")]
	public class StrategySettingsSpikeArb : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging event, so
		/// raising it allocates nothing; listeners learn that the entity is about to change but not
		/// which member.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _StockId;
		
		private bool _IsEnabledPrimary;
		
		private bool _IsEnabledChix;
		
		private bool _IsEnabledBATE;
		
		private bool _Band1Enabled;
		
		private decimal _Band1Percent;
		
		private decimal _Band1Value;
		
		private decimal _Band1Window;
		
		private bool _Band2Enabled;
		
		private decimal _Band2Percent;
		
		private decimal _Band2Value;
		
		private decimal _Band2Window;
		
		private bool _Band3Enabled;
		
		private decimal _Band3Percent;
		
		private decimal _Band3Value;
		
		private decimal _Band3Window;
		
		private bool _Band4Enabled;
		
		private decimal _Band4Percent;
		
		private decimal _Band4Value;
		
		private decimal _Band4Window;
		
		/// <summary>
		/// Reference to the parent row, which can be loaded on demand; it and _StockId are
		/// rewritten together by the association setter so the two agree.
		/// </summary>
		private EntityRef<ViewStrategySpikeArbSetting> _ViewStrategySpikeArbSetting;

		
		public StrategySettingsSpikeArb()
		{
			// Starts as a reference that is neither loaded nor assigned, which leaves StockId free
			// to be set directly on a new instance.
			this._ViewStrategySpikeArbSetting = default(EntityRef<ViewStrategySpikeArbSetting>);
		}
		
		/// <summary>
		/// StockId is the primary key and also the key the association below matches against the
		/// parent's StockId.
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
					// Once the parent reference is loaded or assigned, changing the key alone
					// would make it disagree with the referenced row, so this throws; assigning
					// ViewStrategySpikeArbSetting moves the row and rewrites the key itself.
					if (this._ViewStrategySpikeArbSetting.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					// Changing fires before the field is written so a listener can still read the
					// old key.
					this.SendPropertyChanging();
					this._StockId = value;
					this.SendPropertyChanged("StockId");
				}
			}
		}
		
		/// <summary>
		/// The three venue switches are separate Bit NOT NULL columns, and nothing here stops any
		/// combination of them from being on.
		/// </summary>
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
					this.SendPropertyChanging();
					this._IsEnabledPrimary = value;
					this.SendPropertyChanged("IsEnabledPrimary");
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
					this.SendPropertyChanging();
					this._IsEnabledChix = value;
					this.SendPropertyChanged("IsEnabledChix");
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
					this.SendPropertyChanging();
					this._IsEnabledBATE = value;
					this.SendPropertyChanged("IsEnabledBATE");
				}
			}
		}
		
		/// <summary>
		/// Each of the four bands uses the same four columns with the same precisions; only the
		/// band number in the names differs.
		/// </summary>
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
					this.SendPropertyChanging();
					this._Band1Enabled = value;
					this.SendPropertyChanged("Band1Enabled");
				}
			}
		}
		
		/// <summary>
		/// Decimal(6,4) keeps two integer digits and four decimals, so 12.3456 fits while 123.5
		/// cannot be stored.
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
					this.SendPropertyChanging();
					this._Band1Percent = value;
					this.SendPropertyChanged("Band1Percent");
				}
			}
		}
		
		/// <summary>
		/// Decimal(6,0) stores whole numbers of up to six digits, so 999999 is the largest
		/// magnitude.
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
					this.SendPropertyChanging();
					this._Band1Value = value;
					this.SendPropertyChanged("Band1Value");
				}
			}
		}
		
		/// <summary>
		/// Decimal(6,5) leaves one integer digit and five decimals, so 0.25 or 9.99999 fit but 10
		/// does not.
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
					this.SendPropertyChanging();
					this._Band1Window = value;
					this.SendPropertyChanged("Band1Window");
				}
			}
		}
		
		/// <summary>
		/// Band 2 repeats the band 1 layout.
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
					this.SendPropertyChanging();
					this._Band2Enabled = value;
					this.SendPropertyChanged("Band2Enabled");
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
					this.SendPropertyChanging();
					this._Band2Percent = value;
					this.SendPropertyChanged("Band2Percent");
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
					this.SendPropertyChanging();
					this._Band2Value = value;
					this.SendPropertyChanged("Band2Value");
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
					this.SendPropertyChanging();
					this._Band2Window = value;
					this.SendPropertyChanged("Band2Window");
				}
			}
		}
		
		/// <summary>
		/// Band 3 repeats the band 1 layout.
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
					this.SendPropertyChanging();
					this._Band3Enabled = value;
					this.SendPropertyChanged("Band3Enabled");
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
					this.SendPropertyChanging();
					this._Band3Percent = value;
					this.SendPropertyChanged("Band3Percent");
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
					this.SendPropertyChanging();
					this._Band3Value = value;
					this.SendPropertyChanged("Band3Value");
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
					this.SendPropertyChanging();
					this._Band3Window = value;
					this.SendPropertyChanged("Band3Window");
				}
			}
		}
		
		/// <summary>
		/// Band 4 repeats the band 1 layout.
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
					this.SendPropertyChanging();
					this._Band4Enabled = value;
					this.SendPropertyChanged("Band4Enabled");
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
					this.SendPropertyChanging();
					this._Band4Percent = value;
					this.SendPropertyChanged("Band4Percent");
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
					this.SendPropertyChanging();
					this._Band4Value = value;
					this.SendPropertyChanged("Band4Value");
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
					this.SendPropertyChanging();
					this._Band4Window = value;
					this.SendPropertyChanged("Band4Window");
				}
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this side as the one holding the key, so the parent is found by this
		/// row's StockId.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ViewStrategySpikeArbSetting_StrategySettingsSpikeArb", Storage="_ViewStrategySpikeArbSetting", ThisKey="StockId", OtherKey="StockId", IsForeignKey=true)]
		public ViewStrategySpikeArbSetting ViewStrategySpikeArbSetting
		{
			get
			{
				return this._ViewStrategySpikeArbSetting.Entity;
			}
			set
			{
				ViewStrategySpikeArbSetting previousValue = this._ViewStrategySpikeArbSetting.Entity;
				// Runs when the parent really changes, or when the reference has never been loaded
				// or assigned; so even assigning null to a fresh instance marks it as assigned and
				// sets the key to 0.
				if (((previousValue != value) 
							|| (this._ViewStrategySpikeArbSetting.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the old parent's collection is touched,
						// so a callback from that collection that sets this property back to null
						// finds it already null and does nothing.
						this._ViewStrategySpikeArbSetting.Entity = null;
						previousValue.StrategySettingsSpikeArbs.Remove(this);
					}
					this._ViewStrategySpikeArbSetting.Entity = value;
					if ((value != null))
					{
						// The key is written to the field rather than through StockId, because
						// that setter would throw now that the reference is assigned.
						value.StrategySettingsSpikeArbs.Add(this);
						this._StockId = value.StockId;
					}
					else
					{
						// With no parent the key falls back to 0.
						this._StockId = default(int);
					}
					this.SendPropertyChanged("ViewStrategySpikeArbSetting");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Virtual so a subclass can change how the notice goes out; the null check skips the call
		/// when nobody is subscribed.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike the changing notice, this one names the property, and it builds a new args object
		/// on every call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
#pragma warning restore 1591
