/*
 * A LINQ to SQL context bound to the LiquidView database that exposes intraday quote and trade
 * tables. Every constructor passes a connection and a mapping source to the base DataContext and
 * then calls the OnCreated partial hook.
 */
#pragma warning disable 1591

namespace Belrarix.Data.Finance.LiquidTickData
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="LiquidView")]
	public partial class LiquidTickDataTEST01DataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// Static, so every instance built without a mapping-source argument shares one
		/// attribute-based mapping source.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion

		/// <summary>
		/// Reads its connection string from the application settings property
		/// LiquidViewConnectionString1.
		/// </summary>
		public LiquidTickDataTEST01DataContext() : 
				base(global::Belrarix.Properties.Settings.Default.LiquidViewConnectionString1, mappingSource)
		{
			OnCreated();
		}
		
		public LiquidTickDataTEST01DataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public LiquidTickDataTEST01DataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public LiquidTickDataTEST01DataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public LiquidTickDataTEST01DataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		/// <summary>
		/// GetTable returns the mapped table, and a query over it runs only when it is enumerated.
		/// </summary>
		public System.Data.Linq.Table<PricesIntradayQuote> PricesIntradayQuotes
		{
			get
			{
				return this.GetTable<PricesIntradayQuote>();
			}
		}
		
		public System.Data.Linq.Table<PricesIntradayTrade> PricesIntradayTrades
		{
			get
			{
				return this.GetTable<PricesIntradayTrade>();
			}
		}
	}
}
#pragma warning restore 1591
