namespace Lanlavik.Data.SqlClient
{
    using System;

    /// <summary>
    /// Décrit la table qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    /// <typeparam name="TValue">Type de la colonne de la table envoyée en paramètre dans une procédure stockée.</typeparam>
    public class DataAccessTableParameter<TValue> : DataAccessTableParameterBase
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{TValue}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName)
        {
            // One column. Initialise must run before FillMetaDataFromValue because it allocates
            // the metadata array.
            this.Initialise(parameterName, typeName, 1);

            // With no length given, a type that needs one (such as string) makes the base class
            // throw ArgumentException.
            FillMetaDataFromValue(typeof(TValue), 0, columnName);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{TValue}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght">Longueur de la première colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName, int maxLenght)
        {
            this.Initialise(parameterName, typeName, 1);

            // The length applies to column 0. A type that takes no length makes the base class
            // throw ArgumentException.
            FillMetaDataFromValue(typeof(TValue), 0, columnName, maxLenght);
        }

        /// <summary>
        /// Ajoute une ligne à la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        /// <param name="value">Valeur de la 1ère colonne.</param>
        public void AddLine(TValue value)
        {
            // Each call adds one row. The value must be convertible to the SQL type of the column.
            base.AddLine(value);
        }
    }
}
