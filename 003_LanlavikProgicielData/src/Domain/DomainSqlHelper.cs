using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Data.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.Progiciel.Data.DatabaseUtils;
using Lanlavik.Progiciel.Startup;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Runtime.Caching;
using System.Transactions;
using TransactionScopeHelper = Lanlavik.Data.TransactionScopeHelper;
using DatabaseRef = Lanlavik.Data.BusinessErrorKinds.DatabaseRef;

namespace Lanlavik.Progiciel.Data.Domain
{
    using Configuration = Lanlavik.Configuration;

    /// <summary>
    /// Classe portant les fonctions statiques de manipulation d'un domaine.
    /// </summary>
    public static class DomainSqlHelper
    {
        private const string MULTIAPPLICATION_DATABASE_TAG = "Schema";
        private const string CACHE_REGION_PROVIDER_CLIENT_ID = "Lanlavik.Progiciel.Data.Domain.CachedProciderClientId/";

        private static readonly object _padlock = new object();

        /// <summary>
        /// Renvoie le <see cref="DatabaseStatus"/> relatif à la version de base actuelle au regard de la gestion
        /// du domaine.
        /// </summary>
        /// <param name="applicationInfo">Description de l'application en cours.</param>
        /// <param name="dataBaseVersion">Version de base constatée.</param>
        /// <returns>le <see cref="DatabaseStatus"/> relatif à la version de base actuelle.</returns>
        public static DatabaseStatus GetDomainStatus(ApplicationDescription applicationInfo, string dataBaseVersion)
        {
            // A null or empty version is treated as a database below the minimum, which makes it
            // upgradable.
            if (String.IsNullOrEmpty(dataBaseVersion))
            {
                return DatabaseStatus.UnderVersion;
            }
            // Version needs at least two parts, so a bare major number is padded. Example: "4"
            // becomes "4.0". Other malformed strings still throw in the Version constructor.
            if (!dataBaseVersion.Contains('.'))
            {
                dataBaseVersion = string.Format(CultureInfo.InvariantCulture, "{0}.0", dataBaseVersion);
            }
            Version v = new Version(dataBaseVersion);
            return GetDomainStatus(applicationInfo, v);
        }

        /// <summary>
        /// Renvoie le <see cref="DatabaseStatus"/> relatif à la version de base actuelle au regard de la gestion
        /// du domaine.
        /// </summary>
        /// <param name="applicationInfo">Description de l'application en cours.</param>
        /// <param name="dataBaseVersion">Version de base constatée.</param>
        /// <returns>le <see cref="DatabaseStatus"/> relatif à la version de base actuelle.</returns>
        public static DatabaseStatus GetDomainStatus(ApplicationDescription applicationInfo, Version dataBaseVersion)
        {
            //Comparaison entre version de base actuelle et minimum gérées
            if (VersionUtils.Compare(dataBaseVersion, new Version(applicationInfo.VersionBaseMin)) < 0)
            {
                return DatabaseStatus.UnderVersion;
            }
            //Comparaison entre version de base actuelle et maximum gérées
            int compMax = VersionUtils.Compare(dataBaseVersion, new Version(applicationInfo.VersionBaseMax));
            // Equal to the maximum means fully upgraded; above it means the database is newer than
            // the application; between the minimum and the maximum means upgradable. Example:
            // minimum 4.0 and maximum 4.2 with 4.1 gives Upgradable.
            if (compMax == 0)
            {
                return DatabaseStatus.Upgraded;
            }
            return compMax > 0 ? DatabaseStatus.OverVersion : DatabaseStatus.Upgradable;
        }

        static IDomainLocationSearchProvider _domainLocationSearchProviderInstance = null;

        static IDomainLocationSearchProvider DomainLocationSearchProviderInstance
        {
            get
            {
                // Double-checked lock: the first test avoids locking on every call, and the second
                // stops two threads from each creating a provider.
                if (_domainLocationSearchProviderInstance == null)
                {
                    lock (_padlock)
                    {
                        if (_domainLocationSearchProviderInstance == null)
                        {
                            // The provider is chosen once per process from configuration; a later
                            // change to UseDomainCache is not seen until restart.
                            if (Configuration.SetupParameters.Default.Service.UseDomainCache.Value == true)
                            {
                                _domainLocationSearchProviderInstance = new DomainLocationSearchWithProcStoAndCacheProvider();
                            }
                            else
                            {
                                _domainLocationSearchProviderInstance = new DomainLocationSearchWithFullProcStoProvider();
                            }
                        }
                    }
                }

                return _domainLocationSearchProviderInstance;
            }
        }

        /// <summary>
        /// Retourne un tableau d'objet Domain liste les domaines d'un application connectée sur les serveurs définit par dataSources.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs gérants les applications.</param>
        /// <param name="applicationName">Nom de l'application recherchée.</param>
        /// <returns>Tableau des domaines de l'application.</returns>
        public static IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName)
        {
            return DomainLocationSearchProviderInstance.GetApplicationDomains(dataSources, applicationName);
        }

        /// <summary>
        /// Retourne un tableau d'objet Domain liste les domaines d'un application connectée sur les serveurs définit par dataSources.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs gérants les applications.</param>
        /// <param name="applicationName">Nom de l'application recherchée.</param>
        /// <param name="domainId">ID du domain recherché.</param>
        /// <returns>Tableau des domaines de l'application.</returns>
        public static IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, int domainId)
        {
            return DomainLocationSearchProviderInstance.GetApplicationDomains(dataSources, applicationName, domainId);
        }

        /// <summary>
        /// Retourne une liste de DataBaseLocation liste les Data-base d'un application connectée sur les serveurs définit par dataSources.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs gérants les applications.</param>
        /// <param name="applicationName">Nom de l'application recherchée.</param>
        /// <param name="clientId">Id du client concerné..</param>
        /// <returns>L'objet DomainLocation recherché.</returns>
        public static IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, string clientId)
        {
            return DomainLocationSearchProviderInstance.GetApplicationDomains(dataSources, applicationName, clientId);
        }

      
        /// <summary>
        /// Retourne une liste de DataBaseLocation liste les Data-base d'un application connectée sur les serveurs définit par dataSources.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs gérants les applications.</param>
        /// <param name="applicationName">Nom de l'application recherchée.</param>
        /// <param name="dataSetLabel">Libellé du dataSet.</param>
        /// <param name="clientId">Id du client concerné..</param>
        /// <returns>Liste de DataBaseLocation</returns>
        public static IEnumerable<DomainLocation> GetApplicationDomains(string[] dataSources, string applicationName, string dataSetLabel, string clientId)
        {
            return DomainLocationSearchProviderInstance.GetApplicationDomains(dataSources, applicationName, dataSetLabel, clientId);
        }

        /// <summary>
        /// Choisi les bases selon le client et le domaine à rechercher.
        /// </summary>
        /// <param name="dataSources">Liste des dataSources possibles.</param>
        /// <param name="applicationName">Nom de l'application</param>
        /// <param name="clientId">Identifiant du client.</param>
        /// <param name="getCurrentClientId">Delegate permettant d'obtenir un ClientId pour le domaine en cours de parcours</param>
        /// <param name="removeDuplicatedDomain">Supprime les bases qui contiennent des Domaines identiques</param>
        /// <returns>Retourne un tableau de DataBaseLocation liste les Data-base d'un application gérés par le client souhaité.</returns>
        internal static BusinessResult<IEnumerable<DomainContextInformation>> GetDomainContextInformation(string[] dataSources, string applicationName, string clientId, Func<DomainLocation, string, string, string> getCurrentClientId = null, bool removeDuplicatedDomain = false)
        {
            BusinessResult<IEnumerable<DomainContextInformation>> resultGetApplicationDomains = new BusinessResult<IEnumerable<DomainContextInformation>>();
            resultGetApplicationDomains.Value = new List<DomainContextInformation>();
            List<DomainContextInformation> listDomainContextInformation = new List<DomainContextInformation>();

            IEnumerable<DomainLocation> listDatabases;
            try
            {
                listDatabases = GetDomainLocationList(dataSources, applicationName, clientId);

                // Declared outside the loop: with no delegate every entry gets an empty client id,
                // and with a delegate each entry gets the value for its own location.
                string providerClientId = string.Empty;
                foreach (var currentDomainLocation in listDatabases) //parcourt les bases
                {
                    if (getCurrentClientId != null)
                    {
                        providerClientId = getCurrentClientId(currentDomainLocation, applicationName, clientId);
                    }

                    // Two locations are the same domain when the domain id matches and the dataset
                    // label matches, ignoring case.
                    var listDomainContextInformationFind = listDomainContextInformation.Where(domain => domain.DomainId == currentDomainLocation.Id && domain.DataSetLabel.Equals(currentDomainLocation.DataSetLabel, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (listDomainContextInformationFind.IsEmpty())
                    {
                        listDomainContextInformation.Add(new DomainContextInformation() {DomainLocation = currentDomainLocation, ClientId = providerClientId});
                    }
                    else if (removeDuplicatedDomain)
                    {
                        // Les bases ont des Domaines identiques
                        // On retire ces bases.
                        foreach (var item in listDomainContextInformationFind)
                        {
                            listDomainContextInformation.Remove(item);
                        }
                    }
                    else
                    {
                        DomainContextInformation firstListDomainContextInformationFind = listDomainContextInformationFind.FirstOrDefault();
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - CurrentDomain : DomainId=" + (currentDomainLocation.Id).ToString(CultureInfo.InvariantCulture));
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - CurrentDomain : DataSetLabel=" + currentDomainLocation.DataSetLabel);
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - CurrentDomain : ClientId=" + providerClientId);
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - CurrentDomain : DataSource=" + currentDomainLocation?.DataSource);
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - CurrentDomain : DataBaseName=" + currentDomainLocation?.DataBaseName);

                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - DuplicatedDomain : DomainId=" + firstListDomainContextInformationFind?.DomainId.ToString(CultureInfo.InvariantCulture));
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - DuplicatedDomain : DataSetLabel=" + firstListDomainContextInformationFind?.DataSetLabel);
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - DuplicatedDomain : ClientId=" + firstListDomainContextInformationFind?.ClientId);
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - DuplicatedDomain : DataSource=" + firstListDomainContextInformationFind?.DomainLocation?.DataSource);
                        Trace.WriteLine("Startup.GetDomainContextInformation.Errors.IdenticalDataBaseError - DuplicatedDomain : DataBaseName=" + firstListDomainContextInformationFind?.DomainLocation?.DataBaseName);

                        resultGetApplicationDomains.Violations.Add(FrameworkBusinessErrorKinds.StartupRef.IdenticalDataBaseError, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.Other, "Startup.Errors.IdenticalDataBaseError");
                    }
                }
            }
            catch (SqlException err)
            {
                SqlExceptionHandler.Analyze(err, resultGetApplicationDomains);
                // On SQL failure the returned value is null, not an empty list, so callers must
                // check the violations first.
                listDomainContextInformation = null;
            }

            resultGetApplicationDomains.Value = listDomainContextInformation;

            return resultGetApplicationDomains;
        }

        /// <summary>
        /// Retourne la liste des bases de données contenant le domaine recherché.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs gérants les applications.</param>
        /// <param name="applicationName">Nom de l'application recherchée.</param>
        /// <param name="clientId">Identifiant du client.</param>
        /// <returns>Retourne la liste des bases de données contenant le domaine recherché.</returns>
        private static IEnumerable<DomainLocation> GetDomainLocationList(string[] dataSources, string applicationName, string clientId)
        {
            IEnumerable<DomainLocation> listDatabases;
            // A null client id lists all domains of the application. Only the search by client id
            // filters out databases being restored.
            if (clientId == null)
            {
                listDatabases = GetApplicationDomains(dataSources, applicationName);
            }
            else
            {
                listDatabases = GetApplicationDomains(dataSources, applicationName, clientId);

                if (listDatabases != null)
                {
                    // Deferred Where: the filter runs when the caller enumerates the list.
                    listDatabases = listDatabases.Where(domainLocation => domainLocation.DataBaseState != DataBaseState.Restoring);
                }
            }
            return listDatabases;
        }

        /// <summary>
        /// Retourne un objet DomainLocation, les caractéristiques d'un domaine d'un application connectée sur les serveurs définit par dataSources.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs gérants les applications.</param>
        /// <param name="applicationName">Nom de l'application recherchée.</param>
        /// <param name="domainId">Id du domaine recherché.</param>
        /// <param name="dataSetLabel">Libellé du dataSet.</param>
        /// <returns>Retourne un objet DomainLocation.</returns>
        public static DomainLocation GetApplicationDomain(string[] dataSources, string applicationName, string dataSetLabel, int domainId)
        {
            return DomainLocationSearchProviderInstance.GetApplicationDomain(dataSources, applicationName, dataSetLabel, domainId);
        }

        /// <summary>
        /// Retourne le ProviderClientId pour le client courant à partir du domainLocation du client courant et
        /// du Framework.
        /// </summary>
        /// <param name="domainLocation">Les informations de la Database où exécuter la requête, le domainId est déjà carctérisé.</param>
        /// <param name="applicationName">Le nom de l'applicatif.</param>
        /// <returns>Retourne le ProviderClientId pour le client courant à partir du domainLocation du client courant et du Framework.</returns>
        public static string GetProviderClientIdForCurrentDomain(DomainLocation domainLocation, string applicationName)
        {
            return GetProviderClientIdInternal(domainLocation.Id, applicationName, () =>
            {
                using (Connect dbConnection = new Connect(domainLocation.DataSource, domainLocation.DataBaseName, string.Empty, string.Empty, ConnectionType.DirectConnection))
                {
                    return GetProviderClientIdExecuteSqlCommand(dbConnection, domainLocation.Id, applicationName);
                }
            });
        }
        
        /// <summary>
        /// Retourne le ProviderClientId selon le domain passé en paramètre en utilisant la chaine de connection
        /// du Framework + le nom du domain + le nom de l'applicatif pour faire la requête.
        /// </summary>
        /// <param name="domainId">Le domainId du domain courant.</param>
        /// <param name="applicationName">Le nom de l'applicatif.</param>
        /// <returns>Retourne le ProviderClientId associé du domaine en cours.</returns>
        public static string GetProviderClientIdForCurrentDomain(int domainId, string applicationName)
        {
            return GetProviderClientIdInternal(domainId, applicationName, () =>
            {
                using (Connect dbConnection = new Connect(ConnectionType.DirectConnection))
                {
                    // Rechercher le domaine dans la database
                    return GetProviderClientIdExecuteSqlCommand(dbConnection, domainId, applicationName);
                }
            });
        }

        /// <summary>
        /// Retourne le ProviderClientId à partir du domainLocation du client courant et du Framework.
        /// </summary>
        /// <param name="domainId">Le domainId.</param>
        /// <param name="applicationName">Le nom de l'applicatif.</param>
        /// <param name="queryDatabaseDelegate">
        /// Pointer sur la fonction qui sera exécutée pour récupérer la donnée en base dans le cas ou celle-ci
        /// n'est pas présente en cache.
        /// </param>
        /// <returns>Retourne le ProviderClientId pour le client courant à partir du domainLocation du client courant et du Framework.</returns>
        private static string GetProviderClientIdInternal(int domainId, string applicationName, Func<string> queryDatabaseDelegate)
        {
            string keyEntryCache = BuildProviderClientIdCacheEntryKey(domainId, applicationName);

            // Absent and null are the same here. A null read from the database is never cached, so
            // a missing licence row is queried again on every call.
            if (MemoryCache.Default.Get(keyEntryCache, null) == null)
            {
                // PAS EN CACHE ; On récupère la donnée depuis la base
                string value = queryDatabaseDelegate();
                
                // Only non-null values are stored. MemoryCache cannot hold null, and not caching a
                // miss lets a licence added later be found at once.
                if (value != null)
                {
                    //Si la donnée est trouvée alors on met la données en cache.
                    AddInProviderClientIdCache(keyEntryCache, value);
                }
                
                // On renvoi la valeur de la donnée recherchée peu import si elle est à null ou non.
                return value;
            }

            // La donnée est en cache
            return (string)MemoryCache.Default.Get(keyEntryCache, null);
        }

        /// <summary>
        /// Construit cacheEntryKey utilisé pour rechercher la donnée en cache.
        /// </summary>
        /// <param name="domainId">Le domainId du client.</param>
        /// <param name="applicationName">Le nom de l'applicatif.</param>
        /// <returns>Renvoie le cacheEntryKey utilisé pour rechercher la donnée en cache.(Exemple: Lanlavik.Progiciel.Data.Domain.CachedProciderClientId/18/IW-STOCK).</returns>
        private static string BuildProviderClientIdCacheEntryKey(int domainId, string applicationName)
        {
            // A null application name is mapped to a placeholder so that the key is still built.
            // Example: domain 18 with application "IW-STOCK" gives
            // "…CachedProciderClientId/18/IW-STOCK".
            return CACHE_REGION_PROVIDER_CLIENT_ID + domainId.ToString(CultureInfo.InvariantCulture) + "/" + (applicationName ?? "%NULL%");
        }

        /// <summary>
        /// Mise en cache du ProviderClientId est mise en cache pendant 10 minutes.
        /// </summary>
        /// <param name="key">Clé de l'entrée de cache qui est créée (Exemple: Lanlavik.Progiciel.Data.Domain.CachedProciderClientId/18/IW-STOCK).</param>
        /// <param name="value">Valeur de l'entrée de cache qui est créée (Exemple: 5).</param>
        /// <returns>Renvoie la valeur true si l'ajout de la valeur dans MemoryCache est un succès.</returns>
        private static bool AddInProviderClientIdCache(string key, string value)
        {
            CacheItemPolicy cacheItemPolicy = new CacheItemPolicy();
            // Absolute expiry of 10 minutes from insertion, on local time; a licence change can
            // therefore take up to 10 minutes to be seen.
            cacheItemPolicy.AbsoluteExpiration = DateTime.Now.AddMinutes(10);

            // Add does not overwrite an existing key, so when two threads miss at the same time
            // the first stored value wins.
            return MemoryCache.Default.Add(key, value, cacheItemPolicy);
        }

        /// <summary>
        /// Retourne l'id du client depuis la base de données.
        /// </summary>
        /// <param name="connect">Objet <see cref="Lanlavik.Progiciel.Data.Connect"/> de connexion à la base de données.</param>
        /// <param name="domainId">Id du client de type int.</param>
        /// <param name="applicationName">Nom de l'application.</param>
        /// <returns>Retourne l'id du client depuis la base de données.</returns>
        private static string GetProviderClientIdExecuteSqlCommand(Lanlavik.Progiciel.Data.Connect connect, int domainId, string applicationName)
        {
            try
            {
                connect.Open();

                // Rechercher le domaine dans la database
                string sqlCommand = "SELECT ProviderClientId FROM IP.Licence WHERE ApplicationName = @ApplicationName and DomainId=@DomainId and ClientId=ProviderClientId";
                using (SqlCommand cmd = connect.CreateSqlCommand(sqlCommand))
                {
                    cmd.Parameters.Add(SqlParameterHelper.GetParameter("DomainId", domainId));
                    cmd.Parameters.Add(SqlParameterHelper.GetParameter("ApplicationName", applicationName));

                    // A DBNull in the column would make this cast throw; a missing row gives null.
                    return (string)cmd.ExecuteScalar();
                }
            }
            catch (SqlException err)
            {
                Lanlavik.Diagnostics.Trace.Write(err);
                // Logs and rethrows, so the caller's cache code never stores anything on SQL
                // failure.
                throw;
            }
        }

        /// <summary>
        /// Créée un domaine dans une base de données.
        /// Le point d'entrée est prioritairement une connexion sur le serveur, la base peut être spécifiée
        /// dans la chaîne de connexion mais ne peut être changée.
        /// </summary>
        /// <param name="dataSource">Serveur sur lequel se trouve la base à créer.</param>
        /// <param name="logicalDataBaseName">Database à créer.</param>
        /// <param name="applicationInfo">Description de l'application en cours.</param>
        /// <param name="domainInitialization">Description de l'initialisation en cours.</param>
        /// <param name="newDomain">Description du Domaine à créer.</param>
        /// <param name="dbCreationContext">Le contexte de création du domain.</param>
        /// <param name="canWriteInExistingDataBase">Booléen indiquant si l'on peut ajouter un domaine à une base existante ou pas.</param>
        /// <param name="isMultiAppliCompatible">Valeur permettant de spécifier si cette base peut contenir plusieurs applications en son sein.</param>
        /// <param name="br">Contient notamment l'id d'un domaine en cas de succès.</param>
        /// <returns>Retourne la location du domaine avec les informations de la database créée.</returns>
        public static DomainLocation CreateDomainInDataBase(string dataSource, string logicalDataBaseName, ApplicationDescription applicationInfo, DomainDescription newDomain, IDomainInitialization domainInitialization, DataBaseCreationContext dbCreationContext, bool canWriteInExistingDataBase, bool isMultiAppliCompatible, out BusinessResult br)
        {
            return CreateDomainInDataBase(dataSource, logicalDataBaseName, applicationInfo, newDomain, string.Empty, domainInitialization, dbCreationContext, canWriteInExistingDataBase, isMultiAppliCompatible, out br);
        }

        /// <summary>
        /// Créée un domaine dans une base de données.
        /// Le point d'entrée est prioritairement une connexion sur le serveur, la base peut être spécifiée
        /// dans la chaîne de connexion mais ne peut être changée.
        /// </summary>
        /// <param name="dataSource">Serveur sur lequel se trouve la base à créer.</param>
        /// <param name="logicalDataBaseName">Database à créer.</param>
        /// <param name="applicationInfo">Description de l'application en cours.</param>
        /// <param name="domainInitialization">Description de l'initialisation en cours.</param>
        /// <param name="newDomain">Description du Domaine à créer.</param>
        /// <param name="dbCreationContext">Le contexte de création du domain.</param>
        /// <param name="dataSetLabel">Libellé du dataSet.</param>
        /// <param name="canWriteInExistingDataBase">Booléen indiquant si l'on peut ajouter un domaine à une base existante ou pas.</param>
        /// <param name="isMultiAppliCompatible">Valeur permettant de spécifier si cette base peut contenir plusieurs applications en son sein.</param>
        /// <param name="br">Contient notamment l'id d'un domaine en cas de succès.</param>
        /// <returns>Retourne la location du domaine avec les informations de la database créée.</returns>
        public static DomainLocation CreateDomainInDataBase(string dataSource, string logicalDataBaseName, ApplicationDescription applicationInfo, DomainDescription newDomain, string dataSetLabel, IDomainInitialization domainInitialization, DataBaseCreationContext dbCreationContext, bool canWriteInExistingDataBase, bool isMultiAppliCompatible, out BusinessResult br)
        {
            Lanlavik.Requires.NotNull(dbCreationContext, "dbCreationContext");            

            SqlHelper sqlh = new SqlHelper(dataSource);
            br = new BusinessResult();
            // When writing into an existing database is not allowed and the database already
            // exists, nothing is attempted and null is returned with a DatabaseExist violation.
            if (!canWriteInExistingDataBase && sqlh.ExistBase(logicalDataBaseName))
            {
                br.Violations.Add(DatabaseRef.DatabaseExist, BusinessViolationLevel.Error, "Errors.DatabaseExist", logicalDataBaseName);
                return null;
            }

            // Drops any DatabaseExist violation before the existence check.
            br.Clear(DatabaseRef.DatabaseExist);

            bool dbAlreadyExists = sqlh.ExistBase(logicalDataBaseName);
            if (!dbAlreadyExists)
            {
                //--Création de la base
                BusinessResult resPrepCreation = CreateDatabase(dataSource, logicalDataBaseName, isMultiAppliCompatible, domainInitialization, dbCreationContext, applicationInfo, dataSetLabel);
                if (!resPrepCreation.IsSuccess)
                {
                    br.Merge(resPrepCreation);
                    return null;
                }

                // After creation the database exists, so later failures in domain creation take
                // the path where the database is not dropped.
                dbAlreadyExists = true;
            }
            else
            {
                //--initialisation des schemas Framework, BP, Work s'ils existent pas
                // Le résultat n'est pas remonté : on peut initialiser le domaine même si un Framework/BP/Work n'a pas été installé.
                DataBaseManager.UpgradeOrCreateFrameworkSchemas(dataSource, logicalDataBaseName);
                SetDatabaseMetadata(dataSource, logicalDataBaseName, isMultiAppliCompatible, applicationInfo, dataSetLabel);
            }

            // The context is rebuilt so that the domain step sees the database as existing,
            // whether it was just created or already there.
            DataBaseCreationContext dataBaseCreationContext = new DataBaseCreationContext(dbCreationContext.Licence, dbCreationContext.DomainCreationMode, dbAlreadyExists);

            BusinessResult<DomainLocation> domainLocation = CreateDomainOnExistingDatabase(dataSource, dbAlreadyExists, isMultiAppliCompatible, logicalDataBaseName, domainInitialization, dataBaseCreationContext, dataSetLabel, applicationInfo, newDomain);
            
            if (domainLocation.IsSuccess)
            {
                return domainLocation.Value;
            }

            br.Merge(domainLocation);


            return null;
        }
        
        /// <summary>
        /// Créée un domaine dans une base de donnée déjà existante. Profile de création : (1) FindOrInsert d'un domaine de code 0 spécifique au Framework, (2) FindOrInsert d'au moins un client, avec sa license pour au moins une Application et  (3) FindOrCreate d'un domaine pour la licence associée au client de code 0 pour le Framework.
        /// </summary>
        /// <param name="dataSource">Serveur sur lequel se trouve la base à créer.</param>
        /// <param name="dbAlreadyExists">Renseigne si la base de données existe déjà</param>
        /// <param name="isMultiAppliCompatible">Valeur permettant de spécifier si cette base peut contenir plusieurs applications en son sein.</param>
        /// <param name="logicalDataBaseName">Database à créer.</param>
        /// <param name="domainInitialization">Description de l'initialisation en cours.</param>
        /// <param name="dbCreationContext">Le contexte de création du domain.</param>
        /// <param name="dataSetLabel">Libellé du dataSet.</param>
        /// <param name="applicationInfo">Description de l'application en cours.</param>
        /// <param name="newDomain">Description du Domaine à créer.</param>
        /// <returns>Retourne la location du domaine avec les informations de la database créée.</returns>
        public static BusinessResult<DomainLocation> CreateDomainOnExistingDatabase(string dataSource, bool dbAlreadyExists, bool isMultiAppliCompatible, string logicalDataBaseName, IDomainInitialization domainInitialization, DataBaseCreationContext dbCreationContext, string dataSetLabel, ApplicationDescription applicationInfo, DomainDescription newDomain)
        {
            SqlHelper sqlh = new SqlHelper(dataSource);

            BusinessResult<DomainLocation> br = new BusinessResult<DomainLocation>();

            if (domainInitialization == null)
            {
                throw new ArgumentNullException("domainInitialization");
            }

            if (applicationInfo == null)
            {
                throw new ArgumentNullException("applicationInfo");
            }

            DataBaseCreationMode initializationApplicationDataBaseCreationMode = domainInitialization.ApplicationDataBaseCreationMode;

            // When the database is file-based, exists, and is not multi-application, the scripts
            // and code initialization are skipped, since a copied reference database already holds
            // its content. In every other case the Framework schemas and initialization scripts
            // run here, even for a database that CreateDatabase has just initialized.
            if (!dbAlreadyExists || initializationApplicationDataBaseCreationMode != DataBaseCreationMode.FromFiles || (dbAlreadyExists && isMultiAppliCompatible))
            {
                br.Merge(DataBaseManager.UpgradeOrCreateFrameworkSchemas(dataSource, logicalDataBaseName));

                IEnumerable<string> sqlQueriesFileList = domainInitialization.GetDataBaseInitializationSqlRequests(dbCreationContext);

                if (sqlQueriesFileList != null)
                {
                    foreach (string f in sqlQueriesFileList)
                    {
                        try
                        {
                            sqlh.ExecuteScriptStream(f, logicalDataBaseName);
                        }
                        catch (SqlException err)
                        {
                            SqlExceptionHandler.Analyze(err, br);
                            // The database is dropped on failure only when this call is the one
                            // that created it; an existing database is left as it is.
                            if (!dbAlreadyExists)
                            {
                                sqlh.DeleteBase(logicalDataBaseName);
                            }

                            return br;
                        }
                    }
                }

                if (initializationApplicationDataBaseCreationMode == DataBaseCreationMode.FromCode)
                {
                    BusinessResult resGetDataBaseInitializationByCode = domainInitialization.GetDataBaseInitializationByCode(dbCreationContext, dataSource, logicalDataBaseName);
                    br.Merge(resGetDataBaseInitializationByCode);
                    // Any violation, warnings included, stops the process before the domain row is
                    // inserted.
                    if (resGetDataBaseInitializationByCode.HasViolations())
                    {
                        return br;
                    }
                }
            }

            try
            {
                IEnumerable<DomainDescription> listDomains = GetDomainsOfBase(dataSource, logicalDataBaseName);
                // Inserts the domain only when its id is not already in IP.Domain, so calling this
                // again for the same domain does not insert a second row.
                if (listDomains.IsNullOrEmpty() || !listDomains.Any(item => item.Id == newDomain.Id))
                {
                    AddDomainToApplicationDataBase(dataSource, logicalDataBaseName, newDomain);
                }
            }
            catch (SqlException err)
            {
                // Adds a generic SQL error and then the analysed details of the exception.
                br.Violations.Add(DatabaseRef.SqlExecutionError, BusinessViolationLevel.Error, "Errors.SqlExecutionError");

                if (!dbAlreadyExists)
                {
                    sqlh.DeleteBase(logicalDataBaseName);
                }

                SqlExceptionHandler.Analyze(err, br);
                
                return br;
            }

            return br;
        }
        
        public static BusinessResult CreateDatabase(string dataSource, string logicalDataBaseName, bool isMultiAppliCompatible, IDomainInitialization domainInitialization, DataBaseCreationContext dbCreationContext, ApplicationDescription applicationInfo, string datasetLabel)
        {
            if (domainInitialization == null)
            {
                throw new ArgumentNullException("domainInitialization");
            }
            SqlHelper sqlh = new SqlHelper(dataSource);
            BusinessResult res = new BusinessResult();

            //Quelles informations selon la cible de la base ?
            string physicalBaseFullPath = string.Empty;
            // A physical path is built only when IsAzure is set to false. When IsAzure is unset or
            // true the path stays empty.
            if (Configuration.SetupParameters.Default.Diagnostic.IsAzure.HasValue && !Configuration.SetupParameters.Default.Diagnostic.IsAzure.Value)
            {
                physicalBaseFullPath = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}.mdf", sqlh.DatabaseDirectoryPath, logicalDataBaseName);
            }

            DataBaseCreationMode dataBaseCreationMode = domainInitialization.ApplicationDataBaseCreationMode;

            switch (dataBaseCreationMode)
            {
                case DataBaseCreationMode.FromFiles:
                    // File-based creation needs direct access to the server's file system, which
                    // Azure hosting does not offer.
                    if (Configuration.SetupParameters.Default.Diagnostic.IsAzure.HasValue && Configuration.SetupParameters.Default.Diagnostic.IsAzure.Value)
                    {
                        throw new InvalidOperationException("Create a new database on Azure hosting with database files is not available");
                    }
                    
                    //Vérification du chemin d'accès aux fichiers de la base de référence
                    DataBaseFiles referenceDataBaseFiles = domainInitialization.GetApplicationDataBaseReferenceFiles(dbCreationContext);
                    // With no reference data file, nothing is created and res stays empty, yet the
                    // following steps still run against a database that was not created.
                    if (!String.IsNullOrEmpty(referenceDataBaseFiles.DataFileName))
                    {
                        CreateApplicationDataBaseByCopy(dataSource, logicalDataBaseName, physicalBaseFullPath, referenceDataBaseFiles, applicationInfo, out res);
                    }
                    
                    break;
                case DataBaseCreationMode.FromScript:
                case DataBaseCreationMode.FromCode:
                    CreateApplicationDataBaseFromScratch(dataSource, logicalDataBaseName, physicalBaseFullPath, applicationInfo, out res);
                    break;
                default:
                    string exceptionMessage = string.Format(CultureInfo.CurrentCulture, "ApplicationDataBaseCreationMode value {0} not implemented", dataBaseCreationMode);
                    throw new InvalidOperationException(exceptionMessage);
            }

            if (res.HasViolations())
            {
                //On supprime la base uniquement si elle est en erreur et qu'elle n'existait pas au départ
                if (!res.HasViolations(DatabaseRef.DatabaseExist))
                {
                    //Suppression de la base s'il existe pour ne pas polluer l'esclave
                    sqlh.DeleteBaseIfExists(logicalDataBaseName);
                }
                return res;
            }

            // Spécifique. La base est toujours créée sur le Master si Création en local ou Azure alors on applique le traitement de création du schéma Framework.
            // Attention la création de base sur un esclave grâce au script CREATE DATABASE ... AS COPY OF [{master}].{base} ne créer pas le schema IP, 
            // le schéma IP est bien généré sur la base esclave, mais pas les procédures stockées, ni les users de la base master non repris en copie de base. 
            // Ce qui rend impossible la créaiton de domain s'il y a plusieurs serveurs. Il faut que le client se connecte sur tous ces hosting avec ses identifiants pour qu'il
            // puisse fonctionner pour la création du domain sur un esclave.
            res.Merge(DataBaseManager.UpgradeOrCreateFrameworkSchemas(dataSource, logicalDataBaseName));

            SetDatabaseMetadata(dataSource, logicalDataBaseName, isMultiAppliCompatible, applicationInfo, datasetLabel);
            
            // Copied databases already hold the application content; only script and code modes
            // need initializing.
            if (dataBaseCreationMode != DataBaseCreationMode.FromFiles)
            {
                res.Merge(InitializeDatabaseForApplication(domainInitialization, dbCreationContext, dataSource, logicalDataBaseName));
            }
            
            return res;
        }

        /// <summary>
        /// Application sur la base de données de l'initialisation voulue.
        /// </summary>
        /// <param name="domainInitialization">Méthodes d'initialisations du domaine.</param>
        /// <param name="dbCreationContext">Le contexte de création du domain.</param>
        /// <param name="dataSource">Dataset à initialiser</param>
        /// <param name="logicalDataBaseName">Nom de la database.</param>
        /// <returns>Retourne un BusinessResult.</returns>
        private static BusinessResult InitializeDatabaseForApplication(IDomainInitialization domainInitialization, DataBaseCreationContext dbCreationContext, string dataSource, string logicalDataBaseName)
        {
            SqlHelper sqlh = new SqlHelper(dataSource);
            BusinessResult res = new BusinessResult();

            DataBaseCreationMode dataBaseCreationMode = domainInitialization.ApplicationDataBaseCreationMode;

            if (dataBaseCreationMode == DataBaseCreationMode.FromScript)
            {
                IEnumerable<string> sqlQueriesFileList = domainInitialization.GetDataBaseInitializationSqlRequests(dbCreationContext);
                
                if (sqlQueriesFileList != null)
                {
                    foreach (string f in sqlQueriesFileList)
                    {
                        try
                        {
                            sqlh.ExecuteScriptStream(f, logicalDataBaseName);
                        }
                        catch (SqlException err)
                        {
                            SqlExceptionHandler.Analyze(err, res);
                            // Unlike the domain creation path, this drops the database whatever
                            // its earlier state; it is reached only from creation.
                            sqlh.DeleteBaseIfExists(logicalDataBaseName);
                            return res;
                        }
                    }
                }
            }

            if (dataBaseCreationMode == DataBaseCreationMode.FromCode)
            {
                BusinessResult resInitializeDataBase = domainInitialization.GetDataBaseInitializationByCode(dbCreationContext, dataSource, logicalDataBaseName);
                res.Merge(resInitializeDataBase);

                // Any violation, warnings included, returns early.
                if (resInitializeDataBase.HasViolations())
                {
                    return res;
                }
            }

            return res;
        }
        
        /// <summary>
        /// Méthode de mise à jour des meta données d'une base de données.
        /// </summary>
        /// <param name="dataSource">Serveur contenant la base de données dont il faut mettre à jour les meta données.</param>
        /// <param name="logicalDataBaseName">Nom de la base de données.</param>
        /// <param name="isMultiAppliCompatible">Indique si la base est compatible multi-applicatif.</param>
        /// <param name="applicationInfo">Infos sur l'application courante.</param>
        /// <param name="datasetLabel">Label du dataset.</param>
        private static void SetDatabaseMetadata(string dataSource, string logicalDataBaseName, bool isMultiAppliCompatible, ApplicationDescription applicationInfo, string datasetLabel)
        {
            SqlHelper sqlh = new SqlHelper(dataSource);
            BaseExtendedProperties bep = sqlh.GetExtendedPropertiesOfCurrentDataBase(logicalDataBaseName);

            // Se prémunir contre tout contenu null
            if (datasetLabel == null)
            {
                datasetLabel = string.Empty;
            }

            // A multi-application database is tagged "Schema" instead of an application name, and
            // its label is always overwritten.
            if (isMultiAppliCompatible)
            {
                if (bep == null || !bep.ExtendedProperties.ContainsKey("ApplicationName"))
                {
                    sqlh.AddMetaData(logicalDataBaseName, "ApplicationName", MULTIAPPLICATION_DATABASE_TAG);
                }
                else
                {
                    sqlh.UpdateMetaData(logicalDataBaseName, "ApplicationName", MULTIAPPLICATION_DATABASE_TAG);

                    // Suppression du VersionBase à la création de DATABASE ; Cette propriété n'a plus de sens désormais car c'est la famille de version qui sera mise à jour.
                    // Exemple : EDITIQUE 4.0.0.0 ne mettra plus a jour la version base car les versions se suivent. Par contre BASE 4.1.0.0 vas faire évoluer le VersionBase  donc 
                    // dans ce cas de figure on met à jour le VersionBase
                    if (bep.ExtendedProperties.ContainsKey("VersionBase"))
                    {
                        sqlh.DeleteMetaData(logicalDataBaseName, "VersionBase");
                    }
                }

                if (bep == null || !bep.ExtendedProperties.ContainsKey("DataSetLabel"))
                {
                    sqlh.AddMetaData(logicalDataBaseName, "DataSetLabel", datasetLabel);
                }
                else
                {
                    sqlh.UpdateMetaData(logicalDataBaseName, "DataSetLabel", datasetLabel);
                }
            }
            else
            {
                // On a single-application database existing tags are never overwritten;
                // ApplicationName and VersionBase are written only together and only when the
                // application is known.
                if (bep == null || !bep.ExtendedProperties.ContainsKey("ApplicationName"))
                {
                    if (applicationInfo != null)
                    {
                        sqlh.AddMetaData(logicalDataBaseName, "ApplicationName", applicationInfo.ApplicationName);
                        // The new database is marked with the highest schema version the
                        // application supports.
                        sqlh.AddMetaData(logicalDataBaseName, "VersionBase", applicationInfo.VersionBaseMax);
                    }
                }

                if (bep == null || !bep.ExtendedProperties.ContainsKey("DataSetLabel"))
                {
                    sqlh.AddMetaData(logicalDataBaseName, "DataSetLabel", datasetLabel);
                }
            }
        }

        /// <summary>
        /// Création d'une base de donnée à partir de 0, le schéma appelé GR doit exister.
        /// </summary>
        /// <param name="dataSource">Serveur connecté sur lequel créer la base.</param>
        /// <param name="logicalBaseName">Nom de la base à créer.</param>
        /// <param name="physicalBaseFullPath">Nom et chemin physique de la base.</param>
        /// <param name="applicationInfo">Description de l'application.</param>
        /// <param name="br">Parameter out qui renvoi un BusinessResult avec les informations de résultat de la fonction.</param>
        public static void CreateApplicationDataBaseFromScratch(string dataSource, string logicalBaseName, string physicalBaseFullPath, ApplicationDescription applicationInfo, out BusinessResult br)
        {
            SqlHelper sqlh = new SqlHelper(dataSource);
            br = new BusinessResult();

            // Reports an existing database as DatabaseExist so that the caller knows not to drop
            // it.
            if (sqlh.ExistBase(logicalBaseName))
            {
                br.Violations.Add(DatabaseRef.DatabaseExist, BusinessViolationLevel.Error, "Errors.DatabaseExist", logicalBaseName);
                return;
            }

            if (Configuration.SetupParameters.Default.Diagnostic.IsAzure.HasValue && Configuration.SetupParameters.Default.Diagnostic.IsAzure.Value)
            {
                // On Azure the database is created by name only; 60 is passed as the second
                // argument and no file path is used.
                sqlh.CreateBase(logicalBaseName, 60);
            }
            else
            {
                sqlh.CreateBase(logicalBaseName, physicalBaseFullPath);
            }
        }
        
        /// <summary>
        /// Créé une base à partir des valeurs des paramètres d'entrée.
        /// </summary>
        /// <param name="dataSource">Serveur connecté sur lequel créer la base.</param>
        /// <param name="logicalBaseName">Nom de la base à créer.</param>
        /// <param name="physicalBaseFullPath">Nom et chemin physique de la base.</param>
        /// <param name="dbReferenceFiles">Description des fichiers de base de référence à utiliser.</param>
        /// <param name="applicationInfo">Description de l'application.</param>
        /// <param name="br">Parameter out qui renvoi un BusinessResult avec les informations de résultat de la fonction.</param>
        public static void CreateApplicationDataBaseByCopy(string dataSource, string logicalBaseName, string physicalBaseFullPath, DataBaseFiles dbReferenceFiles, ApplicationDescription applicationInfo, out BusinessResult br)
        {
            SqlHelper sqlh = new SqlHelper(dataSource);

            br = new BusinessResult();

            //Chemin d'accès à la base de référence
            string referenceFilesDirectoryPath = sqlh.DatabaseDirectoryPath;

            //Base de destination
            // Seul le nom du fichier log de la base de référence
            string logBaseFileName = logicalBaseName + "_log";
            String logBaseFullPath = logBaseFileName + ".ldf";
            String physicalLogFullPath = sqlh.DatabaseDirectoryLogPath + "\\" + logBaseFullPath;

            try
            {
                if (sqlh.ExistBase(logicalBaseName))
                {
                    br.Violations.Add(DatabaseRef.DatabaseExist, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.Other, "Errors.DatabaseExist", logicalBaseName);
                    return;
                }

                // Copie des fichiers
                //Base de référence
                String referenceFile = referenceFilesDirectoryPath + "\\" + dbReferenceFiles.DataFileName;

                if (sqlh.ExistFile(referenceFile))
                {
                    // The data file is copied to physicalBaseFullPath but attached from the
                    // reference directory under the logical name; both are the server's data
                    // directory.
                    sqlh.CopyFiles(referenceFile, physicalBaseFullPath);
                }
                else
                {
                    br.Violations.Add(DatabaseRef.DatabaseRefDoesNotExist, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.Other, "Errors.DatabaseRefNotFound", dbReferenceFiles.DataFileName);
                    return;
                }

                //Log
                if (br.IsSuccess && !String.IsNullOrEmpty(dbReferenceFiles.LogFileName))
                {
                    String referenceLogFile = referenceFilesDirectoryPath + "\\" + dbReferenceFiles.LogFileName;
                    if (sqlh.ExistFile(referenceLogFile))
                    {
                        sqlh.CopyFiles(referenceLogFile, physicalLogFullPath);
                    }
                    else
                    {
                        br.Violations.Add(DatabaseRef.DatabaseRefDoesNotExist, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.Other, "Errors.LogbaseRefNotFound", dbReferenceFiles.LogFileName);
                        return;
                    }
                }

                //Attachement de la base en lecture écriture
                sqlh.AttachBase(logicalBaseName, logicalBaseName, referenceFilesDirectoryPath, sqlh.DatabaseDirectoryLogPath, logBaseFileName, null);

                // La collation de la database doit être Latin1_General_CI_AS.
                System.Data.SqlClient.SqlConnection.ClearPool(new Lanlavik.Data.ConnectBase(dataSource, logicalBaseName, string.Empty, string.Empty, ConnectionType.DirectConnection).CurrentConnection);

                // A failed collation check is only traced and does not fail the creation.
                try {
                    using (Lanlavik.Data.ConnectBase connectBase = new Lanlavik.Data.ConnectBase(dataSource, logicalBaseName, string.Empty, string.Empty, ConnectionType.DirectConnection))
                    {
                        connectBase.Open();

                        string serverCollationString = String.Empty;

                        string sqlCommand = "SELECT TOP 1 collation_name FROM sys.databases WHERE name = @LogicalBaseName";

                        System.Data.SqlClient.SqlCommand cmd = connectBase.CreateSqlCommand(sqlCommand);
                        cmd.Parameters.Add(SqlParameterHelper.GetParameter("@LogicalBaseName", logicalBaseName));
                        
                        object tmpResult = cmd.ExecuteScalar();
                        if (tmpResult != null)
                        {
                            serverCollationString = tmpResult.ToString();
                        }
                        
                        string expectedServerCollation = "Latin1_General_CI_AS";
                        // A collation other than Latin1_General_CI_AS gives only a warning, and
                        // the database is kept.
                        if(string.Compare(expectedServerCollation,serverCollationString, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // FAH -> Le schéma des domaine était déjà en erreur. si le serveur de production présente cette même erreur,
                            // on risque d'avoir des dysfonctionnements important, des tests manuels seront donc indispensables.
                            BusinessViolation  businessViolation = br.Violations.Add(DatabaseRef.DatabaseWrongCollation, BusinessViolationLevel.Warning, Lanlavik.Data.Internal.ResourceTypes.Other, "Errors.DatabaseCreationWrongCollation", logicalBaseName, dbReferenceFiles.DataFileName, serverCollationString, expectedServerCollation);
                            Trace.WriteLine(businessViolation.Message);
                        }
                    }
                }
                catch (SqlException err)
                {
                    // Message informatif seulement.
                    Trace.Write(err, string.Format(CultureInfo.InvariantCulture, "(CreateApplicationDataBaseByCopy) Impossible de vérifier la collation sur la nouvelle base '{0}'.", logicalBaseName));
                }
            }
            catch (SqlException err)
            {
                Trace.Write(err);
                // The database is dropped if it was attached; otherwise the copied files are
                // deleted. Deleting must come before Analyze so that the cleanup runs even if
                // Analyze fails.
                ClearDataBaseAfterCreationFail(dataSource, logicalBaseName, physicalBaseFullPath, physicalLogFullPath);
                SqlExceptionHandler.Analyze(err, br);
            }
            catch (FileStreamThroughSqlServerException err)
            {
                br.Violations.Add(DatabaseRef.DatabaseCreationFault, BusinessViolationLevel.Error, Lanlavik.Data.Internal.ResourceTypes.Other, "Errors.DatabaseCreationFault", logicalBaseName, err.Message);
                Trace.Write(err);
            }
        }

        /// <summary>
        /// Supprime la base.
        /// </summary>
        /// <param name="dataSource">Serveur connecté sur lequel la base a été créée.</param>
        /// <param name="logicalBaseName">Nom de la base créée.</param>
        /// <param name="physicalBaseFullPath">Nom et chemin physique de la base.</param>
        /// <param name="physicalLogPath">Chemin physique du log</param>
        private static void ClearDataBaseAfterCreationFail(string dataSource, string logicalBaseName, string physicalBaseFullPath, string physicalLogPath)
        {
            SqlHelper sqlh = new SqlHelper(dataSource);
            // Once attached, the files belong to SQL Server and must be removed by dropping the
            // database.
            if (sqlh.ExistBase(logicalBaseName))
            {
                sqlh.DeleteBase(logicalBaseName);
            }
            else
            {
                sqlh.DeleteFile(physicalBaseFullPath);
                sqlh.DeleteFile(physicalLogPath);
            }
        }

        /// <summary>
        /// Méthode d'ajout d'un domaine dans la table interne des domaines.
        /// </summary>
        /// <param name="dataSource">Serveur connecté sur lequel la base a été créée.</param>
        /// <param name="baseName">Nom de la base à créer.</param>
        /// <param name="domainInfo">Description du domaine à ajouter.</param>
        public static void AddDomainToApplicationDataBase(string dataSource, string baseName, DomainDescription domainInfo)
        {
            using (ConnectBase connect = new ConnectBase(dataSource, baseName, string.Empty, string.Empty, ConnectionType.DirectConnection))
            {
                connect.Open();
                // Always inserts the domain as activated. A duplicate id fails with a SqlException
                // to the caller.
                string sqlCommand = "INSERT INTO [IP].[Domain]([Id],[IsActivated],[Name]) VALUES(@Id,1,@Name)";

                using (SqlCommand cmd = connect.CreateSqlCommand(sqlCommand))
                {
                    cmd.Parameters.Add(SqlParameterHelper.GetParameter("Id", domainInfo.Id));
                    cmd.Parameters.Add(SqlParameterHelper.GetParameter("Name", domainInfo.Name));
                    cmd.ExecuteNonQuery();
                }

            }
        }

        /// <summary>
        ///  Méthode retournant la collection des domaines (des informations des domaines) pour la base de données désignée par le paramètre baseName.
        /// </summary>
        /// <param name="baseName">Nom de la base dont il faut récupérer la liste des domaines.</param>
        /// <returns>Retourne la collection des domaines (des informations des domaines) pour la base de données désignée par le paramètre baseName.</returns>
        public static Collection<DomainDescription> GetDomainsOfBase(string baseName)
        {
            // An empty data source is passed to Connect as is; what server it then uses is up to
            // Connect.
            return GetDomainsOfBase(string.Empty, baseName);
        }

        /// <summary>
        /// Méthode retournant la collection des domaines (des informations des domaines) pour la base de données désignée par le paramètre baseName.
        /// </summary>
        /// <param name="dataSource">Database à rechercher.</param>
        /// <param name="baseName">Nom de la base dont il faut récupérer la liste des domaines.</param>
        /// <returns>Retourne la collection des domaines (des informations des domaines) pour la base de données désignée par le paramètre baseName.</returns>
        public static Collection<DomainDescription> GetDomainsOfBase(string dataSource, string baseName)
        {
            //Requête
            string cmdString = "Select distinct IP.Domain.Id, IP.Domain.Name from IP.Domain";

            Collection<DomainDescription> clientList = new Collection<DomainDescription>();

            using (Lanlavik.Progiciel.Data.Connect connect = new Lanlavik.Progiciel.Data.Connect(dataSource, baseName, string.Empty, string.Empty, ConnectionType.DirectConnection))
            {
                connect.Open();

                using (SqlCommand cmd = connect.CreateSqlCommand(cmdString))
                {
                    // The reader is not disposed here; it is closed when the command and the
                    // connection are disposed.
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        DomainDescription client = new DomainDescription();
                        client.Id = reader.GetInt32(0);
                        // GetString throws on a NULL name, so every domain row must have a name.
                        client.Name = reader.GetString(1);

                        clientList.Add(client);
                    }
                }
            }

            return clientList;
        }

        /// <summary>
        /// Renvoir la liste des id client par licence
        /// </summary>
        /// <param name="applicationName">Nom de l'application</param>
        /// <param name="domainId">Id du domaine dont il faut retourner la liste des type</param>
        /// <returns>Renvoie la liste des clients de type collection associés à un identifiant de domaine.</returns>
        public static Collection<string> GetClientOfDomain(string applicationName, int domainId)
        {
            Collection<string> typesList = new Collection<string>();
            // Uses the default connection, not a given server, so only the Framework database is
            // read.
            using (Lanlavik.Progiciel.Data.Connect connect = new Lanlavik.Progiciel.Data.Connect())
            {
                connect.Open();
                string sqlCommand = "Select ClientId from [IP].[Licence] where DomainId = @DomainId and ApplicationName = @ApplicationName";
                using (SqlCommand cmd = connect.CreateSqlCommand(sqlCommand))
                {
                    cmd.Parameters.Add(SqlParameterHelper.GetParameter("DomainId", domainId));
                    cmd.Parameters.Add(SqlParameterHelper.GetParameter("ApplicationName", applicationName));
                    SqlDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        // ToString turns a NULL client id into an empty string, and the entry is
                        // still added.
                        typesList.Add(reader[0].ToString());
                    }
                }
            }

            return typesList;
        }

        /// <summary>
        /// Méthode de génération d'un nom de base.
        /// </summary>
        /// <param name="isFAH">Indique si la base générée est une base pour FA-Hosting ou pas.</param>
        /// <param name="applicationRadical">Nom radical de l'application en cours.</param>
        /// <param name="domainId">Identifiant du Domaine de la base.</param>
        /// <param name="label">Libellé de la base.</param>
        /// <param name="datasetId">Id du dataset de type string.</param>
        /// <returns>Retourne le nom généré.</returns>
        public static string GenerateDatabaseName(bool isFAH, string applicationRadical, int domainId, string label, string datasetId = "")
        {
            if (!String.IsNullOrEmpty(label))
            {
                // Adds an underscore only before a label that is present, so no underscore is left
                // at the end.
                label = string.Format(CultureInfo.InvariantCulture, "_{0}", label);
            }
            
            if (!isFAH)
            {
                // Example: radical "APP", domain 18 and label "TEST" give "APP_18_TEST". With
                // isFAH, the dataset id takes the place of the domain id, and with the default
                // empty dataset id this gives "APP__TEST".
                return string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", applicationRadical, domainId, label);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", applicationRadical, datasetId, label);
            }
        }
        
        /// <summary>
        /// Liste les bases de données et leur description à partir des prototypes de base.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs.</param>
        /// <param name="datasetLabel">Libellé de l'occurrence du dataset recherchée.</param>
        /// <param name="domainId">Id du domaine recherché.</param>
        /// <returns>Retourne la liste des bases de données et leur description.</returns>
        public static IEnumerable<DomainLocation> GetDomainOccurences(string[] dataSources, string datasetLabel, int domainId)
        {
            return DomainLocationSearchProviderInstance.GetDomainOccurences(dataSources, datasetLabel, domainId);
        }

        /// <summary>
        /// Monte la liste des bases sur un ensemble de serveurs.
        /// </summary>
        /// <param name="dataSources">Liste des serveurs sur lesquels rechercher la liste des bases.</param>
        /// <returns>Retourne la liste des bases trouvées.</returns>
        public static IEnumerable<DomainLocation> GetDatabases(string[] dataSources)
        {
            if(dataSources == null)
            {
                return null;
            }
            
            SqlException errorRaised = null;
            Collection<DomainLocation> dbLocationCollection = new Collection<DomainLocation>();

            foreach (string currentDbSource in dataSources)
            {
                // Suppresses any ambient transaction so that the catalog query against each server
                // does not enlist in the caller's transaction.
                using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
                {
                    using (SqlConnection sqlconnectionBase = SqlHelper.GetSqlConnectionWithAdminIP(currentDbSource, "IW-Master"))
                    {
                        try
                        {
                            sqlconnectionBase.Open();
                        }
                        catch (SqlException err)
                        {
                            Trace.Write(err);
                            errorRaised = err;
                            // Skips this server and keeps the error; whether it is thrown is
                            // decided after the loop.
                            continue;
                        }

                        using (SqlCommand cmd = new System.Data.SqlClient.SqlCommand("IW.GetDataBasesList", sqlconnectionBase))
                        {
                            cmd.CommandType = System.Data.CommandType.StoredProcedure;
                            // Allows 120 seconds, because listing every database on a server can
                            // take longer than the default timeout.
                            cmd.CommandTimeout = 120;

                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Initialise le nouvel objet retourné
                                    DomainLocation dbLocation = new DomainLocation();

                                    //Path des Sources
                                    dbLocation.DataSource = currentDbSource;

                                    dbLocation.BaseExtendedProperties = new BaseExtendedProperties();

                                    // Initialiser le DataBaseName
                                    dbLocation.BaseExtendedProperties.DataBaseName = reader.GetString(0);
                                    // Add throws on a key that is already there; each location
                                    // gets a new, empty dictionary, so the three keys are always
                                    // new.
                                    dbLocation.BaseExtendedProperties.ExtendedProperties.Add("ApplicationName", reader.GetString(1));
                                    dbLocation.BaseExtendedProperties.ExtendedProperties.Add("DataSetLabel", reader.GetString(2));
                                    dbLocation.BaseExtendedProperties.ExtendedProperties.Add("VersionBase", reader.GetString(3));

                                    // Initialiser le DataBaseState
                                    try
                                    {
                                        // Older versions of the stored procedure return only four
                                        // columns; without a fifth column the database is taken as
                                        // online.
                                        if (reader.FieldCount >= 5)
                                        {
                                            // A state value of 1 marks a database being restored,
                                            // and restoring databases are filtered out when a
                                            // client id is given.
                                            dbLocation.DataBaseState = !reader.IsDBNull(4) && reader.GetInt32(4) == 1 ? DataBaseState.Restoring : DataBaseState.Online;
                                        }
                                        else
                                        {
                                            dbLocation.DataBaseState = DataBaseState.Online;
                                        }
                                    }
                                    catch (InvalidCastException)
                                    {
                                        // FAH : le DataBaseState peut valoir NULL
                                        dbLocation.DataBaseState = DataBaseState.Online;
                                    }

                                    dbLocationCollection.Add(dbLocation);
                                }
                            }
                            // Clears parameters before the command is disposed; the stored
                            // procedure is called without parameters.
                            cmd.Parameters.Clear();
                        }
                    }
                }
            }

            // Throws the last connection error only when no server returned any database, so one
            // unreachable server among several does not hide the others. Example: three servers,
            // two down, one answering with four databases gives those four and no exception.
            if (dbLocationCollection.Count == 0 && errorRaised != null)
            {
                throw errorRaised;
            }

            return dbLocationCollection;
        }

        /// <summary>
        /// Permet de récupérer les instances SQL Server définie sur une machine et leurs version.
        /// </summary>
        /// <returns>retourne la liste des instances SQL Serveur (nom + version).</returns>
        public static IEnumerable<SqlServerInstance> GetDataSourcesVersion()
        {
            List<SqlServerInstance> result = new List<SqlServerInstance>();

            foreach (var dataSource in SqlHelper.GetDataSources())
            {
                try
                {
                    // Servers whose version cannot be read are left out of the list, not returned
                    // with an empty version.
                    result.Add(new SqlServerInstance() { Name = dataSource, Version = SqlServerVersionCache.Instance.GetSqlServerVersion(dataSource) });
                }
                catch (SqlHelperException)
                {
                    // Un souci est remontée peut être la version du serveur, on l'ignore.
                }
            }
            return result;
        }
    }
}
