namespace Lanlavik.Data.SqlClient
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.Common;
    using System.Data.Sql;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.Text;
    using System.Transactions;

    /// <summary>
    /// Définit un helper pour SqlServer.
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Renomme la base
        /// </summary>
        /// <param name="baseName">Le nom actuel de la base.</param>
        /// <param name="newLogicalBaseName">Le nouveau nom logique de la base.</param>
        /// <param name="newPhysicalBaseName">Le nouveau nom de la base.</param>
        /// <param name="dropConnexions">Indique si les connexions sont à détruire.</param>
        public void RenameBase(string baseName, string newLogicalBaseName, string newPhysicalBaseName, bool dropConnexions)
        {
            // Comparing the current name with the new logical name is ordinal, so a change of case
            // alone still goes through the full detach, rename and attach.
            if (string.Equals(baseName, newLogicalBaseName, StringComparison.Ordinal))
            {
                return;
            }

            var dataFile = string.Empty;
            var logFile = string.Empty;
            var connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            connectBase.Open();

            // A closing bracket in the name is doubled so it stays inside the bracketed
            // identifier. For example, "a]b" gives [a]]b].
            var myRequest = string.Format(CultureInfo.InvariantCulture, "SELECT [physical_name] FROM [{0}].[sys].[database_files]", baseName?.Replace("]", "]]"));
            var myCommand = connectBase.CreateSqlCommand(myRequest);
            myCommand.CommandTimeout = GetDefaultCommandTimeout(connectBase);

            // execution requete SQL
            SqlDataReader myReader = myCommand.ExecuteReader();

            // lecture de la ligne 1
            try
            {
                // The first row read is taken as the data file and the second as the log file. The
                // query has no ORDER BY, so this relies on the order in which the server returns
                // the rows.
                myReader.Read();
                dataFile = myReader[0].ToString();

                // lecture de la ligne 2
                myReader.Read();
                logFile = myReader[0].ToString();
            }
            finally
            {
                // The reader and the connection are closed before the detach, so this helper does
                // not keep a session open on the database being detached.
                myReader.Close();
            }

            connectBase.Close();

            // On detache la base
            DetachDataBase(baseName, dropConnexions);

            // The log file keeps its own folder and the data file keeps its own. The two files may
            // sit in different directories, and each is renamed in place.
            var baseFilePath = Path.GetDirectoryName(logFile);
            // The new data file name comes from the physical name. For example, "Sales" gives
            // "Sales.mdf", and the log file name is derived from that string.
            var fileDataName = string.Format(CultureInfo.InvariantCulture, "{0}.mdf", newPhysicalBaseName);
            var fileLogName = GetLdfFile(fileDataName);

            // A file is renamed only when its name actually changes. Renaming a file onto itself
            // is avoided.
            if (!string.Equals(Path.GetFileName(logFile), fileLogName, StringComparison.Ordinal))
            {
                RenameFile(logFile, Path.Combine(baseFilePath, fileLogName));
            }

            var baseDataPath = Path.GetDirectoryName(dataFile);
            if (!string.Equals(Path.GetFileName(dataFile), fileDataName, StringComparison.Ordinal))
            {
                RenameFile(dataFile, Path.Combine(baseDataPath, fileDataName));
            }

            // The attach step uses the folders kept above. The logical log name is the physical
            // name plus "_log", for example "Sales_log".
            AttachBase(
                       newLogicalBaseName,
                       newPhysicalBaseName,
                       baseDataPath,
                       baseFilePath,
                       newPhysicalBaseName + "_log",
                       null);
        }

        /// <summary>
        /// Permet de savoir si la base de données existe (avec privilèges administration).
        /// </summary>
        /// <param name="baseName">base name to find.</param>
        /// <returns>true si la base existe.</returns>
        public bool ExistBase(string baseName)
        {
            // The check runs from the common database, not from the database being looked for,
            // because that database may not exist.
            bool exists = false;
            using (ConnectBase connectBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                string script = string.Empty;
                using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(_resExistCommands)))
                {
                    script = reader.ReadToEnd();
                }

                // Single quotes are doubled because the name is pasted into a string literal in
                // the script. For example, O'Neil gives O''Neil.
                script = script.Replace(_paramNameBaseName, baseName?.Replace("'", "''"));
                connectBase.Open();

                using (SqlCommand sqlcmd =
                    connectBase.CreateSqlCommand(script))
                {
                    // A null scalar converts to false.
                    exists = Convert.ToBoolean(sqlcmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                }
            }

            return exists;
        }

        /// <summary>
        /// Permet de créer un dossier et de lui attribuer les droits nécessaires.
        /// </summary>
        /// <param name="path">Le dossier à created.</param>
        public void CreateDirectory(string path)
        {
            // A null or empty path is rejected before any script runs.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path), "Le chemin doit être fourni.");
            }

            // Mémorise les paramètres.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(path) && path.Contains("'"))
            {
                // Quotes are doubled because the path is substituted as text into the script.
                path = path.Replace("'", "''");
            }

            // Paramètre le nom du dossier
            parameters.Add(_paramNamePath, path);

            // Exécute le script
            ExecuteScriptResource(_resCreateDirectoryCommands, MasterBaseName, parameters);
        }

        /// <summary>
        /// Destruction de base (commandes SQL)
        /// </summary>
        /// <param name="baseName">Nom de la base</param>
        public void DropBase(string baseName)
        {
            // The drop runs from master, because a database cannot be dropped while it is the
            // current database of the connection.
            using (var connect = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                // Drop base
                var commandDropManageBase = "IF EXISTS (SELECT name FROM sys.databases WHERE name = N'" + baseName?.Replace("'", "''") + "') DROP DATABASE [" + baseName?.Replace("]", "]]") + "]";
                connect.CreateSqlCommand(commandDropManageBase).ExecuteScalar();
            }
        }

        /// <summary>
        /// Permet de supprimer la base de données contenant la gestion des utilisateurs.
        /// </summary>
        /// <param name="baseName">Nom de la base à supprimer.</param>
        public void DeleteBase(string baseName)
        {
            // Pooled connections to the database are cleared first, so that idle pooled sessions
            // do not hold it open during the delete.
            ClearConnectionPools(baseName);

            Dictionary<string, string> parameters = new Dictionary<string, string> { { _paramNameBaseName, baseName } };

            ExecuteScriptResource(_resDeleteCommands, MasterBaseName, parameters);

            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                // The cached list of databases is refreshed only when the common-database
                // connection has a data source, and only after the delete script has run.
                if (connect.CurrentConnection != null && !string.IsNullOrEmpty(connect.CurrentConnection.DataSource))
                {
                    connect.Open();

                    using (var command = connect.CreateStoredProcCommand("IW.PSCacheDbListUpdate"))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Supprime la base uniquement si elle existe.
        /// </summary>
        /// <param name="baseName">Le nom de la base.</param>
        internal void DeleteBaseIfExists(string baseName)
        {
            // This delete is guarded by the existence check.
            if (ExistBase(baseName))
            {
                DeleteBase(baseName);
            }
        }

        /// <summary>
        /// Permet de mettre à jour la gestion de sauvegarde de la base de données.
        /// </summary>
        /// <param name="procVersion">La version des procédures stockées actuellement en base.</param>
        public void CreateMaintenancePlan(string procVersion = "")
        {
            bool createMaintenance = false;

            // With an empty version, the maintenance script always runs.
            if (!string.IsNullOrEmpty(procVersion))
            {
                int procVersionInt;

                // A version that cannot be parsed counts as 0, so it runs the script whenever the
                // current version is above 0. The parse uses the current culture.
                if (!int.TryParse(procVersion, NumberStyles.Integer, CultureInfo.CurrentCulture, out procVersionInt))
                {
                    procVersionInt = 0;
                }

                // This throws if the embedded procedure version is not an integer.
                int currentProcVersion = int.Parse(_proceduresVersion, CultureInfo.CurrentCulture);

                // The script runs only when the stored version is strictly older. For example,
                // with "3" stored and current "5", it runs; with "5" and "5", it does not.
                if (procVersionInt < currentProcVersion)
                {
                    createMaintenance = true;
                }
            }
            else
            {
                createMaintenance = true;
            }

            if (createMaintenance)
            {
                // Exécute le script SQL
                using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(_resCreateMaintenanceCommands)))
                {
                    // The timeout passed here is 60.
                    ExecuteScriptStream(reader, MasterBaseName, 60);
                }
            }
        }

        /// <summary>
        /// Permet de mettre à jour la gestion de tâches de la base de données.
        /// </summary>
        /// <param name="backupFolder">The backup folder.</param>
        public void CreateMaintenanceJobs(string backupFolder)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // Lecture dossier DefaultData pour stocker backup au même endroit que datafile
            string backupDir = backupFolder;
            // An explicit folder takes precedence. Otherwise the SQL data directory parameter is
            // used, then the older "BackupDirectory" parameter.
            if (string.IsNullOrEmpty(backupDir))
            {
                backupDir = GetParameter(_paramNameSqlDatabaseDirectoryPath);

                // Pour compatibilité
                if (string.IsNullOrEmpty(backupDir))
                {
                    backupDir = GetParameter("BackupDirectory");
                }

                // Rajout dossier [Backup] s'il n'existe pas
                if (string.IsNullOrEmpty(backupDir))
                {
                    throw new SqlHelperException("Impossible de rapatrier le chemin des bases de données SQL Server");
                }

                // The Backup folder is placed next to the data folder. For example, D:\SQL\Data
                // becomes D:\SQL\Data\..\Backup, which resolves to D:\SQL\Backup.
                backupDir = string.Format(CultureInfo.CurrentCulture, "{0}\\..\\Backup", backupDir);
            }

            // The keys are written as $(Name) so that they match the variable tokens in the
            // embedded script.
            parameters.Add(string.Format(CultureInfo.InvariantCulture, "$({0})", "BackupDirectory"), backupDir);

            // "Y" turns on the creation of the jobs in the script.
            parameters.Add(string.Format(CultureInfo.InvariantCulture, "$({0})", _paramCreateJobs), "Y");

            // Exécute le script SQL
            using (StreamReader reader = new StreamReader(typeof(SqlHelper).Assembly.GetManifestResourceStream(_resCreateMaintenanceJobsCommands)))
            {
                ExecuteScriptStream(reader, MasterBaseName, parameters, 90);
            }
        }

        /// <summary>
        /// Interface 3. Fonctions de gestion des indexes.
        /// </summary>
        public void DeleteDBIndexTable(string baseName)
        {
            ExecuteStoredProcedure(baseName, "[IW].[DBIndexDelete]");
        }

        /// <summary>
        /// Permet de lancer la gestion des indexes.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        public void ManageIndex(string baseName)
        {
            // Mode "%" with the parameter 100 is passed to the rebuild procedure. The timeout is
            // 600.
            SqlParameter[] parameters =
                {
                    SqlParameterHelper.GetParameter("eMode", "%"),
                    SqlParameterHelper.GetParameter("eModeParam", 100),
                };

            ExecuteStoredProcedure(baseName, "[IW].[DBIndexRebuild]", parameters, 600);
        }

        /// <summary>
        /// Permet de lancer la gestion des indexes.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="fragmentationLevel1">The fragmentation level for the first limit.</param>
        /// <param name="fragmentationLevel2">The fragmentation level for the second limit.</param>
        public void ManageIndex(string baseName, int fragmentationLevel1, int fragmentationLevel2)
        {
            // This is the same call as the two-argument overload, with the two fragmentation
            // limits added.
            SqlParameter[] parameters =
                {
                    SqlParameterHelper.GetParameter("eMode", "%"),
                    SqlParameterHelper.GetParameter("eModeParam", 100),
                    SqlParameterHelper.GetParameter("eFragMaxReorg", fragmentationLevel1),
                    SqlParameterHelper.GetParameter("eFragMaxReindex", fragmentationLevel2),
                };

            ExecuteStoredProcedure(baseName, "[IW].[DBIndexRebuild]", parameters, 600);
        }

        /// <summary>
        /// Permet de lancer une opération de maintenance des indexes.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        public void RebuildIndex(string baseName)
        {
            SqlParameter[] parameters =
                {
                    SqlParameterHelper.GetParameter("eDatabases", baseName),
                };

            // This runs from the common database against a procedure named with three parts, with
            // the target database passed as a parameter.
            ExecuteStoredProcedure(_lanlavikCommonBaseName, "[IW-Master].[IW].[IndexRebuildAll]", parameters, 600);
        }

        /// <summary>
        /// Permet de lancer une opération de maintenance des indexes.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="tableName">Name of the table.</param>
        public void RebuildIndex(string baseName, string tableName)
        {
            // The table name is passed as the parameter @eTable; the server resolves it and quotes
            // the schema and table names before running ALTER INDEX ALL ON <table> REBUILD.
            SqlParameter[] parameters =
                {
                    SqlParameterHelper.GetParameter("eTable", tableName),
                };

            using (StreamReader script = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("DECLARE @id int = OBJECT_ID(@eTable); IF @id IS NULL RAISERROR(N'Objet introuvable.', 16, 1); ELSE BEGIN DECLARE @sql nvarchar(max) = N'ALTER INDEX ALL ON ' + QUOTENAME(OBJECT_SCHEMA_NAME(@id)) + N'.' + QUOTENAME(OBJECT_NAME(@id)) + N' REBUILD'; EXEC sp_executesql @sql; END"))))
            {
                ExecuteScriptStream(script, baseName, parameters);
            }
        }

        /// <summary>
        /// Méthode de Reconstruction des index réservée uniquement
        /// à la tâche de maintenance automatique des bases.
        /// </summary>
        /// <param name="databaseName">The database name.</param>
        internal void IndexRebuildWithTimer(string databaseName)
        {
            // Mode "TIME" with 30 is passed, which differs from the "%" mode used by ManageIndex.
            SqlParameter[] parameters =
                {
                    SqlParameterHelper.GetParameter("eMode", "TIME"),
                    SqlParameterHelper.GetParameter("eModeParam", 30),
                };

            ExecuteStoredProcedure(databaseName, "[IW].[DBIndexRebuild]", parameters, 600);
        }

        /// <summary>
        /// Interface 4. Fonction de gestion des versions de schéma.
        /// </summary>
        /// <param name="baseName">Nom de la base</param>
        /// <param name="schemaName">Le nom du schéma à définir.</param>
        /// <param name="version">La nouvelle version du schéma.</param>
        public void SetSchemaVersion(string baseName, string schemaName, Version version)
        {
            // Mémorise les paramètres.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(_paramNameBaseName, baseName);
            parameters.Add(_paramNameSchemaName, schemaName);
            // A null version throws here, before any script runs.
            parameters.Add(_paramNameVersion, version.ToString());

            // Exécute le script SQL
            ExecuteScriptResource(_resSetSchemaVersionCommands, baseName, parameters);
        }

        /// <summary>
        /// Permet de récupérer les schémas d'une base avec la version en cours.
        /// </summary>
        /// <param name="baseName">Le nom de la base.</param>
        /// <param name="schemaNames">Les noms des schémas.</param>
        /// <param name="version">La version de schéma.</param>
        private void SetSchemasVersion(string baseName, Collection<string> schemaNames, Version version)
        {
            // A null collection is a no-op. Each schema is written by its own script execution.
            if (schemaNames != null)
            {
                foreach (string schemaName in schemaNames)
                {
                    this.SetSchemaVersion(baseName, schemaName, version);
                }
            }
        }

        /// <summary>
        /// Retourne le numéro de version du schéma ou null si inconnue.
        /// </summary>
        /// <param name="baseName">Nom de la base</param>
        /// <param name="schemaName">Le nom du schéma.</param>
        /// <returns>La version du schéma ou null si non défini.</returns>
        public Version GetSchemaVersion(string baseName, string schemaName)
        {
            Version version = null;

            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();

                string commandText = string.Empty;
                using (var resourceReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(_resGetSchemaVersionCommands)))
                {
                    commandText = resourceReader.ReadToEnd();
                }

                // Quotes are doubled because the names are substituted into string literals.
                commandText = commandText.Replace(_paramNameBaseName, baseName?.Replace("'", "''"));
                commandText = commandText.Replace(_paramNameSchemaName, schemaName?.Replace("'", "''"));
                using (var command = connectBase.CreateSqlCommand(commandText))
                {
                    var sqlReader = command.ExecuteReader();

                    // When no row is returned the schema is unknown and an exception is thrown. A
                    // row whose value is NULL or cannot be parsed gives null instead.
                    if (sqlReader != null && sqlReader.Read())
                    {
                        if (sqlReader["value"] != DBNull.Value)
                        {
                            try
                            {
                                // The Version constructor needs at least "major.minor". For
                                // example, "2.1" parses, while "2" throws and gives null.
                                version = new Version(sqlReader["value"] as string);
                            }
                            catch (ArgumentNullException)
                            {
                                version = null;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                version = null;
                            }
                            catch (FormatException)
                            {
                                version = null;
                            }
                            catch (OverflowException)
                            {
                                version = null;
                            }
                            catch (ArgumentException)
                            {
                                // ArgumentException comes after its derived types, which are
                                // caught above.
                                version = null;
                            }
                        }
                    }
                    else
                    {
                        throw new SqlHelperException(
                            string.Format(
                            CultureInfo.CurrentCulture,
                            "Le schéma '{0}' est inconnu dans la base '{1}'",
                            schemaName,
                            baseName));
                    }
                }
            }

            return version;
        }

        /// <summary>
        /// Permet de lister les instances disponibles pour un d'un serveur informé.
        /// </summary>
        /// <param name="serverName">The server name.</param>
        /// <returns>La liste des instances.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<string> GetServerInstances(string serverName)
        {
            List<string> instances = new List<string>();

            // Test serveur : serveur par défaut
            if (TestInstance(serverName, _instanceIP))
            {
                // The three fixed instances are probed in this order, and the list keeps that
                // order. An empty list means none answered.
                instances.Add(_instanceIP);
            }

            // Test serveur 2008R2
            if (TestInstance(serverName, _instanceIP08R2))
            {
                instances.Add(_instanceIP08R2);
            }

            // Test serveur 2016
            if (TestInstance(serverName, _instanceIP16))
            {
                instances.Add(_instanceIP16);
            }

            return instances;
        }

        /// <summary>
        /// Permet de lister les serveurs/instances SQL.
        /// </summary>
        /// <returns>Liste des serveurs/instances.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<Instance> GetSqlServerAndInstancesList()
        {
            // Résultat à retourner
            List<Instance> instancesList = new List<Instance>();

            // Instance de l'énumérateur des serveurs/instances SQL
            SqlDataSourceEnumerator sqlEnumerator = SqlDataSourceEnumerator.Instance;

            // Le résultat brut est converti en liste d'objets
            List<DbDataRecord> rawResults = new List<DbDataRecord>();
            // Rows from the network enumeration are copied out before they are mapped.
            IEnumerator enumerator = sqlEnumerator.GetDataSources().CreateDataReader().GetEnumerator();

            while (enumerator.MoveNext())
            {
                rawResults.Add((DbDataRecord)enumerator.Current);
            }

            // Si le résultat brut contient des données, on filtre pour récupérer les instances SQL Server 2008/2014/2016 (à l'exclusion de Express par exemple)
            if (rawResults.Any())
            {
                instancesList = new List<Instance>(rawResults

                    // Conversion des éléments de type DbDataRecord en Instance
                    .Select(

                        entry =>
                        {
                            // Instanciation du résultat à renvoyer
                            Instance instance;

                            // The columns read are 0 for the server, 1 for the instance and 3 for
                            // the version. A row whose version is empty or cannot be parsed is
                            // dropped, not reported.
                            try
                            {
                                // Valorisation du résultat à renvoyer
                                instance = new Instance
                                {
                                    ServerName = entry.GetValue(0).ToString(),
                                    InstanceName = entry.GetValue(1).ToString(),
                                    Version = new Version(entry.GetValue(3).ToString()),
                                };
                            }
                            catch
                            {
                                // Œuf corse = on refuse le résultat et on renvoie null à la place
                                return null;
                            }

                            // Renvoi du résultat
                            return instance;
                        })

                    // Élimine les résultats null lors du filtrage
                    .Where(R => R != null));
            }

            // Renvoi du résultat
            return instancesList;
        }

        /// <summary>
        /// Effectue un contrôle de présence des sauvegardes sur le serveur
        /// </summary>
        /// <param name="instanceName">Nom de l'instance</param>
        /// <param name="completeCheckUp">Contrôle de cohérence des fichiers de sauvegarde.</param>
        /// <returns>Retourne le résultat du contrôle.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public static Collection<DataBaseBackupResult> ControlDataBaseBackups(string instanceName, bool completeCheckUp)
        {
            Collection<DataBaseBackupResult> backupResult = new Collection<DataBaseBackupResult>();
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.UserID = LoginInstall;
            sqlBuilder.Password = PassWordInstall;
            sqlBuilder.DataSource = instanceName;

            // 1 heure
            sqlBuilder.ConnectTimeout = 60 * 60;

            // The work is suppressed from any ambient transaction, so these checks neither enlist
            // in a caller's transaction nor roll back with it.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                // Instancie la connexion puis l'ouvre.
                using (SqlConnection myConnection = new SqlConnection(sqlBuilder.ConnectionString))
                {
                    myConnection.Open();

                    try
                    {
                        string myString = string.Empty;

                        Assembly assembly = Assembly.GetExecutingAssembly();

                        // Exécution du script de contrôle global des sauvegardes
                        using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(_resBackupsGlobalControlCommands), Encoding.GetEncoding(28591))) // 28591 = ISO 8859-1
                        {
                            myString = reader.ReadToEnd();
                        }

                        using (SqlCommand mySqlCommand = new SqlCommand(myString, myConnection))
                        {
                            mySqlCommand.ExecuteNonQuery();
                        }

                        // Exécution du contrôle de cohérence des sauvegardes
                        if (completeCheckUp)
                        {
                            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(_resBackUpsConsistencyControlCommands), Encoding.GetEncoding(28591))) // 28591 = ISO 8859-1
                            {
                                myString = reader.ReadToEnd();
                            }

                            using (SqlCommand mySqlCommand = new SqlCommand(myString, myConnection))
                            {
                                mySqlCommand.CommandTimeout = 60 * 60;

                                mySqlCommand.ExecuteNonQuery();
                            }
                        }

                        // Exécution et traitement du script renvoyant les résultats des contrôles
                        using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(_resBackUpControlResultCommands), Encoding.GetEncoding(28591))) // 28591 = ISO 8859-1
                        {
                            myString = reader.ReadToEnd();
                        }

                        using (SqlCommand mySqlCommand = new SqlCommand(myString, myConnection))
                        {
                            SqlDataReader res = mySqlCommand.ExecuteReader();

                            if (res != null)
                            {
                                while (res.Read())
                                {
                                    // Missing or NULL columns become empty strings, so callers
                                    // never see null fields.
                                    backupResult.Add(new DataBaseBackupResult
                                    {
                                        BddName = res["BdDName"] as string ?? string.Empty,
                                        Severity = res["Severite"] as string ?? string.Empty,
                                        BackUpFile = res["BackupFile"] as string ?? string.Empty,
                                        BackupSizeMb = res["BackupSizeMb"] as string ?? string.Empty,
                                        BackupDate = res["BackupDate"] as string ?? string.Empty,
                                        Note = res["Commentaire"] as string ?? string.Empty,
                                        TechnicalNote = res["commentairetechnique"] as string ?? string.Empty
                                    });
                                }

                                res.Close();
                            }
                        }
                    }
                    catch (SqlException)
                    {
                        // La requête ayant simplement pour but de récupérer des informations elle n'est pas fatale
                        // Rien n'est fait
                    }
                }
            }

            return backupResult;
        }

        /// <summary>
        /// Retourne les schémas de la base avec les numéros de version actuels.
        /// </summary>
        /// <param name="baseName">Le nom de la base.</param>
        /// <returns>La liste des schémas avec les versions courantes.</returns>
        public Dictionary<string, Version> GetSchemasVersion(string baseName)
        {
            Dictionary<string, Version> dic = new Dictionary<string, Version>();

            using (ConnectBase connectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connectBase.Open();

                string commandText = string.Empty;
                using (var resourceReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(_resGetSchemaVersionCommands)))
                {
                    commandText = resourceReader.ReadToEnd();
                }

                commandText = commandText.Replace(_paramNameBaseName, baseName?.Replace("'", "''"));
                // The schema placeholder is emptied so that the script returns every schema.
                commandText = commandText.Replace(_paramNameSchemaName, string.Empty);
                using (var command = connectBase.CreateSqlCommand(commandText))
                {
                    var sqlReader = command.ExecuteReader();
                    if (sqlReader != null)
                    {
                        while (sqlReader.Read())
                        {
                            // A row is skipped when its version cannot be parsed, when its schema
                            // name is null, or when it repeats a name already added.
                            try
                            {
                                dic.Add(sqlReader["SCHEMA_NAME"] as string, sqlReader["value"] == DBNull.Value ? null : new Version(sqlReader["value"] as string));
                            }
                            catch (ArgumentNullException)
                            {
                                // on n'ajoute pas le schéma courant
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // on n'ajoute pas le schéma courant
                            }
                            catch (FormatException)
                            {
                                // on n'ajoute pas le schéma courant
                            }
                            catch (OverflowException)
                            {
                                // on n'ajoute pas le schéma courant
                            }
                            catch (ArgumentException)
                            {
                                // on n'ajoute pas le schéma courant
                            }
                        }
                    }
                }
            }

            return dic;
        }

        /// <summary>
        /// Backups the database.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <returns>Tableau des chemins de backup.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath)
        {
            return this.BackupDatabase(baseName, destinationPath, false);
        }

        /// <summary>
        /// Backups the database.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="simpleBackupFileName">Optionally exports files simple like [BaseNme.bak] instead of [BaseName_Full_2008111_110907.bak] </param>
        /// <returns>Tableau des chemins de backup.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, bool simpleBackupFileName)
        {
            return this.BackupDatabase(baseName, destinationPath, simpleBackupFileName, 600);
        }

        /// <summary>
        /// Backups the database.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="simpleBackupFileName">Optionally exports files simple like [BaseNme.bak] instead of [BaseName_Full_2008111_110907.bak] </param>
        /// <param name="timeout">The backup procedure timeout.</param>
        /// <returns>Tableau des chemins de backup.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, bool simpleBackupFileName, int timeout)
        {
            return this.BackupDatabase(baseName, destinationPath, simpleBackupFileName, timeout, null);
        }

        /// <summary>
        /// Backups the database.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="simpleBackupFileName">Optionally exports files simple like [BaseNme.bak] instead of [BaseName_Full_2008111_110907.bak] </param>
        /// <param name="timeout">The backup procedure timeout.</param>
        /// <param name="monitor">Monitor.</param>
        /// <returns>Tableau des chemins de backup.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, bool simpleBackupFileName, int timeout, ExecutionMonitor monitor)
        {
            var parameters = new Backup.BackupParameters
            {
                BaseName = baseName,
                PathOfBakFile = destinationPath,
                Monitor = monitor,
                SimpleBackupFileName = simpleBackupFileName,
                Timeout = timeout,
            };

            return this.BackupDatabase(parameters);
        }

        /// <summary>
        /// Backups the database.
        /// </summary>
        /// <param name="parameters">The backup parameters.</param>
        /// <returns>Tableau des chemins de backup.</returns>
        public string[] BackupDatabase(Backup.BackupParameters parameters)
        {
            // A null parameter object returns null, not an empty array.
            if (parameters == null)
            {
                return null;
            }

            SqlParameter paramReturnDB = SqlParameterHelper.GetParameter("ReturnValue", SqlDbType.Int);
            paramReturnDB.Direction = ParameterDirection.ReturnValue;
            string backupPath = parameters.PathOfBakFile;
            // Quotes in the directory are doubled before it is passed.
            if (!string.IsNullOrEmpty(backupPath) && backupPath.Contains("'"))
            {
                backupPath = backupPath.Replace("'", "''");
            }

            // The backup is FULL with CleanupTime 48. The "Y"/"N" value selects file names made
            // from the database name only.
            SqlParameter[] sqlparam =
                {
                    SqlParameterHelper.GetParameter(
                        "Databases",
                        parameters.BaseName),
                    SqlParameterHelper.GetParameter(
                        "Directory",
                        backupPath),
                    SqlParameterHelper.GetParameter(
                        "BackupType",
                        "FULL"),
                    SqlParameterHelper.GetParameter(
                        "CleanupTime",
                        48),
                    SqlParameterHelper.GetParameter(
                        "UseDataBaseNameOnlyForBackupName",
                        parameters.SimpleBackupFileName ? "Y" : "N"),
                    paramReturnDB
                };

            string procstock = "[IW-Master].[IW].[DatabaseBackup]";

            // Without a DataSource, the constructor that takes no server is used.
            ConnectBase connect = !string.IsNullOrEmpty(DataSource)
                ? new ConnectBase(DataSource, parameters.BaseName, string.Empty, string.Empty, ConnectionType.AdminIP)
                : new ConnectBase(parameters.BaseName, string.Empty, string.Empty, ConnectionType.AdminIP);

            connect.Open();
            try
            {
                using (var oCommand = connect.CreateSqlCommand(procstock))
                {
                    oCommand.CommandType = CommandType.StoredProcedure;
                    oCommand.CommandTimeout = GetCommandTimeout(connect, parameters.Timeout);
                    if (sqlparam != null)
                    {
                        oCommand.Parameters.AddRange(sqlparam);
                    }

                    // When a monitor is given, it executes the reader. Each result row gives one
                    // backup file path from CurrentFilePath.
                    using (var oReader = parameters.Monitor != null ? parameters.Monitor.ExecuteReader(oCommand) : oCommand.ExecuteReader())
                    {
                        return oReader.Cast<IDataRecord>().Select(record => (string)record["CurrentFilePath"]).ToArray();
                    }
                }
            }
            catch (SqlException ex)
            {
                // SQL and monitor errors are wrapped in SqlHelperException. The connection is
                // closed in every case.
                throw new SqlHelperException(ex.Message, ex);
            }
            catch (ExecutionMonitorException ex)
            {
                throw new SqlHelperException(ex.Message, ex);
            }
            finally
            {
                connect.Close();
            }
        }

        /// <summary>
        /// Copie des fichiers à partir d'un partage réseau pour un user disposant des droits AD nécessaire
        /// </summary>
        /// <param name="sourceFile">Fichier source.</param>
        /// <param name="destPath">Chemin de destination.</param>
        /// <param name="login">Login AD</param>
        /// <param name="password">Mot de passe AD.</param>
        public void CopyFiles(string sourceFile, string destPath, string login, string password)
        {
            // The credentials are passed as parameters to the embedded copy script run in master.
            SqlParameter[] parameters =
                {
                    SqlParameterHelper.GetParameter("ProxyLogin", login),
                    SqlParameterHelper.GetParameter("ProxyPassword", password),
                    SqlParameterHelper.GetParameter("SourceFile", sourceFile),
                    SqlParameterHelper.GetParameter("DestPath", destPath)
                };

            // Exécute le script SQL
            ExecuteScriptResource(_resCopyFilesCommands, MasterBaseName, parameters);
        }

        /// <summary>
        /// Obtient la taille du fichier.
        /// </summary>
        /// <param name="filePathName">Chemin du fichier.</param>
        /// <returns>La taille du fichier.</returns>
        public long GetFileLength(string filePathName)
        {
            long fileLength = -2;
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                fileLength = GetFileLength(connect, filePathName);
            }

            return fileLength;
        }

        /// <summary>
        /// Obtient la taille du fichier.
        /// </summary>
        /// <param name="connect">La connexion SqlServer.</param>
        /// <param name="filePathName">Chemin du fichier.</param>
        /// <returns>La taille du fichier.</returns>
        public static long GetFileLength(ConnectBase connect, string filePathName)
        {
            // The value -2 is returned only when no connection is given. The output parameter
            // starts at 0.
            long fileLength = -2;
            if (connect != null)
            {
                using (SqlCommand oCommand = connect.CreateStoredProcCommand("IW.ReadFileLength"))
                {
                    oCommand.CommandTimeout = GetCommandTimeout(connect, 60);
                    SqlParameter sqlPathFileName = new SqlParameter("@filePathName", SqlDbType.NVarChar);
                    sqlPathFileName.Value = filePathName;
                    oCommand.Parameters.Add(sqlPathFileName);
                    SqlParameter sqlFileLength = new SqlParameter("@fileLength", SqlDbType.BigInt);
                    sqlFileLength.Direction = ParameterDirection.InputOutput;
                    sqlFileLength.Value = 0;
                    oCommand.Parameters.Add(sqlFileLength);
                    try
                    {
                        oCommand.ExecuteNonQuery();
                        fileLength = Convert.ToInt64(sqlFileLength.Value, CultureInfo.InvariantCulture);
                    }
                    catch (SqlException e)
                    {
                        Diagnostics.Trace.Write(e);

                        throw;
                    }
                }
            }

            return fileLength;
        }

        /// <summary>
        /// Copie d'un fichier à partir du serveur SQL
        /// </summary>
        /// <param name="sourceFileName">Nom du fichier source.</param>
        /// <param name="destFileName">Nom du fichier de destination.</param>
#pragma warning disable CA1062
        public void CopyFiles(string sourceFileName, string destFileName)
        {
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand oCommand = connect.CreateStoredProcCommand("IW.CopyFile"))
                {
                    oCommand.CommandTimeout = GetCommandTimeout(connect, 600);
                    SqlParameter sqlSourceFileName = new SqlParameter("@sourceFileName", SqlDbType.NVarChar);
                    sqlSourceFileName.Value = sourceFileName;
                    oCommand.Parameters.Add(sqlSourceFileName);
                    SqlParameter sqlDestFileName = new SqlParameter("@destFileName", SqlDbType.NVarChar);
                    sqlDestFileName.Value = destFileName;
                    oCommand.Parameters.Add(sqlDestFileName);
                    try
                    {
                        oCommand.ExecuteNonQuery();
                    }
                    catch (SqlException exception)
                    {
                        foreach (SqlError e in exception.Errors)
                        {
                            // Error 6522 is the SQL Server error raised when a .NET routine fails
                            // inside the server. Its message carries the source and destination
                            // names between '%' marks.
                            if (e.Number == 6522)
                            {
                                // Splitting on '%' with empty entries removed gives the file names
                                // at positions 1 and 2. For example, "x%%src%%dst" gives
                                // ["x","src","dst"].
                                string[] messages = e.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                                // SourceFileName et DestFileName pour le pave
                                throw new FileStreamThroughSqlServerException(messages[1], messages[2]);
                            }
                        }

                        // Erreur standard SQL
                        throw new SqlHelperException(exception.Message, exception);
                    }
                }
            }
        }

        /// <summary>
        /// Permet de savoir si un fichier sur le serveur SQL, existe.
        /// </summary>
        /// <param name="filePathName">Chemin du fichier.</param>
        /// <returns>true si le fichier existe.</returns>
        public bool ExistFile(string filePathName)
        {
            bool existFile = false;
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                using (SqlCommand oCommand = connect.CreateStoredProcCommand("IW.ExistFile"))
                {
                    oCommand.CommandTimeout = GetCommandTimeout(connect, 60);
                    SqlParameter sqlFile = new SqlParameter("@filePathName", SqlDbType.NVarChar);
                    sqlFile.Value = filePathName;
                    oCommand.Parameters.Add(sqlFile);
                    // A bit output parameter, initialised to 0, carries the result.
                    SqlParameter sqlControl = new SqlParameter("@resultControl", SqlDbType.Bit);
                    sqlControl.Direction = ParameterDirection.InputOutput;
                    sqlControl.Value = 0;
                    oCommand.Parameters.Add(sqlControl);
                    try
                    {
                        oCommand.ExecuteNonQuery();
                        existFile = Convert.ToBoolean(sqlControl.Value, CultureInfo.InvariantCulture);
                    }
                    catch (SqlException e)
                    {
                        Diagnostics.Trace.Write(e);

                        throw;
                    }
                }
            }

            return existFile;
        }

        /// <summary>
        /// Permet de savoir si un repertoire sur le serveur SQL, existe.
        /// </summary>
        /// <param name="pathName">Chemin du repertoire.</param>
        /// <returns>true si le repertoire existe.</returns>
        public bool ExistDirectory(string pathName)
        {
            bool existPath = false;
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                using (SqlCommand oCommand = connect.CreateStoredProcCommand("IW.ExistDirectory"))
                {
                    oCommand.CommandTimeout = GetCommandTimeout(connect, 60);
                    SqlParameter sqlPath = new SqlParameter("@pathName", SqlDbType.NVarChar);
                    sqlPath.Value = pathName;
                    oCommand.Parameters.Add(sqlPath);
                    SqlParameter sqlControl = new SqlParameter("@resultControl", SqlDbType.Bit);
                    sqlControl.Direction = ParameterDirection.InputOutput;
                    sqlControl.Value = 0;
                    oCommand.Parameters.Add(sqlControl);
                    try
                    {
                        oCommand.ExecuteNonQuery();
                        existPath = Convert.ToBoolean(sqlControl.Value, CultureInfo.InvariantCulture);
                    }
                    catch (SqlException e)
                    {
                        Diagnostics.Trace.Write(e);

                        throw;
                    }
                }
            }

            return existPath;
        }

        /// <summary>
        /// Tente d'obtenir les droits d'accès sur un fichier à partir du serveur SQL.
        /// </summary>
        /// <param name="filePathName">Le chemin du fichier.</param>
        /// <returns>Un objet FileAccess indiquant les droits d'accès.</returns>
        public FileAccess? GetFileAccess(string filePathName)
        {
            FileAccess? fileAccess = null;
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                // The existence check opens its own connection. This connection is opened only
                // when the file exists, and a missing file returns null.
                if (this.ExistFile(filePathName))
                {
                    // Le fichier existe.
                    connect.Open();
                    using (SqlCommand oCommand = connect.CreateStoredProcCommand("IW.GetAccessFile"))
                    {
                        oCommand.CommandTimeout = GetCommandTimeout(connect, 60);
                        SqlParameter sqlFile = new SqlParameter("@filePathName", SqlDbType.NVarChar);
                        sqlFile.Value = filePathName;
                        oCommand.Parameters.Add(sqlFile);
                        SqlParameter sqlControl = new SqlParameter("@controlSQLAccess", SqlDbType.Int);
                        sqlControl.Direction = ParameterDirection.InputOutput;
                        sqlControl.Value = 0;
                        oCommand.Parameters.Add(sqlControl);
                        try
                        {
                            oCommand.ExecuteNonQuery();
                            var controlSQLAccess = Convert.ToInt32(sqlControl.Value, CultureInfo.InvariantCulture);
                            // Only 1 to 3 are mapped, to Read, Write and ReadWrite. Any other
                            // value gives null.
                            if (controlSQLAccess >= 1 && controlSQLAccess <= 3)
                            {
                                fileAccess = (FileAccess)controlSQLAccess;
                            }
                        }
                        catch (SqlException e)
                        {
                            Diagnostics.Trace.Write(e);

                            throw;
                        }
                    }
                }
            }

            return fileAccess;
        }
#pragma warning restore CA1062
    }
}
