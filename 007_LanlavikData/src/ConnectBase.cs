/*
 * Wraps one SqlConnection and adds four things to it: assembly of its connection string, an open
 * that retries, execution of SQL scripts split on GO lines, and per-connection SQL tracing. Every
 * constructor first stores its init values and then calls CreateNewConnection. That method reads
 * ConnectionString, which picks a base string and passes it through BuildConnectionString. The
 * StateChange handler starts a trace through a stored procedure when the connection opens and a
 * registered listener asks for it. StopPendingTrace ends that trace on close, on a broken
 * connection or on Dispose, and hands the results to the listeners. The listener collection and
 * the rule are shared by all instances; the alternate string and thread rule are per thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;

using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using System.Text.RegularExpressions;

using System.Transactions;
using Lanlavik;
using Lanlavik.Data.Internal.ServiceModel;
using Lanlavik.Data.SqlClient;

namespace Lanlavik.Data
{
    /// <summary>
    /// Représente une connexion SQL
    /// </summary>
    public class ConnectBase : IDisposable
    {
        #region DataMembers

        protected SqlConnection _connection;
        /// <summary>
        /// Open does nothing while _currentTransaction is set; Close does nothing in that case
        /// unless _internalTransaction is also set.
        /// </summary>
        readonly bool _currentTransaction;
        readonly bool _internalTransaction;
        /// <summary>
        /// Set once in a constructor. Any constructor that receives the install login forces
        /// AdminIP, whatever type the caller passed. The value chooses which string the rule
        /// returns and turns on the AdminIP fill-ins in ConnectionString.
        /// </summary>
        readonly ConnectionType _connectionType;

        /// <summary>
        /// Liste de tous les listeners de connexions.
        /// </summary>
        static Collection<IConnectBaseListener> _currentConnectionTracers = new Collection<IConnectBaseListener>();
        /// <summary>
        /// Verrouillage de la liste des listeners pour garantir une gestion multithreads.
        /// </summary>
        static readonly object _currentConnectionTracersLocker = new object();
        /// <summary>
        /// L'identifiant de la trace en cours pour cette connexion.
        /// </summary>
        int _pendingTraceID;
        /// <summary>
        /// Evite un possible troisieme Stop sur une trace deja terminee.
        /// </summary>
        bool _isClosingPendingTrace, _isSqlTracingAuthorizedForThisInstance = true;
        /// <summary>
        /// Verrouillage pour enclencher la trace de la connexion.
        /// </summary>
        readonly object _pendingTraceLock = new object();
        /// <summary>
        /// L'identifiant de la SPID trace en cours pour cette connexion.
        /// </summary>
        int _currentConnectionSpid = 0;

        #endregion DataMembers

        /// <summary>
        /// Tracing des requêtes SQL.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsSqlTracingAuthorizedForThisInstance
        {
            get
            {
                return _isSqlTracingAuthorizedForThisInstance;
            }
            // Read when the connection opens. Setting it to false before Open keeps the
            // StateChange handler from starting a trace, even if a listener asks for one. A trace
            // that is already running is still stopped on close.
            set
            {
                _isSqlTracingAuthorizedForThisInstance = value;
            }
        }

        #region Properties

        
        /// <summary>
        /// Gives the default and type-only constructors their database name. The value is empty
        /// when no context getter is registered. BuildConnectionString overrides the catalog only
        /// with a non-empty name, so an empty value keeps the catalog of the base string.
        /// </summary>
        static string BaseNameContext
        {
            get
            {
                if (OperationContextFunc.GetValueCurrentContext != null)
                {
                    return OperationContextFunc.GetValueCurrentContext("BDName");
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Holds one value per thread. The initializer runs on one thread only, so on other threads
        /// the field starts as null. Every check here uses IsNullOrEmpty, which treats null and
        /// empty alike.
        /// </summary>
        [ThreadStatic]
        static string _dbConnectionString = string.Empty;

        /// <summary>
        /// Gets ou Sets la chaine de connexion alertnative. 
        /// </summary>
        static internal string DBConnectionString
        {
            get
            {
                return _dbConnectionString;
            }
            // Affects only ConnectionString reads made later on the same thread. An existing
            // SqlConnection keeps the string it was built with until something assigns it again,
            // such as the retry in Open.
            set
            {
                _dbConnectionString = value;
            }
        }

        /// <summary>
        /// Gets la chaine de connexion 
        /// </summary>
        internal string ConnectionString
        {
            get
            {
                // Takes the first base string that is not empty: the per-thread override, then the
                // string given to a constructor, then the rule's string for this connection type.
                // For example, with no override and no explicit string, a Default instance takes
                // LocalConnectionStringRule.GetConnectionString(Default).
                string connectionString = string.Empty;
                if (!String.IsNullOrEmpty(_dbConnectionString))
                {
                    connectionString = _dbConnectionString;
                }
                else if (!String.IsNullOrEmpty(_initConnectionString))
                {
                    connectionString = _initConnectionString;
                }
                else
                {
                    connectionString = this.LocalConnectionStringRule.GetConnectionString(_connectionType);
                }

                // For AdminIP the login is forced to the install login before the builder runs, so
                // BuildConnectionString sets UserID to it and takes the password through
                // GetPassword.
                if (_connectionType == ConnectionType.AdminIP)
                {
                    // The getter writes this field and does not restore it, so later reads and
                    // rebuilds also carry the install login.
                    _initLoginName = SqlHelper.LoginInstall;
                }

                // Empty init values leave the matching keys of the base string untouched. Only the
                // values that are not empty replace the data source, catalog, user or password.
                SqlConnectionStringBuilder sqlBuilder = BuildConnectionString(connectionString, _initDataSource, _initBaseConnexion, _initLoginName, _initPassWord);

                if (_connectionType == ConnectionType.AdminIP)
                {
                    // An AdminIP string with no server or database takes the missing parts from
                    // the Default rule string. For example, if the AdminIP string names no Initial
                    // Catalog, the catalog of the Default string is used.
                    if (String.IsNullOrEmpty(sqlBuilder.DataSource))
                    {
                        SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder(this.LocalConnectionStringRule.GetConnectionString(ConnectionType.Default));
                        sqlBuilder.DataSource = sqlConnectionString.DataSource;
                    }
                    if (String.IsNullOrEmpty(sqlBuilder.InitialCatalog))
                    {
                        SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder(this.LocalConnectionStringRule.GetConnectionString(ConnectionType.Default));
                        sqlBuilder.InitialCatalog = sqlConnectionString.InitialCatalog;
                    }
                    // These fill-ins apply to SQL logins only; they are skipped when the string
                    // uses integrated security.
                    if (!sqlBuilder.IntegratedSecurity)
                    {
                        if (String.IsNullOrEmpty(sqlBuilder.UserID))
                        {
                            sqlBuilder.UserID = SqlHelper.LoginInstall;
                        }

                        if (String.IsNullOrEmpty(sqlBuilder.Password))
                        {
                            // GetPassword gives a password only for the install login, and that is
                            // the login passed here.
                            sqlBuilder.Password = ConnectBase.GetPassword(SqlHelper.LoginInstall);
                        }
                    }
                }
                // The string is rebuilt on every read, so the rule is asked again each time and a
                // changed thread override is picked up. Callers that read this property often pay
                // for a parse each time.
                return sqlBuilder.ConnectionString;
            }
        }

        /// <summary>
        /// Parses the base string into a builder. It then applies, in order: the timeout, the
        /// workstation id, the read-only suffix, the server, the catalog and the credentials. It
        /// returns the builder rather than a string, so callers can adjust it further.
        /// </summary>
        internal static SqlConnectionStringBuilder BuildConnectionString(string baseConnectionString, string dataSource, string database, String login = "", String password = "", Int32 timeout = 0)
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(baseConnectionString);

            // A zero or negative timeout keeps the Connect Timeout of the base string, or the
            // builder default.
            if (timeout > 0)
            {
                sqlBuilder.ConnectTimeout = timeout;
            }

            // Always replaces any Workstation ID found in the base string.
            sqlBuilder.WorkstationID = ConnectionStringRuleBase.WorkStationId;

            if (ConnectionAccessHelper.CurrentAccess == ConnectionAccess.ReadOnly)
            {
                // A read-only access mode turns, for example, "App" into "App_ReadOnly". ADO.NET
                // pools connections by exact connection string, so read-only connections end up in
                // a pool of their own.
                sqlBuilder.ApplicationName = sqlBuilder.ApplicationName + "_ReadOnly";
            }

            if (!String.IsNullOrEmpty(dataSource))
            {
                sqlBuilder.DataSource = dataSource;
            }

            if (!String.IsNullOrEmpty(database))
            {
                sqlBuilder.InitialCatalog = database;
            }

            // With integrated security, the login and password arguments are ignored and no
            // password is looked up.
            if (!sqlBuilder.IntegratedSecurity)
            {
                if (!String.IsNullOrEmpty(login))
                {
                    sqlBuilder.UserID = login;
                    // When a login is given, the base password is always replaced, even by an
                    // empty one. A login given without a password therefore drops the password of
                    // the base string, and the block below may then fill it.
                    sqlBuilder.Password = !String.IsNullOrEmpty(password) ? password : string.Empty;
                }

                // When a user has no password, the install login gets its own from GetPassword;
                // this also covers a UserID that came from the base string with no password.
                if (String.IsNullOrEmpty(sqlBuilder.Password) && !String.IsNullOrEmpty(sqlBuilder.UserID))
                {
                    // For example, a base string with User ID set to the install login and no
                    // password receives the install password. Any other user receives an empty
                    // password.
                    sqlBuilder.Password = GetPassword(sqlBuilder.UserID);
                }
            }
            return sqlBuilder;
        }
        #endregion Properties

        #region Construction - Destruction
        /// <summary>
        /// Constructeur par défaut de la classe ConnectBase 
        /// </summary>
        protected ConnectBase()
            : this(String.Empty, BaseNameContext, String.Empty, String.Empty, ConnectionType.Default)
        {
        }

        /// <summary>
        /// Constructeur de la classe ConnectBase 
        /// </summary>
        /// <param name="connectionType"></param>
        internal ConnectBase(ConnectionType connectionType)
            : this(String.Empty, ConnectBase.BaseNameContext, String.Empty, String.Empty, connectionType)
        {
        }

        /// <summary>
        /// Mets la ConnectionString en cache
        /// </summary>
        [ThreadStatic]
        static ConnectionStringRuleBase _threadConnectionStringRule;

        /// <summary>
        /// Obtient la chaine de connexion actuelle
        /// </summary>
        internal static ConnectionStringRuleBase ThreadConnectionStringRule
        {
            // The getter and setter reach a thread-static field, so each thread sees only the rule
            // it set itself.
            get { return ConnectBase._threadConnectionStringRule; }
            set { ConnectBase._threadConnectionStringRule = value; }
        }

        /// <summary>
        /// Mets en cache la connection string alternative
        /// </summary>
        ConnectionStringRuleBase _localConnectionStringRule = null;

        /// <summary>
        /// Obtient la connection string alternative mise en cache
        /// </summary>
        internal ConnectionStringRuleBase LocalConnectionStringRule
        {
            // Looks first at the rule set on this instance, then the one set on this thread, then
            // the process-wide ConnectionStringRule. The process-wide rule is never null after a
            // successful ChangeConnectionStringRule, which rejects null.
            get { return _localConnectionStringRule ?? ThreadConnectionStringRule ?? ConnectionStringRule; }
            set { _localConnectionStringRule = value; }
        }

        /// <summary>
        /// Takes the shared lock. A listener that is already registered, as judged by Contains, is
        /// not added twice, so it is never notified twice.
        /// </summary>
        internal static void RegisterSqlConnectionTracer(IConnectBaseListener tracer)
        {
            lock (ConnectBase._currentConnectionTracersLocker)
            {
                if (!ConnectBase._currentConnectionTracers.Contains(tracer))
                {
                    ConnectBase._currentConnectionTracers.Add(tracer);
                }
            }
        }

        /// <summary>
        /// Returns false when the listener was not registered; the collection is left unchanged.
        /// </summary>
        internal static bool UnRegisterSqlConnectionTracer(IConnectBaseListener tracer)
        {
            lock (ConnectBase._currentConnectionTracersLocker)
            {
                return ConnectBase._currentConnectionTracers.Remove(tracer);
            }
        }

        /// <summary>
        /// Returns true as soon as any registered listener wants this connection traced, and false
        /// when none are registered. It holds the lock while it asks each listener.
        /// </summary>
        static bool HasToTraceConnection(SqlConnection c)
        {
            lock (ConnectBase._currentConnectionTracersLocker)
            {
                return ConnectBase._currentConnectionTracers != null && ConnectBase._currentConnectionTracers.Any(item => item.HasToTraceConnection(c));
            }
        }

        /// <summary>
        /// Every registered listener receives the same SqlTrace object, in registration order. The
        /// lock is held for the whole loop, so registering or removing a listener from another
        /// thread waits until all listeners have been notified.
        /// </summary>
        static void GiveTraceInfosToTracers(SqlTrace traceInfos)
        {
            lock (ConnectBase._currentConnectionTracersLocker)
            {
                if (ConnectBase._currentConnectionTracers != null)
                {
                    foreach (IConnectBaseListener tracer in ConnectBase._currentConnectionTracers)
                    {
                        tracer.OnStopTrace(traceInfos);
                    }
                }
            }
        }

        /// <summary>
        /// Constructeur de la classe ConnexionSQL 
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="connectionType"></param>
        protected ConnectBase(string baseName, ConnectionType connectionType)
            : this(String.Empty, baseName, String.Empty, String.Empty, connectionType)
        {
        }

        /// <summary>
        /// Constructeur de la classe ConnexionSQL 
        /// </summary>
        /// <param name="baseName"></param>
        protected ConnectBase(string baseName)
            : this(String.Empty, baseName, String.Empty, String.Empty, ConnectionType.Default)
        {
        }

        /// <summary>
        /// Constructeur de la classe ConnexionSQL 
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="baseName"></param>
        /// <param name="connectionType"></param>
        internal ConnectBase(string dataSource, string baseName, ConnectionType connectionType)
            : this(dataSource, baseName, String.Empty, String.Empty, connectionType)
        {
        }
        
        /// <summary>
        /// Constructeur de la classe ConnexionSQL - 4 paramètres
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="loginName"></param>
        /// <param name="passWord"></param>
        /// <param name="connectionType"></param>
        internal ConnectBase(string baseName, string loginName, string passWord, ConnectionType connectionType)
        {
            // The comparison is ordinal and case-sensitive. When it matches, the login and
            // password are not stored, and the connection type argument is ignored.
            // ConnectionString later puts in the install login and GetPassword its password.
            if (String.Equals(loginName, SqlHelper.LoginInstall, StringComparison.Ordinal))
            {
                _connectionType = ConnectionType.AdminIP;
            }
            else
            {
                _initLoginName = loginName;
                _initPassWord = passWord;
                _connectionType = connectionType;
            }

            _initBaseConnexion = baseName;
            // Must come after the init fields are assigned, because CreateNewConnection reads
            // ConnectionString, and ConnectionString reads those fields.
            _connection = CreateNewConnection();
        }

        /// <summary>
        /// In each of these fields, an empty value means "keep what the base connection string
        /// says".
        /// </summary>
        readonly string _initBaseConnexion = String.Empty;
        /// <summary>
        /// Not readonly, because the ConnectionString getter overwrites it for AdminIP connections.
        /// </summary>
        string _initLoginName = String.Empty;
        readonly string _initPassWord = String.Empty;
        readonly string _initDataSource = String.Empty;
        readonly string _initConnectionString = String.Empty;

        /// <summary>
        /// Constructeur de la classe ConnexionSQL - 5 paramètres
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="baseName"></param>
        /// <param name="loginName"></param>
        /// <param name="passWord"></param>
        /// <param name="connectionType"></param>
        internal ConnectBase(string dataSource, string baseName, string loginName, string passWord, ConnectionType connectionType)
        {
            if (String.Equals(loginName, SqlHelper.LoginInstall, StringComparison.Ordinal))
            {
                // Same install-login rule as the four-argument constructor; here the data source
                // is still stored in every case.
                _connectionType = ConnectionType.AdminIP;
            }
            else
            {
                _initLoginName = loginName;
                _initPassWord = passWord;
                _connectionType = connectionType;
            }

            _initDataSource = dataSource;
            _initBaseConnexion = baseName;
            _connection = CreateNewConnection();
        }

        /// <summary>
        /// Constructeur de la classe ConnexionSQL - paramètres de connection directe
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="dummy"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="dummy")]
        internal ConnectBase(string connectionString, Object dummy)
        {
            // The given string only replaces the base string. It still passes through
            // BuildConnectionString, so the workstation id, the read-only suffix and the password
            // fill-in apply to it. A per-thread override that is not empty takes precedence over
            // it.
            _initConnectionString = connectionString;
            _connectionType = ConnectionType.Default;
            _connection = CreateNewConnection();
        }

        /// <summary>
        /// Constructeur de la classe ConnexionSQL - paramètres de connection directe
        /// </summary>
        /// <param name="connectionType"></param>
        /// <param name="connectionString"></param>
        internal ConnectBase(ConnectionType connectionType, string connectionString)
        {
            // Like the string constructor, but the chosen type is kept. AdminIP therefore still
            // gets the install login and the server and catalog fill-ins on top of the given
            // string.
            _initConnectionString = connectionString;
            _connectionType = connectionType;
            _connection = CreateNewConnection();
        }

        /// <summary>
        /// Starts from the connection's current string and sets its user and password directly. It
        /// does not go through BuildConnectionString, so nothing is filled in for an empty
        /// password. SqlConnection accepts a new ConnectionString only while the connection is
        /// closed.
        /// </summary>
        internal void ChangeUserConnectionString(string loginName, String passWord)
        {
            // The retry path of Open rebuilds the string from the init fields, and that rebuilt
            // string does not carry the user set here.
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(_connection.ConnectionString);
            sqlBuilder.UserID = string.IsNullOrEmpty(loginName) ? string.Empty : loginName;
            sqlBuilder.Password = string.IsNullOrEmpty(passWord) ? string.Empty : passWord;
            _connection.ConnectionString = sqlBuilder.ConnectionString;
        }

        /// <summary>
        /// Indique si l'instance du ConnectionStringRule a bien été changée par l'initialisation.
        /// </summary>
        static internal bool IsConnectionStringRuleInitialized
        {
            get { return ConnectBase._isConnectionStringRuleInitialized; }
        }

        /// <summary>
        /// Becomes true after InitializeConnectionStringRule. From then on,
        /// ChangeConnectionStringRule throws.
        /// </summary>
        static bool _isConnectionStringRuleInitialized = false;

        /// <summary>
        /// The rule used until a host replaces it. It is the last step of
        /// LocalConnectionStringRule's lookup.
        /// </summary>
        static ConnectionStringRuleBase _connectionStringRule = new ConnectionStringRuleBase();

        /// <summary>
        /// écrit l'instance du ConnectionStringRule du ConnectBase. 
        /// (ne peut être changé qu'une fois, c'est censé être l'hébergeur de service qui doit s'en charger).
        /// </summary>
        static internal void InitializeConnectionStringRule(ConnectionStringRuleBase connectionStringRule)
        {
            // Not forced. A second call after initialization throws InvalidOperationException from
            // ChangeConnectionStringRule.
            ConnectBase.InitializeConnectionStringRule(connectionStringRule, false);
        }

        /// <summary>
        /// With forceInitialize set, the flag is cleared first so that the change passes, and it is
        /// set again right after. A later non-forced call still throws.
        /// </summary>
        static internal void InitializeConnectionStringRule(ConnectionStringRuleBase connectionStringRule, bool forceInitialize)
        {
            if (forceInitialize)
            {
                _isConnectionStringRuleInitialized = false;
            }
            ConnectBase.ChangeConnectionStringRule(connectionStringRule);
            _isConnectionStringRuleInitialized = true;
        }

        /// <summary>
        /// Change l'instance du ConnectionStringRule du ConnectBase.
        /// </summary>
        public static void ChangeConnectionStringRule(ConnectionStringRuleBase connectionStringRule)
        {
            // Null is rejected before the flag is checked, so a null rule is refused whether or
            // not initialization has happened.
            Requires.NotNull(connectionStringRule, "connectionStringRule");

            if (_isConnectionStringRuleInitialized)
            {
                throw new InvalidOperationException("L'instance de ConnectionStringRule présent dans ConnectBase ne peut pas être modifiée une fois initialisée par l'hébergeur de services.");
            }

            ConnectBase._connectionStringRule = connectionStringRule;
        }

        /// <summary>
        /// Obtient le ConnectionStringRule du ConnectBase.
        /// </summary>
        public static ConnectionStringRuleBase ConnectionStringRule
        {
            get
            {
                return ConnectBase._connectionStringRule;
            }
            internal set
            {
                // Unlike ChangeConnectionStringRule, this setter does not check the initialized
                // flag and does not reject null.
                ConnectBase._connectionStringRule = value;
            }
        }

        /// <summary>
        /// Mot de passe du login d'installation (vide pour les autres logins)
        /// </summary>
        public static string GetPassword(string userId)
        {
            // Ordinal comparison, so a login that differs from the install login only in letter
            // case gets an empty password.
            if (String.Equals(userId, SqlHelper.LoginInstall, StringComparison.Ordinal))
            {
                return SqlHelper.PassWordInstall;
            }

            // No password is derived from another login's name: it keeps the one its connection string gives.
            return String.Empty;
        }

        /// <summary>
        /// Initialiser la connexion 
        /// </summary>
        public static ConnectBase Create()
        {
            // Returns an instance whose connection is not open; the caller calls Open and disposes
            // the instance.
            return new ConnectBase();
        }

        /// <summary>
        /// Initialiser la connexion 
        /// </summary>
        public static ConnectBase Create(String connectionString)
        {
            // A null second argument matches only the (string, Object) constructor. The string is
            // therefore taken as a full connection string, not as a database name.
            return new ConnectBase(connectionString, null);
        }

        /// <summary>
        /// Création d'une nouvelle SqlConnection.
        /// </summary>
        /// <returns></returns>
        protected SqlConnection CreateNewConnection()
        {
            // ConnectionString is read once here. The handler is attached to every connection this
            // class creates, and it is what starts and stops tracing.
            SqlConnection newConnection = new SqlConnection(this.ConnectionString);
            newConnection.StateChange += new StateChangeEventHandler(newConnection_StateChange);
            return newConnection;
        }

        /// <summary>
        /// On Open, a trace is started at most once per instance. When one is already running, the
        /// handler only checks that the session is the same. On Closed or Broken, any pending trace
        /// is stopped. An exception thrown here reaches the caller of Open or Close.
        /// </summary>
        void newConnection_StateChange(object sender, StateChangeEventArgs e)
        {
            if (e.CurrentState == ConnectionState.Open)
            {
                // The cheap per-instance flag is tested first. The listeners are asked only when
                // tracing is allowed for this instance.
                if (_isSqlTracingAuthorizedForThisInstance && HasToTraceConnection(_connection))
                {
                    lock (this._pendingTraceLock)
                    {
                        if (this._pendingTraceID != 0)
                        {
                            // A reopen may land on another server session. For example, if the
                            // trace was started on SPID 57 and the reopen gets 61, this throws
                            // InvalidOperationException out of Open.
                            int verifSpid = ConnectBase.SelectSpidOnOpennedConnection(_connection);
                            if (this._currentConnectionSpid != verifSpid)
                            {
                                throw new InvalidOperationException("La Trace en cours pour cette instance de ConnectBase à déjà été lancée sur un autre SPID que le SPID courant.");
                            }
                        }
                        else
                        {
                            this._currentConnectionSpid = ConnectBase.SelectSpidOnOpennedConnection(_connection);
                            // The SPID is stored before the trace id. The check above compares
                            // later reopens against this SPID.
                            this._pendingTraceID = ConnectBase.StartTrace(this._currentConnectionSpid, this);
                            // Only the listeners that want this connection are told a trace
                            // started. Each of them gets a WeakReference, so holding it does not
                            // keep this instance alive.
                            IEnumerable<IConnectBaseListener> tracers = _currentConnectionTracers.Where(item => item.HasToTraceConnection(_connection));
                            foreach (IConnectBaseListener tracer in tracers)
                            {
                                tracer.OnStartTrace(this._currentConnectionSpid, this._pendingTraceID, new WeakReference<ConnectBase>(this));
                            }
                        }
                    }
                }
            }
            else if ((e.CurrentState == ConnectionState.Closed) || (e.CurrentState == ConnectionState.Broken))
            {
                // Does nothing when no trace is pending, so closing an untraced connection costs
                // nothing extra.
                this.StopPendingTrace();
            }
        }

        /// <summary>
        /// Select le SPID associé à une connection déjà ouverte.
        /// </summary>
        /// <param name="oppenedConnection">Connection déjà ouverte.</param>
        /// <returns>SPID de la connection passéee en paramètres.</returns>
        static int SelectSpidOnOpennedConnection(SqlConnection oppenedConnection)
        {
            if (oppenedConnection == null)
            {
                throw new ArgumentNullException("oppenedConnection");
            }
            if (oppenedConnection.State != ConnectionState.Open)
            {
                // The query below needs an open connection; a closed one is rejected here rather
                // than failing inside ExecuteScalar.
                throw new ArgumentException("Connection should be openned.", "oppenedConnection");
            }
            SqlConnection connection = oppenedConnection;
            SqlCommand spidCommand = new SqlCommand("SELECT @@SPID", connection);
            object spidScalar = spidCommand.ExecuteScalar();

            if (spidScalar != null)
            {
                // @@SPID is a smallint, so the value comes back boxed as Int16. Unboxing needs
                // that exact type before it widens to int.
                return (Int16)spidScalar;
            }
            throw new SqlHelperException("Unable to select @@SPID, command result is null.");
        }

        /// <summary>
        /// Ouvre la connexion dans le try
        /// et si ce n'est pas possible
        /// re-essaie entre le try et le catch
        /// puis 
        /// relance l'exception dans le catch de l'appelant
        /// </summary>
        void InternalOpen()
        {
            // Makes at most two attempts, 10 ms apart, and retries only on SqlException; any other
            // exception from the first Open passes through unchanged. Both messages are traced,
            // and the second failure is wrapped in SqlHelperException.
            try
            {
                _connection.Open();
            }
            catch (SqlException se)
            {
                try
                {
                    //Traçe l'erreur
                    Lanlavik.Diagnostics.Trace.WriteLine(se.Message, Lanlavik.Diagnostics.TraceLevel.Error);

                    //Surcharge serveur 
                    System.Threading.Thread.Sleep(10);

                    //Second essai
                    _connection.Open();
                }
                catch(SqlException se2)
                {
                    //Traçe l'erreur
                    Lanlavik.Diagnostics.Trace.WriteLine(se2.Message, Lanlavik.Diagnostics.TraceLevel.Error);

                    throw new SqlHelperException(FrameworkResources.Instance.GetString("Errors.OpenConnectionError"),se2);
                }
            }
        }

        /// <summary>
        /// Ouvrir la nouvelle connexion
        /// </summary>
        public void Open()
        {
            // When InternalOpen fails, the rule's cached string is cleared, the string is rebuilt,
            // and InternalOpen runs once more. That makes up to four Open attempts in all. The
            // final failure reaches the caller.
            if (!this._currentTransaction)
            {
                try
                {
                    InternalOpen();
                }
                catch (Exception ex)
                {
                    Lanlavik.Diagnostics.Trace.WriteLine(ex.Message, Lanlavik.Diagnostics.TraceLevel.Error);
                    Lanlavik.Diagnostics.Trace.WriteLine(">>>>> TrySecondOpenningConnection <<<<", Lanlavik.Diagnostics.TraceLevel.Error);
                    //Si la connection n'est pas ouverte c'est souvent que la connectionstring passée est mauvaise
                    //On, va recréé cette connexion en vidant le cache de connectionstring du localconnectionstringrule
                    this.LocalConnectionStringRule.ClearCurrentCacheConnectionString();
                    this._connection.ConnectionString = this.ConnectionString;

                    //Second essai
                    InternalOpen();
                }
            }
        }

        /// <summary>
        /// Change la base de données courante.
        /// </summary>
        /// <param name="database"></param>
        public void ChangeDatabase(string database)
        {
            // Switches the database only on a connection that is not closed. On a closed or null
            // connection the call is just traced, no exception is thrown, and the catalog stays as
            // the connection string set it.
            if (this._connection != null && this._connection.State != ConnectionState.Closed)
            {
                _connection.ChangeDatabase(database);
            }
            else
            {
                Lanlavik.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Change Database for '{0}' not realize before opening connection", database), Lanlavik.Diagnostics.TraceLevel.Error);
            }
        }

        /// <summary>
        /// Équivalent à OLEDBConnection.Open
        /// </summary>
        public static ConnectBase OpenNew()
        {
            // Returns an open connection. The caller owns it and must Dispose it to close it and
            // stop any trace.
            ConnectBase ConnectBase = new ConnectBase();
            ConnectBase.Open();
            return ConnectBase;
        }

        /// <summary>
        /// Fermer la connexion
        /// </summary>
        public void Close()
        {
            if (!_currentTransaction || _internalTransaction)
            {
                // Closing raises StateChange with Closed when the connection was open, and that
                // stops a pending trace.
                _connection.Close();
            }
        }

        /// <summary>
        /// Créer la command
        /// </summary>
        /// <param name="cmdText"></param>
        /// <returns></returns>
        public SqlCommand CreateSqlCommand(string cmdText)
        {
            // The command is bound to this instance's connection. Opening that connection is left
            // to the caller.
            return new SqlCommand(cmdText, _connection);
        }
        
        /// <summary>
        ///  Créer la procédure
        /// </summary>
        /// <param name="storedProcName"></param>
        /// <returns></returns>
        public SqlCommand CreateStoredProcCommand(string storedProcName)
        {
            SqlCommand CommandSQL = CreateSqlCommand(storedProcName);
            CommandSQL.CommandType = CommandType.StoredProcedure;
            return CommandSQL;
        }

        /// <summary>
        /// Retourne la connexion courante.
        /// </summary>
        public SqlConnection CurrentConnection
        {
            get
            {
                return this._connection;
            }
        }

        /// <summary>
        /// Retourne la base de données courante
        /// </summary>
        public string CurrentDatabase
        {
            get
            {
                // Null when there is no connection. Otherwise this is the live database, which
                // reflects ChangeDatabase rather than the catalog of the connection string.
                string currentDatabase = null;
                if (this._connection != null)
                {
                    currentDatabase = this._connection.Database;
                }
                return currentDatabase;
            }
        }

        internal void ExecuteScriptStream(string scriptStream, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(scriptStream, scriptParameters, 0);
        }

        /// <summary>
        /// Runs each GO-separated batch as its own ExecuteNonQuery, on one command, in script
        /// order. A failing batch stops the rest, and batches already run are not undone by this
        /// method.
        /// </summary>
        internal void ExecuteScriptStream(string scriptStream, Dictionary<string, string> scriptParameters, int commandTimeout)
        {
            if (scriptStream.Length > 0)
            {
                // Gestion des points de séparation dans le script
                Regex r = new Regex(@"^\s*go\b", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                String[] strScriptPart = r.Split(scriptStream);
                String curScriptPart = null;
                using (SqlCommand cmd = CreateSqlCommand(string.Empty))
                {
                    if (commandTimeout > 0)
                    {
                        cmd.CommandTimeout = commandTimeout;
                    }
                    foreach (String s in strScriptPart)
                    {
                        // Only null or empty parts are skipped here.
                        if (!String.IsNullOrEmpty(s))
                        {
                            curScriptPart = s;

                            // Substitution des paramètres du script par ceux du connecteur
                            if (scriptParameters != null)
                            {
                                // A plain text replacement, done in dictionary order. A value put
                                // in by one key can be matched by a later key. For example,
                                // {"$DB$", "Sales"} turns "USE $DB$" into "USE Sales".
                                foreach (KeyValuePair<string, string> kvp in scriptParameters)
                                {
                                    // String.Replace throws ArgumentException for an empty old
                                    // value, so empty keys are skipped.
                                    if (String.IsNullOrEmpty(kvp.Key))
                                    {
                                        continue;
                                    }
                                    curScriptPart = curScriptPart.Replace(kvp.Key, kvp.Value);
                                }
                            }

                            cmd.CommandText = curScriptPart;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            else
            {
                throw new SqlHelperException("Exécution impossible : le script est vide");
            }
        }

        /// <summary>
        /// Binds the same SqlParameter objects to every batch. A batch that does not use some
        /// parameters still sends them all.
        /// </summary>
        internal void ExecuteScriptStream(string scriptStream, SqlParameter[] scriptParameters, int commandTimeout)
        {
            if (scriptStream.Length > 0)
            {
                // Split on the lines that start with GO, in any case, as the overload above does.
                // The same parameters are bound to every batch.
                Regex r = new Regex(@"^\s*go\b", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                String[] strScriptParts = r.Split(scriptStream);
                using (SqlCommand cmd = CreateSqlCommand(string.Empty))
                {
                    if (commandTimeout > 0)
                    {
                        cmd.CommandTimeout = commandTimeout;
                    }
                    if (scriptParameters != null)
                    {
                        // Added once, before the loop. A SqlParameter can belong to only one
                        // command's collection at a time.
                        cmd.Parameters.AddRange(scriptParameters);
                    }

                    foreach (String s in strScriptParts)
                    {
                        // Unlike the dictionary overload, whitespace-only parts are skipped here
                        // too. A trailing newline after the last GO therefore sends nothing.
                        if (String.IsNullOrWhiteSpace(s))
                        {
                            continue;
                        }
                        cmd.CommandText = s;
                        cmd.ExecuteNonQuery();
                    }
                    // Detaches the parameters, so the caller can add the same objects to another
                    // command.
                    cmd.Parameters.Clear();
                }
            }
            else
            {
                throw new SqlHelperException("Exécution impossible : le script est vide");
            }
        }

        internal void ExecuteScriptStream(StreamReader readerStream, Dictionary<string, string> scriptParameters)
        {
            String scriptStream = String.Empty;
            // A null reader leaves the script empty, and the string overload then throws
            // SqlHelperException.
            if (readerStream != null)
            {
                scriptStream = readerStream.ReadToEnd();
            }

            ExecuteScriptStream(scriptStream, scriptParameters, 0);
        }

        internal void ExecuteScriptStream(StreamReader readerStream, Dictionary<string, string> scriptParameters, Int32 commandTimeout)
        {
            String scriptStream = String.Empty;
            if (readerStream != null)
            {
                scriptStream = readerStream.ReadToEnd();
            }

            ExecuteScriptStream(scriptStream, scriptParameters, commandTimeout);
        }

        internal void ExecuteScriptStream(StreamReader readerStream, SqlParameter[] scriptParameters, Int32 commandTimeout = 0)
        {
            String scriptStream = String.Empty;
            if (readerStream != null)
            {
                scriptStream = readerStream.ReadToEnd();
            }

            ExecuteScriptStream(scriptStream, scriptParameters, commandTimeout);
        }
        
        internal void ExecuteScriptStream(string scriptStream)
        {
            // The cast picks the dictionary overload. A bare null would be ambiguous with the
            // SqlParameter[] overload.
            ExecuteScriptStream(scriptStream, (Dictionary<string, string>)null);
        }

        internal void ExecuteScriptFile(string scriptFile, Dictionary<string, string> scriptParameters, int commandTimeout)
        {
            // A missing file raises FileNotFoundException carrying its path before anything is
            // read or run.
            if (!File.Exists(scriptFile))
            {
                throw new FileNotFoundException("Fichier introuvable", scriptFile);
            }

            // File.OpenText reads the file as UTF-8. The reader is disposed after all batches have
            // run or one of them has failed.
            using (StreamReader sr = File.OpenText(scriptFile))
            {
                ExecuteScriptStream(sr, scriptParameters, commandTimeout);
            }
        }

        internal void ExecuteScriptFile(string scriptFile, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptFile(scriptFile, scriptParameters, 0);
        }

        internal void ExecuteScriptFile(string scriptFile)
        {
            // No parameters, and a timeout of 0, which keeps the command's default timeout.
            ExecuteScriptFile(scriptFile, null);
        }

        /// <summary>
        /// Traces des requêtes SQL
        /// </summary>
        /// <param name="spid"></param>
        /// <param name="oppenedConnection"></param>
        internal static int StartTrace(int spid, ConnectBase oppenedConnection)
        {
            // Calls [IW].[CaptureStart] on the instance's own connection, which is already open,
            // with the SPID as input and an output parameter for the trace id. A SqlException is
            // wrapped; because this runs inside the StateChange handler, it comes out of Open.
            SqlParameter[] sqlParameters = new SqlParameter[2];
            sqlParameters[0] = SqlParameterHelper.GetParameter("eSPID", (int?)spid);
            sqlParameters[1] = new SqlParameter("sTraceId", SqlDbType.Int);
            sqlParameters[1].Direction = ParameterDirection.Output;

            //Trace
            String strQuery = "[IW].[CaptureStart]";
            SqlConnection connection = oppenedConnection.CurrentConnection;

            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(strQuery, connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(sqlParameters);
                        cmd.ExecuteNonQuery();

                        // The returned id becomes _pendingTraceID. StopPendingTrace acts only on a
                        // positive id, and the handler treats 0 as "no trace running".
                        return (Int32)cmd.Parameters["sTraceId"].Value;
                    }
                }
                catch (SqlException se)
                {
                    throw new SqlHelperException(se.Message, se);
                }
            }
        }

        /// <summary>
        /// Traces Stop des requêtes SQL
        /// </summary>
        /// <param name="traceId"></param>
        /// <param name="closedConnection"></param>
        internal static SqlTrace StopTrace(int traceId, ConnectBase closedConnection)
        {
            // Reuses the instance's connection when it is still open; otherwise opens a new one
            // from ConnectionString. The new connection is opened inside the Suppress scope, so it
            // does not enlist in an ambient transaction.
            bool connectionStillOpenned = closedConnection.CurrentConnection.State == ConnectionState.Open;

            SqlParameter sqlParameter = SqlParameterHelper.GetParameter("eTraceId", (int?)traceId);

            String strQuery = "[IW].[CaptureStop]";

            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                // The using disposes whichever connection was chosen, including the instance's own
                // when it was still open.
                using (SqlConnection connection = connectionStillOpenned ? closedConnection.CurrentConnection : new SqlConnection(closedConnection.ConnectionString))
                {
                    if (!connectionStillOpenned)
                    {
                        connection.Open();
                    }
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(strQuery, connection))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add(sqlParameter);

                            using (SqlDataReader rdr = cmd.ExecuteReader())
                            {
                                SqlTrace traceInfos = new SqlTrace();

                                // Reads at most one row. With no row, a SqlTrace with default
                                // values is returned. The columns are read as decimal and
                                // narrowed, and the integer casts truncate toward zero.
                                if (rdr.Read())
                                {
                                    traceInfos.EstimatedCost = (Double)rdr.GetDecimal(rdr.GetOrdinal(@"EstimatedCost"));
                                    traceInfos.Duration = (Double)rdr.GetDecimal(rdr.GetOrdinal(@"Duration"));
                                    traceInfos.Reads = (Int32)rdr.GetDecimal(rdr.GetOrdinal(@"Reads"));
                                    traceInfos.Writes = (Int32)rdr.GetDecimal(rdr.GetOrdinal(@"Writes"));
                                    traceInfos.Cpu = (Double)rdr.GetDecimal(rdr.GetOrdinal(@"CPU"));
                                    traceInfos.RowCounts = (Int32)rdr.GetDecimal(rdr.GetOrdinal(@"RowCounts"));
                                    traceInfos.EstimatedCost = (Double)rdr.GetDecimal(rdr.GetOrdinal(@"EstimatedCost"));
                                }

                                return traceInfos;
                            }
                        }
                    }
                    catch (SqlException se)
                    {
                        throw new SqlHelperException(se.Message, se);
                    }
                    catch (ExecutionMonitorException eme)
                    {
                        // Exceptions from the execution monitor are wrapped the same way as
                        // SqlException, so callers handle only SqlHelperException.
                        throw new SqlHelperException(eme.Message, eme);
                    }
                }
            }
        }

        /// <summary>
        /// Obtient la version du SQL Server auquel la connection est ouverte
        /// </summary>
        public Version SqlServerVersion
        {
            get
            {
                // Looks the version up by server name only, through a shared cache. The server
                // name comes from a freshly built string, not from the live connection, so the
                // version is keyed by server.
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                return SqlServerVersionCache.Instance.GetSqlServerVersion(sqlBuilder.DataSource);
            }
        }

        internal void ClearSqlServerVersionMemoryCache()
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
            SqlServerVersionCache.Instance.Remove(sqlBuilder.DataSource);
        }

        /// <summary>
        /// A per-instance memo in front of the shared cache. Once set, it is not refreshed for this
        /// instance, even after the shared entry is removed.
        /// </summary>
        private bool? _isFullTextActivated;

        private const string _sqlVersionMemoryCacheKeyPrefix = "IW.DATA/SQLSERVERVERSIONCACHEKEY/";

        /// <summary>
        /// Indique si la recherche en texte intégral est activée sur la base de données de la connexion
        /// </summary>
        public bool IsFullTextActivated
        {
            get
            {
                // Looks first in the instance memo, then in MemoryCache under a key of server and
                // catalog, and finally asks the server through SqlHelper. The answer is stored at
                // both levels.
                if (!this._isFullTextActivated.HasValue)
                {
                    string cacheKey = ComputeIsFullTextActivatedMemoryCacheKey();

                    if (MemoryCache.Default[cacheKey] != null)
                    {
                        this._isFullTextActivated = (bool)MemoryCache.Default[cacheKey];
                    }
                    if (!this._isFullTextActivated.HasValue)
                    {
                        SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                        SqlHelper helper = new SqlHelper(sqlBuilder.DataSource);
                        this._isFullTextActivated = helper.IsFullTextActivated(sqlBuilder.InitialCatalog);

                        //ajout dans le cache mémoire pour un accès plus rapide dans les prochaines requêtes au serveur.
                        CacheItemPolicy policy = new CacheItemPolicy()
                        {
                            SlidingExpiration = TimeSpan.FromMinutes(30)
                        };
                        // With a 30-minute sliding expiration, each read of the entry extends its
                        // life. The entry is dropped after 30 minutes without access. It is shared
                        // by every instance that targets the same server and database.
                        MemoryCache.Default.Set(cacheKey, this._isFullTextActivated, policy);
                    }
                }
                return this._isFullTextActivated.Value;
            }
        }

        private const string _isFullTextActivatedCacheKeyPrefix = "IW.DATA/ISFULLTEXTACTIVATEDCACHEKEY/";

        string ComputeIsFullTextActivatedMemoryCacheKey()
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
            // For example, server "SRV" and catalog "Sales" give the prefix followed by
            // "SRV;Sales". The catalog comes from the connection string, so a ChangeDatabase call
            // does not change the key.
            return _isFullTextActivatedCacheKeyPrefix + sqlBuilder.DataSource + ";" + sqlBuilder.InitialCatalog;
        }

        internal void ClearIsFullTextActivatedCache()
        {
            // Removes only the shared entry. An instance that has already memoized the value keeps
            // it.
            System.Runtime.Caching.MemoryCache.Default.Remove(this.ComputeIsFullTextActivatedMemoryCacheKey());
        }

        private bool? _isFileStreamActivated;

        private const string _isFileStreamActivatedCacheKeyPrefix = "IW.DATA/ISFILESTREAMACTIVATEDCACHEKEY/";

        /// <summary>
        /// Indique si le FILESTREAM est activé sur la base de données de la connexion
        /// </summary>
        public bool IsFileStreamActivated
        {
            get
            {
                // Same three-level lookup as IsFullTextActivated, under its own key prefix, so the
                // two flags never collide in MemoryCache.
                if (!this._isFileStreamActivated.HasValue)
                {
                    string cacheKey = ComputeIsFileStreamActivatedMemoryCacheKey();

                    if (MemoryCache.Default[cacheKey] != null)
                    {
                        this._isFileStreamActivated = (bool)MemoryCache.Default[cacheKey];
                    }

                    if (!this._isFileStreamActivated.HasValue)
                    {
                        SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                        SqlHelper helper = new SqlHelper(sqlBuilder.DataSource);
                        this._isFileStreamActivated = helper.IsFileStreamActivated(sqlBuilder.InitialCatalog);

                        //ajout dans le cache mémoire pour un accès plus rapide dans les prochaines requêtes au serveur.
                        CacheItemPolicy policy = new CacheItemPolicy()
                        {
                            SlidingExpiration = TimeSpan.FromMinutes(30)
                        };
                        MemoryCache.Default.Set(cacheKey, this._isFileStreamActivated, policy);
                    }
                }
                return this._isFileStreamActivated.Value;
            }
        }

        string ComputeIsFileStreamActivatedMemoryCacheKey()
        {
            System.Data.SqlClient.SqlConnectionStringBuilder sqlBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(this.ConnectionString);
            // Built in the same way as the full-text key: the prefix, then the server, a semicolon
            // and the catalog of the rebuilt connection string.
            return _isFileStreamActivatedCacheKeyPrefix + sqlBuilder.DataSource + ";" + sqlBuilder.InitialCatalog;
        }

        internal void ClearIsFileStreamActivatedCache()
        {
            System.Runtime.Caching.MemoryCache.Default.Remove(this.ComputeIsFileStreamActivatedMemoryCacheKey());
        }

        private int? _databaseCompatibilityLevel;

        private const string _databaseCompatibilityLevelMemoryCacheKeyPrefix = "IW.DATA/DATABASECOMPATIBILITYLEVELCACHEKEY/";

        /// <summary>
        /// Obtient le niveau de compatibilité de la base de données de la connexion
        /// </summary>
        public int DatabaseCompatibilityLevel
        {
            get
            {
                // Same three-level lookup as the two flags above, stored as an int under its own
                // key prefix.
                if (!this._databaseCompatibilityLevel.HasValue)
                {
                    string cacheKey = this.ComputeDatabaseCompatibilityLevelCacheKey();

                    if (MemoryCache.Default[cacheKey] != null)
                    {
                        this._databaseCompatibilityLevel = (int)MemoryCache.Default[cacheKey];
                    }
                    if (!this._databaseCompatibilityLevel.HasValue)
                    {
                        SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                        SqlHelper helper = new SqlHelper(sqlBuilder.DataSource);
                        this._databaseCompatibilityLevel = helper.DatabaseCompatibilityLevel(sqlBuilder.InitialCatalog);

                        //ajout dans le cache mémoire pour un accès plus rapide dans les prochaines requêtes au serveur.
                        CacheItemPolicy policy = new CacheItemPolicy()
                        {
                            SlidingExpiration = TimeSpan.FromMinutes(30)
                        };
                        MemoryCache.Default.Set(cacheKey, this._databaseCompatibilityLevel, policy);
                    }
                }
                return this._databaseCompatibilityLevel.Value;
            }
        }

        string ComputeDatabaseCompatibilityLevelCacheKey()
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
            return _databaseCompatibilityLevelMemoryCacheKeyPrefix + sqlBuilder.DataSource + ";" + sqlBuilder.InitialCatalog;
        }

        internal void ClearDatabaseCompatibilityLevelMemoryCache()
        {
            // Clears the shared entry only; the per-instance memo is kept.
            MemoryCache.Default.Remove(this.ComputeDatabaseCompatibilityLevelCacheKey());
        }

        #endregion Construction - Destruction

        #region IDisposable Members

        /// <summary>
        /// Cette procédure est appelée par la méthode publique Dispose.
        /// Elle ferme la connexion et termine la trace en cours.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
		{
			// Vérifiez si la mémoire est libérée
			if (disposing)
			{
				// Appeler la méthode Close de la DataBase si elle est ouverte
				// la méthode close doit marcher même si la DB n'est pas vraiment ouverte
                Close();

                // Close already stops a pending trace when it actually closes an open connection.
                // This call covers the case where Close was skipped or the connection was not
                // open, and it returns at once when no trace is pending.
                this.StopPendingTrace();
            }
		}

        /// <summary>
        /// Pour terminer la trace en cas de fin de vie anormale de la connexion.
        /// </summary>
        internal void StopPendingTrace()
        {
            // A quick check without the lock, then a second check under the lock. StopTrace may
            // dispose this instance's own connection, which raises StateChange with Closed on the
            // same thread. The lock is reentrant, so _isClosingPendingTrace is what makes that
            // nested call return.
            if (this._pendingTraceID > 0)
            {
                lock (this._pendingTraceLock)
                {
                    if (this._pendingTraceID > 0 && !this._isClosingPendingTrace)
                    {
                        this._isClosingPendingTrace = true;
                    }
                    else
                    {
                        return;
                    }

                    try
                    {
                        // Captured before StopTrace, because StopTrace may close the connection
                        // itself.
                        bool connectionIsStillClosedAfterTrace = this._connection.State == System.Data.ConnectionState.Closed || this._connection.State == System.Data.ConnectionState.Broken;
                        SqlTrace traceInfos = ConnectBase.StopTrace(this._pendingTraceID, this);
                        traceInfos.IsConnectionClosed = connectionIsStillClosedAfterTrace;
                        ConnectBase.GiveTraceInfosToTracers(traceInfos);
                        // Reset only after a successful stop. If StopTrace throws, the id is kept
                        // and the finally clears the flag, so a later close or Dispose tries
                        // again.
                        this._pendingTraceID = 0;
                    }
                    finally
                    {
                        this._isClosingPendingTrace = false;
                    }
                }
            }
        }


        /// <summary>
        ///  Libérez les ressources non managés et se débarasser des ressources managées
        /// </summary>
        public void Dispose()
        {
            // Disposing closes the connection, as Close allows, and then stops any pending trace,
            // so a using block around an instance ends both.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members

        #region Tools

        /// <summary>
        /// Clear le pool de connection courant
        /// </summary>
        internal void ClearPool()
        {
            // Empties the pool for this connection's exact string. Pooled connections with that
            // string that are in use are discarded when they are closed instead of going back to
            // the pool.
            SqlConnection.ClearPool(_connection);
        }
        #endregion Tools
    }
}
