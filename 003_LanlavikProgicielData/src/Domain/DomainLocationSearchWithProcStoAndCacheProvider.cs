/*
 * Looks up domain locations for an application across several data sources in parallel, with one
 * task per source calling a stored procedure, and keeps each source's result in the process-wide
 * MemoryCache under a key built from the source and the filters. On each call the cached checksum
 * is sent to the procedure; when the checksum it returns is unchanged, the cached domain list is
 * reused and the rows just read are dropped. Results from sources that succeed are merged. A
 * SqlException on one source is logged and tolerated while another source succeeds, and any other
 * exception is rethrown at once.
 */
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Runtime.Caching;


namespace Lanlavik.Progiciel.Data.Domain
{
	class DomainLocationSearchWithProcStoAndCacheProvider : IDomainLocationSearchProvider
    {
        /// <summary>
        /// Prefix shared by every cache key, keeping these entries apart from other
        /// MemoryCache.Default users.
        /// </summary>
        private const string CACHEKEY = "IP.DATA/GETAPPLICATIONDOMAINSCACHEKEY/";

        /// <summary>
        /// A null key reports no entry, and the as-cast also reports no entry for a value of
        /// another type stored under the same key.
        /// </summary>
        private static bool HasCacheEntry(string key, out PsGetApplicationDomainsResult entry)
        {
            if(key == null)
            {
                entry = null;
                return false;
            }
            entry = MemoryCache.Default.Get(key) as PsGetApplicationDomainsResult;
            return entry != null;
        }

        /// <summary>
        /// Nulls become "%NULL%" so a missing filter differs from a present one. For example,
        /// source "S1", application "APP" and domain 5 give
        /// "IP.DATA/GETAPPLICATIONDOMAINSCACHEKEY/S1;APP;%NULL%;5;%NULL%;". InvariantCulture keeps
        /// the number's text the same whatever the thread culture.
        /// </summary>
        private static string GetApplicationDomainsResultKey(string dataSource, string applicationName, string clientId, int? domainId, string dataSetLabel)
        {
            return CACHEKEY
                + dataSource + ";"
                + (applicationName ?? "%NULL%") + ";"
                + (clientId ?? "%NULL%") + ";"
                + (domainId.HasValue ? domainId.Value.ToString(CultureInfo.InvariantCulture) : "%NULL%") + ";"
                + (dataSetLabel ?? "%NULL%") + ";";
        }

        /// <summary>
        /// Gets all domain on kind of "multithreading" way
        /// This is only to have best performance (speedy), but be aware of the context impact
        /// </summary>
        private static IEnumerable<DomainLocation> GetDomainsCached(string[] dataSources, string applicationName, string clientId, int? domainId, string dataSetLabel)
        {
            if (dataSources == null)
                throw new ArgumentNullException(nameof(dataSources));


            // isOk turns true once any source completes, hasRunningTask marks a source still busy
            // after the first wait, and errorGenerated keeps the last failure seen.
            bool isOk = false;
            bool hasRunningTask = false;
            Exception errorGenerated = null;



            List<DomainLocation> result = new List<DomainLocation>();
            // Indexed like dataSources, so task i always belongs to dataSources[i] in the logs
            // below.
            Task<IEnumerable<DomainLocation>>[] dataSourceTasks = new Task<IEnumerable<DomainLocation>>[dataSources.Length];
            for (int i = 0; i < dataSourceTasks.Length; i++)
            {
                if (MustIgnoreDataSource(dataSources[i]))
                    continue;

                // Copied into a local so each lambda captures its own source rather than the
                // shared loop counter.
                string dataSource = dataSources[i];
                dataSourceTasks[i] = System.Threading.Tasks.Task.Factory.StartNew(
                    () => GetDomainsCached(dataSource, applicationName, clientId, domainId, dataSetLabel));
            }

            int maxWaitingMs = 15000;

            try
            {
                // Returns false when the 15-second limit passes before every task ends.
                isOk = System.Threading.Tasks.Task.WaitAll(dataSourceTasks, maxWaitingMs);
            }
            catch (AggregateException exception)
            {
                errorGenerated = exception;
                Diagnostics.Trace.Write(exception, "DomainLocationSearchWithProcStoAndCacheProvider.GetDomainsCached: Some tasks failed, see further logs for details...");
            }

            for (int i = 0; i < dataSourceTasks.Length; i++)
            {
                // One completed source is enough to make the whole call succeed, even when other
                // sources failed or timed out.
                if (dataSourceTasks[i].Status == TaskStatus.RanToCompletion)
                {
                    isOk = true;
                    result.AddRange(dataSourceTasks[i].Result);
                }
                else if (dataSourceTasks[i].Status == TaskStatus.Faulted)
                {
                    // Keeps the unwrapped exception when there is one, so the type test below sees
                    // the real error.
                    errorGenerated = dataSourceTasks[i].Exception?.InnerException ?? dataSourceTasks[i].Exception;
                    Diagnostics.Trace.Write(dataSourceTasks[i].Exception.InnerException, $"DomainLocationSearchWithProcStoAndCacheProvider.GetDomainsCached: Error on Datasource: {dataSources[i]}");

                    // Only SqlException failures are tolerated per source; anything else leaves
                    // the method immediately, discarding results already gathered.
                    if (errorGenerated as SqlException == null)
                        throw errorGenerated;
                }
                else if (!dataSourceTasks[i].IsCompleted)
                {
                    hasRunningTask = true;
                    Diagnostics.Trace.Write($"DomainLocationSearchWithProcStoAndCacheProvider.GetDomainsCached: Task not completed for Datasource: {dataSources[i]}", Diagnostics.TraceLevel.Warning);
                }
                else
                    Diagnostics.Trace.Write($"DomainLocationSearchWithProcStoAndCacheProvider.GetDomainsCached: Unexpected status for Task on Datasource: {dataSources[i]}, Status: {dataSourceTasks[i].Status}", Diagnostics.TraceLevel.Warning);
            }

            // Hack for RPT, we want to wait more in this particular case...
            if (!isOk && hasRunningTask && errorGenerated == null)
            {
                // Reached only when no source had completed, none had failed and some were still
                // running. Because no results were added in the first pass, the loop below cannot
                // add a source twice.
                try
                {
                    // We wait for *much* more waiting! it looks crapy
                    System.Threading.Tasks.Task.WaitAll(dataSourceTasks);
                    isOk = true;
                }
                catch (AggregateException exception)
                {
                    errorGenerated = exception;
                    Diagnostics.Trace.Write(exception, "DomainLocationSearchWithProcStoAndCacheProvider.GetDomainsCached: Some tasks failed, see further logs for details...");
                }


                for (int i = 0; i < dataSourceTasks.Length; i++)
                {
                    if (dataSourceTasks[i].Status == TaskStatus.RanToCompletion)
                    {
                        result.AddRange(dataSourceTasks[i].Result);
                    }
                }
            }

            // Throws only when nothing succeeded. For example, with A completed, B failing with a
            // SqlException and C still running, A's domains are returned and C's are not waited
            // for.
            if (!isOk && errorGenerated != null)
            {
                if (errorGenerated as AggregateException != null)
                    throw errorGenerated.InnerException;
                throw errorGenerated;
            }

            return result;
        }

        /// <summary>
        /// Returns false after the argument check, so no source is skipped.
        /// </summary>
        private static bool MustIgnoreDataSource(string dataSource)
        {
            Requires.NotNullOrEmpty(dataSource, nameof(dataSource));

            return false;
        }

        private static IEnumerable<DomainLocation> GetDomainsCached(string dataSource, string applicationName, string clientId, int? domainId, string dataSetLabel)
        {
            string cacheKey = GetApplicationDomainsResultKey(dataSource, applicationName, clientId, domainId, dataSetLabel);
            int? currentChecksum = null;
            // The cached checksum, if any, lets the procedure report whether its data changed
            // since the last load.
            if (HasCacheEntry(cacheKey, out PsGetApplicationDomainsResult currentData))
                currentChecksum = currentData.CacheChecksum;

            // Built on each call, since a SqlParameter can belong to only one command's parameter
            // collection.
            SqlParameter[] procStoParameters = new[]
            {
                SqlParameterHelper.GetParameter("eApplicationName", applicationName),
                SqlParameterHelper.GetParameter("eDomainId", domainId),
                SqlParameterHelper.GetParameter("eClientId", clientId),
                SqlParameterHelper.GetParameter("eDataSetLabelParam", dataSetLabel)
            };

            var newData = GetDomains(dataSource, procStoParameters, currentChecksum);

            // An equal checksum means the data is unchanged, so the cached list is returned and
            // its entry is not refreshed, leaving its original expiry in place.
            if (currentData != null && newData.CacheChecksum == currentData.CacheChecksum)
                return currentData.Domains;

            SetCacheEntry(cacheKey, newData);

            return newData.Domains;
        }

        /// <summary>
        /// Set replaces any existing entry, and each store restarts a 30-minute absolute lifetime.
        /// After that the next call sends no checksum and reloads.
        /// </summary>
        private static void SetCacheEntry(string key, PsGetApplicationDomainsResult value)
        {
            CacheItemPolicy policy = new CacheItemPolicy
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(30)
            };
            MemoryCache.Default.Set(key, value, policy);
        }

        /// <summary>
        /// Runs IW.PSGetApplicationDomains against the "IW-Master" connection for one source and
        /// maps each row to a DomainLocation tagged with that source. It also returns the checksum
        /// the procedure wrote back.
        /// </summary>
        private static PsGetApplicationDomainsResult GetDomains(string dataSource, SqlParameter[] procStoParameters, int? currentChecksum)
        {
            var result = new PsGetApplicationDomainsResult();
            var domains = new List<DomainLocation>();

            // Suppress keeps this read out of any ambient transaction of the caller.
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                using (SqlConnection connection = SqlHelper.GetSqlConnectionWithAdminIP(dataSource, "IW-Master"))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand($"IW.PSGetApplicationDomains", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;

                        if (procStoParameters != null)
                            command.Parameters.AddRange(procStoParameters);
                        // InputOutput sends the cached checksum in and carries the procedure's
                        // current checksum out; with no cached entry the value is left unset.
                        SqlParameter checkSumParameter = new SqlParameter("esCheckSum", SqlDbType.Int)
                        {
                            Direction = ParameterDirection.InputOutput,
                            IsNullable = true
                        };
                        if(currentChecksum.HasValue)
                            checkSumParameter.Value = currentChecksum.Value;
                        command.Parameters.Add(checkSumParameter);

                        // Allows up to 120 seconds per query, far longer than the 15-second first
                        // wait, so slow sources reach the log as still running.
                        command.CommandTimeout = 120;

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                DomainLocation domain = new DomainLocation();
                                domain.DataSource = dataSource;
                                domain.BaseExtendedProperties = new BaseExtendedProperties();

                                // Columns are read by position: 0 database, 1 application, 2 data
                                // set label, 3 version, 4 id, 5 name, and an optional 6 disabled
                                // flag.
                                domain.Id = reader.GetInt32(4);
                                domain.Name = reader.GetString(5);
                                domain.BaseExtendedProperties.DataBaseName = reader.GetString(0);
                                domain.BaseExtendedProperties.ExtendedProperties.Add("ApplicationName", reader.GetString(1));
                                domain.BaseExtendedProperties.ExtendedProperties.Add("DataSetLabel", reader.GetString(2));
                                domain.BaseExtendedProperties.ExtendedProperties.Add("VersionBase", reader.GetString(3));

                                // Gestion des domaines désactivés
                                if (reader.FieldCount < 7)
                                {
                                    domain.DataBaseState = DataBaseState.Active;
                                }
                                else if(reader.GetBoolean(6))
                                {
                                    domain.DataBaseState = DataBaseState.Disabled;
                                }
                                else
                                {
                                    domain.DataBaseState = DataBaseState.Active;
                                }

                                domains.Add(domain);
                            }
                        }
                        // Read after the reader is disposed, because SqlClient fills output
                        // parameters only once the reader is closed. DBNull maps to null.
                        result.CacheChecksum = (int?)(checkSumParameter.Value == DBNull.Value ? null : checkSumParameter.Value);
                    }
                }
            }
            result.Domains = domains;

            return result;
        }

        /// <summary>
        /// Category: Datasources - IDomainLocationSearchProvider implementation
        /// Retrieve a DataSource Domain list for a specified Application.
        /// </summary>
        /// <param name="dataSources">Master provider</param>
        /// <param name="applicationName">
        /// The application name is the IW application name (as IWAPPROUT, RH_ORTANEO), it is used to
        /// filter within domains created on each DataSets for a particular application
        /// </param>
        /// <returns>List of Domains</returns>
        /// <default>IP.DATA</default> 
        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName)
        {
            // Filters only by application, so every domain of that application on each source is
            // returned.
            return GetDomainsCached(dataSources, applicationName, null, null, null);
        }

        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, int domainId)
        {
            return GetDomainsCached(dataSources, applicationName, null, domainId, null);
        }

        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, string clientId)
        {
            return GetDomainsCached(dataSources, applicationName, clientId, null, null);
        }

        /// <summary>
        /// The signature takes dataSetLabel before clientId, while the shared search takes clientId
        /// first.
        /// </summary>
        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, string dataSetLabel, string clientId)
        {
            return GetDomainsCached(dataSources, applicationName, clientId, null, dataSetLabel);
        }

        public DomainLocation GetApplicationDomain(string[] dataSources, string applicationName, string dataSetLabel, int domainId)
        {
            // The result is a list, so Count and First below do not rerun the queries.
            var matchingDomains = GetDomainsCached(dataSources, applicationName, null, domainId, dataSetLabel);
            // A single match is returned, no match gives null, and several matches across sources
            // throw DuplicateDomainException.
            if (matchingDomains.Count() == 1)
                return matchingDomains.First();

            if (!matchingDomains.Any())
                return null;

            throw new DuplicateDomainException(domainId, matchingDomains);
        }


        public IEnumerable<DomainLocation> GetDomainOccurences(string[] dataSources, string datasetLabel, int domainId)
        {
            // Passes no application name, so the domain is looked up by data set label and id
            // alone.
            return GetDomainsCached(dataSources, null, null, domainId, datasetLabel);
        }
    }

    /// <summary>
    /// The object stored in the cache for one source and filter set.
    /// </summary>
    class PsGetApplicationDomainsResult
    {
        /// <summary>
        /// Null when the procedure returned no checksum; such a result never matches a later
        /// checksum.
        /// </summary>
        public int? CacheChecksum;

        /// <summary>
        /// Domains of a single source, returned as-is on a cache hit.
        /// </summary>
        public IEnumerable<DomainLocation> Domains;
    }
}
