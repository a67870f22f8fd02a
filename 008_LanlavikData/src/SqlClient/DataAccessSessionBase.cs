/*
 * Opens a TransactionScope for its lifetime and hands its connection, BusinessResult and exception
 * handler to every DataAccessCommand it creates. Commands built here borrow the session's
 * connection, so they do not dispose it. The session also caches server facts such as version and
 * feature flags on first read. Complete marks the scope for commit, and disposal ends the scope,
 * which commits if Complete was called and rolls back otherwise.
 */
namespace Lanlavik.Data.SqlClient
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Reflection;
	using System.Transactions;
	using Lanlavik;
	using Lanlavik.Data;
	using Lanlavik.Diagnostics;


	public class DataAccessSessionBase : DisposableBase
	{
		private TransactionScope _innerTransactionScope = null;
		private Boolean _innerTransactionScopeTerminated = false;
		/// <summary>
		/// May be null; commands created by the session then each create and own a local
		/// connection.
		/// </summary>
		private ConnectBase _innerConnection = null;
		private readonly BusinessResult _innerBr = null;
		private readonly ConnectionAccess _access = ConnectionAccess.ReadWrite;
		private Version _sqlVersion = null;
		private bool? _isFileStreamActivated = null;
		private bool? _isFullTextActivated = null;
		private int? _databaseCompatibilityLevel = null;
		private DataAccessExceptionHandlerBase _exceptionHandler = null;

		internal ConnectionAccess Access {
			get {
				return _access;
			}
		}

		/// <summary>
		/// Defaults to ReadCommitted isolation with the default transaction timeout.
		/// </summary>
		public DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br)
			: this(connection, scopeOption, br, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted })
		{
		}

		/// <summary>
		/// The timeout is in seconds, turned into a TimeSpan; for example, 600 gives 10 minutes.
		/// </summary>
		[Browsable(false)]
		public DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, int transactionTimeout)
			: this(connection, scopeOption, br, new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted, Timeout = new TimeSpan(0, 0, transactionTimeout) })
		{
		}

		[Browsable(false)]
		public DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, TransactionOptions transactionOptions)
			: this(connection, scopeOption, br, transactionOptions, ConnectionAccess.ReadWrite)
		{
		}

		internal DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, TransactionOptions options, ConnectionAccess access = ConnectionAccess.ReadWrite)
		{
			access = ConnectionAccess.ReadWrite;

			// TransactionScope caps its timeout at TransactionManager.MaximumTimeout, so a longer
			// requested timeout first raises that process-wide maximum.
			if (options.Timeout > TransactionManager.MaximumTimeout) {
				ConfigureTransactionTimeout(options.Timeout);
			}
			_innerTransactionScope = new TransactionScope(scopeOption, options);
			_innerBr = br;
			_innerConnection = connection;

			try {
				_access = ConnectionAccessHelper.CheckConnectionAccess(access);
			} catch (TransactionException) {
				// The scope is already active at this point, so it is disposed before rethrowing
				// to avoid leaving an ambient transaction open without an owner.
				_innerTransactionScope.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Reads MaximumTimeout twice, then writes the private cache flag and the maximum through
		/// reflection. The change is static, so it applies to every later transaction in the
		/// process.
		/// </summary>
		private static void ConfigureTransactionTimeout(TimeSpan value)
		{
			// Propriété static du transactionscope
			// si on a pas encore accédé a la propriété maximum timeout alors cachedmaxtimeout=false
			// on fait un appel pour provoquer le cache et forcer l'appel a maximum timeout ce qui est va bien par cette appel dans le futur
			TimeSpan t = TransactionManager.MaximumTimeout;

			t = TransactionManager.MaximumTimeout;

			//  on passe a l'intérieur de Transaction Manager et on effectue directement la modification des propriété via réfleciton
			SetTransactionManagerField("_cachedMaxTimeout", true);
			SetTransactionManagerField("_maximumTimeout", value);
		}

		private static void SetTransactionManagerField(string fieldName, object value)
		{
			// on accede aux fields détecte si il est null sinon cela crée une exception
			FieldInfo fieldInfo = typeof(TransactionManager).GetField(fieldName, BindingFlags.Static | BindingFlags.NonPublic);
			// If the runtime's TransactionManager has no field of that name, the call does nothing
			// and the cap stays in place.
			if (fieldInfo != null) {
				fieldInfo.SetValue(null, value);
			}
		}

		public ConnectBase Connection {
			get {
				return _innerConnection;
			}
		}

		public BusinessResult InternalBusinessResult {
			get {
				return _innerBr;
			}
		}


		/// <summary>
		/// Read once per session and cached. Without a session connection, a throwaway connection
		/// is opened under a suppressed scope so the query does not enlist in the session's
		/// transaction; the same pattern is used by the three flags below.
		/// </summary>
		public Version SqlServerVersion {
			get {
				if (_sqlVersion == null) {
					if (_innerConnection != null) {
						_sqlVersion = _innerConnection.SqlServerVersion;
					} else {
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress)) {
							using (ConnectBase c = ConnectBase.Create()) {
								_sqlVersion = c.SqlServerVersion;
							}
						}
					}
				}
				return _sqlVersion;
			}
		}

		public bool IsFileStreamActivated {
			get {
				if (!_isFileStreamActivated.HasValue) {
					if (_innerConnection != null) {
						_isFileStreamActivated = _innerConnection.IsFileStreamActivated;
					} else {
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress)) {
							using (ConnectBase c = ConnectBase.Create()) {
								_isFileStreamActivated = c.IsFileStreamActivated;
							}
						}
					}
				}
				return _isFileStreamActivated.Value;
			}
		}

		public bool IsFullTextActivated {
			get {
				if (!_isFullTextActivated.HasValue) {
					if (_innerConnection != null) {
						_isFullTextActivated = _innerConnection.IsFullTextActivated;
					} else {
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress)) {
							using (ConnectBase c = ConnectBase.Create()) {
								_isFullTextActivated = c.IsFullTextActivated;
							}
						}
					}
				}
				return _isFullTextActivated.Value;
			}
		}

		public int DatabaseCompatibilityLevel {
			get {
				if (!_databaseCompatibilityLevel.HasValue) {
					if (_innerConnection != null) {
						_databaseCompatibilityLevel = _innerConnection.DatabaseCompatibilityLevel;
					} else {
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress)) {
							using (ConnectBase c = ConnectBase.Create()) {
								_databaseCompatibilityLevel = c.DatabaseCompatibilityLevel;
							}
						}
					}
				}
				return _databaseCompatibilityLevel.Value;
			}
		}



		public DataAccessCommand CreateSqlCommand(string commandText)
		{
			return this.CreateSqlCommand(commandText, CommandType.Text, null);
		}


		public DataAccessCommand CreateSqlCommand(string commandText, params object[] args)
		{
			return this.CreateSqlCommand(commandText, CommandType.Text, args);
		}

		public DataAccessCommand CreateStoredProcCommand(string storedProcName)
		{
			return this.CreateSqlCommand(storedProcName, CommandType.StoredProcedure);
		}


		internal DataAccessCommand CreateSqlCommand(string commandText, CommandType commandType)
		{
			return this.CreateSqlCommand(commandText, commandType, null);
		}

		/// <summary>
		/// With args, the text goes through String.Format with the invariant culture, so literal
		/// braces must be doubled. For example, "SELECT * FROM {0}" with args "T" gives "SELECT *
		/// FROM T". With null args, the text is used unchanged.
		/// </summary>
		internal DataAccessCommand CreateSqlCommand(string commandText, CommandType commandType, params object[] args)
		{
			// Passing the session ties the command to this session's exception handler and lets it
			// borrow the shared connection.
			DataAccessCommand cmd = new DataAccessCommand(_innerConnection, _innerBr, this);

			if (args != null) {
				cmd.CommandText = String.Format(System.Globalization.CultureInfo.InvariantCulture, commandText, args);
			} else {
				cmd.CommandText = commandText;
			}

			cmd.CommandType = CommandTypeConverter.Convert(commandType);
			cmd.Session = this;

			return cmd;
		}


		public void Complete()
		{
			this.InternalComplete();
		}

		/// <summary>
		/// The flag makes repeated calls harmless; TransactionScope.Complete is invoked at most
		/// once.
		/// </summary>
		private void InternalComplete()
		{
			if (!_innerTransactionScopeTerminated) {
				_innerTransactionScope.Complete();
				_innerTransactionScopeTerminated = true;
			}
		}

		/// <summary>
		/// Override point for subclasses that need a specialised handler; it is called lazily, on
		/// the first read of ExceptionHandler.
		/// </summary>
		protected virtual DataAccessExceptionHandlerBase CreateExceptionHandler()
		{
			return new DataAccessExceptionHandlerBase();
		}


		internal DataAccessExceptionHandlerBase ExceptionHandler {
			get {
				if (_exceptionHandler == null) {
					_exceptionHandler = this.CreateExceptionHandler();
				}
				return _exceptionHandler;
			}
			// Replaces the handler for all commands of this session, including those already
			// created, because they read it through Session on each exception.
			set { _exceptionHandler = value; }
		}

		protected override void DisposeManagedResources()
		{
			try {
				// Ending the scope commits if Complete was called, otherwise rolls back; with a
				// nested scope option, the outcome joins the enclosing transaction.
				_innerTransactionScope.Dispose();
			} catch (Exception e) when ((e.InnerException ?? e) is ObjectDisposedException o && o.ObjectName == "SqlDelegatedTransaction") {
				// Mono's SqlClient: once the server has committed (or rolled back) the transaction of an enlisted
				// connection, detaching the connection disposes a clone of the transaction, which Mono rolls back
				// again and finds SqlClient's enlistment disposed. The server's outcome stands.
			}

			base.DisposeManagedResources();
		}

	}
}
