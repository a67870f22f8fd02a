using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Colonne dont la valeur est une liste de valeurs simples décrites par une colonne.
    /// </summary>
    [Serializable]
    public class ListValuesColumnDescription : ObjectColumnDescription
    {
        /// <summary>Initialise la description de la liste et de sa colonne de valeurs.</summary>
        public ListValuesColumnDescription(string columnName, ColumnDescriptionCollection columnDescriptions)
            : base(columnName, ColumnType.CollectionValues, columnDescriptions)
        {
        }
    }
}
