using System;
using System.Collections.ObjectModel;

namespace Lanlavik.Data
{
    /// <summary>
    /// Colonnes d'un ensemble de données nommé (nom métier).
    /// </summary>
    [Serializable]
    public class ColumnDescriptionCollection : Collection<ColumnDescription>
    {
        /// <summary>Initialise une collection vide au nom donné.</summary>
        public ColumnDescriptionCollection(string name)
        {
            Name = name;
        }

        /// <summary>Nom métier de l'ensemble de données.</summary>
        public string Name { get; private set; }
    }
}
