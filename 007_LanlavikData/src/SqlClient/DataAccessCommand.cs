using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Wraps one SqlCommand over a connection it either owns, when none is passed, or borrows from
    /// the caller; disposing it releases only what it took.
    /// </summary>
    public class DataAccessCommand : DisposableBase
    {
        #region Variables

        /// <summary>
        /// Set once in InitializeConnection; every execute path dereferences it.
        /// </summary>
        private ConnectBase _innerConnection;//this variable could be Common or from the Session
        /// <summary>
        /// True when this command created the connection itself and so must dispose it.
        /// </summary>
        private Boolean _isLocalConnection;
        /// <summary>
        /// Only captured for borrowed connections; Dispose closes a borrowed connection only if it
        /// was closed at construction.
        /// </summary>
        private ConnectionState _etatInitialConnection;
        private SqlCommand _cmd; //Command
        private BusinessResult _br;
        private DataAccessCommandTimeoutLevel _timeOutLevel;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Constructor without any params
        /// </summary>
        public DataAccessCommand() : this(null, null) { }

        /// <summary>
        /// Constructor without a connection but a business result.
        /// </summary>
        /// <param name="br">BusinessResult</param>
        public DataAccessCommand(BusinessResult br) : this(null, br) { }

        /// <summary>
        /// Constructor without a business result but with a connection
        /// </summary>
        /// <param name="conn">ConnectBase</param>
        public DataAccessCommand(ConnectBase conn) : this(conn, null) { }

        /// <summary>
        /// Cleared when a reader is opened with CloseConnection, because the reader then owns
        /// closing the connection and Dispose must not cut it off.
        /// </summary>
        private bool _closeConnectionNeeded = true;

        /// <summary>
        /// Constructor with a connection
        /// </summary>
        /// <param name="conn">ConnectBase</param>
        /// <param name="br">BusinessResult</param>
        public DataAccessCommand(ConnectBase conn, BusinessResult br)
        {
            // Must run before CreateSqlCommand, which needs _innerConnection.
            InitializeConnection(conn);
            _cmd = _innerConnection.CreateSqlCommand(String.Empty);
            _br = br;
        }

        /// <summary>
        /// Constructor with a connection
        /// </summary>
        /// <param name="conn">ConnectBase</param>
        /// <param name="br">BusinessResult</param>
        /// <param name="timeOutLevel">DataAccessCommandTimeoutLevel</param>
        public DataAccessCommand(ConnectBase conn, BusinessResult br, DataAccessCommandTimeoutLevel timeOutLevel)
        {
            InitializeConnection(conn);
            _cmd = _innerConnection.CreateSqlCommand(String.Empty);
            _br = br;
            // The other constructors leave TimeOutLevel at the enum's default value.
            TimeOutLevel = timeOutLevel;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the session
        /// </summary>
        internal DataAccessSessionBase Session { get; set; }

        /// <summary>
        /// Gets or sets the BusinessResult
        /// </summary>
        public BusinessResult BusinessResult
        {
            get { return _br; }
            set { _br = value; }
        }

        /// <summary>
        /// Gets the command
        /// </summary>
        internal SqlCommand Command
        {
            get { return _cmd; }
        }

        /// <summary>
        /// Get or sets the command text, for example a query or a stored procedure name
        /// </summary>
        public String CommandText
        {
            get { return _cmd.CommandText; }
            set { _cmd.CommandText = value; }
        }

        /// <summary>
        /// Gets or sets the type of the command : Text or StoredProcedure
        /// </summary>
        public DataAccessCommandType CommandType
        {
            get { return _cmd.CommandType.Convert(); }
            set { _cmd.CommandType = value.Convert(); }
        }

        /// <summary>
        /// Gets the connection
        /// </summary>
        public ConnectBase Connection
        {
            get { return _innerConnection; }
        }

        /// <summary>
        /// Gets the Exception Handler
        /// </summary>
        internal DataAccessExceptionHandlerBase ExceptionHandler
        {
            get
            {
                // Throws if Session is null; the execute methods check Session before calling
                // this.
                return this.Session.ExceptionHandler;
            }
        }

        /// <summary>
        /// Gets or sets the level of the command timeout
        /// </summary>
        public DataAccessCommandTimeoutLevel TimeOutLevel
        {
            get { return _timeOutLevel; }
            set { _timeOutLevel = value; }
        }

        /// <summary>
        /// Extra timeout in seconds; DefineTimeOut only lets it raise the timeout, never lower it
        /// below the other sources.
        /// </summary>
        public Int32? TimeOut { get; set; }

        /// <summary>
        /// Defines the trace on the output according to the exception.
        /// If undefined, the global setting will be used.
        /// </summary>
        public Lanlavik.Diagnostics.TraceLevel? SqlExceptionTraceLevel { get; set; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Static, so it fires for commands from every instance; subscribers stay referenced until
        /// they unsubscribe.
        /// </summary>
        internal static event EventHandler<SqlCommandExecutedEventArgs> SqlCommandExecuted;

        #endregion Events

        #region Fonctions

        /// <summary>
        /// Calls to this method are compiled out unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void OnCommandExecuted()
        {
            if (SqlCommandExecuted != null)
            {
                SqlQuery query = new SqlQuery()
                {
                    CommandText = this.CommandText,
                    ExecutedDate = System.DateTime.Now,
                    StackTrace = System.Environment.StackTrace
                };

                SqlCommandExecuted(this, new SqlCommandExecutedEventArgs(query));
            }
        }

        #region SetParam of a parameter
        #region Style Common
        /// <summary>
        /// Adding a new parameter into the command. 
        /// </summary>
        /// <param name="name">name of the parameter</param>
        /// <param name="value">value of the parameter</param>
        public void SetParam(String name, object value)
        {
            // A parameter with a null Value is not sent as SQL NULL; DBNull.Value is.
            if (value == null)
            {
                // The "@" is prepended here, so name must be passed without it.
                _cmd.Parameters.AddWithValue("@" + name, DBNull.Value);
            }
            else
            {
                _cmd.Parameters.AddWithValue("@" + name, value);
            }
        }

        /// <summary>
        /// Adding a new parameter into the command. 
        /// </summary>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public void SetParam(IDataAccessDBParameterDescription field, object value)
        {
            // Throws ArgumentNullException before anything is added, leaving Parameters unchanged.
            CheckParameter(field, "field");
            if (value == null)
            {
                _cmd.Parameters.AddWithValue(field.ParameterName, DBNull.Value);
            }
            else
            {
                _cmd.Parameters.AddWithValue(field.ParameterName, value);
            }
        }

        private static void CheckParameter(object parameter, string parameterName)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// The typed overloads below all share this pattern: validate the description, then add the
        /// parameter SqlParameterHelper builds.
        /// </summary>
        public void SetParam(IDataAccessDBParameterDescription field, String value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }

        public void SetParam(IDataAccessDBParameterDescription field, Boolean value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }
        public void SetParam(IDataAccessDBParameterDescription field, Boolean? value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }

        public void SetParam(IDataAccessDBParameterDescription field, Int32 value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }
        public void SetParam(IDataAccessDBParameterDescription field, Int32? value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }

        public void SetParam(IDataAccessDBParameterDescription field, Double value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }
        public void SetParam(IDataAccessDBParameterDescription field, Double? value)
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

        public void SetParam(IDataAccessDBParameterDescription field, Decimal value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }
        public void SetParam(IDataAccessDBParameterDescription field, Decimal? value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }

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
        public void SetParam(IDataAccessDBParameterDescription field, Byte[] value)
        {
            CheckParameter(field, "field");
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(field.ParameterName, value));
        }

        #endregion Style Common
        #region Style Ria
        /// <summary>
        /// No null check here: a null param fails on CreateSqlParameter.
        /// </summary>
        public void SetParam<TValue>(DataAccessParameter<TValue> param)
        {
            _cmd.Parameters.Add(param.CreateSqlParameter());
        }

        public void SetParam(DataAccessTableParameterBase param)
        {
            _cmd.Parameters.Add(param.CreateSqlParameter());
        }

        #endregion

        #region Style Antique
        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">String, value of parameter</param>
        public void SetParam(String name, String value)
        {
            // The name is passed through unchanged; unlike SetParam(String, Object), no "@" is
            // prepended here.
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        public void SetParam(String name, String value, SqlDbType dbType)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, dbType));
        }
        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Boolean, value of parameter</param>
        public void SetParam(String name, Boolean value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        public void SetParam(String name, Boolean? value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Int32, value of parameter</param>
        public void SetParam(String name, Int32 value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        public void SetParam(String name, Int32? value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Double, value of parameter</param>
        public void SetParam(String name, Double value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        public void SetParam(String name, Double? value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Decimal, value of parameter</param>
        public void SetParam(String name, Decimal value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        public void SetParam(String name, Decimal? value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">DateTime, value of parameter</param>
        public void SetParam(String name, DateTime value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        public void SetParam(String name, DateTime? value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">DateTime, value of parameter</param>
        /// <param name="isDateTime2">Boolean, determines if we use the DB type DateTime2 or not. This might increase performance</param>
        public void SetParam(String name, DateTime value, bool isDateTime2)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, isDateTime2));
        }
        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">DateTime, value of parameter</param>
        /// <param name="isDateTime2">Boolean, determines if we use the DB type DateTime2 or not. This might increase performance</param>
        public void SetParam(String name, DateTime? value, bool isDateTime2)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, isDateTime2));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Guid, value of parameter</param>
        public void SetParam(String name, Guid value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Guid?, value of parameter</param>
        public void SetParam(String name, Guid? value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Stream, value of parameter</param>
        public void SetParam(String name, Stream value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }
        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">Byte[], value of parameter</param>
        public void SetParam(String name, Byte[] value)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value));
        }

        /// <summary>
        /// Param
        /// </summary>
        /// <param name="name">String, name of parameter</param>
        /// <param name="value">DataTable, value of parameter</param>
        /// <param name="sqlDataTableTypeName">name of the SQL DataType</param>
        public void SetParam(String name, DataTable value, String sqlDataTableTypeName)
        {
            _cmd.Parameters.Add(SqlParameterHelper.GetParameter(name, value, sqlDataTableTypeName));
        }
        #endregion Style Antique
        #endregion

        /// <summary>
        /// ClearParams
        /// </summary>
        public void ClearParams()
        {
            // Parameters accumulate across executions, so call this before reusing the command
            // with a new set.
            _cmd.Parameters.Clear();
        }

        #region ExecuteNonQuery

        /// <summary>
        /// Exécuté un Non Query.
        /// </summary>
        /// <returns></returns>
        public DataAccessNonQueryResult ExecuteNonQuery()
        {
            // The timeout is computed on every execution, so later changes to TimeOut or
            // TimeOutLevel take effect on the next call.
            DefineTimeOut();

            // Reopens a connection that was closed since construction, for example by a previous
            // reader.
            OpenConnection();

            DataAccessNonQueryResult result = new DataAccessNonQueryResult(_br);
            try
            {
                result.CommandResult = _cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // Without a session there is nowhere to record the error, so it propagates to the
                // caller.
                if (this.Session == null)
                {
                    throw;
                }
                // With a session, the error becomes violations on result and the method returns
                // normally with CommandResult unset.
                this.ExceptionHandler.Analyse(e, result, SqlExceptionTraceLevel);
            }

            return result;
        }
        #endregion

        #region ExecuteReader
        /// <summary>
        /// Executed a reader
        /// </summary>
        /// <returns>DataAccessReaderResult</returns>
        public DataAccessReaderResult ExecuteReader()
        {
            return ExecuteReader(DataAccessCommandBehaviors.None);
        }

        public DataAccessReaderResult ExecuteReader(DataAccessCommandBehaviors behavior)
        {
            DefineTimeOut();
            DataAccessReaderResult result = new DataAccessReaderResult(_br);

            OpenConnection();

            // Only the exact CloseConnection value matches here, not a combination of flags.
            if (_closeConnectionNeeded && behavior == DataAccessCommandBehaviors.CloseConnection)
            {
                _closeConnectionNeeded = false;
            }

            try
            {
                // A SqlException is handled as in ExecuteNonQuery; result then holds no reader.
                result.InitializeReader(_cmd.ExecuteReader(behavior.Convert()));
            }
            catch (SqlException e)
            {
                if (this.Session == null)
                {
                    throw;
                }
                this.ExceptionHandler.Analyse(e, result, SqlExceptionTraceLevel);
            }

            return result;
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// Executed a scalar
        /// </summary>
        /// <returns>DataAccessScalarResult</returns>
        public DataAccessScalarResult ExecuteScalar()
        {
            DefineTimeOut();

            OpenConnection();

            DataAccessScalarResult result = new DataAccessScalarResult(_br);
            try
            {
                result.CommandResult = _cmd.ExecuteScalar();
            }
            catch (SqlException e)
            {
                if (this.Session == null)
                {
                    throw;
                }
                this.ExceptionHandler.Analyse(e, result, SqlExceptionTraceLevel);
            }


            return result;
        }
        #endregion

        /// <summary>
        /// Libère les ressources managées.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // The command is disposed before its connection is released.
            if (_cmd != null)
            {
                _cmd.Dispose();
            }
            // Skipped entirely when a reader took over closing the connection.
            if (_innerConnection != null && _closeConnectionNeeded)
            {
                // An owned connection is disposed, whatever its state.
                if (_isLocalConnection)
                {
                    _innerConnection.Dispose();
                }

                // A borrowed connection is closed only if it was closed when this command took it,
                // so a session that had it open keeps it open.
                if (!_isLocalConnection && _etatInitialConnection == ConnectionState.Closed)
                {
                    _innerConnection.Close();
                }
            }

            base.DisposeManagedResources();
        }

        #endregion

        #region Methods

        private void InitializeConnection(ConnectBase connection)
        {
            try
            {
                //if we have defined the type of connection gere the connection
                if (connection != null)//connection from the session
                {
                    _innerConnection = connection;
                    _isLocalConnection = false;
                    //garde en mémoire l'état de la connection du session
                    _etatInitialConnection = connection.CurrentConnection.State;
                }
                else//common connection
                {
                    _innerConnection = ConnectBase.Create();
                    _isLocalConnection = true;

                    //Open Connection with the SQL Server
                    _innerConnection.Open();
                }
            }
            catch (SqlException e)
            {
                if (this.Session == null)
                {
                    throw;
                }
                DataAccessResult result = new DataAccessResult(_br);
                this.ExceptionHandler.Analyse(e, result, SqlExceptionTraceLevel);
            }
        }

        /// <summary>
        /// Opens only from Closed; other states such as Open are left as they are.
        /// </summary>
        private void OpenConnection()
        {
            if (_innerConnection.CurrentConnection.State == ConnectionState.Closed)
            {
                _innerConnection.Open();
            }
        }

        private void DefineTimeOut()
        {
            // Result is the largest of 30 seconds, the connection timeout, TimeOut and the
            // configured level timeout. Example: ConnectionTimeout 15, TimeOut 20, configured 45
            // gives 45; with TimeOut 60 it gives 60.
            Int32 timeOut = 30;

            #region Connection timeout

            if (_innerConnection.CurrentConnection.ConnectionTimeout > timeOut)
            {
                timeOut = _innerConnection.CurrentConnection.ConnectionTimeout;
            }

            timeOut = CompareNullableTimeOut(timeOut, TimeOut);

            #endregion Connection timeout

            // Override the settings if necessary to have a greater timeout
            // Seek the "normal" specified timeout
            if (_timeOutLevel == DataAccessCommandTimeoutLevel.Normal)
            {
                // Any level other than Normal uses the special timeout setting.
                timeOut = CompareNullableTimeOut(timeOut, Lanlavik.Configuration.SetupParameters.Default.Service.NormalSqlCommandTimeout);
            }
            else
            {
                timeOut = CompareNullableTimeOut(timeOut, Lanlavik.Configuration.SetupParameters.Default.Service.SpecialSqlCommandTimeout);
            }

            // Never below 30, since every step only keeps the larger value.
            _cmd.CommandTimeout = timeOut;
        }

        /// <summary>
        /// Returns the larger of the two; a null newValue keeps currentTimeOut.
        /// </summary>
        private static Int32 CompareNullableTimeOut(Int32 currentTimeOut, Int32? newValue)
        {
            Int32 result = currentTimeOut;
            if (newValue.HasValue && newValue.Value > currentTimeOut)
            {
                result = newValue.Value;
            }

            return result;
        }

        #endregion Methods

        #region Propriétés publiques

        /// <summary>
        /// Gets the command parameters collection.
        /// </summary>
        public IDataParameterCollection Parameters
        {
            // The live collection of the command: changes made through it apply to the next
            // execution.
            get { return _cmd.Parameters; }
        }

        #endregion Propriétés publiques Parameters
    }
}
