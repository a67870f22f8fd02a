/*
 * Keeps a running decimal sum of the single dependent column for one total line. It can be built
 * in bulk, either from raw items or from the sums of child lines. It is then updated step by step
 * as items are added, removed or modified. Every assignment goes through CurrentValue, which
 * notifies the owning total only when the value really changes. On the root line, the reported
 * value also includes the total's initial value.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanlavik.Data.Totalization.Internal
{
   internal class SumDataTotalCalculator : NumericDataTotalCalculatorBase
   {
      #region Constructeurs

      protected internal SumDataTotalCalculator(ITotalInformation totalInformation)
         : base(totalInformation)
      {
         // The calculator has no total line yet, so OwnerDataTotal is null and this assignment
         // sends no notification.
         CurrentValue = null;
      }

      #endregion

      #region Implémentations

      /// <summary>
      /// On the root line (level 0) the initial value is added to the sum; while the owner is
      /// removing, 0 is added instead. For example, a sum of 10 and an initial value of 5 give 15,
      /// or 10 while removing. A null sum reports 0 while removing. Deeper lines return the plain
      /// sum.
      /// </summary>
      public override object GetTotalValue()
      {
         if (this.TotalLine == null)
         {
            throw new InvalidOperationException("this.TotalLine == null");
         }

         if (this.TotalLine.Level == 0)
         {
            return OwnerDataTotal.IsRemoving ? Add(CurrentNumericValue, 0.0M) : Add(CurrentNumericValue, this.TotalInformation.InitialValue);
         }

         return CurrentValue;
      }

      public override void CalculateInitialValue(IEnumerator<ObjectValueProviderBase> values)
      {
         // Null item values are skipped by Add, so an empty or all-null sequence leaves the sum
         // null rather than zero.
         decimal? value = null;
         while (values.MoveNext())
         {
            value = Add(value, values.Current.GetValue(this.TotalInformation.DependentColumnInformations[0]));
         }

         CurrentValue = value;
      }

      public override void CalculateInitialValue(IEnumerator<DataTotalCalculatorBase> calculators)
      {
         decimal? value = null;
         while (calculators.MoveNext())
         {
            // Only child calculators of this same type contribute; others are skipped silently.
            var calculator = calculators.Current as SumDataTotalCalculator;
            if (calculator != null)
            {
               value = Add(value, calculator.CurrentNumericValue);
            }
         }

         CurrentValue = value;
      }

      public override void OnItemAdded(ObjectValueProviderBase data)
      {
         CurrentValue = Add(CurrentNumericValue, data.GetValue(this.TotalInformation.DependentColumnInformations[0]));
      }

      public override void OnItemRemoved(ObjectValueProviderBase data)
      {
         CurrentValue = Substract(CurrentNumericValue, data.GetValue(this.TotalInformation.DependentColumnInformations[0]));
      }

      public override void OnItemModified(ObjectValueProviderBase oldData, ObjectValueProviderBase newData)
      {
         var dataColumnInformation = this.TotalInformation.DependentColumnInformations[0];
         var newValue = newData.GetValue(dataColumnInformation);
         var oldValue = oldData.GetValue(dataColumnInformation);

         // The new value is added and then the old one subtracted: a sum of 100 with an item going
         // from 20 to 35 becomes 115.
         CurrentValue = Substract(Add(CurrentNumericValue, newValue), oldValue);
      }

      public override void SetTotal(object value)
      {
         CurrentValue = value;
      }

      public override void Reset()
      {
         // Reset gives zero, while a fresh calculator starts at null.
         CurrentValue = decimal.Zero;
      }

      #endregion
   }
}
