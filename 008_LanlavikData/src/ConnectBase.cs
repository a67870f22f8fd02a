/*
 * Wraps one SqlConnection whose connection string is rebuilt on demand. The base string comes from
 * a per-thread override, an explicit string, or a rule chosen in the order instance, thread,
 * process-wide, and is then completed with data source, catalog, credentials, timeout and
 * workstation id. Every constructor ends in AfterIntialize, which creates the trace manager before
 * the connection, because the connection's StateChange handler forwards to it. Open retries once
 * after clearing the rule's cached string. Three server settings are memoized per instance and in
 * MemoryCache.Default for 30 minutes. Script helpers split text on GO lines and run each batch
 * through one shared command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Runtime.Caching;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Lanlavik;
using Lanlavik.Data.Internal.ServiceModel;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;

namespace Lanlavik.Data
{
    public class ConnectBase : IDisposable
    {
        #region Variables internes
        /// <summary>
        /// Clé pour la BD, en simili rush contextuel
        /// </summary>
        [ThreadStatic]
        private static string _dbConnectionString = string.Empty;


        /// <summary>
        /// Process-wide rule, last in the LocalConnectionStringRule precedence. It can be replaced
        /// through ChangeConnectionStringRule only while _isConnectionStringRuleInitialized is
        /// false.
        /// </summary>
        private static ConnectionStringRuleBase _connectionStringRule = new ConnectionStringRuleBase();
        /// <summary>
        /// Lock flag. It is set by InitializeConnectionStringRule and cleared only by its
        /// forceInitialize overload.
        /// </summary>
        private static bool _isConnectionStringRuleInitialized = false;
        /// <summary>
        /// Clé du cache en mémoire de la version SQLSERVER
        /// </summary>
        private const string _sqlVersionMemoryCacheKeyPrefix = "ZALNETRO.DATA/SQLSERVERVERSIONCACHEKEY/";
        /// <summary>
        /// Clé du cache en mémoire du paramétrage SQLSERVER sur IsFullTextActivated.
        /// </summary>
        private const string _isFullTextActivatedCacheKeyPrefix = "ZALNETRO.DATA/ISFULLTEXTACTIVATEDCACHEKEY/";

        /// <summary>
        /// Clé du cache en mémoire du paramétrage SQLSERVER sur DatabaseCompatibilityLevel.
        /// </summary>
        private const string _databaseCompatibilityLevelMemoryCacheKeyPrefix = "ZALNETRO.DATA/DATABASECOMPATIBILITYLEVELCACHEKEY/";

        /// <summary>
        /// Clé du cache en mémoire du paramétrage SQLSERVER sur IsFilestreamActivated.
        /// </summary>
        private const string _isFileStreamActivatedCacheKeyPrefix = "ZALNETRO.DATA/ISFILESTREAMACTIVATEDCACHEKEY/";

        /// <summary>
        /// Drives the administration branch in BuildConnectionStringInternal and is passed to the
        /// rule when a base string is requested.
        /// </summary>
        private ConnectionType _connectionType;
        /// <summary>
        /// Per-instance memo for IsFullTextActivated; null means not looked up yet. Once set, it is
        /// never refreshed for this instance, even after the shared cache entry expires or is
        /// cleared.
        /// </summary>
        private bool? _isFullTextActivated;
        /// <summary>
        /// Per-instance memo for IsFileStreamActivated, with the same null-means-unknown rule.
        /// </summary>
        private bool? _isFileStreamActivated;
        /// <summary>
        /// Per-instance memo for DatabaseCompatibilityLevel, with the same null-means-unknown rule.
        /// </summary>
        private int? _databaseCompatibilityLevel;
        /// <summary>
        /// Connexion SQL en cours, fournie par le constructeur.
        /// </summary>
        protected SqlConnection _connection;

        /// <summary>
        /// These stay empty unless a constructor receives a non-empty value, so empty arguments
        /// never overwrite them. They are re-applied on every ConnectionString build.
        /// </summary>
        private string _initBaseConnexion = string.Empty;
        private string _initLoginName = string.Empty;
        private string _initPassWord = string.Empty;
        private string _initDataSource = string.Empty;
        private string _initConnectionString = string.Empty;
        /// <summary>
        /// Zero means no timeout was requested; only WithTimeOut sets a positive value.
        /// </summary>
        private int _initTimeOut = 0;

        private readonly bool _currentTransaction = false; // transaction externe au contexte (i.e. développeur) [= boolean sur non premier objet transactionnel, mis à true pour hypothétique connexions futures]
        private readonly bool _internalTransaction = false; // boolean sur premier objet transactionnel

        /// <summary>
        /// Instance-level rule, first in the LocalConnectionStringRule precedence. It is null
        /// unless assigned.
        /// </summary>
        private ConnectionStringRuleBase _localConnectionStringRule;

        #endregion

        #region Propriétés statiques socles

        /// <summary>
        /// Chaine de connexion
        /// </summary>
        internal static string DBConnectionString
        {
            get { return _dbConnectionString; }
            set { _dbConnectionString = value; }
        }

        /// <summary>
        /// Reads "BDName" through the delegate registered for the current operation context. When
        /// no delegate is registered it yields empty, which leaves _initBaseConnexion empty and
        /// makes GetInitialConnectionString ask the rule for a dispatched string.
        /// </summary>
        private static string BaseNameContext
        {
            get
            {
                var currentContext = OperationContextFunc.GetValueCurrentContext;
                return currentContext != null ? currentContext("BDName") : string.Empty;
            }
        }

        /// <summary>
        /// L'instance de ConnectionStringRuleBase présente dans ConnectBase. Elle ne peut être modifiée dès lors que l'hebergeur de services est initialisé
        /// </summary>
        public static ConnectionStringRuleBase ConnectionStringRule
        {
            get { return _connectionStringRule; }

            internal set { _connectionStringRule = value; }
        }

        /// <summary>
        /// A null rule is rejected by Requires.NotNull. After initialization through
        /// InitializeConnectionStringRule, the call throws InvalidOperationException instead of
        /// swapping the rule.
        /// </summary>
        public static void ChangeConnectionStringRule(ConnectionStringRuleBase connectionStringRule)
        {
            Requires.NotNull(connectionStringRule, nameof(connectionStringRule));

            if (_isConnectionStringRuleInitialized)
            {
                throw new InvalidOperationException("L'instance de ConnectionStringRule présent dans ConnectBase ne peut pas être modifiée une fois initialisée par l'hébergeur de services.");
            }

            _connectionStringRule = connectionStringRule;
        }

        /// <summary>
        /// Per-thread rule, middle in the LocalConnectionStringRule precedence. It is consulted
        /// only when the instance has no rule of its own.
        /// </summary>
        internal static ConnectionStringRuleBase ThreadConnectionStringRule
        {
            get { return _threadConnectionStringRule; }
            set { _threadConnectionStringRule = value; }
        }

        [ThreadStatic]
        private static ConnectionStringRuleBase _threadConnectionStringRule;

        /// <summary>
        /// Retourne vrai si ConnectionStringRule est initialisé
        /// </summary>
        internal static bool IsConnectionStringRuleInitialized
        {
            get { return _isConnectionStringRuleInitialized; }
        }

        /// <summary>
        /// Initialiser ConnectionStringRule statiquement pour toutes les instances.
        /// </summary>
        /// <param name="connectionStringRule">ConnectionStringRule de l'hebergeur de services.</param>
        /// <remarks>Fonction accessible seulement par la couche Core.</remarks>
        internal static void InitializeConnectionStringRule(ConnectionStringRuleBase connectionStringRule)
        {
            // Without force, a second initialization reaches ChangeConnectionStringRule while the
            // flag is already true, so it throws.
            InitializeConnectionStringRule(connectionStringRule, false);
        }

        /// <summary>
        /// Initialiser ConnectionStringRule statiquement pour toutes les instances.
        /// </summary>
        /// <param name="connectionStringRule">ConnectionStringRule de l'hebergeur de services.</param>
        /// <param name="forceInitialize">Permet de forcer la réinitialisation du ConnectionStringRule (peut causer des problèmes de threading)</param>
        /// <remarks>Fonction accessible seulement par la couche Core, et à utiliser avec parcimonie (seulement pour les tests)</remarks>
        internal static void InitializeConnectionStringRule(ConnectionStringRuleBase connectionStringRule, bool forceInitialize)
        {
            // Clearing the flag first lets ChangeConnectionStringRule accept the new rule; the
            // flag is set back to true right after.
            if (forceInitialize)
            {
                _isConnectionStringRuleInitialized = false;
            }

            ChangeConnectionStringRule(connectionStringRule);

            _isConnectionStringRuleInitialized = true;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The connection is created but not opened.
        /// </summary>
        public static ConnectBase Create()
        {
            return new ConnectBase();
        }

        /// <summary>
        /// The explicit string goes through the two-argument internal constructor, whose second
        /// argument is ignored.
        /// </summary>
        public static ConnectBase Create(string connectionString)
        {
            return new ConnectBase(connectionString, null);
        }

        /// <summary>
        /// Returns an already opened instance; the caller owns it and must dispose it to close the
        /// connection.
        /// </summary>
        public static ConnectBase OpenNew()
        {
            var connect = new ConnectBase();
            connect.Open();

            return connect;
        }

        /// <summary>
        /// Ouverture d'une connexion SQL basique. C'est le wilcard pour la récupération de la BDName via le contexte/webconfig
        /// </summary>
        public ConnectBase()
            : this(string.Empty, BaseNameContext, string.Empty, string.Empty, ConnectionType.Default)
        {
        }

        /// <summary>
        /// The database name is taken from the operation context, as in the parameterless
        /// constructor.
        /// </summary>
        public ConnectBase(ConnectionType connectionType)
            : this(string.Empty, BaseNameContext, string.Empty, string.Empty, connectionType)
        {
        }

        public ConnectBase(string baseName, ConnectionType connectionType)
            : this(string.Empty, baseName, string.Empty, string.Empty, connectionType)
        {
        }

        /// <summary>
        /// Ouverture d'une connexion SQL basique avec la base de données spécifiée en paramètre
        /// </summary>
        /// <param name="baseName">Nom de la base qui receptionnera les opérations SQL</param>
        public ConnectBase(string baseName)
            : this(string.Empty, baseName, string.Empty, string.Empty, ConnectionType.Default)
        {
        }

        /// <summary>
        /// Only non-empty arguments are kept, so an empty dataSource lets the base string decide
        /// the server.
        /// </summary>
        public ConnectBase(string dataSource, string baseName, ConnectionType connectionType)
            : this(dataSource, baseName, string.Empty, string.Empty, connectionType)
        {
        }

        internal ConnectBase(string baseName, string loginName, string passWord, ConnectionType connectionType)
            : this(string.Empty, baseName, loginName, passWord, connectionType)
        {
        }

        /// <summary>
        /// Every parameter-based constructor funnels into this one, which only stores non-empty
        /// values and then creates the connection.
        /// </summary>
        internal ConnectBase(string dataSource, string baseName, string loginName, string passWord, ConnectionType connectionType)
        {
            InitializeFormConnectionStringParameters(dataSource, baseName, loginName, passWord, connectionType);
        }

        /// <summary>
        /// The ignored object argument only separates this overload from ConnectBase(string
        /// baseName), so a string here is read as a full connection string, not a database name.
        /// </summary>
        internal ConnectBase(string connectionString, object dummy)
            : this(ConnectionType.Default, connectionString)
        {
        }

        internal ConnectBase(ConnectionType connectionType, string connectionString)
        {
            InitializeFromConnectionString(connectionType, connectionString);
        }

        /// <summary>
        /// An empty or null string is rejected. The stored string is used only when the thread has
        /// no DBConnectionString set.
        /// </summary>
        private void InitializeFromConnectionString(ConnectionType connectionType, string connectionString)
        {
            Requires.NotNullOrEmpty(connectionString, nameof(connectionString));

            _connectionType = connectionType;
            _initConnectionString = connectionString;

            AfterIntialize();
        }

        /// <summary>
        /// Each value is stored only when non-empty, keeping the empty "not specified" default
        /// otherwise.
        /// </summary>
        private void InitializeFormConnectionStringParameters(string dataSource, string baseName, string loginName, string passWord, ConnectionType connectionType)
        {
            _connectionType = connectionType;

            if (!String.IsNullOrEmpty(dataSource))
            {
                _initDataSource = dataSource;
            }

            if (!String.IsNullOrEmpty(baseName))
            {
                _initBaseConnexion = baseName;
            }

            if (!String.IsNullOrEmpty(loginName))
            {
                _initLoginName = loginName;
            }

            if (!String.IsNullOrEmpty(passWord))
            {
                _initPassWord = passWord;
            }

            AfterIntialize();
        }

        /// <summary>
        /// Permet d'initialier un timeout pour la connection.
        /// </summary>
        /// <param name="timeout"></param>
        internal ConnectBase WithTimeOut(int timeout)
        {
            // Values of zero or less are ignored. A positive value rebuilds the string with the
            // timeout and puts a new, unopened SqlConnection in CurrentConnection, so calling it
            // after Open leaves the instance holding a closed connection.
            if (timeout > 0)
            {
                _initTimeOut = timeout;
                CurrentConnection = CreateNewConnection();
            }

            return this;
        }

        /// <summary>
        /// The order matters: CreateNewConnection subscribes a handler that dereferences
        /// TraceManager, so the manager must exist before any connection state change.
        /// </summary>
        private void AfterIntialize()
        {
            // EI-7384 : TraceManager doit être initialisé en premier (CreateNewConnection en a besoin)
            TraceManager = new SqlTraceManager(this);
            // ConnectionString is evaluated here, so the base string reflects the thread override
            // and rules in effect at construction.
            CurrentConnection = CreateNewConnection();
        }
        /// <summary>
        /// Each connection forwards every state change (open, close) to the trace manager, which
        /// reacts to the new state.
        /// </summary>
        protected SqlConnection CreateNewConnection()
        {
            // Builds the full string at this moment; later rule changes reach the connection only
            // through Open's retry path or WithTimeOut.
            var cnx = new SqlConnection(ConnectionString);
            cnx.StateChange += (sender, e) => TraceManager.HandleSqlTracesOnConnectionStateChanged(e.CurrentState);

            return cnx;
        }

        internal SqlTraceManager TraceManager { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the traces must be launched on SQL server
        /// This has no incidence on the trace governance if is authorized to trace or not
        /// SQL server can also initiate sql traces.
        /// </summary>
        [Browsable(false)]
        public bool IsSqlTracingAuthorizedForThisInstance
        {
            get
            {
                // Pure pass-through to the trace manager; the instance keeps no flag of its own.
                return this.TraceManager.IsSqlTracingAuthorizedForThisInstance;
            }

            set
            {
                this.TraceManager.IsSqlTracingAuthorizedForThisInstance = value;
            }
        }
        #endregion

        #region Propriétés de la connexion

        /// <summary>
        /// Retourne la version SQLSERVER de l'instance de connexion
        /// </summary>
        public Version SqlServerVersion
        {
            get
            {
                // The data source is read from the freshly built string. The version is looked up
                // in a cache shared by all instances pointing at the same server.
                var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                return SqlClient.SqlServerVersionCache.Instance.GetSqlServerVersion(connectionBuilder.DataSource);
            }
        }

        internal void ClearSqlServerVersionMemoryCache()
        {
            // Nettoyage cache en mémoire SqlServerVersion
            var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
            // Removes only the entry for this instance's data source; other servers' entries stay.
            SqlClient.SqlServerVersionCache.Instance.Remove(connectionBuilder.DataSource);
        }

        /// <summary>
        /// Retourne vrai si fulltext est activé
        /// </summary>
        public bool IsFullTextActivated
        {
            get
            {
                // Three-level lookup: instance memo, then the shared MemoryCache entry, then a
                // query against the server. The result is written back to both levels.
                if (_isFullTextActivated == null)
                {
                    // The key combines data source and catalog, so two instances on the same
                    // server and database within 30 minutes share one query.
                    var requestAccess = ComputeIsFullTextActivatedMemoryCacheKey();

                    // Utilisation du cache en mémoire IsFullTextActivated
                    if (MemoryCache.Default[requestAccess] != null)
                    {
                        // The value stored by Set is a boxed bool, because boxing a bool? that has
                        // a value yields a plain bool, so this unboxing cast succeeds.
                        _isFullTextActivated = (bool)MemoryCache.Default[requestAccess];
                    }

                    if (_isFullTextActivated == null)
                    {
                        var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                        // The helper is built from the data source alone; the catalog is passed to
                        // the query itself.
                        var sqlHelper = new SqlClient.SqlHelper(connectionBuilder.DataSource);
                        _isFullTextActivated = sqlHelper.IsFullTextActivated(connectionBuilder.InitialCatalog);

                        // Ajout du résultat dans le cache en mémoire
                        var cacheItemPolicyRequestAccess = new CacheItemPolicy();
                        // Absolute expiry, 30 minutes from now. After that the next instance
                        // without a memo queries the server again.
                        cacheItemPolicyRequestAccess.AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(30));
                        MemoryCache.Default.Set(requestAccess, _isFullTextActivated, cacheItemPolicyRequestAccess);
                    }
                }

                // Not null at this point: either the cache or the query assigned it.
                return _isFullTextActivated.Value;
            }
        }

        private string ComputeIsFullTextActivatedMemoryCacheKey()
        {
            var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);

            // For example, data source SRV01 and catalog Sales give the prefix followed by
            // "SRV01;Sales".
            return _isFullTextActivatedCacheKeyPrefix + connectionBuilder.DataSource + ";" + connectionBuilder.InitialCatalog;
        }

        /// <summary>
        /// Clears only the shared entry; an instance that already memoized the value keeps
        /// returning it.
        /// </summary>
        internal void ClearIsFullTextActivatedCache()
        {
            MemoryCache.Default.Remove(this.ComputeIsFullTextActivatedMemoryCacheKey());
        }

        /// <summary>
        /// Retourne vrai si le filestream est activé
        /// </summary>
        public bool IsFileStreamActivated
        {
            get
            {
                // Same three-level lookup as IsFullTextActivated: instance memo, shared cache,
                // then a server query for this catalog.
                if (_isFileStreamActivated == null)
                {
                    var requestAccess = ComputeIsFileStreamActivatedMemoryCacheKey();

                    // Utilisation du cache en mémoire IsFilestreamActivated
                    if (MemoryCache.Default[requestAccess] != null)
                    {
                        _isFileStreamActivated = (bool)MemoryCache.Default[requestAccess];
                    }

                    if (_isFileStreamActivated == null)
                    {
                        var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                        var sqlHelper = new SqlClient.SqlHelper(connectionBuilder.DataSource);
                        _isFileStreamActivated = sqlHelper.IsFileStreamActivated(connectionBuilder.InitialCatalog);

                        // Ajout du résultat dans le cache en mémoire
                        var cacheItemPolicyRequestAccess = new CacheItemPolicy();
                        // A 30-minute absolute expiry, as for the full-text setting.
                        cacheItemPolicyRequestAccess.AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(30));
                        MemoryCache.Default.Set(requestAccess, _isFileStreamActivated, cacheItemPolicyRequestAccess);
                    }
                }

                return _isFileStreamActivated.Value;
            }
        }

        private string ComputeIsFileStreamActivatedMemoryCacheKey()
        {
            var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);

            // The key is built from the same data source and catalog pair, under its own prefix,
            // so the three settings never collide.
            return _isFileStreamActivatedCacheKeyPrefix + connectionBuilder.DataSource + ";" + connectionBuilder.InitialCatalog;
        }

        internal void ClearIsFileStreamActivatedCache()
        {
            // Leaves _isFileStreamActivated untouched on this and every other instance.
            MemoryCache.Default.Remove(this.ComputeIsFileStreamActivatedMemoryCacheKey());
        }

        /// <summary>
        /// Retourne la version SQL compatible avec les propriétés de la base
        /// </summary>
        public int DatabaseCompatibilityLevel
        {
            get
            {
                // Same lookup order as the two flags, with the value unboxed as int from the
                // cache.
                if (_databaseCompatibilityLevel == null)
                {
                    var requestAccess = ComputeDatabaseCompatibilityLevelCacheKey();

                    // Utilisation du cache en mémoire DatabaseCompatibilityLevel
                    if (MemoryCache.Default[requestAccess] != null)
                    {
                        // The stored int? with a value boxes as int, so this cast matches what Set
                        // stored.
                        _databaseCompatibilityLevel = (int)MemoryCache.Default[requestAccess];
                    }

                    if (_databaseCompatibilityLevel == null)
                    {
                        var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);
                        var sqlHelper = new SqlClient.SqlHelper(connectionBuilder.DataSource);
                        _databaseCompatibilityLevel = sqlHelper.DatabaseCompatibilityLevel(connectionBuilder.InitialCatalog);

                        // Ajout du résultat dans le cache en mémoire
                        var cacheItemPolicyRequestAccess = new CacheItemPolicy();
                        // A 30-minute absolute expiry, like the other server settings.
                        cacheItemPolicyRequestAccess.AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddMinutes(30));
                        MemoryCache.Default.Set(requestAccess, _databaseCompatibilityLevel, cacheItemPolicyRequestAccess);
                    }
                }

                return _databaseCompatibilityLevel.Value;
            }
        }

        private string ComputeDatabaseCompatibilityLevelCacheKey()
        {
            var connectionBuilder = new SqlConnectionStringBuilder(this.ConnectionString);

            return _databaseCompatibilityLevelMemoryCacheKeyPrefix + connectionBuilder.DataSource + ";" + connectionBuilder.InitialCatalog;
        }

        internal void ClearDatabaseCompatibilityLevelMemoryCache()
        {
            // Removes only the shared entry; the instance memo survives.
            MemoryCache.Default.Remove(this.ComputeDatabaseCompatibilityLevelCacheKey());
        }

        /// <summary>
        /// Retourne le nom de la BD courante
        /// </summary>
        public string CurrentDatabase
        {
            // Returns null when no connection exists. Otherwise it returns the connection's
            // current database, which follows ChangeDatabase.
            get { return CurrentConnection?.Database; }
        }

        /// <summary>
        /// Permet de changer de base de données au cours d'une session précédement ouverte
        /// </summary>
        /// <param name="database"></param>
        public void ChangeDatabase(string database)
        {
            // Only a non-closed connection can switch database. Before Open the call just writes
            // an Info trace and changes nothing, so use a constructor with baseName instead.
            if (CurrentConnection != null && CurrentConnection.State != ConnectionState.Closed)
            {
                CurrentConnection.ChangeDatabase(database);
            }
            else
            {
                Lanlavik.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Change Database for '{0}' not realize before opening connection", database), TraceLevel.Info);
            }
        }
 
        /// <summary>
        /// Représente la connexion encours
        /// </summary>
        public SqlConnection CurrentConnection
        {
            // Replaced by AfterIntialize and WithTimeOut; the old connection object is not closed
            // by the setter.
            get { return _connection; }
            protected set { _connection = value; }
        }
        #endregion

        #region Méthodes
        /// <summary>
        /// Recomputed on every read, so each access consults the thread override and the rules
        /// again rather than a stored string.
        /// </summary>
        internal string ConnectionString => this.BuildConnectionStringInternal();

        string BuildConnectionStringInternal()
        {
            string initialConnectionString = GetInitialConnectionString();

            // Side effect: for administration types with no login, the install login is written
            // into _initLoginName and persists for later builds.
            if (_connectionType.IsAdministration() && String.IsNullOrEmpty(_initLoginName))
                _initLoginName = SqlHelper.LoginInstall;

            // The initial string is overridden by whichever init fields are non-empty, then
            // stamped with workstation id, read-only suffix and password.
            SqlConnectionStringBuilder connectionStringBuilder = CompleteConnectionString(initialConnectionString, _initDataSource, _initBaseConnexion, _initLoginName, _initPassWord, _initTimeOut);

            // Administration connections get any missing server, catalog and SQL credentials
            // filled from the default rule and install login.
            if (_connectionType.IsAdministration())
                CompleteConnectionStringWithAdminIPConnexionType(ref connectionStringBuilder);

            return connectionStringBuilder.ConnectionString;
        }

        private string GetInitialConnectionString()
        {
            // Order of precedence: per-thread DBConnectionString, then the explicit constructor
            // string, then the rule.
            if (!String.IsNullOrEmpty(DBConnectionString))
            {
                return DBConnectionString;
            }
            if (!String.IsNullOrEmpty(_initConnectionString))
            {
                return _initConnectionString;
            }

            // Dispatch is requested when the server or the database is not known locally. For
            // example, a database name without a data source gives dispatch = true.
            bool dispatch = String.IsNullOrEmpty(_initDataSource) || String.IsNullOrEmpty(_initBaseConnexion);

            //récupération de la chaine de connexion
            return LocalConnectionStringRule.GetConnectionString(_connectionType, dispatch);
        }

        /// <summary>
        /// The builder passed by ref is modified in place. DataSource and InitialCatalog come from
        /// a dispatched default-type string only when missing.
        /// </summary>
        private string CompleteConnectionStringWithAdminIPConnexionType(ref SqlConnectionStringBuilder connectionStringBuilder)
        {
            if (String.IsNullOrEmpty(connectionStringBuilder.DataSource))
            {
                string cnxStrRef = LocalConnectionStringRule.GetConnectionString(ConnectionType.Default, true);

                var cnxTypeDef = new SqlConnectionStringBuilder(cnxStrRef);
                connectionStringBuilder.DataSource = cnxTypeDef.DataSource;
            }
            if (String.IsNullOrEmpty(connectionStringBuilder.InitialCatalog))
            {
                string cnxStrRef = LocalConnectionStringRule.GetConnectionString(ConnectionType.Default, true);

                var cnxTypeDef = new SqlConnectionStringBuilder(cnxStrRef);
                connectionStringBuilder.InitialCatalog = cnxTypeDef.InitialCatalog;
            }

            // Credentials are filled only for SQL authentication; with integrated security, UserID
            // and Password are left as they are.
            if (!connectionStringBuilder.IntegratedSecurity)
            {
                if (String.IsNullOrEmpty(connectionStringBuilder.UserID))
                {
                    connectionStringBuilder.UserID = SqlHelper.LoginInstall;
                }

                if (String.IsNullOrEmpty(connectionStringBuilder.Password))
                {
                    connectionStringBuilder.Password = SqlHelper.PassWordInstall;
                }
            }
            return connectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Static, so it can complete strings outside an instance. Optional arguments default to
        /// "not specified".
        /// </summary>
        internal static SqlConnectionStringBuilder CompleteConnectionString(string baseConnectionString, string dataSource, string database, string login = "", string password = "", int timeout = 0)
        {
            SqlConnectionStringBuilder connectionStringBuilder = SqlHelper.OverloadConnectionStringParameters(baseConnectionString, dataSource, database, login, password, timeout);
            // The workstation id is forced from the rule type for every built string, replacing
            // any value in the base string.
            connectionStringBuilder.WorkstationID = ConnectionStringRuleBase.WorkStationId;

            // Corrige la connexion en lecture seule.
            // Si une connexion en mode lecture seule a déjà été créée
            // dans SQL-SERVER, la connexion ReadWrite va pouvoir aboutir.
            if (ConnectionAccessHelper.CurrentAccess == ConnectionAccess.ReadOnly)
                connectionStringBuilder.ApplicationName = connectionStringBuilder.ApplicationName += "_ReadOnly";
            // With SQL authentication, a login without a password gets one from GetPassword, which
            // is empty for any login other than the install login.
            if (!connectionStringBuilder.IntegratedSecurity)
            {
                if (String.IsNullOrEmpty(connectionStringBuilder.Password) && !String.IsNullOrEmpty(connectionStringBuilder.UserID))
                {
                    connectionStringBuilder.Password = GetPassword(connectionStringBuilder.UserID);
                }
            }
            return connectionStringBuilder;
        }

        internal ConnectionStringRuleBase LocalConnectionStringRule
        {
            // Instance rule first, then thread rule, then the process-wide rule, which is never
            // null after successful initialization.
            get { return _localConnectionStringRule ?? ThreadConnectionStringRule ?? ConnectionStringRule; }
            set { _localConnectionStringRule = value; }
        }

        /// <summary>
        /// Writes a stack-trace line at Debug level. A SqlException is wrapped in
        /// SqlHelperException with a localized message; any other exception propagates unchanged.
        /// </summary>
        private void InternalOpen()
        {
            try
            {
                if (Trace.CurrentTraceLevel == TraceLevel.Debug)
                {
                    Trace.WriteLine(Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + " - ConnectBase.InternalOpen - StackTrace : " + new System.Diagnostics.StackTrace(), TraceLevel.Debug);
                }

                CurrentConnection.Open();
            }
            catch (SqlException e)
            {
                throw new SqlHelperException(FrameworkResources.Instance.GetString("Errors.OpenConnectionError"), e);
            }
        }

        /// <summary>
        /// Ouvre la connexion SQL en cours.
        /// </summary>
        public void Open()
        {
            // On failure the error is traced, the rule's cached string is cleared, and the string
            // is rebuilt and reassigned before a single retry. A second failure propagates to the
            // caller.
            if (!_currentTransaction)
            {
                try
                {
                    InternalOpen();
                }
                catch (Exception e)
                {
                    var msg = e.Message;

                    // The inner message is appended because InternalOpen wraps SqlException, so
                    // the server's text sits in the InnerException.
                    if (e.InnerException != null)
                        msg = msg + " - " + e.InnerException.Message;

                    Trace.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "ConnectBase.Open - {0} - DataSource : {1} - DataBase : {2}",
                            msg, this._connection.DataSource, this._connection.Database),
                            TraceLevel.Info);

                    Trace.WriteLine("ConnectBase.Open - TrySecondOpenningConnection", TraceLevel.Info);

                    // Forces the rule to produce a fresh string on the next request, in case the
                    // cached one points at an unreachable server.
                    LocalConnectionStringRule.ClearCurrentCacheConnectionString();
                    // Setting ConnectionString needs a closed connection, which holds here because
                    // the first open failed.
                    CurrentConnection.ConnectionString = ConnectionString;

                    InternalOpen();
                }
            }
        }

        /// <summary>
        /// Ferme la connexion SQL en cours.
        /// </summary>
        public void Close()
        {
            if (!_currentTransaction || _internalTransaction)
                CurrentConnection.Close();
        }

        /// <summary>
        /// Methode de type Factory qui crée un SqlCommand partageant la connexion de l'instance.
        /// </summary>
        /// <param name="cmdText">Procedure stockée encours</param>
        /// <returns>SqlCommand</returns>
        public SqlCommand CreateSqlCommand(string cmdText)
        {
            // The command is bound to the current connection but does not open it; Open must be
            // called before executing.
            return new SqlCommand(cmdText, CurrentConnection);
        }

        /// <summary>
        /// Methode de type Factory qui crée un SqlCommand partageant la connexion de l'instance.
        /// Initialise le type de la commande à : CommandType.StoredProcedure.
        /// </summary>
        /// <param name="storedProcName">Procedure stockée encours</param>
        /// <returns>SqlCommand</returns>
        public SqlCommand CreateStoredProcCommand(string storedProcName)
        {
            var cmd = CreateSqlCommand(storedProcName);
            // Parameters added later are sent as stored procedure arguments instead of being
            // embedded in text.
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        #region ExecuteScriptStream

        internal void ExecuteScriptFile(string scriptFile)
        {
            ExecuteScriptFile(scriptFile, null);
        }
        internal void ExecuteScriptFile(string scriptFile, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptFile(scriptFile, scriptParameters, 0);
        }
        internal void ExecuteScriptFile(string scriptFile, Dictionary<string, string> scriptParameters, int commandTimeout)
        {
            // The existence check turns a missing path into FileNotFoundException; the reader is
            // disposed once all batches have run or one has thrown.
            if (!System.IO.File.Exists(scriptFile))
            {
                throw new System.IO.FileNotFoundException("Fichier introuvable", scriptFile);
            }

            using (System.IO.StreamReader file = System.IO.File.OpenText(scriptFile))
            {
                ExecuteScriptStream(file, scriptParameters, commandTimeout);
            }
        }
        internal void ExecuteScriptStream(string scriptStream, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(scriptStream, scriptParameters, 0);
        }
        /// <summary>
        /// Null input throws at Length, and an empty string raises SqlHelperException.
        /// </summary>
        internal void ExecuteScriptStream(string scriptStream, Dictionary<string, string> scriptParameters, int commandTimeout)
        {
            if (scriptStream.Length > 0)
            {
                //on split au cas où il existe plusieur batchs sous forme "GO"
                var splits = SplitScript(scriptStream);

                string s = null;

                // One command runs every batch. The timeout is set once; zero or less keeps the
                // default.
                using (var cmd = CreateSqlCommand(string.Empty))
                {
                    if (commandTimeout > 0)
                        cmd.CommandTimeout = commandTimeout;

                    // Batches run in order with no transaction here, so a failing batch stops the
                    // loop and earlier batches stay applied.
                    foreach (string currentScript in splits)
                    {
                        if (!string.IsNullOrEmpty(currentScript))
                        {
                            s = currentScript;
                            if (scriptParameters != null)
                            {
                                foreach (var currentParameter in scriptParameters)
                                {
                                    if (!string.IsNullOrEmpty(currentParameter.Key))
                                    {
                                        // Plain text replacement on every batch, in dictionary
                                        // order; for example, a key "$DB$" with value "Sales"
                                        // rewrites each occurrence. A replaced value containing a
                                        // later key is replaced again.
                                        s = s.Replace(currentParameter.Key, currentParameter.Value);
                                    }
                                }
                            }
                            cmd.CommandText = s;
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
        /// Sépare un script en lots sur les lignes qui commencent par GO (quelle que soit la casse).
        /// </summary>
        internal static string[] SplitScript(string scriptStream)
        {
            // Multiline makes ^ match at each line start, \s* allows indentation, and \b keeps
            // words such as GOTO intact. For example, "A\nGO\nB" splits into "A\n" and "\nB",
            // while text after GO on the same line begins the next batch.
            string pattern = @"^\s*go\b"; // Don't forget ignore case
            var regex = new Regex(pattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return regex.Split(scriptStream);
        }

        /// <summary>
        /// Real SqlParameter values are bound once and shared by every batch, so each batch may
        /// reference them.
        /// </summary>
        internal void ExecuteScriptStream(string scriptStream, SqlParameter[] scriptParameters, int commandTimeout)
        {
            if (scriptStream.Length > 0)
            {
                //on split au cas où il existe plusieur batchs sous forme "GO"
                var splits = SplitScript(scriptStream);

                using (var cmd = CreateSqlCommand(string.Empty))
                {
                    if (commandTimeout > 0)
                        cmd.CommandTimeout = commandTimeout;

                    if (scriptParameters != null)
                    {
                        // AddRange attaches the same parameter objects, not copies. A SqlParameter
                        // can belong to only one collection at a time.
                        cmd.Parameters.AddRange(scriptParameters);
                    }

                    foreach (string currentScript in splits)
                    {
                        // Empty or whitespace-only pieces, such as text between two consecutive GO
                        // lines, are skipped instead of sent.
                        if (string.IsNullOrWhiteSpace(currentScript))
                            continue;
                        cmd.CommandText = currentScript;
                        cmd.ExecuteNonQuery();
                    }
                    // Detaches the parameters so the same objects can be added to another command
                    // later.
                    cmd.Parameters.Clear();
                }
            }

            else
            {
                throw new SqlHelperException("Exécution impossible : le script est vide");
            }
        }
        internal void ExecuteScriptStream(System.IO.StreamReader readerStream, Dictionary<string, string> scriptParameters)
        {
            string scriptStream = string.Empty;
            // A null reader leaves the script empty, so the string overload raises
            // SqlHelperException.
            if (readerStream != null)
            {
                scriptStream = readerStream.ReadToEnd();
            }

            ExecuteScriptStream(scriptStream, scriptParameters, 0);
        }
        internal void ExecuteScriptStream(System.IO.StreamReader readerStream, Dictionary<string, string> scriptParameters, int commandTimeout)
        {
            string scriptStream = string.Empty;
            if (readerStream != null)
            {
                // The whole stream is read into memory before splitting, with no timeout override
                // beyond the one passed.
                scriptStream = readerStream.ReadToEnd();
            }

            ExecuteScriptStream(scriptStream, scriptParameters, commandTimeout);
        }

        internal void ExecuteScriptStream(System.IO.StreamReader readerStream, SqlParameter[] scriptParameters,
                                        int commandTimeout = 0)
        {
            string scriptStream = string.Empty;
            if (readerStream != null)
            {
                // The reader is read to the end but not disposed here; its owner must dispose it.
                scriptStream = readerStream.ReadToEnd();
            }

            ExecuteScriptStream(scriptStream, scriptParameters, commandTimeout);
        }


        internal void ExecuteScriptStream(string scriptStream)
        {
            // No placeholders are replaced and the default timeout is used.
            ExecuteScriptStream(scriptStream, null);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Libération des ressources SQL utilisées.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed, and all cleanup happens in the disposing branch.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closes the connection first, then stops any trace still pending, so the close
                // state change reaches the trace manager before it is stopped.
                this.Close();
                this.TraceManager.StopPendingTrace();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Only the install login, matched by case-sensitive ordinal comparison, gets a password.
        /// </summary>
        public static string GetPassword(string userId)
        {
            // Compliance OWASP 2017 : les mots de passe par défaut doivent être changés lors de l'installation du produit
            if (string.Equals(userId, SqlHelper.LoginInstall, StringComparison.Ordinal))
            {
                return SqlHelper.PassWordInstall;
            }

            // Aucun mot de passe n'est déduit du nom des autres logins : ils gardent celui de leur chaîne de connexion.
            return string.Empty;
        }
    }
}
