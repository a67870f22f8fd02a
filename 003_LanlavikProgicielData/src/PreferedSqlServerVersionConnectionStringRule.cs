/*
 * Picks a fallback SQL Server data source by version. It lists the available data sources, asks a
 * version provider for each one's version, and returns the newest, or the oldest when
 * IsOldSqlServerVersionPreferred returns true. Data sources whose query fails with a SQL error go
 * on an ignore list in MemoryCache.Default for five minutes and are skipped meanwhile. The two
 * Func fields let callers replace the data source listing and the preference.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;

namespace Lanlavik.Progiciel.Data
{
    internal class PreferedSqlServerVersionConnectionStringRule : FallbackDataSourceConnectionStringRuleBase
    {
        // Préfixe des clés de cache de la liste des sources de données ignorées
        private const String IGNORELIST_CACHE_REGION = "Lanlavik.Progiciel.Data.PreferedSqlServerVersionConnectionStringRule/";

        private readonly Lanlavik.Data.SqlClient.ISqlServerVersionProvider _sqlServerVersionProvider;

        #region Constructeurs

        /// <summary>
        /// Uses the shared SqlServerVersionCache instance as version provider.
        /// </summary>
        public PreferedSqlServerVersionConnectionStringRule(Lanlavik.Data.ConnectionStringRuleBase rule)
            : this(rule, Lanlavik.Data.SqlClient.SqlServerVersionCache.Instance)
        { }

        #endregion

        #region Configurateur

        internal Func<IEnumerable<string>> GetDataSources =
            () => Lanlavik.Data.SqlClient.SqlHelper.GetDataSources();
        
        internal Func<Boolean> IsOldSqlServerVersionPreferred =
            () => false;

        #endregion

        public PreferedSqlServerVersionConnectionStringRule(Lanlavik.Data.ConnectionStringRuleBase rule, Lanlavik.Data.SqlClient.ISqlServerVersionProvider sqlServerVersionProvider)
            : base(rule)
        {
            this._sqlServerVersionProvider = sqlServerVersionProvider;
        }

        internal override string GetFallbackDataSource()
        {
            IEnumerable<string> dataSources = this.GetDataSources();
            return this.GetPreferedDataSource(dataSources);
        }

        #region Méthodes privées

        private String GetPreferedDataSource(IEnumerable<string> dataSources)
        {
            // A null or empty list gives String.Empty, which leaves the connection string's data
            // source empty.
            if ((dataSources == null) || Lanlavik.Data.EnumerableHelper.IsEmpty(dataSources))
            {
                return String.Empty;
            }

            Dictionary<String, Version> versions = new Dictionary<String, Version>();
            // The version queries run inside a context built over the inner rule, which is
            // disposed once the loop ends.
            using (new Lanlavik.Data.ConnectionStringRuleContext(this.InnerRule))
            {
                // The Where filter is lazy, so each name is checked against the ignore list just
                // before it is queried.
                foreach (String ds in dataSources.Where(ds => !MustIgnoreDataSource(ds)))
                {
                    try
                    {
                        // A name listed twice makes Add throw ArgumentException, which the catch
                        // below rethrows.
                        versions.Add(
                            ds,
                            this._sqlServerVersionProvider.GetSqlServerVersion(ds)
                        );
                    }
                    catch (Exception ex)
                    {
                        // Only SqlHelperException and SqlException put the data source on the
                        // ignore list; any other exception ends the search.
                        if ((ex is Lanlavik.Data.SqlClient.SqlHelperException) || (ex is SqlException))
                        {
                            Lanlavik.Diagnostics.Trace.Write(ex);
                            AddToIgnoreList(ds);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }

            if (Lanlavik.Data.EnumerableHelper.IsEmpty(versions))
            {
                return String.Empty;
            }

            // Null versions are dropped and the rest are sorted ascending. Example: A at 10.50 and
            // B at 13.0 give B by default, and A when the old version is preferred.
            IOrderedEnumerable<KeyValuePair<String, Version>> orderedVersions =
                versions
                    .Where(i => i.Value != null)
                    .OrderBy(i => i.Value);

            if (!orderedVersions.Any())
            {
                return String.Empty;
            }

            if (this.IsOldSqlServerVersionPreferred())
            {
                return orderedVersions.First().Key;
            }

            return orderedVersions.Last().Key;
        }

        private static void AddToIgnoreList(String dataSource)
        {
            Lanlavik.Diagnostics.Trace.WriteLine(
                Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + " - PreferedSqlServerVersionConnectionStringRule - AddToIgnoreList : " + (dataSource),
                Lanlavik.Diagnostics.TraceLevel.Verbose
                );

            // A null name uses the placeholder "%NULL%" to form a key, and every key of this class
            // shares one prefix.
            String key = IGNORELIST_CACHE_REGION + (dataSource ?? "%NULL%");
            
            CacheItemPolicy policy = new CacheItemPolicy();
            policy.AbsoluteExpiration = DateTime.Now.AddMinutes(5.0);
            // MemoryCache.Add leaves an existing entry untouched, so a source that fails again
            // within the five minutes keeps its first expiry.
            MemoryCache.Default.Add(key, dataSource, policy);
        }

        private static Boolean MustIgnoreDataSource(String dataSource)
        {
            Lanlavik.Diagnostics.Trace.WriteLine(
                Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + " - PreferedSqlServerVersionConnectionStringRule - MustIgnoreDataSource : " + dataSource, 
                Lanlavik.Diagnostics.TraceLevel.Verbose
                );

            String key = IGNORELIST_CACHE_REGION + (dataSource ?? "%NULL%");
            // Any unexpired entry under the key means the source is skipped.
            if (MemoryCache.Default.Get(key) != null)
            {
                Lanlavik.Diagnostics.Trace.WriteLine(
                    Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + " - PreferedSqlServerVersionConnectionStringRule - MustIgnoreDataSource => True",
                    Lanlavik.Diagnostics.TraceLevel.Verbose
                );
                return true;
            }

            Lanlavik.Diagnostics.Trace.WriteLine(
                Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + " - PreferedSqlServerVersionConnectionStringRule - MustIgnoreDataSource => False",
                Lanlavik.Diagnostics.TraceLevel.Verbose
            );
            return false;
        }

        #endregion
    }
}
