/*
 * Builds a tree of totals for grouped data. The root line (level 0) belongs to a DataTotalBase,
 * and each child line is keyed by one group criterion. A child's Criterias list is its parent's
 * list plus its own criterion. Every line holds one calculator per TotalInformation of the owner.
 * An item change is applied at one line and then climbs through Parent to the root, updating each
 * calculator and each tracked data count on the way. New child lines are registered in the owner's
 * TotalLines list. A child whose tracked count drops to zero is removed through the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lanlavik.Data.Totalization.Internal
{
   internal class TotalLine : IDisposable
   {
      #region Variables privées

      private DataTotalBase _ownerDataTotal;
      private TotalLine _parent;
      private List<object> _criterias;
      private TotalLineCollection _subLines;

      /// <summary>
      /// -1 means the count is not tracked; the private constructor starts every line there.
      /// </summary>
      private int _dataCount;
      private readonly int _level;

      /// <summary>
      /// Holds one calculator per total information, filled once by InitializeTotals.
      /// </summary>
      private Dictionary<TotalInformation, DataTotalCalculatorBase> _totals;

      #endregion

      #region Propriétés publiques/internes

      /// <summary>
      /// The last entry of Criterias is this line's own criterion; the root has no Criterias, so it
      /// returns null.
      /// </summary>
      public object Criteria
      {
         get
         {
            if (Criterias != null && Criterias.Count > 0)
            {
               return Criterias[Criterias.Count - 1];
            }

            return null;
         }
      }

      private TotalLineCollection SubLines
      {
         get { return _subLines; }
      }
      
      public Dictionary<TotalInformation, DataTotalCalculatorBase> Totals
      {
         get { return _totals; }
      }

      #endregion

      #region Propriétés publiques

      public bool HasSubLines
      {
         get { return _subLines != null && _subLines.Count > 0; }
      }

      public int Level
      {
         get { return _level; }
      }

      internal TotalLine Parent
      {
         get { return _parent; }
      }

      public int DataCount
      {
         get { return _dataCount; }
         // Pushes the change to the parent when the parent tracks counts; that parent's setter
         // pushes further up. For example, a child going from 3 to 5 moves a parent from 10 to 12.
         protected set
         {
            if (_dataCount != value)
            {
               var oldValue = _dataCount;
               _dataCount = value;

               if (Parent != null && Parent.HasDataCount)
               {
                  Parent.DataCount += value - oldValue;
               }
            }
         }
      }

      /// <summary>
      /// Gives internal callers access to the protected setter, including the upward propagation.
      /// </summary>
      internal void ForceDataCount(int dataCount)
      {
         DataCount = dataCount;
      }

      #endregion

      #region Propriétés publiques/protected

      public DataTotalBase OwnerDataTotal
      {
         get { return _ownerDataTotal; }
         internal set { _ownerDataTotal = value; }
      }

      public List<object> Criterias
      {
         get { return _criterias; }
      }

      public bool HasDataCount
      {
         get { return DataCount != -1; }
      }

      #endregion

      #region Constructeurs

      /// <summary>
      /// Both public constructors chain here, so every line starts untracked and with an empty
      /// calculator dictionary.
      /// </summary>
      private TotalLine()
      {
         _parent = null;
         _criterias = null;
         _dataCount = -1;
         _totals = new Dictionary<TotalInformation, DataTotalCalculatorBase>();
      }

      public TotalLine(DataTotalBase owner)
         : this()
      {
         if (owner == null)
         {
            throw new ArgumentNullException("owner");
         }

         // The root has level 0 and null Criterias, so its Criteria is null.
         _level = 0;
         _ownerDataTotal = owner;
         InitializeTotals();
      }

      /// <summary>
      /// Builds a child one level below its parent. Its criteria are the parent's plus this one, so
      /// a line "X" under a line "A" gets [A, X].
      /// </summary>
      public TotalLine(TotalLine parent, Object criteria)
         : this()
      {
         if (parent == null)
         {
            throw new ArgumentNullException("parent");
         }

         _parent = parent;
         _level = parent.Level + 1;
         _criterias = new List<object>(Level);
         if (parent.Criterias != null)
         {
            _criterias.AddRange(parent.Criterias);
         }
         _criterias.Add(criteria);
         // The owner must be set before InitializeTotals, which reads its TotalInformations.
         _ownerDataTotal = parent.OwnerDataTotal;
         InitializeTotals();
      }

      #endregion

      #region Méthodes privées

      /// <summary>
      /// Adding to the dictionary means the owner's TotalInformations cannot contain the same
      /// instance twice.
      /// </summary>
      private void InitializeTotals()
      {
         foreach (var information in OwnerDataTotal.TotalInformations)
         {
            var calculator = information.BuildCalculator(this);
            Totals.Add(information, calculator);
         }
      }

      #endregion

      #region Implémentations

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Disposes the whole subtree and drops all references. The line stays in the owner's
      /// TotalLines list.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            _criterias = null;
            _ownerDataTotal = null;
            _parent = null;

            if (_subLines != null)
            {
               foreach (var subLine in _subLines)
               {
                  subLine.Dispose();
               }
            }

            _subLines = null;
            _totals = null;
         }
      }
      #endregion

      #region Méthodes publiques

      /// <summary>
      /// Throws if this line never had children; an unknown criterion returns null from the
      /// collection indexer.
      /// </summary>
      public TotalLine GetSubTotalLine(object criteria)
      {
         if (SubLines == null)
         {
            throw new InvalidOperationException("TotalLine has no sublines. Check that you have correctly initialize DataTotal tree and if group criterias are correctly intialized in data");
         }

         return SubLines[criteria];
      }

      /// <summary>
      /// Returns the existing child for the criterion if there is one. Otherwise it creates a child
      /// only when create is true and returns null when it is false.
      /// </summary>
      public TotalLine GetOrCreateSubTotalLine(object criteria, bool create)
      {
         if (this.HasSubLines && SubLines.ContainsCriteria(criteria))
         {
            return SubLines[criteria];
         }

         if (create)
         {
            var line = new TotalLine(this, criteria);
            if (SubLines == null)
            {
               // The collection is made only when the first child is added.
               _subLines = new TotalLineCollection(this);
            }

            SubLines.Add(line);

            // Notify that initial values were set if some were already created 
            if (OwnerDataTotal != null)
            {
               // Reports each of this line's totals, with null as the old value and its current
               // total as the new one.
               foreach (var total in Totals) {
                  OwnerDataTotal.NotifyTotalChanged(this, total.Key, null, total.Value.GetTotalValue());
               }
            }

            return line;
         }

         return null;
      }

      internal void RemoveSubLine(TotalLine removedLine)
      {
         if (SubLines == null)
         {
            throw new InvalidOperationException("TotalLine has no sublines. Check that you have correctly initialize DataTotal tree and if group criterias are correctly intialized in data");
         }

         SubLines.Remove(removedLine);
      }

      internal void BulkSetTotals(IList datas)
      {
         // Setting DataCount starts tracking, and the change reaches the parent only if the parent
         // tracks too.
         DataCount = datas.Count;

         foreach (var calculator in Totals.Values)
         {
            // Each calculator gets its own enumerator, because the enumerator reuses one provider
            // and cannot be shared.
            calculator.CalculateInitialValue(new DynamicObjectValueProviderEnumerator(datas));
         }
      }

      /// <summary>
      /// Rebuilds each total from the matching calculator of every child. It needs the children to
      /// exist, because the enumerator is built over SubLines.
      /// </summary>
      internal void BulkSetTotalsFromSublines()
      {
         foreach (var totalInformation in Totals)
         {
            var enumerator = new TotalLinesDataTotalCalculatorBaseEnumerator(SubLines, totalInformation.Key);
            totalInformation.Value.CalculateInitialValue(enumerator);
         }
      }

      internal void NotifyTotalsChanged()
      {
         foreach (var calculator in Totals.Values)
         {
            // Passes the current value as both old and new, so listeners are told about every
            // total even though nothing changed.
            OwnerDataTotal.NotifyTotalChanged(this, calculator.TotalInformation as TotalInformation, calculator.CurrentValue, calculator.CurrentValue);
         }
      }

      internal void SetTotal(TotalInformation totalInfo, object value)
      {
         // The total must belong to this line, or the dictionary lookup throws.
         Totals[totalInfo].SetTotal(value);
      }

      /// <summary>
      /// Resets children before this line's own calculators. Data counts are left as they are.
      /// </summary>
      public void Reset()
      {
         if (SubLines != null)
         {
            foreach (var subLine in SubLines)
            {
               subLine.Reset();
            }
         }
         foreach (var calculator in Totals.Values)
         {
            calculator.Reset();
         }
      }

      internal void RefeshTotalDataAdded(ObjectValueProviderBase addedData)
      {
         if (HasDataCount)
         {
            // The field is changed directly, not through the DataCount setter. The parent is
            // updated by the recursive call below, so going through the setter would count the
            // item twice.
            _dataCount += 1;
         }
         foreach (var calculator in Totals.Values)
         {
            calculator.OnItemAdded(addedData);
         }
         if (Parent != null)
         {
            Parent.RefeshTotalDataAdded(addedData);
         }
      }

      /// <summary>
      /// Decrements the tracked count. Calculators then subtract the item while the line is
      /// untracked or still has items. A root that empties is reset to zero instead of subtracted.
      /// A child that empties skips subtraction, is removed through the owner, and the item is
      /// still subtracted from its ancestors. For example, removing the only item of a group takes
      /// its count from 1 to 0 and removes that group line.
      /// </summary>
      internal void RefeshTotalDataRemoved(ObjectValueProviderBase removedData)
      {
         if (this.HasDataCount)
         {
            _dataCount -= 1;
         }
         if (!HasDataCount || DataCount > 0)
         {
            foreach (var calculator in Totals.Values)
            {
               calculator.OnItemRemoved(removedData);
            }
         }
         else if (HasDataCount && DataCount == 0 && Level == 0)
         {
            foreach (var calculator in Totals.Values)
            {
               calculator.Reset();
            }
         }

         if (Parent != null)
         {
            if (HasDataCount && DataCount == 0)
            {
               OwnerDataTotal.InternalRemoveTotalLine(this);
            }
            Parent.RefeshTotalDataRemoved(removedData);
         }
      }

      /// <summary>
      /// Only the named total is updated, from this line up to the root; data counts do not change.
      /// </summary>
      internal void RefeshTotalDataModified(TotalInformation total, ObjectValueProviderBase oldData, ObjectValueProviderBase newData)
      {
         Totals[total].OnItemModified(oldData, newData);
         if (Parent != null)
         {
            Parent.RefeshTotalDataModified(total, oldData, newData);
         }
      }

      /// <summary>
      /// Returns null for a total this line does not hold.
      /// </summary>
      internal object GetTotalValue(TotalInformation totalInfo)
      {
         if (Totals.ContainsKey(totalInfo))
         {
            return Totals[totalInfo].GetTotalValue();
         }
         return null;
      }
      #endregion

      #region public class Collection

      /// <summary>
      /// Maps each criterion to one child line. Adding or removing a child also updates the owner's
      /// flat TotalLines list.
      /// </summary>
      protected internal class TotalLineCollection : IEnumerable<TotalLine>
      {
         #region Variables privées

         private readonly TotalLine _parentLine;
         private readonly Dictionary<object, TotalLine> _lines;

         #endregion

         #region Constructeurs

         public TotalLineCollection(TotalLine parentLine)
         {
            if (parentLine == null)
            {
               throw new ArgumentNullException("parentLine");
            }

            _lines = new Dictionary<object, TotalLine>();
            _parentLine = parentLine;
         }

         #endregion

         #region Implémentation IEnumerable

         /// <summary>
         /// The non-generic enumerator yields the dictionary's key/value pairs, while the generic
         /// one yields the lines.
         /// </summary>
         IEnumerator IEnumerable.GetEnumerator()
         {
            return _lines.GetEnumerator();
         }

         public IEnumerator<TotalLine> GetEnumerator()
         {
            return _lines.Values.GetEnumerator();
         }

         #endregion

         #region Propriétés publiques

         public DataTotalBase OwnerDataTotal { get { return ParentLine.OwnerDataTotal; } }
         public TotalLine ParentLine { get { return _parentLine; } }
         public int Count { get { return _lines.Count; } }

         public bool ContainsCriteria(object criteria)
         {
            return _lines.ContainsKey(criteria);
         }

         public TotalLine this[object criteria]
         {
            get
            {
               if (_lines.ContainsKey(criteria))
               {
                  return _lines[criteria];
               }
               return null;
            }
         }

         #endregion

         #region Méthodes publiques

         public void Add(TotalLine totalLine)
         {
            if (totalLine == null)
            {
               throw new ArgumentNullException("totalLine");
            }

            // The child's own criterion is the key, so a repeated criterion makes the dictionary
            // throw.
            _lines.Add(totalLine.Criteria, totalLine);
            OwnerDataTotal.TotalLines.Add(totalLine);
         }

         /// <summary>
         /// Finds the line by value, removes its first matching key, and breaks before the next
         /// iteration so the changed dictionary is not walked again. It then removes the line from
         /// the owner's list whether or not it was found.
         /// </summary>
         public void Remove(TotalLine totalLine)
         {
            if (totalLine == null)
            {
               throw new ArgumentNullException("totalLine");
            }

            foreach (object key in _lines.Keys)
            {
               if (_lines[key].Equals(totalLine))
               {
                  _lines.Remove(key);
                  break;
               }
            }

            OwnerDataTotal.TotalLines.Remove(totalLine);
         }
         #endregion
      }
      #endregion
   }

   /// <summary>
   /// Walks a set of lines and yields, for each one, its calculator for one total. A line without
   /// that total makes MoveNext throw.
   /// </summary>
   internal class TotalLinesDataTotalCalculatorBaseEnumerator : IEnumerator<DataTotalCalculatorBase>
   {
      private IEnumerator<TotalLine> _totalLines;
      private TotalInformation _totalInfo;
      private DataTotalCalculatorBase _current;

      public TotalLinesDataTotalCalculatorBaseEnumerator(IEnumerable<TotalLine> totalLines, TotalInformation totalInfo)
      {
         _totalLines = totalLines.GetEnumerator();
         _totalInfo = totalInfo;
      }

      public DataTotalCalculatorBase Current { get { return _current; } }

      public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            _totalLines = null;
            _totalInfo = null;
            _current = null;
         }
      }

      ~TotalLinesDataTotalCalculatorBaseEnumerator() { Dispose(false); }

      object IEnumerator.Current { get { return _current; } }

      public bool MoveNext()
      {
         var result = _totalLines.MoveNext();
         if (result)
         {
            _current = _totalLines.Current.Totals[_totalInfo];
            return result;
         }

         _current = null;
         return result;
      }

      public void Reset()
      {
         _totalLines.Reset();
         _current = null;
      }
   }
}
