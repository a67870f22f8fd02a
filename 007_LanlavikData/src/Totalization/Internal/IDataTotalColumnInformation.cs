using System;

namespace Lanlavik.Data.Totalization.Internal
{
    /// <summary>
    /// Interface décrivant les informations d'une des colonnes nécessaire
    /// au calcul dynamique d'initialisation de total.
    /// </summary>
    public interface IDataTotalColumnInformation
    {
        /// <summary>
        /// Retourne le nom de la colonne.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Retourne le type de la colonne.
        /// </summary>
        Type ColumnType { get; } 
    }
}
