namespace Lanlavik.Data.SqlClient
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Décrit la table qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf. Fonctionnalité de SQLServer 2008).
    /// </summary>
    /// <typeparam name="T1Value">Type de la 1ère colonne de la table envoyée en paramètre dans une procédure stockée.</typeparam>
    /// <typeparam name="T2Value">Type de la 2ème colonne de la table envoyée en paramètre dans une procédure stockée.</typeparam>
    /// <typeparam name="T3Value">Type de la 3ème colonne de la table envoyée en paramètre dans une procédure stockée.</typeparam>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1005:AvoidExcessiveParametersOnGenericTypes")]
    public class DataAccessTableParameter<T1Value, T2Value, T3Value> : DataAccessTableParameterBase
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, string columnName3)
            : base()
        {
            // Three columns. Every constructor overload sizes the array to 3 and then fills slots
            // 0 to 2 in order.
            this.Initialise(parameterName, typeName, 3);

            // Overloads differ only in which columns receive a maximum length. A column typed as
            // string with no length throws.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght1">Longueur de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            int maxLenght1,
            string columnName2,
            string columnName3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            // Column 0 takes a length, so T1Value must be a type that accepts one, such as string.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght2">Longueur de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            string columnName2,
            int maxLenght2,
            string columnName3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            // Column 1 takes a length.
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght3">Longueur de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            string columnName2,
            string columnName3,
            int maxLenght3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            // Column 2 takes a length.
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght1">Longueur de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght2">Longueur de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            int maxLenght1,
            string columnName2,
            int maxLenght2,
            string columnName3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            // Columns 0 and 1 take a length, and column 2 does not.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght1">Longueur de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght3">Longueur de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            int maxLenght1,
            string columnName2,
            string columnName3,
            int maxLenght3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            // Columns 0 and 2 take a length, and column 1 does not.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght2">Longueur de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght3">Longueur de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            string columnName2,
            int maxLenght2,
            string columnName3,
            int maxLenght3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            // Columns 1 and 2 take a length, and column 0 does not.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameter{T1Value, T2Value, T3Value}"/>.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName1">Nom de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght1">Longueur de la 1ère colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName2">Nom de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght2">Longueur de la 2ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="columnName3">Nom de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="maxLenght3">Longueur de la 3ème colonne de la table utilisée comme paramètre dans la procédure stockée.</param>
        public DataAccessTableParameter(
            string parameterName,
            string typeName,
            string columnName1,
            int maxLenght1,
            string columnName2,
            int maxLenght2,
            string columnName3,
            int maxLenght3)
            : base()
        {
            this.Initialise(parameterName, typeName, 3);

            // All three columns take a length, so every type must accept one.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Ajoute une ligne à la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        /// <param name="value1">Valeur de la 1ère colonne.</param>
        /// <param name="value2">Valeur de la 2ème colonne.</param>
        /// <param name="value3">Valeur de la 3ème colonne.</param>
        public void AddLine(T1Value value1, T2Value value2, T3Value value3)
        {
            // One row per call. A value that does not match the SQL type of its column makes
            // SqlDataRecord.SetValue throw.
            base.AddLine(value1, value2, value3);
        }
    }
}
