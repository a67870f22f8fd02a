using System;
using System.Collections.Generic;

namespace Lanlavik.Data
{
    /// <summary>
    /// Colonne portant des attributs de propriété (dépendances, affichage...).
    /// </summary>
    [Serializable]
    public class PropertyWithAttributesDescription : ColumnDescription
    {
        private readonly List<Attribute> _attributes = new List<Attribute>();

        /// <summary>Initialise la description avec ses premiers attributs.</summary>
        public PropertyWithAttributesDescription(string columnName, ColumnType columnType, IEnumerable<Attribute> attributes)
            : base(columnName, columnType, null)
        {
            if (attributes != null)
            {
                _attributes.AddRange(attributes);
            }
        }

        /// <summary>Attributs de la propriété.</summary>
        public List<Attribute> Attributes
        {
            get { return _attributes; }
        }
    }
}
