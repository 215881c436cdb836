namespace Belrarix.Structure.Finance.Strategies.PriceMatrix
{
    /// <summary>
    /// One stock's row of the price grid.
    /// </summary>
    public class PriceMatrixView
    {
    }
}
