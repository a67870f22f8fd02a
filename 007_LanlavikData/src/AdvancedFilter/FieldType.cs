using System;

namespace Lanlavik.Data.AdvancedFilter
{
    /// <summary>
    /// Enumeration des types de champs supportés
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Chaine de caractère
        /// </summary>
        String,
        /// <summary>
        /// Nombre décimale
        /// </summary>
        Decimal,
        /// <summary>
        /// Nombre entier
        /// </summary>
        Integer,
        /// <summary>
        /// Booléen
        /// </summary>
        Boolean,
        /// <summary>
        /// Date
        /// </summary>
        Date,
        /// <summary>
        /// GUID
        /// </summary>
        Guid,
        /// <summary>
        /// Enumération
        /// </summary>
        Enum,
    }
}
