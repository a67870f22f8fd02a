using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Microsoft.SqlServer.Server;
using System.Collections.Generic;

namespace Lanlavik.Data.SqlClient
{
	/// <summary>
	/// Une classe de base pour l'écriture des types de paramètres de la base de données.
	/// </summary>
	public abstract class DataAccessTableParameterBase
	{
		List<SqlDataRecord> _records = new List<SqlDataRecord>();
		private SqlMetaData[] _metaData;
		string _typeName;
		string _parameterName;

		/// <summary>
		/// Initialises the specified parameter name.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="typeName">Name of the type.</param>
		/// <param name="nbColonnes">The nb colonnes.</param>
		protected void Initialise(string parameterName, string typeName, int nbColonnes)
		{
			_parameterName = parameterName;
			// The name always gets a leading "@", so "Ids" becomes "@Ids" and "@Ids" stays
			// unchanged.
			if (!parameterName.StartsWith("@", StringComparison.OrdinalIgnoreCase))
			{
				_parameterName = "@" + parameterName;
			}
			_typeName = typeName;
			// One metadata slot per column; each must be filled before any line is added.
			_metaData = new SqlMetaData[nbColonnes];

		}

		/// <summary>
		/// Adds the line.
		/// </summary>
		/// <param name="value1">The value1.</param>
		protected void AddLine(object value1)
		{
			// Each row shares the metadata array; the value count must not exceed the column
			// count.
			SqlDataRecord actRow = new SqlDataRecord(_metaData);
			actRow.SetValue(0, value1);
			_records.Add(actRow);
		}

		/// <summary>
		/// Adds the line.
		/// </summary>
		/// <param name="value1">The value1.</param>
		/// <param name="value2">The value2.</param>
		protected void AddLine(object value1, object value2)
		{
			SqlDataRecord actRow = new SqlDataRecord(_metaData);
			actRow.SetValue(0, value1);
			actRow.SetValue(1, value2);
			_records.Add(actRow);
		}

		/// <summary>
		/// Adds the line.
		/// </summary>
		/// <param name="value1">The value1.</param>
		/// <param name="value2">The value2.</param>
		/// <param name="value3">The value3.</param>
		protected void AddLine(object value1, object value2, object value3)
		{
			SqlDataRecord actRow = new SqlDataRecord(_metaData);
			actRow.SetValue(0, value1);
			actRow.SetValue(1, value2);
			actRow.SetValue(2, value3);
			_records.Add(actRow);
		}

		/// <summary>
		/// Création du paramètre à mettre dans la requête.
		/// </summary>
		/// <returns>Un paramètre sql de type table contenant les lignes ajoutées.</returns>
		public SqlParameter CreateSqlParameter()
		{

			SqlParameter sqlParameter = new System.Data.SqlClient.SqlParameter();
			sqlParameter.ParameterName = _parameterName;
			sqlParameter.SqlDbType = System.Data.SqlDbType.Structured;

			sqlParameter.Direction = System.Data.ParameterDirection.Input;
			sqlParameter.TypeName = _typeName;
			// An empty table is sent as a null value instead of an empty list.
			if (_records != null && _records.Any())
			{
				sqlParameter.Value = _records;
			}
			else
			{
				sqlParameter.Value = null;
			}

			return sqlParameter;
		}

		/// <summary>
		/// Fills the type of the meta data from.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="metaDataIndex">Index of the meta data.</param>
		/// <param name="columnName">Name of the column.</param>
		protected void FillMetaDataFromValue(Type type, int metaDataIndex, string columnName)

		{
			// The SQL type is inferred from the CLR type; length-bound types such as strings fail
			// here and need the overload with a maximum length.
			SqlDbType sqlDbType = SqlDbTypeHelper.GetSqlDBType(type);
			try
			{
				this._metaData[metaDataIndex] = new SqlMetaData(columnName, sqlDbType);
			}
			catch (System.ArgumentException)
			{
				// The original exception is replaced by a message telling the caller to give a
				// maximum length.
				throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, "Le type SQL associé au type {0} nécessite qu'on lui définisse une longueur maximum.", type));
			}

		}

		/// <summary>
		/// Fills the type of the meta data from.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="metaDataIndex">Index of the meta data.</param>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="maxLenght">The max lenght.</param>
		protected void FillMetaDataFromValue(Type type, int metaDataIndex, string columnName, int maxLenght)

		{
			SqlDbType sqlDbType = SqlDbTypeHelper.GetSqlDBType(type);
			try
			{
				this._metaData[metaDataIndex] = new SqlMetaData(columnName, sqlDbType, maxLenght);
			}
			catch (System.ArgumentException)
			{
				// This message is raised when the type does not accept a length.
				throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, "Le type SQL associé au type {0} n'est pas compatible avec la définition d'une longueur maximum.", type));
			}
		}
	}

	/// <summary>
	/// Paramètre de requête de type table à une seule colonne.
	/// </summary>
	public class DataAccessTableParameter<TValue> : DataAccessTableParameterBase
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessTableParameter&lt;TValue&gt;"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="typeName">Name of the type.</param>
		/// <param name="columnName">Name of the column.</param>
		public DataAccessTableParameter(string parameterName, string typeName, string columnName)
		{
			// A single-column table: one metadata slot, column 0.
			this.Initialise(parameterName, typeName, 1);
			this.FillMetaDataFromValue(typeof(TValue), 0, columnName);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataAccessTableParameter&lt;TValue&gt;"/> class.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="typeName">Name of the type.</param>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="maxLenght">The max lenght.</param>
		public DataAccessTableParameter(string parameterName, string typeName, string columnName, int maxLenght)
		{
			this.Initialise(parameterName, typeName, 1);
			this.FillMetaDataFromValue(typeof(TValue), 0, columnName, maxLenght);
		}

		/// <summary>
		/// Adds the line.
		/// </summary>
		/// <param name="value">The value.</param>
		public void AddLine(TValue value)
		{
			// The cast selects the base one-value overload instead of recursing.
			this.AddLine((object)value);
		}
	}
}
