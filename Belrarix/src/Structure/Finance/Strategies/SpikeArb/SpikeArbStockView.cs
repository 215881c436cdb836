using System.ComponentModel;
using System.Threading;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    /// <summary>
    /// The settings row of one SpikeArb stock: the stock with its venue switches and collars,
    /// whether it is in auction, and the position its fills hold open (long positive).
    /// </summary>
    public class SpikeArbStockView : INotifyPropertyChanged
    {
        private bool _isAuction;
        private long _position;

        public event PropertyChangedEventHandler PropertyChanged;

        public SpikeArbStockView(SpikeArbStock stock)
        {
            Stock = stock;
        }

        #region Properties
        public SpikeArbStock Stock { get; private set; }

        public string Symbol { get { return Stock.Stock.Symbol; } }

        public bool IsAuction
        {
            get { return _isAuction; }
            internal set
            {
                _isAuction = value;
                NotifyPropertyChanged("IsAuction");
            }
        }

        public long Position { get { return Interlocked.Read(ref _position); } }
        #endregion

        internal void AddPosition(long quantity)
        {
            Interlocked.Add(ref _position, quantity);
            NotifyPropertyChanged("Position");
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
