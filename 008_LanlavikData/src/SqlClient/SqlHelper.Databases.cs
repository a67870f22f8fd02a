using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using Lanlavik.Data.SqlClient;
using System.Data.SqlClient;
using Lanlavik.Data;
using System.Data.Common;
using System.Linq;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe assistant l'administration du SGBD SQL Server.
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Exécute un script pour la base passée en paramètre.
        /// </summary>
        /// <param name="readerStream">Stream du lecteur représentant le script.</param>
        /// <param name="baseName">Nom de la base.</param>
        /// <param name="scriptParameters">Eventuels paramètres associés au script (subtitution de variables).</param>
        /// <param name="timeout">Timeout de la command.</param>
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, SqlParameter[] scriptParameters, int timeout)
        {
            // Opens its own admin connection to the target base for each call; nothing is shared
            // with other helper calls, and the connection is disposed even when the script throws.
            using (ConnectBase localBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                localBase.Open();
                localBase.ExecuteScriptStream(readerStream, scriptParameters, timeout);
            }
        }

        /// <summary>
        /// Exécute une ressource contenant un script SQL sur la base de données.
        /// </summary>
        /// <param name="resourceName">Le nom de la ressource.</param>
        /// <param name="baseName">Le nom de la base de données.</param>
        /// <param name="parameters">Les paramètres de la commande.</param>
        internal void ExecuteScriptResource(string resourceName, string baseName, Dictionary<string, string> parameters, int minTimeout = 0)
        {
            // The resource is looked up in the assembly that holds this code. A wrong resource
            // name makes GetManifestResourceStream return null, and the StreamReader constructor
            // then throws ArgumentNullException before any SQL is sent.
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                // minTimeout is passed on as the command timeout. It defaults to 0, and how 0 is
                // read is up to the stream overload that receives it.
                ExecuteScriptStream(readerStream, baseName, parameters, minTimeout);
            }
        }

        /// <summary>
        /// Exécute une ressource contenant un script SQL sur la base de données.
        /// </summary>
        /// <param name="resourceName">Le nom de la ressource.</param>
        /// <param name="baseName">Le nom de la base de données.</param>
        /// <param name="parameters">Les paramètres de la commande.</param>
        internal void ExecuteScriptResource(string resourceName, string baseName, SqlParameter[] parameters)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                ExecuteScriptStream(readerStream, baseName, parameters);
            }
        }

        /// <summary>
        /// Exécute une ressource contenant un script SQL sur la base de données.
        /// </summary>
        /// <param name="resourceName">Le nom de la ressource.</param>
        /// <param name="baseName">Le nom de la base de données.</param>
        internal void ExecuteScriptResource(string resourceName, string baseName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
            {
                ExecuteScriptStream(readerStream, baseName);
            }
        }

        /// <summary>
        /// Attache une base de données au DBMS SQL Server.
        /// </summary>
        /// <param name="logicalBaseName">Le nom logique de la base à attacher.</param>
        /// <param name="physicalBaseName">Le nom physique de la base à attacher.</param>
        /// <param name="basePath">Le chemin de la base à attacher.</param>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string basePath)
        {
            // The log file name is derived from the physical name, so physical name "Sales" gives
            // log "Sales_log", and the attach later looks for "Sales_log.ldf".
            AttachBase(logicalBaseName, physicalBaseName, basePath, string.Concat(physicalBaseName, "_log"));
        }        

        /// <summary>
        /// Attache une base de données au DBMS SQL Server.
        /// </summary>
        /// <param name="logicalBaseName">Le nom logique de la base à attacher.</param>
        /// <param name="physicalBaseName">Le nom physique de la base à attacher.</param>
        /// <param name="basePath">Le chemin de la base à attacher.</param>
        /// <param name="logBaseName">Le nom du fichier de log.</param>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string basePath, string logBaseName)
        {
            // The data path doubles as the log path, and no NDF files are passed, so only the .mdf
            // and .ldf are listed.
            AttachBase(logicalBaseName, physicalBaseName, basePath, basePath, logBaseName, null);
        }

        /// <param name="logicalBaseName">Le nom logique de la base à attacher.</param>
        /// <param name="physicalBaseName">Le nom physique de la base à attacher.</param>
        /// <param name="baseDataPath">Le chemin des données de la base à attacher.</param>
        /// <param name="baseLogPath">Le chemin des logs de la base à attacher.</param>
        /// <param name="logBaseName">Le nom du fichier de log.</param>
        /// <param name="ndfFiles">La liste des fichiers NDF associés (dictionaire[chemin d'origine; chemin de destination]).</param>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string baseDataPath, string baseLogPath, string logBaseName, IDictionary<string, string> ndfFiles)
        {
            AttachBase(logicalBaseName, physicalBaseName, baseDataPath, baseLogPath, logBaseName, ndfFiles, false);
        }

        /// <param name="logicalBaseName">Le nom logique de la base à attacher.</param>
        /// <param name="physicalBaseName">Le nom physique de la base à attacher.</param>
        /// <param name="baseDataPath">Le chemin des données de la base à attacher.</param>
        /// <param name="baseLogPath">Le chemin des logs de la base à attacher.</param>
        /// <param name="logBaseName">Le nom du fichier de log.</param>
        /// <param name="ndfFiles">La liste des fichiers NDF associés (dictionaire[chemin d'origine; chemin de destination]).</param>
        /// <param name="rebuildLog">Le drapeau indiquant si le fichier de LOG de la base doit être re-généré.</param>
        public void AttachBase(string logicalBaseName, string physicalBaseName, string baseDataPath, string baseLogPath, string logBaseName, IDictionary<string, string> ndfFiles, bool rebuildLog, int timeout = 60)
        {
            // The logical name and the log path are not checked. A null log path falls back to the
            // data path further down.
            Requires.NotNull(physicalBaseName, nameof(physicalBaseName));
            Requires.NotNull(baseDataPath, nameof(baseDataPath));
            Requires.NotNull(logBaseName, nameof(logBaseName));

            // These entries are substituted by name into the embedded attach script, so the keys
            // must match the variables that script expects.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(_paramNameBaseName, logicalBaseName);
            parameters.Add(_paramNameFileBaseName, physicalBaseName);
            parameters.Add(_paramNameFileLogName, logBaseName);
            // The flag is sent as bool.ToString(), which gives "True" or "False". The script has
            // to compare against those exact spellings.
            parameters.Add(_paramAttachRebuildLog, rebuildLog.ToString());

            // Ajout du séparateur de chemin à la fin s'il n'est pas en place.
            if (!baseDataPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                // The trailing separator lets later concatenations treat the value as a folder.
                // For example, "D:\Data" becomes "D:\Data\".
                baseDataPath += Path.DirectorySeparatorChar.ToString();
            }

            // Quotes are doubled after the separator is added, and this escaped value is also the
            // one used to build the file paths below. A path such as "D:\O'Neil\" becomes
            // "D:\O''Neil\" in both places.
            if (!string.IsNullOrEmpty(baseDataPath) && baseDataPath.Contains("'"))
            {
                // Echappement des quotes doubles dans le path pour ne pas casser la syntaxe SQL
                baseDataPath = baseDataPath.Replace("'", "''");
            }
            // The data path is recorded before the log path is resolved, because the log path may
            // copy it.
            parameters.Add(_paramNameBasePath, baseDataPath);

            // Ajout du séparateur de chemin à la fin s'il n'est pas en place. Si le chemin
            // de log est null on reprend le chemin des données.
            if (!string.IsNullOrEmpty(baseLogPath))
            {
                if (!baseLogPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    baseLogPath += Path.DirectorySeparatorChar.ToString();
                }
                if (baseLogPath.Contains("'"))
                {
                    // Echappement des quotes doubles dans le path pour ne pas casser la syntaxe SQL
                    baseLogPath = baseLogPath.Replace("'", "''");
                }
            }
            else
            {
                // The fallback copies the data path, which already ends with a separator and
                // already has its quotes doubled.
                baseLogPath = baseDataPath;
            }
            // This entry has its quotes doubled once, whether the log path came from the caller or
            // fell back to the data path.
            parameters.Add(_paramNameLogPath, baseLogPath);

            // Récupère la liste des fichiers de la base.
            IEnumerable<DatabaseFile> fileList =
                GetFilesFromDatabaseFile(Path.Combine(baseDataPath, string.Format(CultureInfo.InvariantCulture, "{0}.mdf", physicalBaseName)));
            StringBuilder result = new StringBuilder();
            // The .mdf is always the first file in the attach list, named after the physical name
            // inside the data folder. For example, "D:\Data\" and "Sales" give
            // "D:\Data\Sales.mdf".
            result.Append(" (FILENAME = N'").Append(Path.Combine(baseDataPath, string.Format(CultureInfo.InvariantCulture, "{0}.mdf", physicalBaseName))).Append("')");

            // The order of the list matters: the primary data file comes first, then the log (only
            // when it is kept), then the NDF files.
            if (!rebuildLog)
            {
                // The ".ldf" extension is added here, so logBaseName must not already include it.
                result.Append(", (FILENAME = N'").Append(Path.Combine(baseLogPath, logBaseName)).Append(".ldf')");
            }
            else
            {
                // Reconstruit les fichiers de log => suppression physique des fichiers de log
                // existants => attach en rebuild.
                foreach (DatabaseFile file in fileList)
                {
                    // Only files whose physical name ends in .ldf, in any case, are removed. Data
                    // and NDF files are left untouched.
                    if (file.PhysicalName.EndsWith(".ldf", StringComparison.OrdinalIgnoreCase))
                    {
                        // The existing log files are deleted before the attach runs. If the attach
                        // then fails, those log files are gone.
                        DeleteFile(file.PhysicalName);
                    }
                }
            }

            // Gestion des NDF
            if (ndfFiles != null)
            {
                // Each key is a logical file name matched against the files read from the .mdf,
                // without regard to case. Each value is the destination folder.
                foreach (KeyValuePair<string, string> ndfFile in ndfFiles)
                {
                    // fileList is a lazy IEnumerable, so it may be enumerated again for every NDF
                    // entry.
                    DatabaseFile osFile = fileList.FirstOrDefault(f => String.Equals(f.LogicalName, ndfFile.Key, StringComparison.OrdinalIgnoreCase));
                    if (osFile != null)
                    {
                        // Echappement des quotes doubles dans le path pour ne pas casser la syntaxe SQL
                        string path = ndfFile.Value;
                        if (!string.IsNullOrEmpty(path) && path.Contains("'"))
                        {
                            path = path.Replace("'", "''");
                        }
                        // Only the file name of the recorded physical path is kept and joined to
                        // the new folder. For example, "E:\Old\Sales_2.ndf" moved to "F:\New"
                        // becomes "F:\New\Sales_2.ndf".
                        result.Append(",\t\t(FILENAME = N'").Append(Path.Combine(path, Path.GetFileName(osFile.PhysicalName))).Append("')");
                    }
                    // ELSE: Pour des raisons de rétro-compatibilité avec le script le fichier NDF que l'on ne retrouve pas
                    // dans les fichiers de la base est simplement ignoré. Le seul risque est que l'attach de la base échoue.
                }
            }
            // The finished list is one line made of the FILENAME clauses separated by commas,
            // ready to be placed inside the script.
            result.AppendLine();
            parameters.Add("@ListeAttachFiles", result.ToString());

            // The script runs against master, because the database being attached cannot be
            // connected to yet.
            ExecuteScriptResource(_resAttachCommands, MasterBaseName, parameters, timeout);
        }

        /// <summary>
        /// Détache une base de donnees existante du DBMS SQL Server en coupant
        /// les connexions si dropConnections est valorisée.
        /// </summary>
        /// <param name="baseName">Le nom de la base à détacher.</param>
        /// <param name="dropConnections">Le drapeau indiquant si les connexions doivent être coupées.</param>
        public void DetachDataBase(string baseName, bool dropConnections, int minTimeout = 0)
        {
            Requires.NotNullOrEmpty(baseName, nameof(baseName));

            // Pools are cleared before the detach so that idle pooled connections from this
            // process do not hold the database open.
            ClearConnectionPools(baseName);

            try
            {
                // Détachement de la base sans supprimer les fichiers.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add(_paramNameBaseName, baseName);
                // The script receives "1" or "0" rather than a bool string.
                parameters.Add(_paramDropConnection, dropConnections ? "1" : "0");
                ExecuteScriptResource(_resDetachCommands, MasterBaseName, parameters, minTimeout);

                // On raffraichit la liste des bases en cache.
                try
                {
                    // The cache is refreshed through the common base. Any failure here is only
                    // traced, so a successful detach is still reported as a success.
                    using (ConnectBase localBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                    {
                        // The refresh is skipped when the connection has no data source.
                        if (localBase.CurrentConnection != null && !string.IsNullOrEmpty(localBase.CurrentConnection.DataSource))
                        {
                            localBase.Open();
                            using (SqlCommand cmd = localBase.CreateStoredProcCommand("ZALNETRO.PSCacheDbListUpdate"))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On ne remonte pas l'exception.
                    Lanlavik.Diagnostics.Trace.Write(
                        ex,
                        string.Format(CultureInfo.InvariantCulture, "Error on ZALNETRO.PSCacheDbListUpdate after DetachDataBase. DatabaseName: '{0}', dropConnections: {1}", baseName, dropConnections.ToString()
                        ),
                        Lanlavik.Diagnostics.TraceLevel.Error,
                        Lanlavik.Diagnostics.ExceptionUserImpact.None);
                }
            }
            catch (Exception ex)
            {
                // Any detach failure is traced first, then the database is restored to multi-user
                // if needed, and then the original exception is rethrown.
                Lanlavik.Diagnostics.Trace.Write(
                   ex,
                   string.Format(CultureInfo.InvariantCulture, "Error on DetachDataBase. DatabaseName: '{0}', dropConnections: {1}", baseName, dropConnections.ToString()
                   ),
                   Lanlavik.Diagnostics.TraceLevel.Error,
                   Lanlavik.Diagnostics.ExceptionUserImpact.None);

                try
                {
                    // When dropConnections is set, the detach script has presumably put the base
                    // into single-user mode, so it is switched back here to avoid leaving it
                    // locked. This is done only on the failure path.
                    if (dropConnections)
                    {
                        // on repasse la base de donnees en multi-utilisateur dans le dernier recours. 
                        SetMultiUserDataBase(null, baseName);
                    }
                }
                catch (Exception ex2)
                {
                    Lanlavik.Diagnostics.Trace.Write(
                       ex2,
                       string.Format(CultureInfo.InvariantCulture, "Error on SetMultiUserDataBase. DatabaseName: '{0}', dropConnections: {1}", baseName, dropConnections.ToString()
                       ),
                       Lanlavik.Diagnostics.TraceLevel.Error,
                       Lanlavik.Diagnostics.ExceptionUserImpact.None);
                }

                // The rethrow keeps the original stack trace. An error from the multi-user restore
                // is traced but never replaces the original exception.
                throw;
            }
        }

        /// <summary>
        /// Détache une base de donnees existante au DBMS SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à détacher.</param>
        [SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Complexité raisonnable.")]
        public void DetachDataBase(string baseName, int minTimeout = 0)
        {
            // This overload detaches without dropping connections.
            DetachDataBase(baseName, false, minTimeout);
        }

        /// <summary>
        /// Effectue un Checkpoint sur la base de données en paramètre <paramref name="baseName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données associée à la connexion.</param>
        public void CreateCheckpointForExpressEdition(string baseName)
        {
            // This is only an alias. It runs the same checkpoint as CreateCheckpoint regardless of
            // the server edition.
            CreateCheckpoint(baseName);
        }

        /// <summary>
        /// Effectue un Checkpoint sur la base de données en paramètre <paramref name="baseName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données associée à la connexion.</param>
        public void CreateCheckpoint(string baseName)
        {
            using (ConnectBase localBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                if (localBase.CurrentConnection != null && !string.IsNullOrEmpty(localBase.CurrentConnection.DataSource))
                {
                    localBase.Open();
                    using (SqlCommand cmd = localBase.CreateStoredProcCommand("ZALNETRO.DatabaseCheckpoint"))
                    {
                        // With a null or empty name, no parameter is sent, and the stored
                        // procedure falls back to its own default.
                        if (!string.IsNullOrEmpty(baseName))
                        {
                            cmd.Parameters.Add(new SqlParameter("eDatabases", baseName));
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="commandTimeout">Le timeout de la commande de création en secondes.</param>
        public void CreateBase(string baseName, int commandTimeout = 0)
        {
            // The defaults are size 20 and language "FR", with null data and log paths left for
            // the script to handle.
            CreateBase(baseName, null, null, 20, "FR", commandTimeout);
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        public void CreateBase(string baseName, string baseFilePath)
        {
            // The log path is derived from the data path through GetLdfFile.
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), "FR");
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        /// <param name="baseSize">La taille de la base à créer.</param>
        public void CreateBase(string baseName, string baseFilePath, int baseSize)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), baseSize);
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        /// <param name="baseLang">La langue de la base à créer ('FR' ou 'EN').</param>
        public void CreateBase(string baseName, string baseFilePath, string baseLang)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), baseLang);
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        /// <param name="baseLogPath">Le chemin des fichiers de log de la base à créer.</param>
        /// <param name="baseSize">La taille de la base à créer.</param>
        /// <param name="baseLang">La langue de la base à créer ('FR' ou 'EN').</param>
        /// <param name="commandTimeout">Le timeout de la commande de création en secondes.</param>
        public void CreateBase(string baseName, string baseFilePath, string baseLogPath, int baseSize, string baseLang, int commandTimeout = 0)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(_paramNameBaseName, baseName);
            parameters.Add(_paramNameBasePath, baseFilePath);
            parameters.Add(_paramNameLogPath, baseLogPath);
            parameters.Add(_paramNameBaseSize, baseSize.ToString(CultureInfo.InvariantCulture));
            parameters.Add(_paramNameBaseLand, baseLang);
            try
            {
                // The script runs on master because the base does not exist yet.
                ExecuteScriptResource(_resCreateCommands, MasterBaseName, parameters, commandTimeout);
            }
            catch (SqlException ex)
            {
                // Erreur de création de la base mais les fichiers ont été créés.
                // => ReadOnly
                if (ex.State != 128)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        /// <param name="baseSize">La taille de la base à créer.</param>
        /// <param name="baseLang">La langue de la base à créer ('FR' ou 'EN').</param>
        public void CreateBase(string baseName, string baseFilePath, int baseSize, string baseLang)
        {
            CreateBase(baseName, baseFilePath, GetLdfFile(baseFilePath), baseSize, baseLang, 0);
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        /// <param name="baseLogPath">Le chemin des fichiers de log de la base à créer.</param>
        /// <param name="baseSize">La taille de la base à créer.</param>
        public void CreateBase(string baseName, string baseFilePath, string baseLogPath, int baseSize)
        {
            CreateBase(baseName, baseFilePath, baseLogPath, baseSize, "FR", 0);
        }

        /// <summary>
        /// Opère la création d'une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        /// <param name="baseFilePath">Le chemin des fichiers de données data et index de la base à créer.</param>
        /// <param name="baseLogPath">Le chemin des fichiers de log de la base à créer.</param>
        /// <param name="baseLang">La langue de la base à créer ('FR' ou 'EN').</param>
        public void CreateBase(string baseName, string baseFilePath, string baseLogPath, string baseLang)
        {
            CreateBase(baseName, baseFilePath, baseLogPath, 20, baseLang, 0);
        }

        /// <summary>
        /// Opère le changement de RCSI à ON sur une base de données SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        public void SetRcsiOn(string baseName)
        {
            Requires.NotNull(baseName, nameof(baseName));

            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter("eDataBaseName", baseName)
            };
            ExecuteStoredProcedure(_lanlavikCommonBaseName, "[ZALNETRO].[PSSetRCSI]", parameters);
        }

        /// <summary>
        /// Opère la mise en fixe des tailles de croissance de la BDD.
        /// </summary>
        /// <param name="baseName">Le nom de la base à créer.</param>
        public void SetFixedGrowth(string baseName)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter("databaseName", baseName)
            };
            ExecuteStoredProcedure(_lanlavikCommonBaseName, "[ZALNETRO].[SetFixedGrowth]", parameters);
        }

        /// <summary>
        /// Opère le renommage et le rename physique des fichiers de la base de données
        /// SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base de données à renommer.</param>
        /// <param name="newLogicalBaseName">Le nouveau nom logique de la base de données.</param>
        /// <param name="newPhysicalBaseName">Le nouveau nom physique de la base de données.</param>
        public void RenameBase(string baseName, string newLogicalBaseName, string newPhysicalBaseName)
        {
            RenameBase(baseName, newLogicalBaseName, newPhysicalBaseName, false);
        }

        /// <summary>
        /// Opère le renommage et le rename physique des fichiers de la base de données
        /// SQL Server.
        /// </summary>
        /// <param name="baseName">Le nom de la base de données à renommer.</param>
        /// <param name="newLogicalBaseName">Le nouveau nom logique de la base de données.</param>
        /// <param name="newPhysicalBaseName">Le nouveau nom physique de la base de données.</param>
        /// <param name="dropConnexions">Le paramètre à passer à true pour forcer le détachement et le
        /// dropping des connexions sur la base (à n'utiliser que pour les bases système type Shared).</param>
        [SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Complexité raisonnable.")]
        public void RenameBase(string baseName, string newLogicalBaseName, string newPhysicalBaseName, bool dropConnexions)
        {
            // The names are compared case-sensitively. If the logical name is unchanged, nothing
            // is done, even when a different physical name was asked for.
            if (string.Equals(baseName, newLogicalBaseName, StringComparison.Ordinal))
            {
                // Pas de renommage à opérer : logique = physique.
                return;
            }

            string dataPath = string.Empty;
            string logPath = string.Empty;

            // Rapatriement des chemins des fichiers DATA et LOG
            ConnectBase localBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            localBase.Open();
            // Closing brackets are doubled so that the name cannot break out of the bracketed
            // identifier.
            SqlCommand Cmd = localBase.CreateSqlCommand(string.Format(CultureInfo.InvariantCulture, "SELECT [physical_name] FROM [{0}].[sys].[database_files]", baseName?.Replace("]", "]]")));
            Cmd.CommandTimeout = GetCommandTimeout(localBase, 0);
            // The reader and the connection are never disposed on an exception thrown before the
            // finally block, because this path does not use using blocks.
            SqlDataReader fileReader = Cmd.ExecuteReader();
            try
            {
                // The first row is taken as the data file and the second as the log. This relies
                // on the row order of sys.database_files. A base with NDF files, or fewer than two
                // rows, breaks that assumption.
                fileReader.Read();
                dataPath = fileReader[0].ToString();
                fileReader.Read();
                logPath = fileReader[0].ToString();
            }
            finally
            {
                fileReader.Close();
            }
            // The connection must be closed before the detach. Otherwise the detach would be
            // blocked by this same connection.
            localBase.Close();

            // Détachement de la base de données
            DetachDataBase(baseName, dropConnexions);
            string currentLogPath = Path.GetDirectoryName(logPath);

            // Renommage physique des LOG et DATA
            string newDataFile = string.Format(CultureInfo.InvariantCulture, "{0}.mdf", newPhysicalBaseName);
            // The new log file name is derived from the .mdf name through GetLdfFile.
            string newLogFile = GetLdfFile(newDataFile);
            // A file is renamed only when its name actually changes, compared case-sensitively.
            if (!string.Equals(Path.GetFileName(logPath), newLogFile, StringComparison.Ordinal))
            {
                RenameFile(logPath, Path.Combine(currentLogPath, newLogFile));
            }

            string currentDataPath = Path.GetDirectoryName(dataPath);
            if (!string.Equals(Path.GetFileName(dataPath), newDataFile, StringComparison.Ordinal))
            {
                RenameFile(dataPath, Path.Combine(currentDataPath, newDataFile));
            }

            // Rattachement de la base de données
            AttachBase(newLogicalBaseName, newPhysicalBaseName, currentDataPath, currentLogPath, newPhysicalBaseName + "_log", null);
        }

        /// <summary>
        /// Opère la vérification de l'existence d'une base de données.
        /// </summary>
        /// <param name="baseName">Le nom de la base de données SQL à tester.</param>
        /// <returns>True si la base de données existe, false sinon.</returns>
        public bool ExistBase(string baseName)
        {
            bool exit = false;

            // Lecture du script de test de l'existence d'une base de données sur le serveur SQL.
            // Le script est défini dans les ressources de l'assemblage; on le lit donc via reflexion.
            string existDataBaseCommand = string.Empty;
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(_resExistCommands)))
            {
                existDataBaseCommand = readerStream.ReadToEnd();
            }

            // Ajout des paramètres au script.
            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter(_paramNameBaseName, baseName)
            };

            using (ConnectBase localBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                localBase.Open();
                using (SqlCommand command = localBase.CreateSqlCommand(existDataBaseCommand))
                {
                    command.Parameters.AddRange(parameters);
                    // The scalar result is converted to bool. Null or DBNull gives false, while an
                    // unexpected string throws FormatException.
                    exit = Convert.ToBoolean(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                }
            }

            return exit;
        }

        /// <summary>
        /// Opère la création d'un répertoire sur le serveur SQL Server via du T-SQL.
        /// </summary>
        /// <param name="path">Le répertoire de la base à créer.</param>
        /// <exception cref="ArgumentNullException">Le chemin du répertoire doit être non-null.</exception>
        public void CreateDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // An empty path is also rejected here, with ArgumentNullException.
                throw new ArgumentNullException(nameof(path), "Le chemin doit être fourni.");
            }

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The null check is redundant, since the guard above already excludes null.
            if (!string.IsNullOrEmpty(path) && path.Contains("'"))
            {
                // Echappement des quotes doubles dans le path pour ne pas casser la syntaxe SQL
                path = path.Replace("'", "''");
            }
            parameters.Add(_paramNamePath, path);
            ExecuteScriptResource(_resCreateDirectoryCommands, MasterBaseName, parameters, 0);
        }

        /// <summary>
        /// Opère le dropping d'une base de donnéess SQL Server via le DBMS.
        /// </summary>
        /// <param name="baseName">Le nom de la base à dropper.</param>
        [SuppressMessage("Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "Requête fermée sans injection.")]
        public void DropBase(string baseName)
        {
            using (ConnectBase localBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                localBase.Open();

                // The name is checked through a parameter, but it has to be inlined,
                // bracket-escaped, in the DROP statement, because DROP DATABASE does not accept
                // parameters.
                string cmd =
                                "IF EXISTS (SELECT name FROM sys.databases WHERE name = @baseName) DROP DATABASE [" + baseName?.Replace("]", "]]") + "]";
                SqlCommand dBCmd = localBase.CreateSqlCommand(cmd);
                dBCmd.Parameters.Add(new SqlParameter("@baseName", (object)baseName ?? DBNull.Value));
                dBCmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Opère le rétro-contrôle de suppression d'une base donnée via le DBMS.
        /// </summary>
        /// <param name="baseName">Le nom de la base à supprimer.</param>
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Contrôle de suppression d'une base => on veut tout voir, même les exceptions autres")]
        public void DeleteBase(string baseName)
        {
            #region Check

            Requires.NotNull(baseName, nameof(baseName));

            #endregion

            // Ceci réduit les risques de blocage sur la base à supprimer, par contre toute
            // connexion tentant de se reconnecter après ceci obtiendra une erreur. A utiliser
            // en dernière instance, après avoir tenté de supprimer les connexions.
            ClearConnectionPools(baseName);

            // Suppression de la base.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(_paramNameBaseName, baseName);
            ExecuteScriptResource(_resDeleteCommands, MasterBaseName, parameters, 0);

            // Rafraichissement de la liste des bases en cache.
            if (!baseName.Equals(_lanlavikCommonBaseName))
            {
                using (ConnectBase localBase = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    if (localBase.CurrentConnection != null && !string.IsNullOrEmpty(localBase.CurrentConnection.DataSource))
                    {
                        localBase.Open();
                        using (SqlCommand cmd = localBase.CreateStoredProcCommand("ZALNETRO.PSCacheDbListUpdate"))
                        {
                            // A fixed 120-second timeout goes through GetCommandTimeout.
                            cmd.CommandTimeout = GetCommandTimeout(null, 120);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opère le rétro-contrôle de suppression d'une base donnée via le DBMS seulement si la base existe dans l'instanceName.
        /// </summary>
        /// <param name="baseName">Le nom de la base à supprimer.</param>
        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Contrôle de suppression d'une base => on veut tout voir, même les exceptions autres")]
        internal void DeleteBaseIfExists(string baseName)
        {
            // Between the existence check and the delete, another process could drop the base.
            if (ExistBase(baseName))
            {
                DeleteBase(baseName);
            }
        }

        /// <summary>
        /// Créée les plans de maintenance périodiques.
        /// </summary>
        /// <param name="procVersion">Version des procédures actuellement installées.</param>
        public void CreateMaintenancePlan(string procVersion = "")
        {
            bool createPlan = false;

            // on ne créé que si on a besoin car c'est long
            if (!string.IsNullOrEmpty(procVersion))
            {
                int intProcVersion;
                if (!int.TryParse(
                        procVersion,
                        NumberStyles.Integer,
                        CultureInfo.CurrentCulture, out intProcVersion))
                {
                    // Si la version stockée en base de donnée n'est pas un entier
                    // (version antérieure), on force la mise à jour.
                    intProcVersion = 0;
                }

                // _proceduresVersion must be an integer string, or int.Parse throws. Both values
                // are parsed with the current culture.
                int intInstalVersion = int.Parse(_proceduresVersion, CultureInfo.CurrentCulture);

                // For example, a stored version "3" against an installed version "5" recreates the
                // plan, while "5" against "5" skips it.
                createPlan = (intProcVersion < intInstalVersion);
            }
            else
            {
                // With no known version, the plan is always created.
                createPlan = true;
            }

            if (createPlan)
            {
                // Lecture du script contenant les commandes de création du plan de maintenance.
                Assembly assembly = Assembly.GetExecutingAssembly();
                using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(_resCreateMaintenanceCommands)))
                {
                    ExecuteScriptStream(readerStream, MasterBaseName, 60);
                }
            }
        }

        /// <summary>
        /// Créée les jobs maintenance, périodiques pour toutes les bases partagées.
        /// </summary>
        /// <param name="backupFolder">Chemin des données SQL Server.</param>
        public void CreateMaintenanceJobs(string backupFolder)
        {
            // Lecture du script contenant les commandes de création des jobs de maintenance.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string backupPath = backupFolder;

            if (string.IsNullOrEmpty(backupPath))
            {
                // Chemin des bases de données du serveur.
                backupPath = GetParameter(_paramNameSqlDatabaseDirectoryPath);

                // A défaut, le répertoire de sauvegarde du serveur.
                if (string.IsNullOrEmpty(backupPath))
                {
                    // Used as a fallback when no database directory parameter is set.
                    backupPath = GetParameter(_paramNameBackupDirectoryPath);
                }

                if (string.IsNullOrEmpty(backupPath))
                {
                    throw new SqlHelperException("Impossible de rapatrier le chemin des bases de données SQL Server");
                }

                // The backup folder is given relative to the data folder. For example,
                // "D:\SQL\Data" becomes "D:\SQL\Data\..\Backup". The user-supplied folder is
                // passed through as is.
                backupPath = string.Format(CultureInfo.CurrentCulture, "{0}\\..\\Backup", backupPath);
            }

            // Keys use the "$(name)" form, so substitution works on variables written in sqlcmd
            // style in the script.
            parameters.Add(string.Format(CultureInfo.InvariantCulture, "$({0})", _paramBackupDirectory), backupPath);
            parameters.Add(string.Format(CultureInfo.InvariantCulture, "$({0})", _paramCreateJobs), "Y");

            // This uses the same assembly lookup as elsewhere, written through typeof.
            Assembly assembly = typeof(SqlHelper).Assembly;
            using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(_resCreateMaintenanceJobsCommands)))
            {
                ExecuteScriptStream(readerStream, MasterBaseName, parameters, 90);
            }
        }

        /// <summary>
        /// Supprime la table DBINDEX.
        /// </summary>
        /// <param name="baseName">Le nom de la base 3WModel.</param>
        public void DeleteDBIndexTable(string baseName)
        {
            ExecuteStoredProcedure(
                baseName,
                "[ZALNETRO].[DBIndexDelete]",
                null);
        }

        /// <summary>
        /// Gère les indexes de la base de données.
        /// </summary>
        /// <param name="baseName">Le nom de la base à gérer.</param>
        [SuppressMessage("Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "As it is used to edit Database schema, there is no way to avoid a first use of dynamic SQL.")]
        public void ManageIndex(string baseName)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter("eMode", "%"),
                SqlParameterHelper.GetParameter("eModeParam", 100)
            };
            ExecuteStoredProcedure(
                baseName,
                "[ZALNETRO].[DBIndexRebuild]",
                parameters,
                600);
        }

        /// <summary>
        /// Gère les indexes de la base de données.
        /// </summary>
        /// <param name="baseName">Le nom de la base à gérer.</param>
        /// <param name="fragmentationLevel1">Niveau de fragmentation pour la réorganisation des indexes.</param>
        /// <param name="fragmentationLevel2">Niveau de fragmentation pour la reconstruction des indexes.</param>
        [SuppressMessage("Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "As it is used to edit Database schema, there is no way to avoid a first use of dynamic SQL.")]
        public void ManageIndex(string baseName, int fragmentationLevel1, int fragmentationLevel2)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter("eMode","%"),
                SqlParameterHelper.GetParameter("eModeParam",100),
                SqlParameterHelper.GetParameter("eFragMaxReorg",fragmentationLevel1),
                SqlParameterHelper.GetParameter("eFragMaxReindex",fragmentationLevel2)
            };
            ExecuteStoredProcedure(
                baseName,
                "[ZALNETRO].[DBIndexRebuild]",
                parameters,
                600);
        }

        /// <summary>
        /// Opère la reconstruction des indexes de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        public void RebuildIndex(string baseName)
        {
            SqlParameter[] parameters =
            {
                SqlParameterHelper.GetParameter("eDatabases", baseName)
            };

            // The procedure is called with a three-part name, so it runs in that master base
            // whatever the common base connection is.
            ExecuteStoredProcedure(_lanlavikCommonBaseName, "[ZALNETRO-Master].[ZALNETRO].[IndexRebuildAll]", parameters, 600);
        }

        /// <summary>
        /// Opère la reconstruction des indexes d'une table donnée.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="tableName">The table name.</param>
        public void RebuildIndex(string baseName, string tableName)
        {
            // The table name is passed as a parameter and resolved to a quoted schema and table
            // name by the server; an unknown table raises an error.
            SqlParameter[] parameters =
            {
                SqlParameterHelper.GetParameter("@table", tableName)
            };
            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                connect.ExecuteScriptStream("DECLARE @id int = OBJECT_ID(@table); IF @id IS NULL RAISERROR(N'Objet introuvable.', 16, 1); ELSE BEGIN DECLARE @sql nvarchar(max) = N'ALTER INDEX ALL ON ' + QUOTENAME(OBJECT_SCHEMA_NAME(@id)) + N'.' + QUOTENAME(OBJECT_NAME(@id)) + N' REBUILD'; EXEC sp_executesql @sql; END", parameters, GetCommandTimeout(null, 0));
            }
        }

        /// <summary>
        /// Opère la reconstruction des indexes de la base de données dans une durée limitée.
        /// </summary>
        /// <param name="databaseName">Nom de la base de données.</param>
        internal void IndexRebuildWithTimer(string databaseName)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter("eMode", "TIME"),
                SqlParameterHelper.GetParameter("eModeParam", 30)
            };
            ExecuteStoredProcedure(databaseName, "[ZALNETRO].[DBIndexRebuild]", parameters, 600);
        }

        /// <summary>
        /// Positionne la version de schéma dans la table des versions.
        /// </summary>
        /// <param name="baseName">Nom de la base de données sur laquelle mettre à jour le schéma.</param>
        /// <param name="schemaName">Nom du schéma.</param>
        /// <param name="version">Version du schéma.</param>
        public void SetSchemaVersion(string baseName, string schemaName, Version version)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(_paramNameBaseName, baseName);
            parameters.Add(_paramNameSchemaName, schemaName);
            // Version.ToString() writes only the parts that are defined. For example, new
            // Version(1, 2) gives "1.2".
            parameters.Add(_paramNameVersion, version.ToString());
            ExecuteScriptResource(_resSetSchemaVersionCommands, baseName, parameters);
        }

        /// <summary>
        /// Positionne la version des schémas dans la table des versions.
        /// </summary>
        /// <param name="baseName">Nom de la base de données sur laquelle mettre à jour le schéma.</param>
        /// <param name="schemaNames">Noms des schémas.</param>
        /// <param name="version">Version du schéma.</param>
        private void SetSchemasVersion(string baseName, Collection<string> schemaNames, Version version)
        {
            // A null collection is simply ignored.
            if (schemaNames != null)
            {
                foreach (string schemaName in schemaNames)
                {
                    SetSchemaVersion(baseName, schemaName, version);
                }
            }
        }

        /// <summary>
        /// Retourne la version de schéma dans la table des versions.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="schemaName">Nom du schéma.</param>
        /// <returns>Version du schéma.</returns>
        public Version GetSchemaVersion(string baseName, string schemaName)
        {
            Version resultVersion = null;
            string schemaVersionCommand = string.Empty;
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader readerStream = new StreamReader(assembly.GetManifestResourceStream(_resGetSchemaVersionCommands)))
            {
                schemaVersionCommand = readerStream.ReadToEnd();
            }
            SqlParameter[] parameters = new SqlParameter[]
            {
                SqlParameterHelper.GetParameter(_paramNameBaseName, baseName),
                SqlParameterHelper.GetParameter(_paramNameSchemaName, schemaName)
            };
            using (ConnectBase localBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                localBase.Open();
                using (SqlCommand command = localBase.CreateSqlCommand(schemaVersionCommand))
                {
                    command.Parameters.AddRange(parameters);
                    // The reader is not disposed here; it is closed when the connection is
                    // disposed.
                    SqlDataReader dataReader = command.ExecuteReader();
                    if (dataReader != null && dataReader.Read())
                    {
                        // A DBNull value means the version is unknown and returns null without an
                        // error. A missing row, however, throws.
                        if (dataReader["value"] != DBNull.Value)
                        {
                            try
                            {
                                // A value that cannot be parsed, or a non-string value (as string
                                // gives null), also returns null instead of throwing.
                                resultVersion = new Version(dataReader["value"] as string);
                            }
                            catch (ArgumentNullException)
                            {
                                resultVersion = null;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                resultVersion = null;
                            }
                            catch (FormatException)
                            {
                                resultVersion = null;
                            }
                            catch (OverflowException)
                            {
                                resultVersion = null;
                            }
                            catch (ArgumentException)
                            {
                                resultVersion = null;
                            }
                        }
                    }
                    else
                    {
                        throw new SqlHelperException(string.Format(CultureInfo.CurrentCulture, "Le schéma '{0}' est inconnu dans la base '{1}'", schemaName, baseName));
                    }
                }
            }

            return resultVersion;
        }

        /// <summary>
        /// Retourne les instances de serveur SQL Server existantes sur la machine.
        /// </summary>
        /// <param name="serverName">Le nom du serveur.</param>
        public static List<string> GetServerInstances(string serverName)
        {
            var instances = new List<string>();
            // Each known instance is probed one after another, and an instance is included only if
            // the probe succeeds.
            if (TestInstance(serverName, _instanceIP))
            {
                instances.Add(_instanceIP);
            }
            if (TestInstance(serverName, _instanceIP08R2))
            {
                instances.Add(_instanceIP08R2);
            }
            if (TestInstance(serverName, _instanceIP16))
            {
                instances.Add(_instanceIP16);
            }

            return instances;
        }

        public static Collection<DataBaseBackupResult> ControlDataBaseBackups(string instanceName, bool completeCheckUp)
        {
            // Defaults to French messages.
            return ControlDataBaseBackups(instanceName, "fr", "FR", completeCheckUp);
        }

        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="SGBDr Connection => on a eget des l'origine")]
        public static Collection<DataBaseBackupResult> ControlDataBaseBackups(string instanceName, string languageId, string countryId, bool completeCheckUp)
        {
            Collection<DataBaseBackupResult> dataBaseBackupResults = new Collection<DataBaseBackupResult>();
            // Suppressing the ambient transaction keeps these control procedures out of any
            // transaction the caller has open.
            using (System.Transactions.TransactionScope scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            using (ConnectBase commonBase = new ConnectBase(instanceName, _lanlavikCommonBaseName, ConnectionType.AdminIP))
            {
                commonBase.Open();
                // Only SqlException is caught, traced and turned into an empty result. A failure
                // to open the connection occurs before this block and still propagates.
                try
                {
                    ExecuteStoredProcedures<int>(commonBase, _resBackupsGlobalControlProcSto, null, null);
                    if (completeCheckUp)
                    {
                        // The consistency control runs only when a complete check-up is requested,
                        // after the global control.
                        ExecuteStoredProcedures<int>(commonBase, _resBackUpsConsistencyControlProcSto, null, null);
                    }

                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("@eLanguageId", languageId);
                    parameters.Add("@eCountryId", countryId);
                    // The target is sent as the literal "<Vide>".
                    parameters.Add("@eTarget", "<Vide>");

                    dataBaseBackupResults = ExecuteStoredProcedures<DataBaseBackupResult>(
                        commonBase,
                        _resBackUpControlResultProcStos,
                        GetDataBaseBackupResultFromDataReader,
                        parameters);
                }
                catch (SqlException sqlEx)
                {
                    Lanlavik.Diagnostics.Trace.Write(sqlEx, Lanlavik.Diagnostics.TraceLevel.Error, Lanlavik.Diagnostics.ExceptionUserImpact.None);
                }
            }
            return dataBaseBackupResults;
        }

        private static Collection<DataBaseBackupResult> GetDataBaseBackupResultFromDataReader(SqlDataReader dataReader)
        {
            Collection<DataBaseBackupResult> results = new Collection<DataBaseBackupResult>();
            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    // Every column is read as a string, so non-string values, size and date
                    // included, become empty strings, as do DBNull values.
                    results.Add(new DataBaseBackupResult
                    {
                        BddName = dataReader["BdDName"] as string ?? string.Empty,
                        Severity = dataReader["Severite"] as string ?? string.Empty,
                        BackUpFile = dataReader["BackupFile"] as string ?? string.Empty,
                        BackupSizeMb = dataReader["BackupSizeMb"] as string ?? string.Empty,
                        BackupDate = dataReader["BackupDate"] as string ?? string.Empty,
                        Note = dataReader["Commentaire"] as string ?? string.Empty,
                        TechnicalNote = dataReader["commentairetechnique"] as string ?? string.Empty,
                    });
                }
            }
            return results;
        }


    }
}
