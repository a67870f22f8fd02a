/*
 * Queries the IW.GetApplicationDomains stored procedure on each given data source in turn and
 * turns every returned row into a DomainLocation tagged with the data source it came from. Each
 * public lookup only builds its own set of named parameters and hands them to GetDomains, which
 * owns the connection loop, the row mapping and the error rule. A data source that cannot be
 * opened is logged as a warning and skipped. A connection error surfaces only when no source at
 * all could be opened. GetApplicationDomain further narrows the rows to a single domain, null or a
 * duplicate error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;

namespace Lanlavik.Progiciel.Data.Domain
{
    /// <summary>
    /// Provides access to database description based database providers to work with application domains.
    /// </summary>
    /// <remarks>
    /// Access to database is done by stored procedure reserved to IW applications.
    /// Database metadata need to provide version number, application domain and application base.
    /// </remarks>
    public class DomainLocationSearchWithFullProcStoProvider : IDomainLocationSearchProvider
    {
        #region IAccessProvider

        /// <summary>
        /// Results are gathered in data-source order and are not merged, so the same domain found
        /// on two servers appears twice. An empty dataSources array yields an empty collection
        /// without touching the database.
        /// </summary>
        private static IEnumerable<DomainLocation> GetDomains(string[] dataSources, SqlParameter[] procStoParameters)
        {
            // Overwritten on every failed open, so if it is rethrown it is the error from the last
            // data source that failed.
            SqlException dbConnectException = null;

            var domainLocationCollection = new Collection<DomainLocation>();

            // Separates "no server reachable" from "reachable but no matching rows"; only the
            // first case may end in an exception.
            var connectionSuccess = false;

            foreach (var dataSource in dataSources)
            {
                // The Suppress option keeps this read outside any ambient transaction the caller
                // may have open.
                using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
                {
                    using (var connection = SqlHelper.GetSqlConnectionWithAdminIP(dataSource, "IW-Master"))
                    {
                        try
                        {
                            connection.Open();
                        }
                        catch (SqlException sqlEx)
                        {
                            Trace.Write(sqlEx, TraceLevel.Warning, ExceptionUserImpact.Minor);
                            dbConnectException = sqlEx;
                            // Leaving here still disposes the connection and the suppressed scope
                            // through their using blocks before the next data source is tried.
                            continue;
                        }

                        connectionSuccess = true;

                        using (var cmd = new SqlCommand("IW.GetApplicationDomains", connection))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            if (procStoParameters != null)
                            {
                                // The same SqlParameter objects are reused for every data source,
                                // which is why the collection is cleared once each command is
                                // done.
                                cmd.Parameters.AddRange(procStoParameters);
                            }
                            cmd.CommandTimeout = 120;

                            using (var dr = cmd.ExecuteReader())
                            {
                                while (dr.Read())
                                {
                                    var domainLocation = new DomainLocation();
                                    domainLocation.DataSource = dataSource;
                                    domainLocation.BaseExtendedProperties = new BaseExtendedProperties();
                                    // Column ordinals are fixed: 0 database name, 1 application
                                    // name, 2 data set label, 3 version base, 4 id, 5 name, and an
                                    // optional 6 flag. A NULL in any of the first six throws from
                                    // the typed getter.
                                    domainLocation.Id = dr.GetInt32(4);
                                    domainLocation.Name = dr.GetString(5);

                                    domainLocation.BaseExtendedProperties.DataBaseName = dr.GetString(0);

                                    domainLocation.BaseExtendedProperties.ExtendedProperties.Add("ApplicationName", dr.GetString(1));
                                    domainLocation.BaseExtendedProperties.ExtendedProperties.Add("DataSetLabel", dr.GetString(2));
                                    domainLocation.BaseExtendedProperties.ExtendedProperties.Add("VersionBase", dr.GetString(3));

                                    // A result set with only six columns is treated as Floating.
                                    // With a seventh column, true maps to Fermeture and false to
                                    // Floating.
                                    if (dr.FieldCount < 7)
                                        domainLocation.DataBaseState = DataBaseState.Floating;
                                    else
                                        domainLocation.DataBaseState = dr.GetBoolean(6) ? DataBaseState.Fermeture : DataBaseState.Floating;


                                    domainLocationCollection.Add(domainLocation);
                                }
                            }

                            // Detaches the parameters from this command so they can be added to
                            // the next data source's command. An ADO.NET parameter cannot belong
                            // to two parameter collections at once.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }

            // For example, if one server fails and another opens but returns no rows, the result
            // is an empty collection. If every server fails, the last SqlException is thrown.
            if (domainLocationCollection.Count == 0 && dbConnectException != null && !connectionSuccess)
                throw dbConnectException;

            return domainLocationCollection;
        }

        /// <summary>
        /// The public lookups differ only in which named parameters they send; the procedure name,
        /// timeout and row mapping are shared through GetDomains.
        /// </summary>
        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName)
        {
            return GetDomains(dataSources,
                new[]
                {
                    SqlParameterHelper.GetParameter("ApplicationName", applicationName)
                });
        }

        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName,
            int domainId)
        {
            return GetDomains(dataSources,
                new[]
                {
                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                    SqlParameterHelper.GetParameter("DomainId", domainId)
                });
        }

        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName,
            string clientId)
        {
            return GetDomains(dataSources,
                new[]
                {
                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                    SqlParameterHelper.GetParameter("ClientId", clientId)
                });
        }

        public IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName,
            string dataSetLabel, string clientId)
        {
            return GetDomains(dataSources,
                new[]
                {
                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                    SqlParameterHelper.GetParameter("ClientId", clientId),
                    SqlParameterHelper.GetParameter("DataSetLabelParam", dataSetLabel)
                });
        }

        public DomainLocation GetApplicationDomain(string[] dataSources, string applicationName, string dataSetLabel,
            int domainId)
        {
            // GetDomains returns an in-memory collection, so the Count, First and Any calls below
            // do not query again.
            var appDomains = GetDomains(dataSources,
                new[]
                {
                    SqlParameterHelper.GetParameter("ApplicationName", applicationName),
                    SqlParameterHelper.GetParameter("DomainId", domainId),
                    SqlParameterHelper.GetParameter("DataSetLabelParam", dataSetLabel)
                });

            // One match is returned as is, and no match gives null. Two or more matches, such as
            // the same domain id on two servers, raise DuplicateDomainException carrying all of
            // them.
            if (appDomains.Count() == 1)
                return appDomains.First();

            if (!appDomains.Any())
                return null;

            throw new DuplicateDomainException(domainId, appDomains);
        }

        /// <summary>
        /// Sends only DomainId and DataSetLabelParam, with no ApplicationName parameter.
        /// </summary>
        public IEnumerable<DomainLocation> GetDomainOccurences(string[] dataSources, string datasetLabel, int domainId)
        {
            return GetDomains(dataSources,
                new[]
                {
                    SqlParameterHelper.GetParameter("DomainId", domainId),
                    SqlParameterHelper.GetParameter("DataSetLabelParam", datasetLabel),
                });
        }

        #endregion
    }
}
