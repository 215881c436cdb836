using System.Collections.Concurrent;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Structure.Finance.Strategies.SmartStoploss
{
	public class SmartStoplossManagement
	{
		/// <summary>
		/// One holder per stock listing, so all orders for that stock share it.
		/// </summary>
		private readonly ConcurrentDictionary<StockListing, SmartStoplossStock> _mapStocks = new ConcurrentDictionary<StockListing, SmartStoplossStock>();
		public SmartStoplossManagement(IMarketFeedAdaptor marketFeed, ITradingFeedAdaptor tradingFeed)
		{
			MarketFeed = marketFeed;
			TradingFeed = tradingFeed;
		}
		
		public IMarketFeedAdaptor MarketFeed { get; private set; }
		public ITradingFeedAdaptor TradingFeed { get; private set; }

		public SmartStoplossOrder CreateSmartStoploss(Strategy strategy, ISmartStoplossCallback callback, string account, StockListing stock, bool isBuy, double priceTarget, double priceStop, uint quantity)
		{
			SmartStoplossOrder order = null;

			// AddOrUpdate may run either delegate more than once when threads race for the same
			// stock, so an order can be built for a holder that is then discarded. The last run
			// sets the returned order, and only then is it added to the holder kept, which
			// subscribes to the feeds for its first order.
			_mapStocks.AddOrUpdate(stock, key =>
			{
				SmartStoplossStock smartStock = new SmartStoplossStock(this, key);

				order = new SmartStoplossOrder(smartStock, strategy, account, isBuy, priceTarget, priceStop, quantity);

				return smartStock;
			}
			, (key, value) =>
			   {
				order = new SmartStoplossOrder(value, strategy, account, isBuy, priceTarget, priceStop, quantity);

				return value;
			   }).AddOrder(order, callback);

			// Always set, since AddOrUpdate runs one delegate.
			return order;
		}
	}
}
