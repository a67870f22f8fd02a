using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanlavik.Data.Totalization.Internal;

namespace Lanlavik.Data.Totalization
{
    /// <summary>
    /// Calcule des totaux sur un ensemble de données, en total général (ligne racine) et par
    /// groupes de critères (arbre des lignes de total, une propriété par niveau). Les totaux sont
    /// tenus à jour quand des données sont ajoutées, retirées ou modifiées.
    /// </summary>
    public abstract class DataTotalBase : IDataTotal
    {
        private readonly IDataTotalNotificationsListener _notificationsListener;
        private readonly List<TotalLine> _totalLines = new List<TotalLine>();
        private List<TreeInformation> _treeInformations;
        private TotalLine _rootLine;
        private DataTotalCalculatorFactoryBase _sumFactory;

        /// <summary>Vrai pendant un effacement qui précède la suppression des données.</summary>
        protected bool _isRemoving;

        /// <summary>Levé quand la valeur d'un total change.</summary>
        public event TotalChangedEventHandler TotalChanged;

        protected DataTotalBase() { }

        protected DataTotalBase(IDataTotalNotificationsListener notificationsListener)
        {
            _notificationsListener = notificationsListener;
        }

        /// <summary>Les totaux déclarés.</summary>
        protected internal abstract TotalInformationCollection TotalInformations { get; }

        /// <summary>Les colonnes (propriétés) lues par les totaux et l'arbre.</summary>
        protected internal abstract ColumnInformationCollection ColumnInformations { get; }

        /// <summary>Indique un effacement avant suppression des données.</summary>
        public bool IsRemoving
        {
            get { return _isRemoving; }
        }

        internal DataTotalCalculatorFactoryBase SumFactory
        {
            get { return _sumFactory; }
        }

        internal void InitSumFactory()
        {
            if (_sumFactory == null)
            {
                _sumFactory = new SumDataTotalCalculatorFactory();
            }
        }

        internal List<TotalLine> TotalLines
        {
            get { return _totalLines; }
        }

        /// <summary>
        /// Fixe les propriétés dont les valeurs partagent les données en groupes, une par niveau.
        /// </summary>
        protected void InitTree(params string[] propertyNames)
        {
            ClearTotals();
            _treeInformations = new List<TreeInformation>();
            foreach (string propertyName in propertyNames ?? new string[0])
            {
                _treeInformations.Add(new TreeInformation(ColumnInformations.GetOrCreateInformation(propertyName)) { OwnerDataTotal = this });
            }
        }

        /// <summary>
        /// Calcule tous les totaux, général et par groupe, sur les données.
        /// </summary>
        protected void InitTotals(IEnumerable datas)
        {
            if (datas == null)
            {
                throw new ArgumentNullException("datas");
            }
            ClearTotals();
            _rootLine = new TotalLine(this);
            FillLine(_rootLine, datas.Cast<object>().ToList(), 0);
        }

        private void FillLine(TotalLine line, IList datas, int level)
        {
            // Seules les lignes du dernier niveau comptent leurs données ; une ligne de groupe prend
            // ses totaux de ses lignes filles et ne tient pas de compte (son total suit ajouts et retraits).
            if (_treeInformations != null && level < _treeInformations.Count)
            {
                TreeInformation tree = _treeInformations[level];
                foreach (var group in datas.Cast<object>().GroupBy(data => tree.GetPropertyValue(data)))
                {
                    FillLine(line.GetOrCreateSubTotalLine(group.Key, true), group.ToList(), level + 1);
                }
            }
            if (line.HasSubLines)
            {
                line.BulkSetTotalsFromSublines();
            }
            else
            {
                line.BulkSetTotals(datas);
            }
        }

        private TotalLine GetLine(object data, bool create)
        {
            TotalLine line = _rootLine;
            if (line != null && _treeInformations != null)
            {
                foreach (TreeInformation tree in _treeInformations)
                {
                    line = line.GetOrCreateSubTotalLine(tree.GetPropertyValue(data), create);
                    if (line == null)
                    {
                        break;
                    }
                }
            }
            return line;
        }

        private TotalLine GetLine(IEnumerable<object> criterias, bool create)
        {
            TotalLine line = _rootLine;
            if (criterias != null)
            {
                foreach (object criteria in criterias)
                {
                    if (line == null)
                    {
                        break;
                    }
                    line = create ? line.GetOrCreateSubTotalLine(criteria, true) : line.GetSubTotalLine(criteria);
                }
            }
            return line;
        }

        private TotalInformation GetTotalInformation(string totalKey)
        {
            TotalInformation information = TotalInformations[totalKey];
            if (information == null)
            {
                throw new ArgumentException("No total with the key " + totalKey, "totalKey");
            }
            return information;
        }

        /// <summary>Ajoute une donnée aux totaux.</summary>
        public void NotifyDataAdded(object addedData)
        {
            TotalLine line = GetLine(addedData, true);
            if (line != null)
            {
                line.RefeshTotalDataAdded(new DynamicObjectValueProvider(addedData));
            }
        }

        /// <summary>Retire une donnée des totaux.</summary>
        public void NotifyDataRemoved(object removedData)
        {
            TotalLine line = GetLine(removedData, false);
            if (line != null)
            {
                line.RefeshTotalDataRemoved(new DynamicObjectValueProvider(removedData));
            }
        }

        /// <summary>Répercute le changement de valeur d'une propriété d'une donnée.</summary>
        public void NotifyDataModified(object modifiedData, string propertyName, object oldValue, object newValue)
        {
            if (_rootLine == null)
            {
                return;
            }
            var oldData = new DynamicObjectValueWithDeltaProvider(modifiedData, propertyName, oldValue);
            if (_treeInformations != null && _treeInformations.Any(tree => string.Equals(tree.PropertyName, propertyName, StringComparison.Ordinal)))
            {
                // La donnée change de groupe : elle est retirée de l'ancien et ajoutée au nouveau.
                TotalLine oldLine = _rootLine;
                foreach (TreeInformation tree in _treeInformations)
                {
                    oldLine = oldLine == null ? null : oldLine.GetOrCreateSubTotalLine(oldData.GetValue(tree.ColumnInfo), false);
                }
                if (oldLine != null)
                {
                    oldLine.RefeshTotalDataRemoved(oldData);
                }
                NotifyDataAdded(modifiedData);
                return;
            }

            TotalLine line = GetLine(modifiedData, false);
            if (line == null)
            {
                return;
            }
            var newData = new DynamicObjectValueProvider(modifiedData);
            foreach (TotalInformation total in TotalInformations.Items)
            {
                if (total.DependentColumnInformations.Any(column => column != null && string.Equals(column.Name, propertyName, StringComparison.Ordinal)))
                {
                    line.RefeshTotalDataModified(total, oldData, newData);
                }
            }
        }

        /// <summary>Retourne le calculateur d'un total pour un chemin de critères.</summary>
        public DataTotalCalculatorBase GetCalculator(string totalKey, IEnumerable<object> criterias)
        {
            TotalLine line = GetLine(criterias, false);
            return line == null ? null : line.Totals[GetTotalInformation(totalKey)];
        }

        /// <summary>
        /// Fixe la valeur d'un total pour un chemin de critères ; l'écart avec la valeur
        /// précédente est reporté sur les lignes parentes.
        /// </summary>
        protected void SetTotal(string totalKey, object totalValue, params object[] criterias)
        {
            SetTotal(totalKey, null, totalValue, criterias);
        }

        /// <summary>
        /// Fixe la valeur d'un total et le nombre de données pour un chemin de critères.
        /// </summary>
        protected void SetTotal(string totalKey, int dataCount, object totalValue, params object[] criterias)
        {
            SetTotal(totalKey, (int?)dataCount, totalValue, criterias);
        }

        private void SetTotal(string totalKey, int? dataCount, object totalValue, object[] criterias)
        {
            TotalInformation information = GetTotalInformation(totalKey);
            if (_rootLine == null)
            {
                _rootLine = new TotalLine(this);
            }
            TotalLine line = GetLine(criterias, true);
            object oldValue = line.Totals[information].CurrentValue;
            line.SetTotal(information, totalValue);
            if (dataCount.HasValue)
            {
                line.ForceDataCount(dataCount.Value);
            }
            decimal delta = ToDecimal(totalValue) - ToDecimal(oldValue);
            for (TotalLine parent = line.Parent; parent != null; parent = parent.Parent)
            {
                parent.SetTotal(information, ToDecimal(parent.Totals[information].CurrentValue) + delta);
            }
        }

        private static decimal ToDecimal(object value)
        {
            return value == null ? 0M : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Efface les lignes de total.</summary>
        protected void ClearTotals()
        {
            if (_rootLine != null)
            {
                _rootLine.Dispose();
                _rootLine = null;
            }
            _totalLines.Clear();
        }

        /// <summary>Efface l'arbre des groupes.</summary>
        protected void ClearTree()
        {
            ClearTotals();
            _treeInformations = null;
        }

        /// <summary>Efface les totaux et l'arbre.</summary>
        protected void Clear()
        {
            ClearTree();
        }

        internal void InternalRemoveTotalLine(TotalLine line)
        {
            if (line.Parent != null)
            {
                line.Parent.RemoveSubLine(line);
            }
        }

        internal void NotifyTotalChanged(TotalLine line, TotalInformation information, object oldValue, object newValue)
        {
            if (line == null || information == null)
            {
                return;
            }
            var args = new TotalChangedEventArgs(information.Key, line.Criterias, newValue);
            TotalChanged?.Invoke(this, args);
            if (_notificationsListener != null)
            {
                _notificationsListener.NotifyTotalChanged(this, args);
            }
        }
    }
}
