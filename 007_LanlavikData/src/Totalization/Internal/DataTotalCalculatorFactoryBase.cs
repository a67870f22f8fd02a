/*
 * Abstract factory from which each kind of total builds its calculator for one total description.
 */
namespace Lanlavik.Data.Totalization.Internal
{
   internal abstract class DataTotalCalculatorFactoryBase
   {
      #region Constructeurs

      protected DataTotalCalculatorFactoryBase() { }

      #endregion

      #region Méthodes publiques

      public abstract DataTotalCalculatorBase BuildNewCalculator(ITotalInformation totalInformation);
      #endregion
   }
}
