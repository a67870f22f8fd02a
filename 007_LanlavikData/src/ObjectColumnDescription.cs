using System;

namespace Lanlavik.Data
{
    /// <summary>
    /// Colonne dont la valeur est une entité ou une collection d'entités décrites par leurs propres colonnes.
    /// </summary>
    [Serializable]
    public class ObjectColumnDescription : ColumnDescription
    {
        /// <summary>Initialise la description de la colonne et de ses colonnes filles.</summary>
        public ObjectColumnDescription(string columnName, ColumnType columnType, ColumnDescriptionCollection columnDescriptions)
            : base(columnName, columnType, null)
        {
            if (columnDescriptions == null)
            {
                throw new ArgumentNullException("columnDescriptions");
            }
            ColumnDescriptions = columnDescriptions;
        }

        /// <summary>Colonnes de l'entité fille.</summary>
        public ColumnDescriptionCollection ColumnDescriptions { get; private set; }
    }
}
