using System;
using System.Runtime.Caching;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Représente un composant qui restitue les versions de SQL server
    /// </summary>
    /// <remarks>Pour forcer son utilisation, utiliser l'interface ISqlServerVersionProvider</remarks>
    internal class SqlServerVersionCache : ISqlServerVersionCache, ISqlServerVersionProvider
    {
        #region Fields

        /// <summary>Cache et Preffix identifiant les entrées pour ce composant</summary>
        private const string CACHE_REGION = "Lanlavik.Data.SqlClient.CachedSqlServerVersionRepository/";

        /// <summary>Stocke l'instance statique de ce composant</summary>
        private static SqlServerVersionCache _instance;

        /// <summary>Objet de synchronisation pour l'instance unique</summary>
        private static readonly Object _lockInstance = new Object();

        /// <summary>Composant qui fournit les valeurs non cachées</summary>
        private ISqlServerVersionProvider _innerProvider;

        #endregion

        #region Constructors

        /// <summary>Instancie un nouveau SqlServerVersionCache</summary>
        internal SqlServerVersionCache() :
            this(new SqlHelper())
        {
        }

        /// <summary>Instancie un nouveau SqlServerVersionCache</summary>
        internal SqlServerVersionCache(ISqlServerVersionProvider sqlServerVersionProvider)
        {
            Requires.NotNull(sqlServerVersionProvider, "sqlServerVersionProvider");

            _innerProvider = sqlServerVersionProvider;
        }

        #endregion

        #region Properties

        /// <summary>Gets l'instance de ce singleton</summary>
        internal static SqlServerVersionCache Instance
        {
            get
            {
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

        #region Methods

        /// <summary>
        /// Versions are cached per data source key for two hours; a failing inner call adds nothing
        /// to the cache.
        /// </summary>
        Version ISqlServerVersionProvider.GetSqlServerVersion(string dataSource)
        {
            Requires.NotNullOrEmpty(dataSource, "dataSource");

            var vCacheKey = BuildEntryKey(dataSource);

            // A present entry is read a second time below; if it expires between the two reads,
            // the cast returns null.
            var vInCache = MemoryCache.Default.Get(vCacheKey) != null;

            if (!vInCache)
            {
                var vVersion = _innerProvider.GetSqlServerVersion(dataSource);

                AddInCache(vCacheKey, vVersion);

                return vVersion;
            }

            return (Version)MemoryCache.Default.Get(vCacheKey);
        }

        /// <summary>
        /// Adds the in cache.
        /// </summary>
        /// <param name="key">La clé du cache</param>
        /// <param name="value">La données à mettre en cache</param>
        private static bool AddInCache(string key, Version value)
        {
            CacheItemPolicy vCachePolicy = new CacheItemPolicy();
            // Absolute expiry: the entry is dropped two hours after insertion, whether it is read
            // or not.
            vCachePolicy.AbsoluteExpiration = new DateTimeOffset(DateTime.Now.AddHours(2));

            // MemoryCache.Add does not replace an existing entry and returns false in that case,
            // so an explicit Add over a cached source keeps the old version until it expires or is
            // removed.
            return MemoryCache.Default.Add(key, value, vCachePolicy);
        }

        /// <summary>
        /// Construit une clé de cache pour une data source
        /// </summary>
        /// <param name="dataSource">Le nom de la data source</param>
        private static string BuildEntryKey(string dataSource)
        {
            // The prefix keeps these keys apart from other users of MemoryCache.Default.
            return (CACHE_REGION + (dataSource ?? "%NULL%"));
        }

        /// <summary>
        /// Remove from cache
        /// </summary>
        void ISqlServerVersionCache.Remove(string dataSource)
        {
            Requires.NotNullOrEmpty(dataSource, "dataSource");

            var vCacheKey = BuildEntryKey(dataSource);

            MemoryCache.Default.Remove(vCacheKey);
        }

        void ISqlServerVersionCache.Clear()
        {
            throw new NotSupportedException();
        }

        void ISqlServerVersionCache.Add(string dataSource, Version value)
        {
            // Unlike Remove, no argument check is made here; a null data source maps to the
            // "%NULL%" key.
            var cacheKey = BuildEntryKey(dataSource);

            AddInCache(cacheKey, value);
        }

        #endregion
    }
}
