namespace Lanlavik.Data.SqlClient
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using Microsoft.SqlServer.Server;

    /// <summary>
    /// Décrit une table qui sera envoyée en paramètre dans une procédure stockée.
    /// (Cf Fonctionnalité de SQLServer 2008).
    /// </summary>
    public abstract class DataAccessTableParameterBase
    {
        #region Champs

        /// <summary>
        /// Nom du paramètre dans la procédure stockée, préfixé par @.
        /// </summary>
        private string _parameterName;

        /// <summary>
        /// Nom de la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        private string _typeName;

        /// <summary>
        /// Représente les colonnes avec leur caractéristiques de types.
        /// </summary>
        private SqlMetaData[] _metaData;

        /// <summary>
        /// Représente les colonnes avec leur caractéristiques de types ainsi que les données.
        /// </summary>
        private List<SqlDataRecord> _records = new List<SqlDataRecord>();
        #endregion

        #region Constructeurs

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAccessTableParameterBase"/>.
        /// </summary>
        protected DataAccessTableParameterBase()
        {
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Initialise les propriétés de la classe.
        /// </summary>
        /// <param name="parameterName">Nom du paramètre dans la procédure stockée.</param>
        /// <param name="typeName">Nom de la table utilisée comme paramètre dans la procédure stockée.</param>
        /// <param name="nbColonnes">Nombre de colonnes de la table utilisée comme paramètre dans la procédure stockée</param>
        protected void Initialise(string parameterName, string typeName, int nbColonnes)
        {
            // Accepts a name with or without "@". For example, both "Ids" and "@Ids" become
            // "@Ids".
            this._parameterName = parameterName;
            if (!parameterName.StartsWith("@", StringComparison.OrdinalIgnoreCase))
            {
                this._parameterName = "@" + parameterName;
            }

            // Must name an existing table type on the server, for example "[IW].[TypeTableInt]".
            this._typeName = typeName;
            // Each slot stays null until FillMetaDataFromValue fills it. Building a record before
            // then fails.
            this._metaData = new SqlMetaData[nbColonnes];
        }

        /// <summary>
        /// Ajoute une ligne à la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        /// <param name="value1">Valeur de la 1ère colonne.</param>
        protected void AddLine(object value1)
        {
            // Every row shares the same metadata array, so the columns cannot change after the
            // first row has been added.
            SqlDataRecord record = new SqlDataRecord(this._metaData);
            record.SetValue(0, value1);

            this._records.Add(record);
        }

        /// <summary>
        /// Ajoute une ligne à la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        /// <param name="value1">Valeur de la 1ère colonne.</param>
        /// <param name="value2">Valeur de la 2ème colonne.</param>
        protected void AddLine(object value1, object value2)
        {
            SqlDataRecord record = new SqlDataRecord(this._metaData);
            record.SetValue(0, value1);
            record.SetValue(1, value2);

            this._records.Add(record);
        }

        /// <summary>
        /// Ajoute une ligne à la table utilisée comme paramètre dans la procédure stockée.
        /// </summary>
        /// <param name="value1">Valeur de la 1ère colonne.</param>
        /// <param name="value2">Valeur de la 2ème colonne.</param>
        /// <param name="value3">Valeur de la 3ème colonne.</param>
        protected void AddLine(object value1, object value2, object value3)
        {
            SqlDataRecord record = new SqlDataRecord(this._metaData);
            record.SetValue(0, value1);
            record.SetValue(1, value2);
            record.SetValue(2, value3);

            this._records.Add(record);
        }

        /// <summary>
        /// Permet de créer un paramètre à partir de la description de la table.
        /// </summary>
        /// <returns>Le paramètre de type <see cref="SqlParameter"/>.</returns>
        public SqlParameter CreateSqlParameter()
        {
            SqlParameter sqlParameter = new SqlParameter();
            sqlParameter.ParameterName = this._parameterName;
            // Structured, together with TypeName, is how SqlClient sends a table-valued parameter.
            sqlParameter.SqlDbType = SqlDbType.Structured;
            sqlParameter.Direction = ParameterDirection.Input;
            sqlParameter.TypeName = this._typeName;
            // SqlClient does not accept an empty sequence of SqlDataRecord as a table value, so a
            // table with no rows is sent as null instead.
            if (_records != null
                && _records.Any())
            {
                // The list itself is passed, not a copy, so rows added before the command executes
                // are still sent.
                sqlParameter.Value = this._records;
            }
            else
            {
                sqlParameter.Value = null;
            }

            return sqlParameter;
        }

        /// <summary>
        /// Remplit le tableau de description des types SQL à partir d'un <see cref="System.Type"/>.
        /// </summary>
        /// <param name="type"><see cref="System.Type"/> à partir duquel on déduit le type SQL à utiliser pour le paramètre.</param>
        /// <param name="metaDataIndex">Index de la colonne dans la table représentant le paramètre.</param>
        /// <param name="columnName">Nom de la colonne dans la table représentant le paramètre.</param>
        protected void FillMetaDataFromValue(Type type, int metaDataIndex, string columnName)
        {
            SqlDbType sqlDbType = SqlDbTypeHelper.GetSqlDBType(type);
            try
            {
                // The SqlMetaData constructor without a length rejects types such as NVarChar. The
                // catch turns that into a message about the missing length.
                this._metaData[metaDataIndex] = new SqlMetaData(columnName, sqlDbType);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Le type SQL associé au type {0} nécessite qu'on lui définisse une longueur maximum.", type));
            }
        }

        /// <summary>
        /// Remplit le tableau de description des types SQL à partir d'un <see cref="System.Type"/>.
        /// </summary>
        /// <param name="type"><see cref="System.Type"/> à partir duquel on déduit le type SQL à utiliser pour le paramètre.</param>
        /// <param name="metaDataIndex">Index de la colonne dans la table représentant le paramètre.</param>
        /// <param name="columnName">Nom de la colonne dans la table représentant le paramètre.</param>
        /// <param name="maxLenght">Longueur de la colonne dans la table représentant le paramètre.</param>
        protected void FillMetaDataFromValue(Type type, int metaDataIndex, string columnName, int maxLenght)
        {
            SqlDbType sqlDbType = SqlDbTypeHelper.GetSqlDBType(type);

            try
            {
                // The constructor with a length rejects fixed-size types such as Int. The catch
                // reports that the type is not compatible with a length.
                this._metaData[metaDataIndex] =
                    new SqlMetaData(columnName, sqlDbType, maxLenght);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Le type SQL associé au type {0} n'est pas compatible avec la définition d'une longueur maximum.", type));
            }
        }
        #endregion
    }
}
