/*
 * Rounds prices to one fixed tick size and reports that size, whatever the price. Default gives a
 * 0.01 tick.
 */
using System;

namespace Belrarix.Objects.Finance.Assets
{
    /// <summary>
    /// A tick ladder with one tick size at every price.
    /// </summary>
    public class TickStatic : ITick
    {
        private const decimal DEFAULT_TICK = 0.01m;

        private readonly string _name;
        private readonly decimal _tick;

        public TickStatic(string name, decimal tick)
        {
            _name = name;
            _tick = tick;
        }

        public static TickStatic Default()
        {
            return new TickStatic("Default", DEFAULT_TICK);
        }

        public string Name { get { return _name; } }

        public decimal Round(decimal price)
        {
            // Counts ticks, rounds halves away from zero and scales back: with 0.01, 1.005 gives
            // 100.5, then 101, then 1.01. A zero tick throws here.
            return Math.Round(price / _tick, MidpointRounding.AwayFromZero) * _tick;
        }

        public decimal Round(double price)
        {
            return Round((decimal)price);
        }

        public decimal GetTickSize(decimal price)
        {
            return _tick;
        }

        public decimal GetTickSize(double price)
        {
            return _tick;
        }
    }
}
