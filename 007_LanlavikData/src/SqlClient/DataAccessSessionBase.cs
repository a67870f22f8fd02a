/*
 * Opens a System.Transactions scope on construction and keeps it for the life of the session,
 * together with a connection and a business result. Commands created here share that connection
 * and business result and point back to the session. Complete marks the scope to commit and
 * disposal ends it, so the work commits only when Complete runs before Dispose. Server facts
 * (version, FILESTREAM and full-text status, compatibility level) are fetched on first use and
 * cached. The exception handler is likewise built lazily through an overridable factory.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Transactions;

namespace Lanlavik.Data.SqlClient
{
	public class DataAccessSessionBase : DisposableBase
	{
		/// <summary>
		/// Created in the constructor and disposed in DisposeManagedResources; while alive it sets
		/// the thread's ambient transaction context.
		/// </summary>
		private TransactionScope _innerTransactionScope;

		/// <summary>
		/// Set after the first Complete so a second call never reaches TransactionScope.Complete,
		/// which throws InvalidOperationException when called twice.
		/// </summary>
		private bool _innerTransactionScopeTerminated;

		private ConnectBase _innerConnection;

		private readonly BusinessResult _innerBr;

		/// <summary>
		/// These caches are filled by the properties below; null means not fetched yet.
		/// </summary>
		private Version _sqlVersion;

		private bool? _isFileStreamActivated;

		private bool? _isFullTextActivated;

		private int? _databaseCompatibilityLevel;

		internal ConnectionAccess Access
		{
			get
			{
				return _access;
			}
		}

		private DataAccessExceptionHandlerBase _exceptionHandler;

		public DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br)
			: this(connection, scopeOption, br, new TransactionOptions
			{
				IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
			}, ConnectionAccess.ReadWrite)
		{
		}

		/// <summary>
		/// transactionTimeout is in seconds: 90 becomes a TimeSpan of 00:01:30.
		/// </summary>
		[Browsable(false)]
		public DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, int transactionTimeout)
			: this(connection, scopeOption, br, new TransactionOptions
			{
				IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted,
				Timeout = new TimeSpan(0, 0, transactionTimeout)
			}, ConnectionAccess.ReadWrite)
		{
		}

		[Browsable(false)]
		public DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, TransactionOptions transactionOptions)
			: this(connection, scopeOption, br, transactionOptions, ConnectionAccess.ReadWrite)
		{
		}

		private readonly ConnectionAccess _access = ConnectionAccess.ReadWrite;

		internal DataAccessSessionBase(ConnectBase connection, TransactionScopeOption scopeOption, BusinessResult br, TransactionOptions options, ConnectionAccess access = ConnectionAccess.ReadWrite)
		{
			access = ConnectionAccess.ReadWrite;
			// TransactionScope clamps its timeout to TransactionManager.MaximumTimeout, so a
			// longer request, e.g. 2 hours against a 10-minute limit, first raises the
			// process-wide limit; this must happen before the scope is built below.
			if (options.Timeout > TransactionManager.MaximumTimeout)
			{
				ConfigureTransactionTimeout(options.Timeout);
			}
			_innerTransactionScope = new TransactionScope(scopeOption, options);
			_innerBr = br;
			_innerConnection = connection;
			// If the access check throws TransactionException, the new scope is disposed before
			// rethrowing, so it does not stay ambient after a failed construction.
			try
			{
				_access = ConnectionAccessHelper.CheckConnectionAccess(access);
			}
			catch (TransactionException)
			{
				_innerTransactionScope.Dispose();
				throw;
			}
		}

		private static void ConfigureTransactionTimeout(TimeSpan value)
		{
			TimeSpan currentTimeout = TransactionManager.MaximumTimeout;
			TimeSpan maximumTimeout = TransactionManager.MaximumTimeout;
			// Writes the new limit straight into TransactionManager's private static fields; the
			// change applies to the whole process, not just this session.
			SetTransactionManagerField("_cachedMaxTimeout", true);
			SetTransactionManagerField("_maximumTimeout", value);
		}

		private static void SetTransactionManagerField(string fieldName, object value)
		{
			FieldInfo field = typeof(TransactionManager).GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static);
			// If the runtime has no field by that name, the write is skipped and the scope's
			// timeout stays clamped to the old limit.
			if (field != null)
			{
				field.SetValue(null, value);
			}
		}

		public ConnectBase Connection
		{
			get
			{
				return _innerConnection;
			}
		}

		public BusinessResult InternalBusinessResult
		{
			get
			{
				return _innerBr;
			}
		}

		public Version SqlServerVersion
		{
			get
			{
				// Fetched once, then served from _sqlVersion.
				if (_sqlVersion == null)
				{
					if (_innerConnection != null)
					{
						_sqlVersion = _innerConnection.SqlServerVersion;
					}
					else
					{
						// Without a session connection, a temporary ConnectBase is opened under a
						// suppressed scope, so the query runs outside this session's transaction,
						// and the connection is disposed right after.
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
						{
							using (ConnectBase connectBase = ConnectBase.Create())
							{
								_sqlVersion = connectBase.SqlServerVersion;
							}
						}
					}
				}
				return _sqlVersion;
			}
		}

		public bool IsFileStreamActivated
		{
			get
			{
				// Same lazy, cache-once pattern as SqlServerVersion.
				if (!_isFileStreamActivated.HasValue)
				{
					if (_innerConnection != null)
					{
						_isFileStreamActivated = _innerConnection.IsFileStreamActivated;
					}
					else
					{
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
						{
							using (ConnectBase connectBase = ConnectBase.Create())
							{
								_isFileStreamActivated = connectBase.IsFileStreamActivated;
							}
						}
					}
				}
				return _isFileStreamActivated.Value;
			}
		}

		public bool IsFullTextActivated
		{
			get
			{
				if (!_isFullTextActivated.HasValue)
				{
					if (_innerConnection != null)
					{
						_isFullTextActivated = _innerConnection.IsFullTextActivated;
					}
					else
					{
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
						{
							using (ConnectBase connectBase = ConnectBase.Create())
							{
								_isFullTextActivated = connectBase.IsFullTextActivated;
							}
						}
					}
				}
				return _isFullTextActivated.Value;
			}
		}

		public int DatabaseCompatibilityLevel
		{
			get
			{
				if (!_databaseCompatibilityLevel.HasValue)
				{
					if (_innerConnection != null)
					{
						_databaseCompatibilityLevel = _innerConnection.DatabaseCompatibilityLevel;
					}
					else
					{
						using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
						{
							using (ConnectBase connectBase = ConnectBase.Create())
							{
								_databaseCompatibilityLevel = connectBase.DatabaseCompatibilityLevel;
							}
						}
					}
				}
				return _databaseCompatibilityLevel.Value;
			}
		}

		public DataAccessCommand CreateSqlCommand(string commandText)
		{
			return CreateSqlCommand(commandText, CommandType.Text);
		}

		/// <summary>
		/// Composite formatting runs on commandText whenever args is non-null, so literal braces
		/// must be doubled; with "Orders", "SELECT * FROM {0}" becomes "SELECT * FROM Orders",
		/// spliced into the text rather than sent as a parameter.
		/// </summary>
		public DataAccessCommand CreateSqlCommand(string commandText, params object[] args)
		{
			return CreateSqlCommand(commandText, CommandType.Text, args);
		}

		public DataAccessCommand CreateStoredProcCommand(string storedProcName)
		{
			return CreateSqlCommand(storedProcName, CommandType.StoredProcedure);
		}

		internal DataAccessCommand CreateSqlCommand(string commandText, CommandType commandType)
		{
			// Passes a null array so the formatting step below is skipped and braces stay as
			// written.
			return CreateSqlCommand(commandText, commandType, (object[])null);
		}

		internal DataAccessCommand CreateSqlCommand(string commandText, CommandType commandType, params object[] args)
		{
			DataAccessCommand dataAccessCommand = new DataAccessCommand(_innerConnection, _innerBr);
			if (args != null)
			{
				dataAccessCommand.CommandText = string.Format(CultureInfo.InvariantCulture, commandText, args);
			}
			else
			{
				dataAccessCommand.CommandText = commandText;
			}
			dataAccessCommand.CommandType = CommandTypeConverter.Convert(commandType);
			dataAccessCommand.Session = this;
			return dataAccessCommand;
		}

		/// <summary>
		/// Must run before Dispose for the work to commit; disposing the scope without it rolls the
		/// transaction back.
		/// </summary>
		public void Complete()
		{
			InternalComplete();
		}

		private void InternalComplete()
		{
			if (!_innerTransactionScopeTerminated)
			{
				_innerTransactionScope.Complete();
				_innerTransactionScopeTerminated = true;
			}
		}

		/// <summary>
		/// Override to supply a derived handler; it is called on first use of ExceptionHandler, and
		/// again only if the setter clears the field to null.
		/// </summary>
		protected virtual DataAccessExceptionHandlerBase CreateExceptionHandler()
		{
			return new DataAccessExceptionHandlerBase();
		}

		internal DataAccessExceptionHandlerBase ExceptionHandler
		{
			get
			{
				if (_exceptionHandler == null)
				{
					_exceptionHandler = CreateExceptionHandler();
				}
				return _exceptionHandler;
			}
			set
			{
				_exceptionHandler = value;
			}
		}

		protected override void DisposeManagedResources()
		{
			// Disposing the scope commits if Complete ran, otherwise rolls back; a failed commit
			// surfaces here as a TransactionException.
			_innerTransactionScope.Dispose();
			base.DisposeManagedResources();
		}
	}
}
