/*
 * Holds one step of a tick ladder as a change-tracked LINQ to SQL entity. Each setter raises
 * PropertyChanging before it writes and PropertyChanged after, and the TickSize setter also keeps
 * the parent's TickSizeValues collection and the TickSizeId key in step with each other. Once a
 * parent reference is loaded or assigned, the key can change only through that reference.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;

namespace Belrarix.Data.Finance.LiquidView
{
	/// <summary>
	/// Maps one step of a tick ladder in dbo.TickSizeValues: from LowerPriceLimit up, prices move in
	/// steps of TickValue. A static tick size has one row, whose LowerPriceLimit may be null. The
	/// key makes it an entity, as the association TickSize.TickSizeValues needs.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.TickSizeValues")]
	public class TickSizeValue : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance that names no property, so PropertyChanging listeners learn only
		/// that some change is coming and not which one.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _TickSizeValueId;
		
		private int _TickSizeId;
		
		/// <summary>
		/// Nullable to match the column without NOT NULL; the class summary explains what null
		/// means here.
		/// </summary>
		private System.Nullable<decimal> _LowerPriceLimit;
		
		private decimal _TickValue;
		
		private EntityRef<TickSize> _TickSize;
		
		public TickSizeValue()
		{
			this._TickSize = default(EntityRef<TickSize>);
		}
		
		/// <summary>
		/// IsDbGenerated with AutoSync.OnInsert: the database assigns the identity, and the new
		/// value is read back into this field after the insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TickSizeValueId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int TickSizeValueId
		{
			get
			{
				return this._TickSizeValueId;
			}
			set
			{
				if ((this._TickSizeValueId != value))
				{
					this.SendPropertyChanging();
					this._TickSizeValueId = value;
					this.SendPropertyChanged("TickSizeValueId");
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
					// After the parent reference has been loaded or assigned, a direct key change
					// would contradict it, so this throws; set TickSize instead, which updates the
					// key as well.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LowerPriceLimit", DbType="Decimal(19,6)")]
		public System.Nullable<decimal> LowerPriceLimit
		{
			get
			{
				return this._LowerPriceLimit;
			}
			set
			{
				// Lifted comparison on decimal?: null to null is no change, while null to 0 or 0
				// to null counts as a change and raises both events.
				if ((this._LowerPriceLimit != value))
				{
					this.SendPropertyChanging();
					this._LowerPriceLimit = value;
					this.SendPropertyChanged("LowerPriceLimit");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TickValue", DbType="Decimal(19,6) NOT NULL")]
		public decimal TickValue
		{
			get
			{
				return this._TickValue;
			}
			set
			{
				if ((this._TickValue != value))
				{
					this.SendPropertyChanging();
					this._TickValue = value;
					this.SendPropertyChanged("TickValue");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="TickSize_TickSizeValue", Storage="_TickSize", ThisKey="TickSizeId", OtherKey="TickSizeId", IsForeignKey=true)]
		public TickSize TickSize
		{
			get
			{
				return this._TickSize.Entity;
			}
			set
			{
				TickSize previousValue = this._TickSize.Entity;
				// This also runs when the reference was never loaded or assigned, so even a first
				// assignment of the same value is recorded.
				if (((previousValue != value) 
							|| (this._TickSize.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Entity is cleared before Remove so that if the removal sets this
						// property back to null, the nested call finds no previous parent and a
						// loaded reference, fails the test above, and does nothing more.
						this._TickSize.Entity = null;
						previousValue.TickSizeValues.Remove(this);
					}
					this._TickSize.Entity = value;
					if ((value != null))
					{
						value.TickSizeValues.Add(this);
						// The key is copied from the parent at the moment of assignment.
						this._TickSizeId = value.TickSizeId;
					}
					else
					{
						// With no parent the key falls back to 0.
						this._TickSizeId = default(int);
					}
					this.SendPropertyChanged("TickSize");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before each field write so that a listener sees the old values.
		/// </summary>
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
				// A new args object is built per call, carrying the name of the property that
				// changed.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
