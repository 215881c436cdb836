using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrarix.Objects.Finance.Assets
{
    /// <summary>
    /// A tick ladder whose tick size depends on the price: each step applies from its lower price
    /// limit up to the next one. Prices below the lowest limit take the lowest step.
    /// </summary>
    public class TickDynamic : ITick
    {
        private readonly string _name;
        private readonly decimal[] _limits;
        private readonly decimal[] _ticks;

        public TickDynamic(string name, IDictionary<decimal, decimal> ladder)
        {
            _name = name;
            _limits = ladder.Keys.OrderBy(a => a).ToArray();
            _ticks = _limits.Select(a => ladder[a]).ToArray();
        }

        public string Name { get { return _name; } }

        public decimal Round(decimal price)
        {
            decimal tick = GetTickSize(price);
            return Math.Round(price / tick, MidpointRounding.AwayFromZero) * tick;
        }

        public decimal Round(double price)
        {
            return Round((decimal)price);
        }

        public decimal GetTickSize(decimal price)
        {
            int index = Array.BinarySearch(_limits, price);
            if (index < 0) index = Math.Max(~index - 1, 0);
            return _ticks[index];
        }

        public decimal GetTickSize(double price)
        {
            return GetTickSize((decimal)price);
        }
    }
}
