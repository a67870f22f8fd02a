/*
 * Creates sum calculators after checking that the total depends on exactly one column.
 */
using System;

namespace Lanlavik.Data.Totalization.Internal
{
   internal class SumDataTotalCalculatorFactory : NumericDataTotalCalculatorFactoryBase
   {
      public override DataTotalCalculatorBase BuildNewCalculator(ITotalInformation totalInformation)
      {
         // A null column list, an empty one, or one with two or more columns throws, with the
         // count shown in the message (0 when null).
         if (totalInformation.DependentColumnInformations == null || totalInformation.DependentColumnInformations.Count != 1)
         {
            var count = totalInformation.DependentColumnInformations == null ? 0 : totalInformation.DependentColumnInformations.Count;
            throw new InvalidOperationException("Dependent column count is invalid (" + count + ")");
         }

         return new SumDataTotalCalculator(totalInformation);
      }
   }
}
