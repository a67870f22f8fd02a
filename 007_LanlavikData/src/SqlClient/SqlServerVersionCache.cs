namespace Lanlavik.Data.SqlClient
{
    using System;
    using System.Data.SqlClient;
    using System.Runtime.Caching;

    using Lanlavik;

    /// <summary>
    /// Cache du retournant le numéro de version de SqlServer du serveur.
    /// </summary>
    internal class SqlServerVersionCache : ISqlServerVersionCache, ISqlServerVersionProvider
    {
        #region Constantes
        /// <summary>
        /// Prefix that keeps these entries separate from other keys in the shared
        /// MemoryCache.Default.
        /// </summary>
        private const string CACHE_REGION = "Lanlavik.Data.SqlClient.CachedSqlServerVersionRepository/";
        #endregion

        #region Champs

        /// <summary>
        /// Objet nécessaire au double lock de la propriété <see cref="Instance"/>.
        /// </summary>
        private static readonly object _lockInstance = new object();

        /// <summary>
        /// Référence vers l'instance de type <see cref="SqlServerVersionCache"/>.
        /// </summary>
        private static SqlServerVersionCache _instance;

        /// <summary>
        /// Fournisseur interne dont le résultat est mis en cache.
        /// </summary>
        private ISqlServerVersionProvider _innerProvider;
        #endregion

        #region Propriétés

        /// <summary>
        /// Instance unique du cache du numéro de version de SqlServer.
        /// </summary>
        internal static SqlServerVersionCache Instance
        {
            // The second null check inside the lock stops two threads from both creating an
            // instance.
            get
            {
                // lock requis multithreading, on utilise ce type de double lock afin d'optimiser la création de l'objet
                if (_instance == null)
                {
                    lock (_lockInstance)
                    {
                        if (_instance == null)
                        {
                            _instance = new SqlServerVersionCache();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur, initialise le provider interne avec un <see cref="SqlHelper"/>.
        /// </summary>
        internal SqlServerVersionCache() : this(new SqlHelper())
        {
        }

        /// <summary>
        /// Constructeur initialisant le provider interne.
        /// </summary>
        /// <param name="sqlServerVersionProvider">Fournisseur du numéro de version de SqlServer.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sqlServerVersionProvider"/> est null.</exception>
        internal SqlServerVersionCache(ISqlServerVersionProvider sqlServerVersionProvider)
        {
            // Any provider can be injected, for example a test double. The default is SqlHelper.
            Requires.NotNull(sqlServerVersionProvider, "sqlServerVersionProvider");

            this._innerProvider = sqlServerVersionProvider;
        }
        #endregion

        #region Méthodes

        /// <summary>
        /// Retourne le numéro de la version de SqlServer du serveur.
        /// </summary>
        /// <param name="dataSource">Nom ou l'adresse réseau du serveur.</param>
        /// <returns>Le numéro de la version de SqlServer du serveur.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="dataSource"/> est null ou vide.</exception>
        Version ISqlServerVersionProvider.GetSqlServerVersion(string dataSource)
        {
            // Rejects null or empty, so the "%NULL%" fallback in BuildEntryKey is never used from
            // here.
            Requires.NotNullOrEmpty(dataSource, "dataSource");

            // One entry per data source. The exact string is the key, so two spellings of the same
            // server are cached separately.
            string cacheKey = BuildEntryKey(dataSource);
            // MemoryCache est thread-safe
            if (MemoryCache.Default.Get(cacheKey) == null)
            {
                CacheItemPolicy policy = new CacheItemPolicy();
                // Sliding expiration of 2 hours: an entry lives until it has gone 2 hours without
                // being read.
                policy.SlidingExpiration = new TimeSpan(0, 2, 0, 0);
                // Two threads can both miss and both query the server. Add keeps the entry that is
                // already there, and each thread returns its own result.
                Version version = this._innerProvider.GetSqlServerVersion(dataSource);
                MemoryCache.Default.Add(cacheKey, version, policy);
                return version;
            }

            // Reads the cache a second time. If the entry expires between the check and this read,
            // the cast of null returns null.
            return (Version)MemoryCache.Default.Get(cacheKey);
        }

        /// <summary>
        /// Construit la clef de cache à partir de la source de données.
        /// </summary>
        /// <param name="dataSource">Nom ou l'adresse réseau du serveur.</param>
        /// <returns>Clef de cache.</returns>
        private static string BuildEntryKey(string dataSource)
        {
            return CACHE_REGION + (dataSource ?? "%NULL%");
        }

        /// <summary>
        /// Supprime les données mises en cache du serveur.
        /// </summary>
        /// <param name="dataSource">Nom ou l'adresse réseau du serveur.</param>
        /// <exception cref="ArgumentException"><paramref name="dataSource"/> est null ou vide.</exception>
        void ISqlServerVersionCache.Remove(string dataSource)
        {
            Requires.NotNullOrEmpty(dataSource, "dataSource");

            // MemoryCache est thread-safe
            string cacheKey = BuildEntryKey(dataSource);
            // The next lookup for this data source queries the server again.
            MemoryCache.Default.Remove(cacheKey);
        }

        /// <summary>
        /// Suppression de l'ensemble des données mises en cache : non prise en charge.
        /// </summary>
        void ISqlServerVersionCache.Clear()
        {
            // Clearing every entry is not supported. Only Remove for a single data source is
            // available.
            throw new NotImplementedException();
        }
        #endregion
    }
}
