/*
 * Data source for SpikeArb: stocks keyed by string, a feed name, and load and save of a
 * SpikeArbManagement.
 */
using Belrarix.Objects.Finance.Assets.Stock;
using System.Collections.Generic;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    public interface ISpikeArbData
    {
        IDictionary<string, StockSecurity> Stocks { get; }

        string FeedName { get; }

        bool TryLoadStrategySpikeArb(SpikeArbManagement spikeArb);

        bool TrySaveStrategySpikeArb(SpikeArbManagement spikeArb);
    }
}
