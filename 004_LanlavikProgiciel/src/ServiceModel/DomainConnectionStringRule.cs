/*
 * Builds SQL Server connection strings that point at the database of the current domain.
 * GetConnectionString starts from the base rule's string and may blank its data source. When the
 * current ServiceContext carries a real domain id, it resolves the domain's server and database
 * through DomainLocationCache, keyed by ConnectionStringCache.Key, and stores the result on the
 * context so later calls on that context reuse it. Finally the override values set through the
 * SetCurrent… methods replace server, database, user and password. The two clear methods remove
 * cache entries and reset the context's DomainLocation, so the next call resolves the location
 * again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Globalization;
using System.ServiceModel;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using Lanlavik.Progiciel.Data.Domain;
using Lanlavik.Progiciel.Data.Licence;
using Lanlavik.Progiciel.ServiceModel;
using Lanlavik.ServiceModel;
using Lanlavik.ServiceModel.Configuration;

namespace Lanlavik.Progiciel.ServiceModel
{
    /// <summary>
    /// Gère la mise en cache de connexion aux domaines basés sur une connexion de type IDbTransactionProvider ou sur le getConnectionString
    /// </summary>
    public class DomainConnectionStringRule : ConnectionStringRuleBase
    {
        /// <summary>
        /// Guards only the creation of the singleton in Instance.
        /// </summary>
        readonly static object _instanceLock = new object();

        /// <summary>
        /// Null means no local choice, so ClearDataSourceInDefaultConnectionStringLocally falls
        /// back to the static base setting.
        /// </summary>
        private bool? _clearDataSourceInDefaultConnectionString;

        static DomainConnectionStringRule _instance;

        /// <summary>
        /// Id du domaine non spécifié
        /// </summary>
        const int UnspecifiedDomainId = -1;

        internal bool ClearDataSourceInDefaultConnectionStringLocally
        {
            get
            {
                if (_clearDataSourceInDefaultConnectionString.HasValue)
                {
                    return _clearDataSourceInDefaultConnectionString.Value;
                }
                return ConnectionStringRuleBase.ClearDataSourceInDefaultConnectionString;
            }
            set
            {
                _clearDataSourceInDefaultConnectionString = value;
            }
        }

        /// <summary>
        /// Created lazily on first access. The second null check inside the lock stops a thread
        /// that waited on the lock from building a second instance.
        /// </summary>
        internal static DomainConnectionStringRule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DomainConnectionStringRule();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Builds a new snapshot on each read. Each cache key is turned back into a
        /// ConnectionStringCache, and its location text is filled from the cached entry. Entries
        /// removed between listing the keys and reading them are skipped by the TryGetValue check.
        /// </summary>
        public static Collection<ConnectionStringCache> CacheConnectionStrings
        {
            get
            {
                Collection<ConnectionStringCache> connectionInfos = new Collection<ConnectionStringCache>();

                foreach (var id in DomainLocationCache.Keys)
                {
                    ConnectionStringCache connectionInfo = ConnectionStringCache.CreateInstanceFromKey(id);
                    DomainLocation domainLocation;

                    if (DomainLocationCache.TryGetValue(id, out domainLocation))
                    {
                        connectionInfo.ConnectionStringInfo = domainLocation.DataSource + "@" + domainLocation.DataBaseName;
                        connectionInfos.Add(connectionInfo);
                    }

                }
                return connectionInfos;
            }
        }

        /// <summary>
        /// Builds the key from the deployed application's name and version range, plus the given
        /// domain and label.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal static DomainLocation GetDomainLocationCacheEntry(int domainId, string dataSetLabel)
        {
            return GetDomainLocationCacheEntry(new ConnectionStringCache(ConfigurationDeployment.ApplicationInformations.ApplicationName,
                                                                        ConfigurationDeployment.ApplicationInformations.VersionBaseMin,
                                                                        ConfigurationDeployment.ApplicationInformations.VersionBaseMax,
                                                                        dataSetLabel, domainId));
        }

        /// <summary>
        /// On a cache miss the location is looked up on the servers and then added. Add throws
        /// ArgumentException when the key is already present, and the catch below then reads the
        /// existing entry instead.
        /// </summary>
        static DomainLocation GetDomainLocationCacheEntry(ConnectionStringCache idCacheConnectionString)
        {
            DomainLocation connectionCachedItemValue;
            if (DomainLocationCache.TryGetValue(idCacheConnectionString.Key, out connectionCachedItemValue) == false)
            {
                connectionCachedItemValue = GetDomainLocation(idCacheConnectionString);
                try
                {
                    DomainLocationCache.Add(idCacheConnectionString.Key, connectionCachedItemValue);
                }
                catch (ArgumentException)
                {
                    // An error occured because of multithreading
                    if (DomainLocationCache.TryGetValue(idCacheConnectionString.Key, out connectionCachedItemValue))
                    {
                        return connectionCachedItemValue;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return connectionCachedItemValue;
        }

        /// <summary>
        /// Lists the available data sources and asks DomainSqlHelper to find the one holding the
        /// domain for this application, label and id. When nothing is found it throws a
        /// SqlHelperException, e.g. "DataBase not found for DomainId : 12 (Main)", or "(…)" left
        /// empty when the label is null or empty.
        /// </summary>
        static DomainLocation GetDomainLocation(ConnectionStringCache idCacheConnectionString)
        {

            string[] connectionStringCache = Lanlavik.Data.SqlClient.SqlHelper.GetDataSources();

            DomainLocation domainLocation = DomainSqlHelper.GetApplicationDomain(connectionStringCache, idCacheConnectionString.ApplicationName, idCacheConnectionString.DataSetLabel, idCacheConnectionString.DomainId);
            if (domainLocation == null)
            {
                if (string.IsNullOrEmpty(idCacheConnectionString.DataSetLabel))
                {
                    throw new SqlHelperException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "DataBase not found for DomainId : {0} ()", idCacheConnectionString.DomainId.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                }
                throw new SqlHelperException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "DataBase not found for DomainId : {0} ({1})", idCacheConnectionString.DomainId.ToString(System.Globalization.CultureInfo.InvariantCulture), idCacheConnectionString.DataSetLabel.ToString()));
            }

            return domainLocation;
        }

        static void RemoveDomainLocationCacheEntry(ConnectionStringCache idCacheConnectionString)
        {
            DomainLocationCache.Remove(idCacheConnectionString.Key);
        }


        /// <summary>
        /// Removes only the entry for the current context's domain and label, keyed with the
        /// deployed application's name and versions. Resetting DomainLocation makes the next
        /// GetConnectionString on this context look the location up again.
        /// </summary>
        public override void ClearCurrentCacheConnectionString()
        {
            base.ClearCurrentCacheConnectionString();
            if (ServiceContext.Current != null)
            {
                RemoveDomainLocationCacheEntry(new ConnectionStringCache(ConfigurationDeployment.ApplicationInformations.ApplicationName,
                                                                        ConfigurationDeployment.ApplicationInformations.VersionBaseMin,
                                                                        ConfigurationDeployment.ApplicationInformations.VersionBaseMax,
                                                                        ServiceContext.Current.DataSetLabel, ServiceContext.Current.DomainId));
                ServiceContext.Current.DomainLocation = null;
            }
        }

        /// <summary>
        /// Empties the whole domain cache but resets DomainLocation only on the current context.
        /// </summary>
        public override void ClearAllCacheConnectionStrings()
        {
            base.ClearAllCacheConnectionStrings();
            DomainLocationCache.Clear();
            if (ServiceContext.Current != null)
            {
                ServiceContext.Current.DomainLocation = null;
            }
        }

        /// <summary>
        /// Example: for domain 12, a first call resolves the location (say SRV01/DB12), caches it
        /// and sets DataSource=SRV01 and Initial Catalog=DB12. A ConnectDataBase override set on
        /// the context would then replace DB12.
        /// </summary>
        public override string GetConnectionString(ConnectionType connectionType, bool seekForDatabase = true)
        {
            string connectionString = base.GetConnectionString(connectionType, seekForDatabase);

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);

            // Blanked before any domain lookup, so a resolved domain or a ConnectDataSource
            // override can still supply a server.
            if (ClearDataSourceInDefaultConnectionStringLocally)
            {
                builder.DataSource = string.Empty;
                connectionString = builder.ConnectionString;
            }

            if (ServiceContext.Current != null)
            {
                // Domain lookup needs a real id (not -1), IsDomainIdUnspecified off and
                // seekForDatabase true; otherwise only the context's DataBaseName can fill an
                // empty catalog.
                if (ServiceContext.Current.DomainId != -1 && ServiceContext.Current.IsDomainIdUnspecified == false && seekForDatabase)
                {
                    // The first call on a context goes through the shared cache; later calls reuse
                    // the location stored on the context.
                    if (ServiceContext.Current.DomainLocation == null)
                    {
                        DomainLocation domainLocation = DomainConnectionStringRule.GetDomainLocationCacheEntry(
                                                        new ConnectionStringCache(ConfigurationDeployment.ApplicationInformations.ApplicationName,
                                                                                ConfigurationDeployment.ApplicationInformations.VersionBaseMin,
                                                                                ConfigurationDeployment.ApplicationInformations.VersionBaseMax,
                                                                                ServiceContext.Current.DataSetLabel, ServiceContext.Current.DomainId));
                        ServiceContext.Current.DomainLocation = domainLocation;
                        builder.DataSource = domainLocation.DataSource;
                        builder.InitialCatalog = domainLocation.DataBaseName;
                    }
                    else
                    {
                        builder.DataSource = ServiceContext.Current.DomainLocation.DataSource;
                        builder.InitialCatalog = ServiceContext.Current.DomainLocation.DataBaseName;
                    }
                }
                else if (string.IsNullOrEmpty(builder.InitialCatalog) && string.IsNullOrEmpty(ServiceContext.Current.DataBaseName) == false)
                {
                    // Used only when the base string has no catalog, so an explicit catalog is
                    // kept.
                    builder.InitialCatalog = ServiceContext.Current.DataBaseName;
                }

                //Il peut arriver que le nom du serveur ou de la base soit necessaire par exemple dans le cas d'une création de domaine
                if (string.IsNullOrEmpty(ServiceContext.Current.ConnectDataSource) == false)
                {
                    // Applied after domain resolution, so each non-empty override replaces the
                    // server, database, user or password chosen above.
                    builder.DataSource = ServiceContext.Current.ConnectDataSource;
                }
                if (string.IsNullOrEmpty(ServiceContext.Current.ConnectDataBase) == false)
                {
                    builder.InitialCatalog = ServiceContext.Current.ConnectDataBase;
                }
                if (string.IsNullOrEmpty(ServiceContext.Current.ConnectUser) == false)
                {
                    builder.UserID = ServiceContext.Current.ConnectUser;
                }
                if (string.IsNullOrEmpty(ServiceContext.Current.ConnectUserPassword) == false)
                {
                    builder.Password = ServiceContext.Current.ConnectUserPassword;
                }
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// Met à jour le nom du serveur de données à utiliser à chaque fois qu'un nouveau datasource est utilisé (dynamique)
        /// MAIS UNIQUEMENT valable dans le context courant du thread
        /// </summary>
        /// <param name="dataSource"></param>
        public static void SetCurrentConnectDataSource(string dataSource)
        {
            // Requires a current ServiceContext; the value lasts as long as that context and is
            // reset by its Clear and Init.
            ServiceContext.Current.ConnectDataSource = dataSource;
        }

        /// <summary>
        /// Met à jour le nom de la BD à utiliser à chaque fois qu'une nouvelle BD est utilisée  (dynamique)
        /// MAIS UNIQUEMENT . valable dans le context courant du thread
        /// </summary>
        /// <param name="dataBaseName"></param>
        public static void SetCurrentConnectDataBase(string dataBaseName)
        {
            ServiceContext.Current.ConnectDataBase = dataBaseName;
        }

        /// <summary>
        /// Met à jour le nom de l'utilisateur à utiliser en base de donnée
        /// MAIS UNIQUEMENT valable dans le context courant du thread
        /// </summary>
        /// <param name="user"></param>
        public static void SetCurrentConnectUserId(string user)
        {
            ServiceContext.Current.ConnectUser = user;
        }

        /// <summary>
        /// Met à jour le DomainId non spécifié . Utilisé pour la création d'un domaine
        /// MAIS UNIQUEMENT valable dans le context courant du thread
        /// </summary>
        /// <param name="isDomainIdUnspecified"></param>
        public static void SetCurrentIsDomainIdUnspecified(bool isDomainIdUnspecified)
        {
            // When true, GetConnectionString skips the domain lookup even if the context has a
            // domain id.
            ServiceContext.Current.IsDomainIdUnspecified = isDomainIdUnspecified;
        }
        /// <summary>
        /// Met à jour le mot de passe de l'utilisateur en base de donnée
        /// MAIS UNIQUEMENT valable dans le context courant du thread
        /// </summary>
        /// <param name="password"></param>
        public static void SetCurrentConnectPassword(string password)
        {
            ServiceContext.Current.ConnectUserPassword = password;
        }



    }
}
