/*
 * Keeps the column format states of a combo's display list and compares two such states column by
 * column. The list is created on the first read of ColumnFormatStates, so callers always get a
 * list to add to. Equality and the hash code both build on FormatStateElementBase, which
 * contributes the Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanlavik.Data.FormatState
{
    /// <summary>
    /// Classe de formatage de la liste des champs d'affichage d'un combo.
    /// </summary>
    public class UIComboBoxControlFormatState : FormatStateElementBase 
    {
        /// <summary>
        /// Null until the getter first runs; nothing else assigns it.
        /// </summary>
        private List<ExtendedDataGridColumnFormatState> _columnFormatStates;

        /// <summary>
        /// Gets the list states of columns format for the wizard.
        /// </summary>
        public IList<ExtendedDataGridColumnFormatState> ColumnFormatStates
        {
            get
            {
                if (_columnFormatStates == null)
                {
                    _columnFormatStates = new List<ExtendedDataGridColumnFormatState>();
                }
                return _columnFormatStates;
            }
        }

        /// <summary>
        /// Columns are matched by ordinal Name, not by position, so the same columns in another
        /// order still compare equal, and each pair must also pass
        /// ExtendedDataGridColumnFormatState.Equals. Another type or a different column count gives
        /// false before the base Name check.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is UIComboBoxControlFormatState)
            {
                UIComboBoxControlFormatState formatState = obj as UIComboBoxControlFormatState;
                if (this.ColumnFormatStates.Count == formatState.ColumnFormatStates.Count)
                {
                    ExtendedDataGridColumnFormatState match = null;
                    foreach (var columnformat in this.ColumnFormatStates)
                    {
                        match = formatState.ColumnFormatStates.FirstOrDefault(fs => String.Equals(fs.Name, columnformat.Name, StringComparison.Ordinal));
                        if (match == null || !columnformat.Equals(match))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The getter never returns null, so the column count is always used. Example: with no
            // column, hash = 659 + (434281 ^ 0) = 434940.
            int hash= 659 + (unchecked(659 * 659) ^ (this.ColumnFormatStates != null ? this.ColumnFormatStates.Count : 0));

           // Example with no column and a null Name (base hash 0): 434940 + (434940 * 659 ^ 0) =
           // 287060400.
           return hash + ((hash) * 659 ^ base.GetHashCode());
        }
    }
}
