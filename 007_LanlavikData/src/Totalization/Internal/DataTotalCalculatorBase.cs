using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lanlavik.Data.Totalization.Internal
{
   /// <summary>
   /// Base for one total held by one TotalLine. Subclasses keep the raw value in
   /// InternalCurrentValue, while this class turns value changes into notifications on the owning
   /// data total.
   /// </summary>
   public abstract class DataTotalCalculatorBase
   {
      #region Constantes

      public const string CurrentValuePropertyName = "CurrentValue";

      #endregion

      #region Variables privées

      private readonly ITotalInformation _totalInformation;
      private TotalLine _totalLine;

      #endregion

      #region Variables protégées/privées

      /// <summary>
      /// The internally stored numeric total value
      /// </summary>
      protected abstract object InternalCurrentValue { get; set; }

      #endregion

      #region Méthodes abstraites public/protected

      /// <summary>
      /// Initialize total from Full datalist
      /// </summary>
      /// <param name="values">list of data</param>
      public abstract void CalculateInitialValue(IEnumerator<ObjectValueProviderBase> values);

      /// <summary>
      /// Initialize total from group TotalLines
      /// </summary>
      /// <param name="calculators">list of TotalLines data</param>
      public abstract void CalculateInitialValue(IEnumerator<DataTotalCalculatorBase> calculators);

      /// <summary>
      /// Fires when a iwdata is added to collection
      /// </summary>
      /// <param name="data">Data added</param>
      public abstract void OnItemAdded(ObjectValueProviderBase data);

      /// <summary>
      /// Fires when a iwdata is deleted to collection
      /// </summary>
      /// <param name="data">Data deleted</param>
      public abstract void OnItemRemoved(ObjectValueProviderBase data);

      /// <summary>
      /// Fires when a iwdata is modified in collection.
      /// </summary>
      /// <param name="oldData">Old data</param>
      /// <param name="newData">New Data</param>
      public abstract void OnItemModified(ObjectValueProviderBase oldData, ObjectValueProviderBase newData);

      /// <summary>
      /// Set a new total value
      /// </summary>
      /// <param name="value">new value</param>
      public abstract void SetTotal(object value);

      /// <summary>
      /// Resets the total value
      /// </summary>
      public abstract void Reset();

      #endregion

      #region Constructeurs

      protected DataTotalCalculatorBase(ITotalInformation totalInformation)
      {
         _totalInformation = totalInformation;
      }

      #endregion

      #region Méthodes internes

      /// <summary>
      /// Must run before anything reads DataCount. Until it runs, OwnerDataTotal is null, so value
      /// changes raise no notification.
      /// </summary>
      internal void InternalInitialize(TotalLine totalLine)
      {
         _totalLine = totalLine;
      }

      #endregion

      #region Propriétés publiques/internes

      /// <summary>
      /// Provides information on total main parameters
      /// </summary>
      public ITotalInformation TotalInformation
      {
         get { return _totalInformation; }
      }

      internal TotalLine TotalLine
      {
         get { return _totalLine; }
      }

      /// <summary>
      /// Get/Set the total current value.
      /// Set will throw exceptions if Total is not calculable
      /// </summary>
      public object CurrentValue
      {
         get { return InternalCurrentValue; }
         protected set
         {
            // object.Equals is null-safe, and assigning an equal value raises no notification.
            if (!Equals(InternalCurrentValue, value))
            {
               // Reading, then assigning, then reading again through GetTotalValue reports the
               // values consumers see, including any adjustment an override applies. The order of
               // these three steps matters.
               var oldTotalValue = GetTotalValue();
               InternalCurrentValue = value;
               var newTotalValue = GetTotalValue();

               NotifyTotalValueChanged(oldTotalValue, newTotalValue);
            }
         }
      }

      #endregion

      #region Méthodes publiques/internes

      /// <summary>
      /// Return the value of the total.
      /// For groups total it may be different of <see cref="CurrentValue"/> when the DataTotal is Removing
      /// </summary>
      public virtual object GetTotalValue()
      {
         return CurrentValue;
      }

      private void NotifyTotalValueChanged(object oldValue, object newValue)
      {
         // Changes stay silent while the calculator is detached from a line, or after the line's
         // owner has been cleared by Dispose.
         if (OwnerDataTotal != null)
         {
            OwnerDataTotal.NotifyTotalChanged(_totalLine, TotalInformation as TotalInformation, oldValue, newValue);
         }
      }

      #endregion

      #region Properties protégées

      /// <summary>
      /// Dereferences the line directly, so it throws before InternalInitialize. A value of -1
      /// means the line keeps no count.
      /// </summary>
      protected int DataCount
      {
         get { return _totalLine.DataCount; }
      }

      protected DataTotalBase OwnerDataTotal
      {
         get { return _totalLine == null ? null : _totalLine.OwnerDataTotal; }
      }

      #endregion

      #region Méthodes protégées

      /// <summary>
      /// Null means "no value": null + null stays null and null + x gives x, so a total over only
      /// null items stays null rather than 0. Non-null values are converted with the current
      /// culture. Examples: Add(null, 3) = 3, Add(2, null) = 2, Add(2, 3) = 5.
      /// </summary>
      protected static decimal? Add(decimal? a, object b)
      {
         if (!a.HasValue)
         {
            if (b == null)
            {
               return null;
            }
            return Convert.ToDecimal(b, CultureInfo.CurrentCulture);
         }
         if (b == null)
         {
            return a;
         }

         return a.Value + Convert.ToDecimal(b, CultureInfo.CurrentCulture);
      }

      /// <summary>
      /// Same null rule as above for two nullable decimals.
      /// </summary>
      protected static decimal? Add(decimal? a, decimal? b)
      {
         if (!a.HasValue)
         {
            return b;
         }
         if (!b.HasValue)
         {
            return a;
         }

         return a.Value + b.Value;
      }

      /// <summary>
      /// Subtracting from a null total yields the negated value, for example Substract(null, 4) =
      /// -4. Subtracting null leaves a unchanged.
      /// </summary>
      protected static decimal? Substract(decimal? a, object b)
      {
         if (!a.HasValue)
         {
            if (b == null)
            {
               return null;
            }

            return Decimal.Negate(Convert.ToDecimal(b, CultureInfo.CurrentCulture));
         }
         if (b == null)
         {
            return a;
         }

         return a.Value - Convert.ToDecimal(b, CultureInfo.CurrentCulture);
      }
      #endregion
   }
}
