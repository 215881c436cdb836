using System.ComponentModel;

namespace Belrarix.Structure.Finance.Strategies
{
    /// <summary>
    /// Defines the side of a unit.
    /// </summary>
    public enum Side { Short, Long};

    /// <summary>
    /// Side defaults to Short, its first member; prices here are doubles and quantities are
    /// unsigned.
    /// </summary>
    public interface IStrategyUnit
    {
        /// <summary>
        /// The Symbol name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Long or Short.
        /// </summary>
        Side Direction { get; }

        /// <summary>
        /// The actual entry price
        /// </summary>
        double EntryActual { get; }

        /// <summary>
        /// Desired entry point.
        /// </summary>
        double EntryTarget { get; }

        /// <summary>
        /// The actual exit price.
        /// </summary>
        double ExitActual { get; }

        /// <summary>
        /// The target exit point.
        /// </summary>
        double ExitTarget { get; set; }

        /// <summary>
        /// The profit or loss of this unit.
        /// </summary>
        double Profit { get; }

        /// <summary>
        /// The number of stocks contained.
        /// </summary>
        uint Quantity { get; }

        /// <summary>
        /// The number of stocks remaining in a running unit.
        /// </summary>
        uint Remaining { get; }

        /// <summary>
        /// Difference between Entry Target and Entry Actual.
        /// Positive values are good, negative are bad.
        /// </summary>
        double SlipEntry { get; }

        /// <summary>
        /// Difference between Exit Target and Exit Actual.
        /// Positive values are good, negative are bad.
        /// </summary>
        double SlipExit { get; }

        /// <summary>
        /// The parent strategy.
        /// </summary>
        Strategy Strategy { get; }

        /// <summary>
        /// The entry timestamp.
        /// </summary>
        string TimeStampEntry { get; }

        /// <summary>
        /// The exit timestamp.
        /// </summary>
        string TimeStampExit { get; }
        
        /// <summary>
        /// Uses the ComponentModel handler type, so subscribers receive the name of the property
        /// that changed.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
