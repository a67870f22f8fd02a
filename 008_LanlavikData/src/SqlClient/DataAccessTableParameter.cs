using System;
using System.Data.SqlClient;

namespace Lanlavik.Data.SqlClient
{  
    /// <summary>
    /// Classe de gestion des parametres de tables pour la gestion des appels groupés
    /// </summary>
    /// <typeparam name="T1Value">Type de la première colonne</typeparam>
    /// <typeparam name="T2Value">Type de la deuxième colonne</typeparam>
    /// <remarks>Il est conseillé d'utiliser la classe dérivée en remplacement des variantes générique</remarks>
    public class DataAccessTableParameter<T1Value,T2Value> : DataAccessTableParameterBase
    {
        #region Constructeurs
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2)
        {
            // Initialise declares the column count first, so the two FillMetaDataFromValue calls
            // that follow can address column slots 0 and 1; the column count passed here must
            // match the number of fill calls.
            Initialise(parameterName, typeName, 2);
            // Column indexes follow the order of the type parameters, and the order must match the
            // column order of the table type declared on the server, since rows are matched by
            // position.
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="maxLenght1">Longueur maximal de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2)
        {
            // This overload differs from the first only by the maximum length given to the first
            // column; use it when T1Value is a variable-length type such as string.
            Initialise(parameterName, typeName, 2);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="maxLenght2">Longumeur maximal de la deuxième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, int maxLenght2)
        {
            // Same layout as above, but here the maximum length applies to the second column only.
            Initialise(parameterName, typeName, 2);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="maxLenght1">Longueur maximal de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="maxLenght2">Longumeur maximal de la deuxième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2, int maxLenght2)
        {
            // Both columns get an explicit maximum length; each length is passed with the index of
            // its own column.
            Initialise(parameterName, typeName, 2);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ajoute une ligne dans la table
        /// </summary>
        /// <param name="value1">Valeur de la première colonne</param>
        /// <param name="value2">Valeur de la deuxième colonne</param>
        public void AddLine(T1Value value1, T2Value value2)
        {
            // Forwards to the untyped base method, so the generic signature makes the compiler
            // check that each value matches the type declared for its column.
            base.AddLine(value1, value2);
        }
        #endregion
    }

    /// <summary>
    /// Classe de gestion des parametres de tables pour la gestion des appels groupés
    /// </summary>
    /// <typeparam name="T1Value">Type de la première colonne</typeparam>
    /// <typeparam name="T2Value">Type de la deuxième colonne</typeparam>
    /// <typeparam name="T3Value">Type de la troisieme colonne</typeparam>
    /// <remarks>Il est conseillé d'utiliser la classe dérivée en remplacement des variantes générique</remarks>
    public class DataAccessTableParameter<T1Value,T2Value,T3Value> : DataAccessTableParameterBase
    {
        #region Constructeurs
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, string columnName3)
        {
            // Three-column variant: the count 3 given to Initialise must stay in step with the
            // three fill calls, indexes 0 to 2.
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="maxLenght1">Longueur maximale de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2, string columnName3)
        {
            // The eight constructors of this class cover every combination of explicit maximum
            // lengths over the three columns; each one differs only in which fill calls receive a
            // length.
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="maxLenght2">Longueur maximale de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, int maxLenght2, string columnName3)
        {
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        /// <param name="maxLenght3">Longueur maximale de la troisième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, string columnName3, int maxLenght3)
        {
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="maxLenght1">Longueur maximale de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="maxLenght2">Longueur maximale de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2, int maxLenght2, string columnName3)
        {
            // Lengths on the first and second columns; the third column keeps the length derived
            // from its type.
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="maxLenght1">Longueur maximale de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        /// <param name="maxLenght3">Longueur maximale de la troisième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2, string columnName3, int maxLenght3)
        {
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="maxLenght2">Longueur maximale de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        /// <param name="maxLenght3">Longueur maximale de la troisième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, string columnName2, int maxLenght2, string columnName3, int maxLenght3)
        {
            // Lengths on the second and third columns only.
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }

        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        /// <param name="typeName">Nom du type de table à instancier</param>
        /// <param name="columnName1">Nom de la première colonne</param>
        /// <param name="maxLenght1">Longueur maximale de la première colonne</param>
        /// <param name="columnName2">Nom de la deuxième colonne</param>
        /// <param name="maxLenght2">Longueur maximale de la deuxième colonne</param>
        /// <param name="columnName3">Nom de la troisieme colonne</param>
        /// <param name="maxLenght3">Longueur maximale de la troisième colonne</param>
        public DataAccessTableParameter(string parameterName, string typeName, string columnName1, int maxLenght1, string columnName2, int maxLenght2, string columnName3, int maxLenght3)
        {
            // All three columns carry an explicit maximum length.
            Initialise(parameterName, typeName, 3);
            FillMetaDataFromValue(typeof(T1Value), 0, columnName1, maxLenght1);
            FillMetaDataFromValue(typeof(T2Value), 1, columnName2, maxLenght2);
            FillMetaDataFromValue(typeof(T3Value), 2, columnName3, maxLenght3);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ajoute une ligne dans la table
        /// </summary>
        /// <param name="value1">Valeur de la première colonne</param>
        /// <param name="value2">Valeur de la deuxième colonne</param>
        /// <param name="value3">Valeur de la troisieme colonne</param>
        public void AddLine(T1Value value1, T2Value value2, T3Value value3)
        {
            // Row values are given in column order, the same order used when the columns were
            // declared.
            base.AddLine(value1, value2, value3);
        }
        #endregion
    }

    /// <summary>
    /// Classe de gestion des parametres de tables pour la gestion des appels groupés
    /// pour les DATETIME
    /// </summary>
    public sealed class DataAccessTableParameterDate : DataAccessTableParameter<DateTime>
    {
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        public DataAccessTableParameterDate(string parameterName) : base(parameterName,"[IW].[TypeTableDate]","Value") { }
    }

    /// <summary>
    /// Classe de gestion des parametres de tables pour la gestion des appels groupés
    /// pour les GUID
    /// </summary>
    public sealed class DataAccessTableParameterGuid : DataAccessTableParameter<Guid> 
    {
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        public DataAccessTableParameterGuid(string parameterName) : base(parameterName,"[IW].[TypeTableGuid]","Value") { } 
    }

    /// <summary>
    /// Classe de gestion des parametres de tables pour la gestion des appels groupés
    /// pour les INTEGER
    /// </summary>
    public sealed class DataAccessTableParameterInt : DataAccessTableParameter<int> 
    {
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        public DataAccessTableParameterInt(string parameterName) : base(parameterName,"[IW].[TypeTableInt]","Value") { }
    }

    /// <summary>
    /// Classe de gestion des parametres de tables pour la gestion des appels groupés
    /// pour les VARCHAR(200)
    /// </summary>
    public sealed class DataAccessTableParameterString : DataAccessTableParameter<string> 
    {
        /// <summary>
        /// Constructeur publique de la classe
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure</param>
        public DataAccessTableParameterString(string parameterName) : base(parameterName,"[IW].[TypeTableString]","Value",200) { }
    }
}
