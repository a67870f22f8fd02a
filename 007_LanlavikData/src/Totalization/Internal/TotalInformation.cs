/*
 * Describes one total: its key, its initial value, the factory that builds its calculators and the
 * columns it depends on. The columns are kept twice. One list is typed for internal code, and the
 * other is interface-typed for ITotalInformation; both hold the same instances. Each total line
 * calls BuildCalculator to get its own calculator. That calculator is already bound to the line,
 * because calculators read the line's level, data count and owner.
 */
using System;
using System.Collections.Generic;

namespace Lanlavik.Data.Totalization.Internal
{
   internal class TotalInformation : ITotalInformation
   {
      #region Variables privées

      private DataTotalBase _ownerDataTotal;
      private readonly string _key;
      private readonly object _initialValue;
      private readonly DataTotalCalculatorFactoryBase _calculatorFactory;
      private readonly List<DataTotalColumnInformation> _dependentColumnInformations;

      /// <summary>
      /// Filled with the same column instances, in the same order, as _dependentColumnInformations.
      /// </summary>
      private readonly IList<IDataTotalColumnInformation> _genericDependentColumnInformations;

      #endregion

      #region Propriétés publiques/internes

      public DataTotalBase OwnerDataTotal
      {
         get { return _ownerDataTotal; }
         internal set { _ownerDataTotal = value; }
      }

      public string Key
      {
         get { return _key; }
      }

      public object InitialValue
      {
         get { return _initialValue; }
      }

      public DataTotalCalculatorFactoryBase CalculatorFactory
      {
         get { return _calculatorFactory; }
      }

      internal List<DataTotalColumnInformation> DependentColumnInformations
      {
         get { return _dependentColumnInformations; }
      }

      /// <summary>
      /// Callers using the interface see this list, not the internal typed one.
      /// </summary>
      IList<IDataTotalColumnInformation> ITotalInformation.DependentColumnInformations
      {
         get { return _genericDependentColumnInformations; }
      }

      #endregion

      #region Constructeurs

      /// <summary>
      /// Shared validation: the key must be non-empty and the factory non-null. Both public
      /// constructors chain here before filling the column lists.
      /// </summary>
      private TotalInformation(
         string key,
         object initialValue,
        DataTotalCalculatorFactoryBase factory)
      {
         if (string.IsNullOrEmpty(key))
         {
            throw new ArgumentNullException("key");
         }

         if (factory == null)
         {
            throw new ArgumentNullException("factory");
         }

         _calculatorFactory = factory;
         _key = key;
         _initialValue = initialValue;
      }

      internal TotalInformation(
         string key,
         object initialValue,
         DataTotalCalculatorFactoryBase factory,
         IEnumerable<DataTotalColumnInformation> columns)
         : this(key, initialValue, factory)
      {
         // Copies the columns, so later changes to the caller's sequence do not reach this total.
         _dependentColumnInformations = new List<DataTotalColumnInformation>(columns);
         _genericDependentColumnInformations = new List<IDataTotalColumnInformation>(_dependentColumnInformations.Count);
         foreach (var dataTotalColumnInformation in _dependentColumnInformations)
         {
            _genericDependentColumnInformations.Add(dataTotalColumnInformation);
         }
      }

      internal TotalInformation(
         string key,
         object initialValue,
         DataTotalCalculatorFactoryBase factory,
         DataTotalColumnInformation column)
         : this(key, initialValue, factory)
      {
         // Both lists get capacity 1 and hold the same single column.
         _dependentColumnInformations = new List<DataTotalColumnInformation>(1);
         _genericDependentColumnInformations = new List<IDataTotalColumnInformation>(1);
         _dependentColumnInformations.Add(column);
         _genericDependentColumnInformations.Add(column);
      }

      #endregion

      #region Méthodes internes

      /// <summary>
      /// Every call builds a new calculator and binds it to the given line. A factory returning
      /// null is turned into an exception naming the total's key.
      /// </summary>
      internal DataTotalCalculatorBase BuildCalculator(TotalLine totalLine)
      {
         var calculator = _calculatorFactory.BuildNewCalculator(this);
         if (calculator == null)
         {
            throw new InvalidOperationException("Failed to build calculator for total [" + Key + "]");
         }

         // This must run before the calculator is used: without it the calculator has no line,
         // owner or data count, and a sum calculator's GetTotalValue throws.
         calculator.InternalInitialize(totalLine);

         return calculator;
      }

      #endregion
   }
}
