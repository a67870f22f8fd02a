using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Transactions;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using Lanlavik.Data.Internal;
using Lanlavik.Diagnostics;
using Lanlavik.Data.Pagination;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>Gives access and basic help to manipulate SQL Server DBs</summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        #region Upgrade

        internal BusinessResult<Version> UpgradeOrCreateSchemas(string logicalDataBaseName, Collection<string> schemaNames, string resourceAssemblyName, Func<Assembly, IOrderedEnumerable<string>> searchDifferentialScriptNames, Func<Assembly, IOrderedEnumerable<string>> searchfullScriptNames)
        {
            #region Verif param

            if (schemaNames == null)
            {
                throw new ArgumentNullException("schemaNames");
            }

            #endregion


            var result = new BusinessResult<Version>();

            Assembly resourcesAssembly = null;
            try
            {
                resourcesAssembly = Assembly.Load(resourceAssemblyName);
            }
            catch (Exception ex)
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.ResourceAssemblyLoadError, "Errors.ResourceAssemblyLoadError", resourceAssemblyName, ex.Message);

                return result;
            }


            // On récupère la version du schema 
            var databaseSchemaWithVersionNumberList = GetSchemasVersion(logicalDataBaseName);

            // On cherche les ressources différentielles
            var differentialResources = searchDifferentialScriptNames(resourcesAssembly);

            // If at least one of the requested schemas already has a version, the differential
            // path is taken; otherwise the full scripts build the schemas from scratch.
            if (DictionnaryContainsOneKey(databaseSchemaWithVersionNumberList, schemaNames))
            {
                // BDD déjà à l'état

                // On récupère la version courante de la BD
                var schemaWithVersionNumberForUpdate = new Dictionary<string, Version>();
                foreach (var schema in schemaNames)
                {
                    if (databaseSchemaWithVersionNumberList.ContainsKey(schema))
                    {
                        schemaWithVersionNumberForUpdate.Add(schema, databaseSchemaWithVersionNumberList[schema]);
                    }
                }

                // When the listed schemas hold different versions, the highest one is taken as the
                // starting point for every schema.
                Version databaseSchemaCurrentVersion = schemaWithVersionNumberForUpdate.Values.Max();

                // On ordonne les ressources differentielles
                try
                {
                    IOrderedEnumerable<SqlOrXmlRessourceScriptNameWithVersion> orderedSqlScriptNames = GetSqlScriptNamesOrderedByVersionAndName(differentialResources);

                    Version previousAppliedScriptVersion = null;
                    foreach (SqlOrXmlRessourceScriptNameWithVersion script in orderedSqlScriptNames)
                    {
                        // si les 2 versions sont différentes : MAJ

                        // pour les fichier sql avec version

                        if (!string.IsNullOrEmpty(script.FullName) &&
                            script.Version != null &&
                            (databaseSchemaCurrentVersion.CompareTo(script.Version) < 0))
                        {
                            // le test pour la mise à jour des version schema se fait ici et non en sortie de boucle au cas ou l'on update seulement les dernier fichiers differentiels 

                            // si on a déjà deux version on teste si on a à mettre à jour le schema
                            if (previousAppliedScriptVersion != null && (previousAppliedScriptVersion.CompareTo(script.Version) < 0))
                            {
                                SetSchemasVersion(logicalDataBaseName, schemaNames, previousAppliedScriptVersion);
                                result.Value = previousAppliedScriptVersion;
                            }


                            // A failing script is merged into the result and stops the loop, so
                            // the version is not advanced past it.
                            var scriptResult = HandleRessource(logicalDataBaseName, resourceAssemblyName, script.FullName);
                            result.Merge(scriptResult);
                            if (!scriptResult.IsSuccess)
                            {
                                return result;
                            }

                            previousAppliedScriptVersion = script.Version;
                        }
                    }

                    // après la boucle on fait les tests avec les valeurs existantes
                    if ((previousAppliedScriptVersion != null) && (result.Value != previousAppliedScriptVersion))
                    {
                        SetSchemasVersion(logicalDataBaseName, schemaNames, previousAppliedScriptVersion);
                        result.Value = previousAppliedScriptVersion;
                    }

                }
                catch (FormatException ex)
                {
                    result.AddError(BusinessErrorKinds.DatabaseRef.ResourceNameBadFormat, ex.Message);

                    return result;
                }

            }
            else
            {
                // Nouvelle installation

                var searchFullScript = searchfullScriptNames(resourcesAssembly);

                foreach (var resourceName in searchFullScript)
                {
                    result.Merge(HandleRessource(logicalDataBaseName, resourceAssemblyName, resourceName));
                }

                if (!result.IsSuccess)
                {
                    return result;
                }

                // On intègre les scripts différentiels

                { 
                    // Même assemblée pour les deux 

                    // on recup la dernière version pour le retour de fonction
                    Version lastVersion = null;

                    // No differential script is run on a fresh install; the list is only read to
                    // find the version to record.
                    try
                    {
                        IOrderedEnumerable<SqlOrXmlRessourceScriptNameWithVersion> orderedSqlScriptNames = GetSqlScriptNamesOrderedByVersionAndName(differentialResources);

                        if (orderedSqlScriptNames.Any())
                        {
                            SqlOrXmlRessourceScriptNameWithVersion lastResource = orderedSqlScriptNames.Last();

                            lastVersion = lastResource.Version;
                        }
                  
                    }
                    finally
                    {
                        //Récupération de la version de la dll si l'incrémental ne remonte pas de version
                        if (lastVersion == null)
                        {
                            // This falls back to the resource assembly version when there are no
                            // differential scripts.
                            lastVersion = resourcesAssembly.GetName().Version;
                        }

                        // On set la version du schema de la base avec le nom de l'assemblée 
                        SetSchemasVersion(logicalDataBaseName, schemaNames, lastVersion);

                        result.Value = lastVersion;
                    }
                 
                }
            }

            return result;
        }

        private static IOrderedEnumerable<string> SearchDifferentialScriptNames(Assembly resourcesAssembly)
        {
            var resourceNames = resourcesAssembly.GetManifestResourceNames();


            // This keeps only resources whose name contains the marker and ends in .sql or .xml,
            // ignoring case. The order here is by name; version ordering is done later.
            IOrderedEnumerable<string> result = resourceNames
                .Where(r => r.Contains("Sql.DifferentialScript.") && (r.EndsWith(".sql", StringComparison.OrdinalIgnoreCase) || r.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
                .OrderBy(r => r);

            return result;
        }

        private static IOrderedEnumerable<string> SearchFullScriptNames(Assembly resourcesAssembly)
        {

            var resourceNames = resourcesAssembly.GetManifestResourceNames();


            // This uses the same filter as the differential search but with the full-script
            // marker, and runs in name order.
            IOrderedEnumerable<string> result = resourceNames
                .Where(r => r.Contains("Sql.FullScript.") && (r.EndsWith(".sql", StringComparison.OrdinalIgnoreCase) || r.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
                .OrderBy(r => r);

            return result;
        }

        internal event EventHandler RessourceHandled;
        #endregion

        #region HandleRessource

        /// <summary>
        /// Traite une ressource
        /// </summary>
        /// <param name="logicalDataBaseName">nom de la base de donnée ciblé</param>
        /// <param name="resourceAssemblyName">nom de l'assemblée contenant la ressource</param>
        /// <param name="resourceName">nom de la ressource</param>
        /// <returns>bilan de l'exécution de la ressource</returns>
        /// <remarks>gère les ressources de type SQL.</remarks>
        public BusinessResult HandleRessource(string logicalDataBaseName, string resourceAssemblyName, string resourceName)
        {
            if (resourceName == null)
            {
                throw new ArgumentNullException("resourceName");
            }

            var result = new BusinessResult();

            try
            {
                // This dispatches on the last four characters. The match ignores case. A name
                // shorter than four characters throws ArgumentOutOfRangeException.
                switch (resourceName.Substring(resourceName.Length - 4).ToLowerInvariant())
                {
                    case ".sql":
                        // This allows a 1200-second timeout for each script.
                        ExecuteScriptResource(logicalDataBaseName, resourceAssemblyName, resourceName, 1200, null);
                        break;
                    case ".xml":
                        // XML resources are accepted by the name filters but are not handled.
                        // NotImplementedException is not caught here, so it propagates to the
                        // caller.
                        throw new NotImplementedException();
                }
            }
            catch (SqlException ex)
            {
                // les paramètres dés fois nullables ne passe pas au Resx , tt passer en object
                object[] args = { resourceAssemblyName, resourceName, ex.LineNumber, ex.Number, ex.Message };
                string m = FrameworkResources.Instance.GetString("Errors.HandleResourceError", args);

                Trace.WriteLine(m);

                // Analyze may add specific errors of its own. The generic error is added only when
                // it added none, so a failed script is never reported as a success.
                SqlExceptionHandler.Analyze(ex, result);

                if (result.IsSuccess)
                {
                    result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.ServerMessage, "Errors.HandleResourceError", args);
                }
            }

            // The event fires after every resource, whether it failed or not.
            if (RessourceHandled != null)
            {
                var ev = new HandleRessourceEventArgs()
                {
                    LogicalDataBaseName = logicalDataBaseName,
                    ResourceAssemblyName = resourceAssemblyName,
                    ResourceName = resourceName
                };

                RessourceHandled(this, ev);
            }

            return result;
        }

        #endregion

        internal static IOrderedEnumerable<SqlOrXmlRessourceScriptNameWithVersion> GetSqlScriptNamesOrderedByVersionAndName(IEnumerable<string> sqlScriptNames)
        {
            var orderedSqlScriptNames = new List<SqlOrXmlRessourceScriptNameWithVersion>();

            // An empty but ordered sequence is returned when the input is null, so callers can
            // still use Any and Last.
            IOrderedEnumerable<SqlOrXmlRessourceScriptNameWithVersion> result = Enumerable.Empty<SqlOrXmlRessourceScriptNameWithVersion>().OrderBy(x => x.BaseName);

            SqlOrXmlRessourceScriptNameWithVersion sqlScriptNameWithVersion;
            if (sqlScriptNames != null)
            {
                foreach (string sqlScriptName in sqlScriptNames)
                {
                    if (SqlOrXmlRessourceScriptNameWithVersion.TryGetSqlRessourceScriptNameWithVersion(sqlScriptName, out sqlScriptNameWithVersion))
                    {

                        orderedSqlScriptNames.Add(sqlScriptNameWithVersion);
                    }
                    else
                    {
                        // On laisse remonter l'exception dans la version du UpgradeOrCreateSchemas appelante
                        throw new FormatException(FrameworkResources.Instance.GetString("Errors.ResourceNameFormatError", sqlScriptName));
                    }
                }

                // Scripts are ordered by version, then by order number, then by label, so the last
                // item carries the highest version.
                result = orderedSqlScriptNames.OrderBy(r => r.Version).ThenBy(r => r.NoOrder).ThenBy(r => r.Libelle);
            }

            return result;
        }

        #region GetDatabaseSize

        /// <summary>
        /// Retourne la taille du fichier de données logique.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom de l base de données</param>
        /// <returns>Taille du fichier de données logique en Mo</returns>
        public int GetDatabaseSize(string logicalDataBaseName)
        {
            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            #endregion

            // Size is counted in 8 KB pages; multiplying by 8 and dividing by 1024 gives MB per
            // file, and only data files (type 0) are counted. Integer division truncates each file
            // before the sum, so 1000 pages gives 7 MB, not 7.8.
            string commandText = @"SELECT SUM(size*8/1024) AS bdd_size_mo FROM sys.database_files WHERE type = 0";

            using (var aAdoAdapterUsingAdmin = new ConnectBase(DataSource, logicalDataBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                aAdoAdapterUsingAdmin.Open();

                var sqlCommand = aAdoAdapterUsingAdmin.CreateSqlCommand(commandText);

                return Convert.ToInt32(sqlCommand.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns the size of filegroup in Mo.
        /// </summary>
        /// <param name="logicalDataBaseName">Database Name.</param>
        /// <param name="fileGroupName">Nom du FileGroup</param>
        /// <returns>Filegroup size in Mo</returns>
        public int GetFileGroupSize(string logicalDataBaseName, string fileGroupName)
        {

            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            if (fileGroupName == null)
            {
                throw new ArgumentNullException("fileGroupName");
            }

            #endregion

            string commandText = @"SELECT SUM(size*8/1024) FROM sys.database_files WHERE type = 0 and data_space_id in (SELECT data_space_id FROM sys.filegroups WHERE Name = @FileGroupName)";

            using (var aAdoAdapterUsingAdmin = new ConnectBase(DataSource, logicalDataBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                aAdoAdapterUsingAdmin.Open();

                var query = aAdoAdapterUsingAdmin.CreateSqlCommand(commandText);
                query.Parameters.Add(SqlParameterHelper.GetParameter("@FileGroupName", fileGroupName));

                object scalarResult = query.ExecuteScalar();
                // SUM returns NULL when no data file matches. That can mean an existing but empty
                // filegroup, which reports 0, or a missing one, which throws.
                if (scalarResult == null || scalarResult == DBNull.Value)
                {
                    if (FileGroupExists(logicalDataBaseName, fileGroupName))
                    {
                        return 0;
                    }

                    string message = string.Format(CultureInfo.InvariantCulture, "Impossible d'obtenir la taille du FileGroup de nom '{0}', ce FileGroup est inexistant sur la base de donnée '{1}'.", fileGroupName, logicalDataBaseName);

                    Trace.WriteLine(message);

                    // The trace keeps the names, while the exception message leaves them out.
                    message = "Impossible d'obtenir la taille du FileGroup, le FileGroup est inexistant sur la base de donnée.";

                    throw new SqlHelperException(message);
                }
                else
                {
                    return Convert.ToInt32(scalarResult, CultureInfo.InvariantCulture);
                }
            }
        }


        /// <summary>
        /// Checks if FileGroup exists in DB.
        /// </summary>
        /// <param name="logicalDataBaseName">Database Name.</param>
        /// <param name="fileGroupName">FileGroup Name.</param>
        /// <returns>True if exists or null</returns>
        public bool FileGroupExists(string logicalDataBaseName, string fileGroupName)
        {
            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            if (fileGroupName == null)
            {
                throw new ArgumentNullException("fileGroupName");
            }

            #endregion

            string commandText = @"SELECT data_space_id FROM sys.filegroups WHERE Name = @FileGroupName";

            using (var aAdoAdapterUsingAdmin = new ConnectBase(DataSource, logicalDataBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                aAdoAdapterUsingAdmin.Open();

                var query = aAdoAdapterUsingAdmin.CreateSqlCommand(commandText);
                query.Parameters.Add(SqlParameterHelper.GetParameter("@FileGroupName", fileGroupName));

                object scalarResult = query.ExecuteScalar();

                // ExecuteScalar returns null when no row matches, so a missing filegroup gives
                // false.
                return (scalarResult != null);
            }
        }

        #endregion

        /// <summary>
        /// Redimensionne la base de données logique.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom de l base de données.</param>
        /// <param name="dataBaseSize">Taille souhaitée en Mo.</param>
        /// <param name="commandTimeout">timeout passé à la requete d'exéc de la proc stokecde</param>
        /// <returns>Nouvelle taille du fichier de données logique en Mo.</returns>
        public int ResizeDatabase(string logicalDataBaseName, int dataBaseSize, int commandTimeout)
        {
            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            // Sizes are in MB and must be at least 1.
            if (dataBaseSize <= 0)
            {
                throw new ArgumentException("DataBase size must be positive.", "dataBaseSize");
            }

            #endregion

            string spName = "[IW].[BdDResize]";

            SqlParameter[] parameters = {SqlParameterHelper.GetParameter("eBdDSize", dataBaseSize)};

            ExecuteStoredProcedure(logicalDataBaseName, spName, parameters, commandTimeout);

            // This re-reads the size so the caller sees the size actually reached, which may
            // differ from the size requested.
            return GetDatabaseSize(logicalDataBaseName);
        }

        #region DeleteCascade (SQL 1 table)

        /// <summary>
        /// Suppression en cascade suivant les clefs étrangères.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom de la base de donnée</param>
        /// <param name="tableDescription">Table racine de l'arbre de suppression</param>
        /// <param name="sqlFilterClause">Filtre sur la table racine</param>
        /// <param name="commandTimeout">Timeout d'exécution de la commande (en secondes)</param>
        /// <returns>Résultat d'exécution de la suppression en cascade</returns>
        public BusinessResult DeleteCascade(string logicalDataBaseName, DataAccessTableDescriptionBase tableDescription, string sqlFilterClause, int commandTimeout)
        {
            #region Verif param

            if (tableDescription == null)
            {
                throw new ArgumentNullException("tableDescription");
            }

            #endregion

            string tableName = tableDescription.SqlName;

            return this.DeleteCascade(logicalDataBaseName, tableName, sqlFilterClause, commandTimeout);
        }

        /// <summary>
        /// Suppression en cascade suivant les clefs étrangères.
        /// </summary>
        /// <param name="connection">Connection base</param>
        /// <param name="tableDescription">Table racine de l'arbre de suppression</param>
        /// <param name="sqlFilterClause">Filtre sur la table racine</param>
        /// <param name="commandTimeout">Timeout d'exécution de la commande (en secondes)</param>
        /// <returns>Résultat d'exécution de la suppression en cascade</returns>
        public BusinessResult DeleteCascade(ConnectBase connection, DataAccessTableDescriptionBase tableDescription, string sqlFilterClause, int commandTimeout)
        {
            #region Verif param

            if (tableDescription == null)
            {
                throw new ArgumentNullException("tableDescription");
            }
            #endregion

            string tableName = tableDescription.SqlName;

            return this.DeleteCascade(connection, tableName, sqlFilterClause, commandTimeout);
        }

        /// <summary>
        /// Suppression en cascade suivant les clefs étrangères.
        /// </summary>
        /// <param name="connection">Connexion base</param>
        /// <param name="tableName">Nom pleinement qualifié de la table racine.</param>
        /// <param name="sqlFilterClause">Filtre sur la table racine</param>
        /// <param name="commandTimeout">Timeout d'exécution de la commande (en secondes)</param>
        /// <returns>Résultat d'exécution de la suppression en cascade</returns>
        public BusinessResult DeleteCascade(ConnectBase connection, string tableName, string sqlFilterClause, int commandTimeout)
        {
            TableFiltre tableFiltre = new TableFiltre()
            {
                TableName = tableName,
                FilterClause = sqlFilterClause
            };

            List<TableFiltre> tableFiltreList = new List<TableFiltre>();
            tableFiltreList.Add(tableFiltre);

            return DeleteCascade(connection, tableFiltreList, commandTimeout);
        }
        #endregion

        public static BusinessResult DeleteCascade(ConnectBase connection, IEnumerable<TableFiltre> filterTables, int commandTimeout)
        {

            #region Vérification des paramètres

            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (filterTables == null)
            {
                throw new ArgumentNullException("filterTables");
            }
            if (filterTables.IsEmpty())
            {
                throw new ArgumentException("filterTables is empty.");
            }

            #endregion

            // Récupérer les infos de l'arbre ( PScEnumScriptArbre )

            // Exec la SP en dynamique

            BusinessResult result = new BusinessResult();

            string procedureName = "[IW].[DeleteCascade]";

            // This opens only a closed connection, so a caller's open connection, and any
            // transaction on it, is reused.
            if (connection.CurrentConnection == null || connection.CurrentConnection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            TableFiltre[] filtrages = filterTables.ToArray();
            // Each filter uses two parameters, the table name then the clause, at positions 2i and
            // 2i+1. For example, two filters give tableName0, sqlFilterClause0, tableName1 and
            // sqlFilterClause1.
            SqlParameter[] parameters = new SqlParameter[filtrages.Length * 2];

            string requete = "DECLARE  @vTableRacine   IW.TypeTableTableFiltre;";

            // Only the parameter names go into the batch text; the table names and clauses are
            // sent as parameter values into the table variable.
            for (int i = 0, j=0; i < filtrages.Length; i++)
            {
                TableFiltre filtrage = filtrages[i];
                requete += "INSERT INTO @vTableRacine VALUES (@tableName" + i.ToString(CultureInfo.InvariantCulture) + ", @sqlFilterClause" + i.ToString(CultureInfo.InvariantCulture) + ");";

                //EN attendant que le code soit amélioré en prenant en compte le schéma dans le nom de la table, enlever les [ ] à la main
                string tableNameHere = filtrage.TableName;
                // Brackets are removed from the table name, so "[dbo].[T]" is passed as "dbo.T".
                tableNameHere = tableNameHere.Replace("[", string.Empty);
                tableNameHere = tableNameHere.Replace("]", string.Empty);
                parameters[j] = SqlParameterHelper.GetParameter("tableName" + i.ToString(CultureInfo.InvariantCulture), tableNameHere);
                j++;
                parameters[j] = SqlParameterHelper.GetParameter("sqlFilterClause" + i.ToString(CultureInfo.InvariantCulture), filtrage.FilterClause);
                j++;
            }
            requete += "EXEC " + procedureName + " @eTableRacine = @vTableRacine ";

            SqlCommand command = connection.CreateSqlCommand(requete);
            command.Parameters.AddRange(parameters);

            // A timeout of zero or less falls back to 180 seconds.
            command.CommandTimeout = commandTimeout > 0 ? commandTimeout : 180;


            using (SqlDataReader sqlReader = command.ExecuteReader())
            {
                while (sqlReader.Read())
                {
                    // This reads the first row whose BLResult is not OK and stops there. GetString
                    // throws on a NULL value, so the null test never skips a row. The error always
                    // names the first filter, even when several were given.
                    string blResult = sqlReader.GetString(sqlReader.GetOrdinal("BLResult"));

                    if (blResult != null && !string.Equals(blResult, "OK", StringComparison.Ordinal))
                    {
                        result.AddError(BusinessErrorKinds.DatabaseRef.DeleteCascadeError, ResourceTypes.ServerMessage, "Errors.DeleteCascadeError", filterTables.First().TableName, filterTables.First().FilterClause, blResult);
                        break;
                    }
                }
            }

            return result;
        }
       

        /// <summary>
        /// Suppression en cascade suivant les clefs étrangères.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom de la base de donnée</param>
        /// <param name="tableName">Nom pleinement qualifié de la table racine.</param>
        /// <param name="sqlFilterClause">Filtre sur la table racine</param>
        /// <param name="commandTimeout">Timeout d'exécution de la commande (en secondes)</param>
        /// <returns>Résultat d'exécution de la suppression en cascade</returns>
        public BusinessResult DeleteCascade(string logicalDataBaseName, string tableName, string sqlFilterClause, int commandTimeout)
        {
            var result = new BusinessResult();

            // This owns the connection and disposes it after the single-table delete.
            using (ConnectBase connection = new ConnectBase(DataSource, logicalDataBaseName, ConnectionType.AdminIP))
            {
                result = this.DeleteCascade(connection, tableName, sqlFilterClause, commandTimeout);
            }

            return result;
        }


        #region RecompileObjects

        /// <summary>
        /// Recompile tous les objets sql de la base ciblée.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom de la base de données.</param>
        public void RecompileObjects(string logicalDataBaseName)
        {
            #region Verif param

            if (string.IsNullOrEmpty(logicalDataBaseName))
            {
                throw new ArgumentException("DataBase name should not be empty.", "logicalDataBaseName");
            }
            #endregion

            ExecuteStoredProcedure(logicalDataBaseName, "[IW].[PSReCompile]", null);
        }

        #endregion

        #region ResizeFileGroup

        /// <summary>
        /// Redimensionne le FileGroup passé en paramètre en gérant les contraintes de place sur le disque.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom logique de la base où est le fichier de données.</param>
        /// <param name="fileGroupName">Nom du fileGroup à redimensionner.</param>
        /// <param name="fileGroupSize">Taille souhaitée du FileGroup.</param>
        /// <param name="commandTimeout">Timeout sur l'exécution de la SP. (en secondes).</param>
        /// <returns>Taille du filegroup en Mo</returns>
        public int ResizeFileGroup(string logicalDataBaseName, string fileGroupName, int fileGroupSize, int commandTimeout)
        {
            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            if (fileGroupName == null)
            {
                throw new ArgumentNullException("fileGroupName");
            }

            if (fileGroupSize <= 0)
            {
                throw new ArgumentException("FileGroup size must be positive.", "fileGroupSize");
            }

            #endregion

            string spName = "[IW].[FileGroupReSize]";

            DataTable list = new DataTable("TableBdDSize");

            list.Locale = System.Globalization.CultureInfo.InvariantCulture;

            list.Columns.Add("TypeFileGroup", typeof (string));
            list.Columns.Add("NameFileGroup", typeof (string));
            list.Columns.Add("SizeFileGroup", typeof (int));
            list.Columns.Add("NameTable", typeof (string));
            list.Rows.Add("All", fileGroupName, fileGroupSize, DBNull.Value);

            // The table-valued parameter carries one row that targets the filegroup named, with
            // scope "All" and no table.
            SqlParameter sqlParam = new SqlParameter("@etPerimetre", list);
            sqlParam.SqlDbType = SqlDbType.Structured;
            SqlParameter[] parameters = {sqlParam};

            ExecuteStoredProcedure(logicalDataBaseName, spName, parameters, commandTimeout);

            return GetFileGroupSize(logicalDataBaseName, fileGroupName);
        }

        /// <summary>
        /// Ajoute de l'espace libre à un filegroup.
        /// </summary>
        /// <param name="logicalDataBaseName">Nom logique de la base où est le fichier de données.</param>
        /// <param name="fileGroupName">Nom du fileGroup à redimensionner.</param>
        /// <param name="fileGroupSize">Taille du FileGroup à ajouter.</param>
        /// <param name="commandTimeout">Timeout sur l'exécution de la SP. (en secondes).</param>
        /// <returns>Taille du filegroup en Mo</returns>
        public int AddSizeToFileGroup(string logicalDataBaseName, string fileGroupName, int fileGroupSize, int commandTimeout)
        {
            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            if (fileGroupName == null)
            {
                throw new ArgumentNullException("fileGroupName");
            }

            if (fileGroupSize <= 0)
            {
                throw new ArgumentException("FileGroup size must be positive.", "fileGroupSize");
            }

            #endregion

            string spName = "[IW].[FileGroupAddSize]";

            SqlParameter[] parameters = {SqlParameterHelper.GetParameter("eFileGroupName", fileGroupName), SqlParameterHelper.GetParameter("eAddBlobSize", fileGroupSize)};

            ExecuteStoredProcedure(logicalDataBaseName, spName, parameters, commandTimeout);

            return GetFileGroupSize(logicalDataBaseName, fileGroupName);
        }

        /// <summary>
        /// Ajoute de l'espace libre à un filegroup (en gérant les contraintes de place sur le disque).
        /// </summary>
        /// <param name="logicalDataBaseName">Nom logique de la base où est le fichier de données.</param>
        /// <param name="fileGroupName">Nom du fileGroup à redimensionner.</param>
        /// <param name="fileGroupRequiredFreeSpaceForInsert">Taille du FileGroup a vérifier pour l'insert.</param>
        /// <param name="commandTimeout">Timeout sur l'exécution de la SP. (en secondes).</param>
        /// <returns>Taille du filegroup en Mo</returns>
        public int AddSizeToFileGroupIfNecessary(string logicalDataBaseName, string fileGroupName, int fileGroupRequiredFreeSpaceForInsert, int commandTimeout)
        {
            #region Verif param

            if (logicalDataBaseName == null)
            {
                throw new ArgumentNullException("logicalDataBaseName");
            }

            if (fileGroupName == null)
            {
                throw new ArgumentNullException("fileGroupName");
            }

            if (fileGroupRequiredFreeSpaceForInsert <= 0)
            {
                throw new ArgumentException("FileGroup size must be positive.", "fileGroupRequiredFreeSpaceForInsert");
            }

            #endregion

            string spName = "[IW].[FileGroupAddSizeNecessaryForInsert]";

            // The required free space is passed in the same parameter used for plain growth; the
            // procedure decides whether growth is needed.
            SqlParameter[] parameters = {SqlParameterHelper.GetParameter("eFileGroupName", fileGroupName), SqlParameterHelper.GetParameter("eAddBlobSize", fileGroupRequiredFreeSpaceForInsert)};

            ExecuteStoredProcedure(logicalDataBaseName, spName, parameters, commandTimeout);

            return GetFileGroupSize(logicalDataBaseName, fileGroupName);
        }

        #endregion

        /// <summary>
        /// This returns false for a null dictionary or null keys, which sends the caller to the
        /// fresh-install path.
        /// </summary>
        private static bool DictionnaryContainsOneKey(Dictionary<string, Version> dictionnary, Collection<string> keys)
        {
            if (dictionnary != null && keys != null)
            {
                foreach (string key in keys)
                {
                    if (dictionnary.ContainsKey(key))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>Rajout un commentaire en entête de la Request SQL</summary>
        /// <param name="request">Requête SQL à commenter</param>
        /// <param name="comment">Commentaire à formater</param>
        public static string FormatRequest(string request, string comment)
        {
            // The comment goes on its own line, so a newline inside the comment text would end it
            // early.
            return string.Format(CultureInfo.InvariantCulture, "-- {0}\n{1}", comment, request);
        }

     
        /// <summary>Vérifie si FullText est activé</summary>
        /// <param name="databaseName">Nom de la base de données</param>
        public bool IsFullTextActivated(string databaseName)
        {
            Lanlavik.Requires.NotNullOrEmpty(databaseName, "databaseName");

            bool result = false;

            // The admin query runs outside any ambient transaction, so it does not enlist in the
            // caller's transaction.
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                using (ConnectBase connectBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {

                    connectBase.Open();

                    using (SqlCommand sqlcommand = connectBase.CreateStoredProcCommand("[IW].[PSFullTextIsActive]"))
                    {
                        sqlcommand.CommandTimeout = GetCommandTimeout(connectBase, 0);

                        SqlParameter sqlparam1 = new SqlParameter("@eDatabase", System.Data.SqlDbType.NVarChar, 128);
                        sqlparam1.Value = databaseName;
                        sqlcommand.Parameters.Add(sqlparam1);

                        SqlParameter sqlparam2 = new SqlParameter("@sServiceStatus", System.Data.SqlDbType.Int);
                        sqlparam2.Direction = ParameterDirection.Output;
                        sqlcommand.Parameters.Add(sqlparam2);

                        bool readersOneRow = false;

                        using (SqlDataReader sqlreader = sqlcommand.ExecuteReader())
                        {
                            readersOneRow = sqlreader.Read();
                        }

                        // Full-text counts as active only when the status output is 4 and the
                        // procedure returned at least one row. The output value is read only after
                        // the reader is closed, because output parameters are filled only then.
                        result = ((sqlparam2.Value != DBNull.Value && (int) sqlparam2.Value == 4) & readersOneRow);
                    }
                }
            }

            return result;
        }

        /// <summary>Vérifie si FileStream est activé</summary>
        /// <param name="databaseName">Nom de la base de données</param>
        public bool IsFileStreamActivated(string databaseName)
        {
            Lanlavik.Requires.NotNullOrEmpty(databaseName, "databaseName");

            bool result = false;

            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                using (ConnectBase connectBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {

                    connectBase.Open();

                    using (SqlCommand sqlcommand = connectBase.CreateStoredProcCommand("[IW].[PSFileStreamIsActive]"))
                    {
                        sqlcommand.CommandTimeout = GetCommandTimeout(connectBase, 0);

                        SqlParameter sqlparam1 = new SqlParameter("@eDatabase", System.Data.SqlDbType.NVarChar, 128);
                        sqlparam1.Value = databaseName;
                        sqlcommand.Parameters.Add(sqlparam1);

                        SqlParameter sqlparam2 = new SqlParameter("@sServiceStatus", System.Data.SqlDbType.Int);
                        sqlparam2.Direction = ParameterDirection.Output;
                        sqlcommand.Parameters.Add(sqlparam2);
                        
                        bool readersOneRow = false;

                        using (SqlDataReader sqlreader = sqlcommand.ExecuteReader())
                        {
                            readersOneRow = sqlreader.Read();
                        }

                        // File-stream counts as active only when the status is 2 and at least one
                        // row was returned.
                        result = ((sqlparam2.Value != DBNull.Value && (int) sqlparam2.Value == 2) & readersOneRow);
                    }
                }
            }

            return result;
        }
      
        /// <summary>Retourne compatibility_level de databaseName</summary>
        /// <param name="databaseName">Nom de la base de données</param>
        /// <returns>compatibility_level</returns>
        public int DatabaseCompatibilityLevel(string databaseName)
        {
            Lanlavik.Requires.NotNullOrEmpty(databaseName, "databaseName");

            int result = 0;

            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                using (ConnectBase connectBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    connectBase.Open();


                    // ISNULL matches every database when the parameter is NULL, but the
                    // precondition rules out a null name. An unknown name gives no row, and
                    // Convert turns that null into 0.
                    string commandText = "SELECT [compatibility_level] FROM sys.databases WHERE DB_NAME(DataBase_Id) = isnull(@eDatabase, DB_NAME(DataBase_Id))";

                    using (SqlCommand query = connectBase.CreateSqlCommand(commandText))
                    {

                        query.CommandTimeout = GetCommandTimeout(connectBase, 0);

                        SqlParameter sqlparam1 = new SqlParameter("@eDatabase", System.Data.SqlDbType.NVarChar, 128);
                        sqlparam1.Value = databaseName;
                        query.Parameters.Add(sqlparam1);

                        var scalarResult = query.ExecuteScalar();

                        result = Convert.ToInt32(scalarResult, CultureInfo.InvariantCulture);
                    }
                }
            }

            return result;
        }


        public void AddTempDbOwner(string login)
        {
            AddTempDbOwner(DataSource, login);
        }

        public static void AddTempDbOwner(string dataSource, string login)
        {

            Lanlavik.Requires.NotNullOrEmpty(dataSource, "dataSource");
            Lanlavik.Requires.NotNullOrEmpty(login, "login");

            using (ConnectBase connectBase = new ConnectBase(dataSource, _lanlavikCommonBaseName, ConnectionType.AdminIP))
            {

                connectBase.Open();

                using (SqlCommand command = connectBase.CreateStoredProcCommand("[IW].[PSUserTempDBRole]"))
                {
                    // This uses 120 seconds here, and no connection is passed for the timeout
                    // lookup.
                    command.CommandTimeout = GetCommandTimeout(null, 120);

                    command.Parameters.AddWithValue("@eUser", login);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
