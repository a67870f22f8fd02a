namespace Lanlavik.Data.SqlClient
{
    using System;

    /// <summary>
    /// Décrit la table qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    /// <typeparam name="T1Value">Type de la 1ère colonne de la table envoyée en paramètre dans une procédure stockée.</typeparam>
    /// <typeparam name="T2Value">Type de la 2ème colonne de la table envoyée en paramètre dans une procédure stockée.</typeparam>
    public class DataAccessTableParameter<T1Value, T2Value> : DataAccessTableParameterBase
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2)
            : base()
        {
            // Two columns. The array is allocated here, and both slots must be filled before
            // AddLine is called.
            this.Initialise(parameterName, typeName, 2);

            // The column order must match the order of the columns in the SQL table type.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght1">Longueur de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2)
            : base()
        {
            this.Initialise(parameterName, typeName, 2);

            // Only column 0 takes a length, so T1Value must be a type that accepts one.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght2">Longueur de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, int maxLenght2)
            : base()
        {
            this.Initialise(parameterName, typeName, 2);

            // Only column 1 takes a length, so T2Value must be a type that accepts one.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght1">Longueur de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght2">Longueur de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2, int maxLenght2)
            : base()
        {
            this.Initialise(parameterName, typeName, 2);

            // Both columns take a length, so both types must accept one.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
        }

        /// <summary>
        /// Ajoute une ligne à la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        /// <param name="value1">Valeur de la 1ère colonne.</param>
        /// <param name="value2">Valeur de la 2ème colonne.</param>
        public void AddLine(T1Value value1, T2Value value2)
        {
            // Values are stored in the same column order as the constructor declared them.
            base.AddLine(value1, value2);
        }
    }
}
