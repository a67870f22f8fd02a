/*
 * Builds System.Runtime.Caching cache policies that expire when the result of a SQL query changes,
 * using SQL Server query notifications. A process-wide ISqlChangeMonitorFactory has to be
 * registered through RegisterSqlChangeMonitorFactory before any CreatePolicy call. Each instance
 * holds one query text plus a list of parameters that the SetParam overloads append and
 * ClearParams empties. CreatePolicy attaches those parameters to a command, subscribes a
 * SqlDependency by running the query once, and wraps the dependency in a change monitor added to
 * the returned policy.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Backup;
using Lanlavik.Progiciel.Data.Domain;

namespace Lanlavik.Progiciel.Data.Cache
{
	/// <summary>
	/// Classe d'aide pour activer les notifications en cas de modification.
	/// </summary>
	public class SqlDependencyHelper
	{
		readonly string _sqlRequest;
		/// <summary>
		/// Static and shared by every instance; the last registration replaces any earlier one.
		/// </summary>
		static ISqlChangeMonitorFactory _sqlChangeMonitorFactory;

		static ISqlChangeMonitorFactory SqlChangeMonitorFactory
		{
			get
			{
				// Reading the factory before registration throws InvalidOperationException rather
				// than returning null.
				if (_sqlChangeMonitorFactory == null)
				{
					throw new InvalidOperationException("SqlChangeMonitorFactory should be registered before use by a call to RegisterSqlChangeMonitorFactory");
				}
				return _sqlChangeMonitorFactory;
			}
		}

		/// <summary>
		/// Internal, so only code in this assembly can register the factory; registering null makes
		/// the next CreatePolicy throw.
		/// </summary>
		internal static void RegisterSqlChangeMonitorFactory(ISqlChangeMonitorFactory factory)
		{
			_sqlChangeMonitorFactory = factory;
		}

		/// <summary>
		/// Parameters accumulate in call order and are attached to the command in that order.
		/// Nothing checks for a repeated name, so setting the same name twice adds two parameters.
		/// </summary>
		List<SqlParameter> _sqlParameters = new List<SqlParameter>();

		/// <summary>
		/// Initialise l'instance de la classe SqlDependencyHelper.
		/// </summary>
		/// <param name="sqlRequest">Requête SQL vers la base de données.</param>
		public SqlDependencyHelper(string sqlRequest)
		{
			_sqlRequest = sqlRequest;
		}

		/// <summary>
		/// Crée un "CacheItemPolicy" avec un moniteur de modification SQL.
		/// </summary>
		/// <param name="timeout">Timeout "non-exact" de la requête SQL pour la demande de notification en cas de modification des données.</param>
		/// <returns>CacheItemPolicy</returns>
		public System.Runtime.Caching.CacheItemPolicy CreatePolicy(int timeout = 3600)
		{
			// timeout is handed to the SqlDependency constructor, which takes seconds, so the
			// default 3600 asks for a subscription lasting up to an hour.
			var policy = new System.Runtime.Caching.CacheItemPolicy();

			// The session is given TransactionScopeOption.Suppress so the query runs outside any
			// ambient transaction, and the session is disposed once the monitor is created.
			using (var internalAdminSession = new DataAccessInternalAdminSession(System.Transactions.TransactionScopeOption.Suppress, new BusinessResult(), ConnectionAccess.DataBase))
			{
				// SqlDependency.Start must be called for the connection string before a dependency
				// created on it can receive notifications. Calling it again for the same string
				// does not start a second listener.
				SqlDependency.Start(internalAdminSession.Connection.ConnectionString);

				using (var command = internalAdminSession.CreateSqlCommand(_sqlRequest))
				{
					foreach (var sqlParameter in _sqlParameters)
					{
						command.Command.Parameters.Add(sqlParameter);
					}

					// A null options string keeps the default notification service.
					var sqlDep = new SqlDependency(command.Command, null, timeout);

					// The subscription is only registered with SQL Server when the command
					// executes, so the reader is opened and closed without reading rows.
					using (command.ExecuteReader())
					{
						//empty in order to have sqlDep.HasChanges updated
					}
					// The factory wraps the dependency so the cache policy can react to its change
					// notification.
					var monitor = SqlChangeMonitorFactory.CreateSqlChangeMonitor(sqlDep);
					policy.ChangeMonitors.Add(monitor);
				}
			}
			return policy;
		}

		#region AddParameter

		/// <summary>
		/// Définit le paramètre pour la requête SQL.
		/// </summary>
		/// <param name="name">Nom du paramètre en base de données.</param>
		/// <param name="value">Valeur du paramètre.</param>
		public void SetParam(string name, object value)
		{
			// Prefixes '@' to name and maps null to DBNull.Value, so SetParam("Id", null) adds @Id
			// with a database null. The typed string-name overloads below pass name through
			// unchanged, and the compiler picks them over this one whenever the value's static
			// type matches.
			if (value == null)
			{
				_sqlParameters.Add(new SqlParameter("@" + name, DBNull.Value));
			}
			else
			{
				_sqlParameters.Add(new SqlParameter("@" + name, value));
			}
		}

		/// <summary>
		/// Définit le paramètre de la table généré à partir d'un 'description' pour la procédure stockée correspondante.
		/// </summary>
		/// <param name="field">Champ/'description' de la table généré.</param>
		/// <param name="value">Valeur du paramètre.</param>
		public void SetParam(IDataAccessDBParameterDescription field, object value)
		{
			// Only field is checked for null; a null value still becomes DBNull.Value.
			CheckParameter(field, "field");

			if (value == null)
			{
				_sqlParameters.Add(new SqlParameter(field.ParameterName, DBNull.Value));
			}
			else
			{
				_sqlParameters.Add(new SqlParameter(field.ParameterName, value));
			}
		}

		/// <summary>
		/// Throws ArgumentNullException named after the argument; every field-based and param-based
		/// overload calls it.
		/// </summary>
		static void CheckParameter(object parameter, string parameterName)
		{
			if (parameter == null)
				throw new ArgumentNullException(parameterName);
		}

		public void SetParam(IDataAccessDBParameterDescription field, string value)
		{
			CheckParameter(field, "field");
			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, bool value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, bool? value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, int value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, int? value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, double value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, double? value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, Guid value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		/// <summary>
		/// Définit le paramètre pour la requête SQL.
		/// </summary>
		/// <param name="field">Champ/'description' de la table généré.</param>
		/// <param name="value">Valeur du paramètre.</param>
		public void SetParam(IDataAccessDBParameterDescription field, Guid? value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime? value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, decimal value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, decimal? value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime value, bool isDateTime2)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value, isDateTime2));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime? value, bool isDateTime2)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value, isDateTime2));
		}

		public void SetParam(IDataAccessDBParameterDescription field, System.IO.Stream value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, byte[] value)
		{
			CheckParameter(field, "field");

			_sqlParameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		/// <summary>
		/// The parameter object builds its own SqlParameter, so name and type come from it.
		/// </summary>
		public void SetParam<TValue>(DataAccessParameter<TValue> param)
		{
			CheckParameter(param, "param");
			_sqlParameters.Add(param.CreateSqlParameter());
		}

		/// <summary>
		/// Définit la valeur du paramètre pour la procédure stockée à exécuter.
		/// </summary>
		/// <param name="param">Table passée en paramètre.</param>
		public void SetParam(DataAccessTableParameterBase param)
		{
			CheckParameter(param, "param");
			_sqlParameters.Add(param.CreateSqlParameter());
		}

		/// <summary>
		/// The string-name overloads leave conversion of name and value to SqlParameterHelper and
		/// do not check name for null.
		/// </summary>
		public void SetParam(string name, string value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, bool value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, bool? value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, int value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, int? value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, double value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, double? value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, decimal value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, decimal? value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, DateTime value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, DateTime? value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, DateTime value, bool isDateTime2)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value, isDateTime2));
		}

		public void SetParam(string name, DateTime? value, bool isDateTime2)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value, isDateTime2));
		}

		public void SetParam(string name, Guid value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, Guid? value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, System.IO.Stream value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(string name, byte[] value)
		{
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		/// <summary>
		/// Définit la valeur du paramètre pour la procédure/fonction stockée à exécuter.
		/// </summary>
		/// <param name="name">Nom du paramètre de la procédure stockée.</param>
		/// <param name="value">Table passée en paramètre.</param>
		/// <param name="sqlDataTableTypeName">Type de la table SQL</param>
		public void SetParam(string name, System.Data.DataTable value, string sqlDataTableTypeName)
		{
			// sqlDataTableTypeName names the SQL table type the DataTable is passed as.
			_sqlParameters.Add(SqlParameterHelper.GetParameter(name, value, sqlDataTableTypeName));
		}

		/// <summary>
		/// Vide les paramètres de la requête SQL.
		/// </summary>
		public void ClearParams()
		{
			// Lets one instance be reused with new values before another CreatePolicy call; the
			// query text itself is fixed at construction.
			_sqlParameters.Clear();
		}

		#endregion
	}
}
