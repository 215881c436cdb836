using System;
using System.ComponentModel;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Belrarix.Toolbox.Diagnostics;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    /// <summary>
    /// One filled entry of a collar, a row of the executions view. It is the callback of the
    /// smart stoploss that exits it, and takes the exit off its stock's view position.
    /// </summary>
    public class SpikeArbFill : ISmartStoplossCallback, INotifyPropertyChanged
    {
        private readonly SpikeArbStockView _view;
        private uint _quantityExit;
        private double _priceExit;

        public event PropertyChangedEventHandler PropertyChanged;

        public SpikeArbFill(SpikeArbStockView view, StockListing listing, SpikeArbStock.SpikeArbCollar collar, bool isBuy, double touch, double price,
                            uint quantity, double priceTarget, double priceStop)
        {
            _view = view;
            Time = DateTimePrecise.Now;
            Listing = listing;
            Collar = collar;
            IsBuy = isBuy;
            Touch = touch;
            Price = price;
            Quantity = quantity;
            PriceTarget = priceTarget;
            PriceStop = priceStop;
        }

        #region Properties
        public string Id { get { return Listing + "|" + Collar + "|" + Time.ToString("HH:mm:ss.fff"); } }

        public DateTime Time { get; private set; }

        public StockListing Listing { get; private set; }

        public SpikeArbStock.SpikeArbCollar Collar { get; private set; }

        public bool IsBuy { get; private set; }

        /// <summary>
        /// The bid (for a buy) or ask the entry was priced from.
        /// </summary>
        public double Touch { get; private set; }

        public double Price { get; private set; }

        public uint Quantity { get; private set; }

        public double PriceTarget { get; private set; }

        public double PriceStop { get; private set; }

        public double PriceExit { get { return _priceExit; } }

        public uint QuantityExit { get { return _quantityExit; } }
        #endregion

        #region ISmartStoplossCallback implementation
        /// <summary>
        /// The exit order's fill so far.
        /// </summary>
        public void OnSmartStoplossFill(SmartStoplossOrder order)
        {
            long exited = order.ExitOrder.QuantityFilled - _quantityExit;
            _quantityExit = order.ExitOrder.QuantityFilled;
            _priceExit = (double)order.ExitOrder.PriceAverage;
            _view.AddPosition(IsBuy ? -exited : exited);
            NotifyPropertyChanged("QuantityExit");
            NotifyPropertyChanged("PriceExit");
        }

        public void OnSmartStoplossComplete(SmartStoplossOrder order)
        {
        }
        #endregion

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
