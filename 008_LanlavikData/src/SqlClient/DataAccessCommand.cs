/*
 * Wraps an ADO.NET SqlCommand with parameter helpers, timeout selection and connection
 * bookkeeping. A command either borrows a caller's ConnectBase, usually the one handed over by
 * DataAccessSessionBase, or creates and opens its own. Each Execute method first computes the
 * timeout, then opens a closed connection, runs the SqlCommand and wraps the outcome in a result
 * object that carries the BusinessResult. When a session is attached, a SqlException goes to the
 * session's exception handler and the result is still returned; without a session the exception
 * propagates. Disposal releases the SqlCommand, then either disposes a local connection or closes
 * a borrowed one that was closed on arrival.
 */
namespace Lanlavik.Data.SqlClient
{
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.IO;
	using System.Data.SqlClient;
	using Lanlavik;
	using Lanlavik.Configuration;
	using Lanlavik.Data;
	using Lanlavik.Diagnostics;


	public class DataAccessCommand : DisposableBase
	{
		private ConnectBase _innerConnection = null;              // Connection courante
		private bool _isLocalConnection = false;              // Connection locale créé pour une commande simple
		/// <summary>
		/// State of a borrowed connection when the command was built; dispose closes the connection
		/// only if it was Closed then, so a connection the caller had already opened stays open.
		/// </summary>
		private ConnectionState _etatInitialConnection;
		private SqlCommand _cmd = null;                       // Objet SqlCommand associé
		private BusinessResult _br = null;
		/// <summary>
		/// Cleared by a SequentialAccess reader; once false, dispose neither disposes nor closes
		/// the connection, whether local or borrowed.
		/// </summary>
		private bool _closeConnectionNeeded = true;
		/// <summary>
		/// Chooses whether DefineTimeOut compares against the normal or the special configured SQL
		/// timeout.
		/// </summary>
		private DataAccessCommandTimeoutLevel _timeOutLevel = DataAccessCommandTimeoutLevel.Normal;

		public DataAccessCommand()
			: this(null, null)
		{
		}


		public DataAccessCommand(BusinessResult br)
			: this(null, br)
		{
		}


		public DataAccessCommand(ConnectBase conn)
			: this(conn, null)
		{
		}


		public DataAccessCommand(ConnectBase conn, BusinessResult br)
			: this(conn, br, null)
		{
		}


		/// <summary>
		/// Session is assigned before InitializeConnection so that a SqlException raised while
		/// opening a local connection can already reach the session's handler. The command text
		/// starts empty and is filled in later through CommandText.
		/// </summary>
		public DataAccessCommand(ConnectBase conn, BusinessResult br, DataAccessSessionBase dataAccessSessionBase)
		{
			this.Session = dataAccessSessionBase;

			this.InitializeConnection(conn);
			_cmd = _innerConnection.CreateSqlCommand(String.Empty);
			_br = br;
		}


		/// <summary>
		/// This overload assigns no Session, so ExceptionHandler is null and every SqlException
		/// from this command propagates to the caller.
		/// </summary>
		public DataAccessCommand(ConnectBase conn, BusinessResult br, DataAccessCommandTimeoutLevel timeOutLevel)
		{
			this.InitializeConnection(conn);
			_cmd = _innerConnection.CreateSqlCommand(String.Empty);
			_br = br;
			this.TimeOutLevel = timeOutLevel;
		}


		internal DataAccessSessionBase Session { get; set; }


		public BusinessResult BusinessResult {
			get { return _br; }
			set { _br = value; }
		}


		/// <summary>
		/// Objet Sql maitrisé
		/// </summary>
		internal SqlCommand Command {
			get { return _cmd; }
		}


		/// <remarks>
		/// Directement raccordé à la propriété de même nom du SqlCommand
		/// </remarks>
		public String CommandText {
			get { return _cmd.CommandText; }
			set { _cmd.CommandText = value; }
		}


		/// <remarks>
		/// Directement raccordé à la propriété de même nom du SqlCommand
		/// </remarks>
		public DataAccessCommandType CommandType {
			// Maps between the library's DataAccessCommandType and ADO.NET's CommandType in both
			// directions through CommandTypeConverter.
			get { return CommandTypeConverter.Convert(_cmd.CommandType); }
			set { _cmd.CommandType = CommandTypeConverter.Convert(value); }
		}

		public ConnectBase Connection {
			get { return _innerConnection; }
		}

		/// <summary>
		/// Null when the command has no session; the Execute methods then rethrow instead of
		/// analysing.
		/// </summary>
		internal DataAccessExceptionHandlerBase ExceptionHandler {
			get { return Session?.ExceptionHandler; }
		}

		public DataAccessCommandTimeoutLevel TimeOutLevel {
			get {
				return _timeOutLevel;
			}
			set {
				this._timeOutLevel = value;
			}
		}

		/// <summary>
		/// Only taken into account when it exceeds the other candidates in DefineTimeOut, so it can
		/// raise the timeout but never lower it below 30 seconds or the connection timeout.
		/// </summary>
		public int? TimeOut { get; set; }

		/// <summary>
		/// Level de trace à faire en cas d'exception Sql
		/// </summary>
		public Lanlavik.Diagnostics.TraceLevel? SqlExceptionTraceLevel {
			// Passed unchanged to the handler's Analyse for each SqlException caught during
			// connection or execution.
			get;
			set;
		}


		/// <summary>
		/// Uniquement pour le debug : Déclenché à chaque fois qu'une requête est exécutée
		/// </summary>
		internal static event EventHandler<SqlCommandExecutedEventArgs> SqlCommandExecuted;

		/// <summary>
		/// With Conditional("DEBUG"), calls to this method are removed from builds that do not
		/// define DEBUG, so the stack-trace capture costs nothing in release.
		/// </summary>
		[Conditional("DEBUG")]
		private void OnCommandExecuted()
		{
			// Exite t-il des handlers affectés à cet évènement
			EventHandler<SqlCommandExecutedEventArgs> sqlCommandExecuted = SqlCommandExecuted;
			// The delegate is copied to a local first so that a handler unsubscribing between the
			// null check and the call cannot leave a null to invoke.
			if (sqlCommandExecuted != null) {
				SqlQuery sqlQuery = new SqlQuery {
					CommandText = CommandText,
					ExecutedDate = DateTime.Now,
					StackTrace = Environment.StackTrace
				};

				sqlCommandExecuted(this, new SqlCommandExecutedEventArgs(sqlQuery));
			}
		}


		public void SetParam(string name, object value)
		{
			if (value == null) {
				_cmd.Parameters.AddWithValue("@" + name, DBNull.Value);
			} else {
				_cmd.Parameters.AddWithValue("@" + name, value);
			}
		}

		#region Utilisation des constantes

		/// <summary>
		/// The descriptor's ParameterName is used exactly as given, with no "@" prefix added, and
		/// null again becomes DBNull.Value.
		/// </summary>
		public void SetParam(IDataAccessDBParameterDescription field, object value)
		{
			CheckParameter(field, "field");

			if (value == null) {
				_cmd.Parameters.AddWithValue(field.ParameterName, DBNull.Value);
			} else {
				_cmd.Parameters.AddWithValue(field.ParameterName, value);
			}
		}

		/// <summary>
		/// Shared guard for the descriptor overloads; it throws ArgumentNullException with the
		/// given name before any parameter is added.
		/// </summary>
		private static void CheckParameter(object parameter, string parameterName)
		{
			if (parameter == null) {
				throw new ArgumentNullException(parameterName);
			}
		}


		/// <summary>
		/// Each typed descriptor overload checks the descriptor, then lets SqlParameterHelper build
		/// the SqlParameter for that CLR type and appends it; the nullable variants hand their null
		/// straight to the helper.
		/// </summary>
		public void SetParam(IDataAccessDBParameterDescription field, string value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, bool value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, bool? value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, int value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, int? value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, double value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, double? value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, Guid value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, Guid? value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime? value)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}


		public void SetParam(IDataAccessDBParameterDescription field, decimal value)
		{
			CheckParameter(field, "field");
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		public void SetParam(IDataAccessDBParameterDescription field, decimal? value)
		{
			CheckParameter(field, "field");
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}

		/// <summary>
		/// The isDateTime2 flag is forwarded to the helper, which picks the date SQL type from it.
		/// </summary>
		public void SetParam(IDataAccessDBParameterDescription field, DateTime value, bool isDateTime2)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value, isDateTime2));
		}

		public void SetParam(IDataAccessDBParameterDescription field, DateTime? value, bool isDateTime2)
		{
			CheckParameter(field, "field");

			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value, isDateTime2));
		}


		public void SetParam(IDataAccessDBParameterDescription field, Stream value)
		{
			CheckParameter(field, "field");
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}
		
		public void SetParam(IDataAccessDBParameterDescription field, byte[] value)
		{
			CheckParameter(field, "field");
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
		}
		#endregion


		/// <summary>
		/// The typed parameter object builds its own SqlParameter, so the name, type and value come
		/// entirely from it.
		/// </summary>
		public void SetParam<TValue>(DataAccessParameter<TValue> param)
		{
			_cmd.Parameters.Add(param.CreateSqlParameter());
		}

		public void SetParam(DataAccessTableParameterBase param)
		{
			_cmd.Parameters.Add(param.CreateSqlParameter());
		}


		/// <summary>
		/// String-named typed overloads pass the name through unchanged, so the caller supplies any
		/// "@" prefix, unlike the object overload above.
		/// </summary>
		public void SetParam(String name, String value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, String value, SqlDbType dbType)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, dbType));
		}


		public void SetParam(String name, Boolean value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, Boolean? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, int value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, int? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, Int64 value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, Int64? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, double value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, double? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, decimal value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, decimal? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, DateTime value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, DateTime? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, DateTime value, bool isDateTime2)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, isDateTime2));
		}


		public void SetParam(String name, DateTime? value, bool isDateTime2)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, isDateTime2));
		}

		public void SetParam(String name, Guid value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, Guid? value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}


		public void SetParam(String name, Stream value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		public void SetParam(String name, byte[] value)
		{
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
		}

		/// <summary>
		/// Alimente un parametre de type table et lui affecte le nom de type de la table sql
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <param name="sqlDataTableTypeName"></param>
		public void SetParam(String name, DataTable value, String sqlDataTableTypeName)
		{
			// The table-type name is forwarded so the helper can build a table-valued parameter.
			_cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, sqlDataTableTypeName));
		}

		//REMPLACEMENT DES PARAMETRES
		//**********************
		public void ClearParams()
		{
			// Removes every parameter but keeps the text, type and connection, so the same command
			// can be run again with new values.
			_cmd.Parameters.Clear();
		}

		//EXECUTIONS
		//**********************
		public DataAccessNonQueryResult ExecuteNonQuery()
		{
			// The timeout is set before every execution, so changes to TimeOut or TimeOutLevel
			// made between runs take effect.
			this.DefineTimeOut();
			this.OpenConnection();

			DataAccessNonQueryResult result = new DataAccessNonQueryResult(_br);

			try {
				result.CommandResult = _cmd.ExecuteNonQuery();
			} catch (SqlException ex) {
				// On the handler path no exception leaves the method: the result is returned with
				// CommandResult left at 0, and the handler's analysis is what reports the failure.
				if (this.ExceptionHandler != null) {
					this.ExceptionHandler.Analyse(ex, result, this.SqlExceptionTraceLevel);
				} else {
					throw;
				}
			}

			return result;
		}

		public DataAccessReaderResult ExecuteReader()
		{
			DataAccessReaderResult dataAccessResult = this.ExecuteReader(DataAccessCommandBehaviors.Default);
			return dataAccessResult;
		}

		public DataAccessReaderResult ExecuteReader(DataAccessCommandBehaviors behavior)
		{
			this.DefineTimeOut();

			DataAccessReaderResult result = new DataAccessReaderResult(_br);

			this.OpenConnection();

			// SequentialAccess turns off connection cleanup for the rest of this command's life,
			// so disposing the command leaves the connection in place.
			if (_closeConnectionNeeded && behavior == DataAccessCommandBehaviors.SequentialAccess) {
				_closeConnectionNeeded = false;
			}

			try {
				// If the handler analyses a SqlException, the returned result has had no reader
				// initialised.
				result.InitializeReader(_cmd.ExecuteReader(CommandBehaviorConverter.Convert(behavior)));
			} catch (SqlException ex) {
				if (this.ExceptionHandler != null) {
					this.ExceptionHandler.Analyse(ex, result, this.SqlExceptionTraceLevel);
				} else {
					throw;
				}
			}

			return result;
		}

		public DataAccessScalarResult ExecuteScalar()
		{
			this.DefineTimeOut();

			this.OpenConnection();

			DataAccessScalarResult result = new DataAccessScalarResult(_br);

			try {
				// The raw object from ExecuteScalar is stored as is; DataAccessScalarResult's
				// typed properties convert it later.
				result.CommandResult = _cmd.ExecuteScalar();
			} catch (SqlException ex) {
				if (this.ExceptionHandler != null) {
					this.ExceptionHandler.Analyse(ex, result, this.SqlExceptionTraceLevel);
				} else {
					throw;
				}
			}

			return result;
		}


		//LIBERATION RESSOURCES
		//*********************
		/// <summary>
		/// Libération des ressources lorsqu'il est détruit
		/// </summary>
		protected override void DisposeManagedResources()
		{
			// Releases the SqlCommand first, then deals with the connection according to how it
			// was obtained.
			if (_cmd != null) {
				_cmd.Dispose();
			}

			// For example, a borrowed connection that was Closed at construction and opened by
			// OpenConnection is closed here; one that was already Open is left open; a local
			// connection is always disposed unless a SequentialAccess reader cleared the flag.
			if (_innerConnection != null && _closeConnectionNeeded) {
				if (_isLocalConnection) {
					_innerConnection.Dispose();
				}
				if (!_isLocalConnection && _etatInitialConnection == ConnectionState.Closed) {
					_innerConnection.Close();
				}
			}

			base.DisposeManagedResources();
		}


		/// <summary>
		/// Reprend la connexion fournie, ou crée et ouvre une connexion locale
		/// </summary>
		/// <param name="connection">Connexion à utiliser, ou null</param>
		private void InitializeConnection(ConnectBase connection)
		{
			// A supplied connection is only recorded and never opened here; with no connection,
			// one is created from ConnectBase.Create and opened immediately, and the command then
			// owns it.
			try {
				if (connection != null) {
					_innerConnection = connection;
					_isLocalConnection = false;
					_etatInitialConnection = connection.CurrentConnection.State;
				} else {
					_innerConnection = ConnectBase.Create();
					_isLocalConnection = true;
					_innerConnection.Open();
				}
			} catch (SqlException ex) {
				// Reports the failure through a plain DataAccessResult built on the current
				// BusinessResult, since no execution result exists yet.
				if (this.ExceptionHandler != null) {
					this.ExceptionHandler.Analyse(ex, new DataAccessResult(_br), this.SqlExceptionTraceLevel);
				} else {
					throw;
				}
			}
		}

		/// <summary>
		/// Ouvre la connection si besoin
		/// </summary>
		private void OpenConnection()
		{
			// Only the Closed state triggers Open; any other state is left as it is.
			if (_innerConnection.CurrentConnection.State == ConnectionState.Closed) {
				_innerConnection.Open();
			}
		}

		/// <summary>
		/// Takes the largest of 30 seconds, the connection's ConnectionTimeout, TimeOut and the
		/// configured value for the level. For example, connection 15, TimeOut 60 and a configured
		/// normal value of 120 give 30, then 60, then 120; a TimeOut of 10 alone still yields 30.
		/// </summary>
		private void DefineTimeOut()
		{
			int maxTimeOut = 30;  // valeur par defaut d'un SqlCommand

			// *****
			// Calcul du TimeOut a utiliser pour le SqlCommand
			// *****

			// Le timeout de la connexion est-il plus grand ?
			if (_innerConnection.CurrentConnection.ConnectionTimeout > maxTimeOut) {
				maxTimeOut = _innerConnection.CurrentConnection.ConnectionTimeout;
			}

			// Le TimeOut a t-il été spécifié au niveau de la commande ?
			maxTimeOut = CompareNullableTimeOut(maxTimeOut, TimeOut);

			// Récupère t-on des valeurs de timeOut indiquées dans les paramètres applicatifs ?
			if (this.TimeOutLevel == DataAccessCommandTimeoutLevel.Normal) {
				// The TimeOutLevel decides whether the normal or the special configured timeout is
				// compared; a null setting leaves the current maximum.
				maxTimeOut = CompareNullableTimeOut(maxTimeOut, SetupParameters.Default.Service.NormalSqlCommandTimeout);
			} else {
				maxTimeOut = CompareNullableTimeOut(maxTimeOut, SetupParameters.Default.Service.SpecialSqlCommandTimeout);
			}

			// The result is written to the SqlCommand's own CommandTimeout, in seconds.
			_cmd.CommandTimeout = maxTimeOut;
		}

		/// <summary>
		/// Returns the larger of the two values; a null or smaller-or-equal new value keeps the
		/// current one.
		/// </summary>
		private static int CompareNullableTimeOut(int currentTimeOut, int? newValue)
		{
			if (newValue.HasValue) {
				if (newValue.Value > currentTimeOut) {
					return newValue.Value;
				}
			}
			return currentTimeOut;
		}


		/// <summary>
		/// Exposes the SqlCommand's live collection, so parameters added here bypass the SetParam
		/// helpers and are removed by ClearParams.
		/// </summary>
		public IDataParameterCollection Parameters {
			get { return _cmd.Parameters; }
		}

	}
}
