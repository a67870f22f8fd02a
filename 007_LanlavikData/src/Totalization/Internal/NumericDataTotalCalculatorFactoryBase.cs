namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Fabrique de calculateurs de totaux numériques.
    /// </summary>
    internal abstract class NumericDataTotalCalculatorFactoryBase : DataTotalCalculatorFactoryBase
    {
    }
}
