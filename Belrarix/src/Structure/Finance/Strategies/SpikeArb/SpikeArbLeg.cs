/*
 * Keeps a resting buy order a set percentage below the bid and a resting sell order the same
 * percentage above the ask for one stock, across three SpikeArbLegListing venues (primary, Chix,
 * Bats). Orders are sized so each is worth a target value. Price ticks come in through OnPriceBid
 * and OnPriceAsk, which work out a price and quantity and pass them to every venue whose leg is
 * enabled and whose pause flag is clear. The state setters change the enabled, auction and pause
 * flags under the ReaderWriterLockSlim, reset the remembered prices when trading resumes and
 * cancel collars when it stops. Ticks never wait on either lock, so a tick that arrives during a
 * flag change, or while an earlier tick on the same side is still running, is dropped.
 */
using System.Linq;
using System.Threading;

using NLog;

using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb {
  public class SpikeArbLeg {

    private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    private const double PRICE_BUFFER = 0.1;

    /// <summary>
    /// Built once in the constructor as "stock|collar|value@percentage%" and put at the front of
    /// every trace line.
    /// </summary>
    private readonly string _logId;
    /// <summary>
    /// Distance of the target order price from the touch, in percent; the bid and ask handlers use
    /// it on opposite sides.
    /// </summary>
    private double _percentage;
    private double _value;
    /// <summary>
    /// Half-width, in percentage points, of the band around the target price inside which a resting
    /// price is left alone.
    /// </summary>
    private double _window;
    private SpikeArbLegListing _listingPrimary;
    private SpikeArbLegListing _listingChix;
    private SpikeArbLegListing _listingBats;
    /// <summary>
    /// Last computed order prices; zero means none is set, and every resume path writes zero so the
    /// next tick prices from scratch.
    /// </summary>
    private double _priceBuy;
    private double _priceSell;
    private uint _quantitySell;
    private uint _quantityBuy;
    private SpikeArbStock.SpikeArbCollar _collar;
    private SpikeArbStock _manager;
    private bool _isEnabled = false;
    private bool _isAuction = false;
    private bool _isPaused = true;
    private bool _isPausedPrimary = true;
    private bool _isPausedChix = true;
    private bool _isPausedBats = true;

    /// <summary>
    /// Guards the flags and collar settings: ticks take it for reading, state changes take it for
    /// writing.
    /// </summary>
    private readonly ReaderWriterLockSlim _locker = new ReaderWriterLockSlim();
    /// <summary>
    /// Kept separate from the bid lock so an ask tick and a bid tick can run at the same time,
    /// while two ticks on the same side cannot.
    /// </summary>
    private readonly object _lockAsk = new object();
    private readonly object _lockBid = new object();
    public SpikeArbStock.SpikeArbCollar Collar{ get => _collar; private set => _collar = value; }

    public SpikeArbStock Manager { get => _manager;  private set => _manager = value; }

    public double Value { get { return _value; } }

    public double Percentage { get { return _percentage; } }

    public double Window { get { return _window; } }

    /// <summary>
    /// Does not look at the auction flag or the per-venue pause flags, so a leg in auction can
    /// still report ready.
    /// </summary>
    public bool IsReady {
      get { return _isEnabled && !_isPaused && (_listingPrimary.IsLegEnabled || _listingChix.IsLegEnabled || _listingBats.IsLegEnabled); }
    }

    public bool IsEnabled {
      get { return _isEnabled; }
      internal set
      {
        // The upgradeable lock lets only one setter decide at a time, and the write lock is taken
        // only when the value actually changes.
        _locker.EnterUpgradeableReadLock();
        try
        {
          if (!_isEnabled && value)
          {
            _locker.EnterWriteLock();
            // Zeroing the prices makes the first tick after enabling price fresh orders instead of
            // comparing against stale ones.
            _priceBuy = 0;
            _priceSell = 0;
            _isEnabled = true;
            _locker.ExitWriteLock();
          }
          else if (_isEnabled && !value)
          {
            // As with IsAuction, the flag is cleared before cancelling, so a tick that sees it
            // set has ended before the cancel and one after places nothing.
            _locker.EnterWriteLock();
            _isEnabled = false;
            _locker.ExitWriteLock();
            // Runs after the write lock is released but while the upgradeable lock is still held,
            // so no other setter can interleave with the cancel.
            StopStrategy();
          }
        }
        finally
        {
          _locker.ExitUpgradeableReadLock();
        }
      }
    }

    public bool IsAuction {
      get { return _isAuction; }
      internal set
      {
        _locker.EnterUpgradeableReadLock();
        try
        {
          // Leaving the auction resets the prices so that quoting restarts from the next tick;
          // entering it cancels every venue's collars.
          if (_isAuction && !value)
          {
            _locker.EnterWriteLock();
            _priceBuy = 0;
            _priceSell = 0;
            _isAuction = false;
            _locker.ExitWriteLock();
          }
          else if (!_isAuction && value)
          {
            _locker.EnterWriteLock();
            _isAuction = true;
            _locker.ExitWriteLock();
            StopStrategy();
          }
        }
        finally
        {
          _locker.ExitUpgradeableReadLock();
        }
      }
    }

    public bool IsPaused {
      get { return _isPaused; }
      internal set
      {
        _locker.EnterUpgradeableReadLock();
        try
        {
          // Resuming resets the shared buy and sell prices, so the next tick on each side
          // re-prices and re-sends to every unpaused venue.
          if (_isPaused && !value)
          {
            _locker.EnterWriteLock();
            _priceBuy = 0;
            _priceSell = 0;
            _isPaused = false;
            _locker.ExitWriteLock();
          }
          else if (!_isPaused && value)
          {
            _locker.EnterWriteLock();
            _isPaused = true;
            _locker.ExitWriteLock();
            StopStrategy();
          }
        }
        finally
        {
          _locker.ExitUpgradeableReadLock();
        }
      }
    }

    public bool IsPausedPrimary {
      get { return _isPausedPrimary; }
      internal set
      {
        _locker.EnterUpgradeableReadLock();
        try
        {
          // Pausing one venue cancels only that venue's collars, but resuming it clears the shared
          // prices, so the next tick re-sends to every unpaused venue, not just this one.
          if (_isPausedPrimary && !value)
          {
            _locker.EnterWriteLock();
            _priceBuy = 0;
            _priceSell = 0;
            _isPausedPrimary = false;
            _locker.ExitWriteLock();
          }
          else if (!_isPausedPrimary && value)
          {
            _locker.EnterWriteLock();
            _isPausedPrimary = true;
            _locker.ExitWriteLock();
            _listingPrimary.CancelBuyCollar();
            _listingPrimary.CancelSellCollar();
          }
        }
        finally
        {
          _locker.ExitUpgradeableReadLock();
        }
      }
    }

    public bool IsPausedChix {
      get { return _isPausedChix; }
      internal set
      {
        _locker.EnterUpgradeableReadLock();
        try
        {
          if (_isPausedChix && !value)
          {
            _locker.EnterWriteLock();
            _priceBuy = 0;
            _priceSell = 0;
            _isPausedChix = false;
            _locker.ExitWriteLock();
          }
          else if (!_isPausedChix && value)
          {
            _locker.EnterWriteLock();
            _isPausedChix = true;
            _locker.ExitWriteLock();
            _listingChix.CancelBuyCollar();
            _listingChix.CancelSellCollar();
          }
        }
        finally
        {
          _locker.ExitUpgradeableReadLock();
        }
      }
    }

    public bool IsPausedBats {
      get { return _isPausedBats; }
      internal set
      {
        _locker.EnterUpgradeableReadLock();
        try
        {
          if (_isPausedBats && !value)
          {
            _locker.EnterWriteLock();
            _priceBuy = 0;
            _priceSell = 0;
            _isPausedBats = false;
            _locker.ExitWriteLock();
          }
          else if (!_isPausedBats && value)
          {
            _locker.EnterWriteLock();
            _isPausedBats = true;
            _locker.ExitWriteLock();
            _listingBats.CancelBuyCollar();
            _listingBats.CancelSellCollar();
          }
        }
        finally
        {
          _locker.ExitUpgradeableReadLock();
        }
      }
    }

    /// <summary>
    /// Starts disabled, paused and with every venue paused, so nothing is quoted until IsEnabled is
    /// set and IsPaused and at least one venue pause are cleared.
    /// </summary>
    public SpikeArbLeg(SpikeArbStock manager, SpikeArbStock.SpikeArbCollar collar, double percentage, double value, double window)
    {
      _priceBuy = 0;
      _priceSell = 0;

      Manager = manager;
      _value = value;
      _percentage = percentage;
      _window = window;
      Collar = collar;
      // Each venue gets its own SpikeArbLegListing wrapping the manager's listing for that venue,
      // with this leg as its owner.
      _listingPrimary = new SpikeArbLegListing(this, manager.ListingPrimary);
      _listingChix = new SpikeArbLegListing(this, manager.ListingChix);
      _listingBats = new SpikeArbLegListing(this, manager.ListingBats);

      _logId = $"{manager.Stock}|{Collar}|{_value}@{_percentage}%";
    }

    /// <summary>
    /// Cancels both sides on all three venues, whatever their enabled or pause flags.
    /// </summary>
    private void StopStrategy()
    {
      _listingPrimary.CancelBuyCollar();
      _listingPrimary.CancelSellCollar();
      _listingChix.CancelBuyCollar();
      _listingChix.CancelSellCollar();
      _listingBats.CancelBuyCollar();
      _listingBats.CancelSellCollar();
    }

    public override string ToString()
    {
      return $"{Collar} {Value}@{Percentage}%";
    }

    /// <summary>
    /// Passes the new exit percentages to all three venue listings.
    /// </summary>
    internal void ChangeExits(SpikeArbStock.ExitPercentages value)
    {
      _listingPrimary.ChangeExits(value);
      _listingChix.ChangeExits(value);
      _listingBats.ChangeExits(value);
    }

    internal void SetCollar(double percentage, double value, double window)
    {
      // The leg is disabled under the write lock before its orders are cancelled, so no tick
      // re-places them at the old settings and none rests at them.
      _locker.EnterWriteLock();
      // The leg is left disabled, so the caller must set IsEnabled again before the new settings
      // are quoted.
      _isEnabled = false;
      _percentage = percentage;
      _value = value;
      _window = window;
      _priceBuy = 0;
      _priceSell = 0;
      _locker.ExitWriteLock();
      StopStrategy();
    }

    internal void OnPriceBid(PriceVolume bid)
    {
      // If another bid tick is still running, this one is dropped rather than queued.
      if (Monitor.TryEnter(_lockBid))
      {
        try
        {
          // A zero timeout means a tick arriving while a setter holds the write lock is skipped,
          // not delayed.
          if (_locker.TryEnterReadLock(0))
          {
            try
            {
              if (_isEnabled && !_isAuction && !_isPaused)
              {
                // The buy price is kept within bid*(1-(p+w)/100) to bid*(1-(p-w)/100). For
                // example, with bid 100, p=2 and w=0.5 the band is 97.5 to 98.5; a zero price
                // falls below it, so it is set to 98.
                if (_priceBuy < (bid.Price - (bid.Price * (_percentage + _window) / 100)) ||
                    _priceBuy > (bid.Price - (bid.Price * (_percentage - _window) / 100)))
                {
                  // The computation is repeated inside the trace branch only to capture the
                  // previous price for the log line.
                  if (Log.IsTraceEnabled)
                  {
                    var before = _priceBuy;
                    _priceBuy = bid.Price - (bid.Price * _percentage / 100);
                    // GBX prices are in pence, so they are divided by 100 before sizing. With
                    // value 1000 and a price of 98, that is 1000/0.98 = 1020.4, truncated by the
                    // uint cast to 1020.
                    if (Manager.Stock.Currency == Currency.GBX)
                      _quantityBuy = (uint)(_value / (_priceBuy / 100));
                    else
                      _quantityBuy = (uint)(_value / _priceBuy);
                    Log.Trace("{0}|OnPriceBid Buy price out of range changing from {1} to {2} with quantity {3}", _logId,
                      before, _priceBuy, _quantityBuy);
                  }
                  else
                  {
                    _priceBuy = bid.Price - (bid.Price * _percentage / 100);
                    if (Manager.Stock.Currency == Currency.GBX)
                      _quantityBuy = (uint)(_value / (_priceBuy / 100));
                    else
                      _quantityBuy = (uint)(_value / _priceBuy);
                  }

                  // On a re-price, every venue with its leg enabled and no pause is sent the new
                  // order; the listing's own IsEnabled is not checked here.
                  if (_listingPrimary.IsLegEnabled && !_isPausedPrimary) _listingPrimary.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                  if (_listingChix.IsLegEnabled && !_isPausedChix) _listingChix.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                  if (_listingBats.IsLegEnabled && !_isPausedBats) _listingBats.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                }
                else
                {
                  // Reached only when the band's lower bound is zero or below, because with a
                  // positive bid and p+w under 100 a zero price fails the range check above.
                  if (_priceBuy == 0)
                  {
                    _priceBuy = bid.Price - (bid.Price * _percentage / 100);
                    if (Manager.Stock.Currency == Currency.GBX)
                      _quantityBuy = (uint)(_value / (_priceBuy / 100));
                    else
                      _quantityBuy = (uint)(_value / _priceBuy);

                    if (Log.IsTraceEnabled)
                    {
                      Log.Trace("{0}|OnPriceBid No buy price set so adding order of {1}@{2}", _logId, _quantityBuy,
                        _priceBuy);
                    }

                    if (_listingPrimary.IsLegEnabled && !_isPausedPrimary) _listingPrimary.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                    if (_listingChix.IsLegEnabled && !_isPausedChix) _listingChix.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                    if (_listingBats.IsLegEnabled && !_isPausedBats) _listingBats.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                  }
                  else
                  {
                    // The price is still inside the band, so the only action is to re-place the
                    // order on a venue that is enabled and has no active buy order entry.
                    if (_listingPrimary.IsLegEnabled && _listingPrimary.IsEnabled && !_listingPrimary.IsActiveOrderEntryBuy && !_isPausedPrimary)
                    {
                      if (Log.IsTraceEnabled)
                      {
                        Log.Trace("{0}|OnPriceBid Primary buy collar enabled adding new order of {1}@{2}", _logId,
                          _quantityBuy, _priceBuy);
                      }
                      _listingPrimary.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                    }

                    if (_listingChix.IsLegEnabled && _listingChix.IsEnabled && !_listingChix.IsActiveOrderEntryBuy && !_isPausedChix)
                    {
                      if (Log.IsTraceEnabled)
                      {
                        Log.Trace("{0}|OnPriceBid Chix buy collar enabled adding new order of {1}@{2}", _logId,
                          _quantityBuy, _priceBuy);
                      }
                      _listingChix.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                    }

                    if (_listingBats.IsLegEnabled && _listingBats.IsEnabled && !_listingBats.IsActiveOrderEntryBuy && !_isPausedBats)
                    {
                      if (Log.IsTraceEnabled)
                      {
                        Log.Trace("{0}|OnPriceBid Bats buy collar enabled adding new order of {1}@{2}", _logId,
                          _quantityBuy, _priceBuy);
                      }
                      _listingBats.AddOrUpdateBuy(bid.Price, _priceBuy, _quantityBuy);
                    }
                  }
                }
              }
            }
            finally
            {
              _locker.ExitReadLock();
            }
          }
        }
        finally
        {
          Monitor.Exit(_lockBid);
        }
      }
    }

    internal void OnPriceAsk(PriceVolume ask)
    {
      // Mirrors OnPriceBid for the sell side under its own lock, so ask and bid ticks do not block
      // each other.
      if (Monitor.TryEnter(_lockAsk))
      {
        try
        {
          if (_locker.TryEnterReadLock(0))
          {
            try
            {
              if (_isEnabled && !_isAuction && !_isPaused)
              {
                // The sell price is kept within ask*(1+(p-w)/100) to ask*(1+(p+w)/100). For
                // example, with ask 100, p=2 and w=0.5 the band is 101.5 to 102.5 and the target
                // is 102.
                if (_priceSell < (ask.Price + (ask.Price * (_percentage - _window) / 100)) ||
                    _priceSell > (ask.Price + (ask.Price * (_percentage + _window) / 100)))
                {
                  if (Log.IsTraceEnabled)
                  {
                    var before = _priceSell;
                    _priceSell = ask.Price + (ask.Price * _percentage / 100);
                    if (Manager.Stock.Currency == Currency.GBX)
                      _quantitySell = (uint)(_value / (_priceSell / 100));
                    else
                      _quantitySell = (uint)(_value / _priceSell);
                    Log.Trace("{0}|OnPriceAsk Sell price out of range changing from {1} to {2} with quantity {3}", _logId, before, _priceSell, _quantitySell);
                  }
                  else
                  {
                    _priceSell = ask.Price + (ask.Price * _percentage / 100);
                    if (Manager.Stock.Currency == Currency.GBX)
                      _quantitySell = (uint)(_value / (_priceSell / 100));
                    else
                      _quantitySell = (uint)(_value / _priceSell);
                  }

                  // As on the buy side, a re-price goes to every venue with its leg enabled and no
                  // pause, without checking the listing's IsEnabled.
                  if (_listingPrimary.IsLegEnabled && !_isPausedPrimary) _listingPrimary.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                  if (_listingChix.IsLegEnabled && !_isPausedChix) _listingChix.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                  if (_listingBats.IsLegEnabled && !_isPausedBats) _listingBats.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                }
                else
                {
                  // Reached only when the band's lower bound is zero or below, because otherwise a
                  // zero sell price fails the range check above.
                  if (_priceSell == 0)
                  {
                    _priceSell = ask.Price + (ask.Price * _percentage / 100);
                    if (Manager.Stock.Currency == Currency.GBX)
                      _quantitySell = (uint)(_value / (_priceSell / 100));
                    else
                      _quantitySell = (uint)(_value / _priceSell);
                    if (Log.IsTraceEnabled)
                    {
                      Log.Trace("{0}|OnPriceAsk No sell price set so adding order of {1}@{2}", _logId, _quantitySell, _priceSell);
                    }
                    if (_listingPrimary.IsLegEnabled && !_isPausedPrimary) _listingPrimary.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                    if (_listingChix.IsLegEnabled && !_isPausedChix) _listingChix.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                    if (_listingBats.IsLegEnabled && !_isPausedBats) _listingBats.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                  }
                  else
                  {
                    // The price is still inside the band, so only venues that are enabled and have
                    // no active sell order entry get a new order at the remembered price.
                    if (_listingPrimary.IsLegEnabled && _listingPrimary.IsEnabled && !_listingPrimary.IsActiveOrderEntrySell && !_isPausedPrimary)
                    {
                      if (Log.IsTraceEnabled)
                      {
                        Log.Trace("{0}|OnPriceAsk Primary sell collar enabled adding new order of {1}@{2}", _logId, _quantitySell, _priceSell);
                      }
                      _listingPrimary.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                    }

                    if (_listingChix.IsLegEnabled && _listingChix.IsEnabled && !_listingChix.IsActiveOrderEntrySell && !_isPausedChix)
                    {
                      if (Log.IsTraceEnabled)
                      {
                        Log.Trace("{0}|OnPriceAsk Chix sell collar enabled adding new order of {1}@{2}", _logId, _quantitySell, _priceSell);
                      }
                      _listingChix.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                    }

                    // Same test as for the other venues, split into two nested conditions.
                    if (_listingBats.IsLegEnabled && _listingBats.IsEnabled)
                    {
                      if (!_listingBats.IsActiveOrderEntrySell && !_isPausedBats)
                      {
                        if (Log.IsTraceEnabled)
                        {
                          Log.Trace("{0}|OnPriceAsk Bats sell collar enabled adding new order of {1}@{2}", _logId,
                            _quantitySell, _priceSell);
                        }
                        _listingBats.AddOrUpdateSell(ask.Price, _priceSell, _quantitySell);
                      }
                    }
                  }
                }
              }
            }
            finally
            {
              _locker.ExitReadLock();
            }
          }
        }
        finally
        {
          Monitor.Exit(_lockAsk);
        }
      }
    }
  }
}
