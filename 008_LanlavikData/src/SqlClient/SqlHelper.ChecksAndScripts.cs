using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Transactions;

using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.Data;
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using Lanlavik.Resources;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Helper métier SQL Server.
    /// </summary>
    /// <seealso cref="ISqlHelperCheckDataBaseSize"/>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        #region IWBSQL2012.IWBDTA.ExecuteStoredProcedureDataReader
        /// <summary>
        ///  Pour lire le résultat d'une procédure stockée retournant une table.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="procedureName">Nom de la procédure stockée.</param>
        /// <param name="parameters">Liste de paramètres de la procédure stockée.</param>
        /// <param name="commandTimeout">Délai d'attente avant l'abandon de l'exécution. Valeur à 0 pour utiliser le délai sélectionné dans le fichier de configuration.</param>
        /// <param name="monitor">Monitor à utiliser durant l'exécution de la commande. Use <see langword="null" /> to use no monitor.</param>
        /// <returns>L'énumérateur permettant de parcourir l'ensemble des enregistrements un à un.</returns>
        /// <exception cref="InvalidOperationException">Si la base désigné par baseName n'existe pas.</exception>
        /// <exception cref="IndexOutOfRangeException">Si aucun élément ne correspond sur la liste de paramètres.</exception>
        /// <exception cref="FormatException">Le type ne correspond pas sur la liste de paramètres.</exception>
        public IEnumerable<SqlDataReader> ExecuteStoredProcedureDataReader(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout, ExecutionMonitor monitor)
        {
            // The connection is built only when the caller first advances the enumerator, because
            // this is an iterator method; calling it alone opens nothing and runs nothing.
            ConnectBase connect;
            // With a data source set, the connection targets that server; otherwise the
            // ConnectBase overload without a server is used for baseName.
            if (!string.IsNullOrEmpty(DataSource))
            {
                connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            else
            {
                connect = new ConnectBase(baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            connect.Open();
            // The finally block runs when enumeration completes or when the enumerator is
            // disposed, such as by foreach or an early break. An enumerator that is abandoned
            // without disposal leaves the connection open.
            try
            {
                using (SqlCommand command = connect.CreateSqlCommand(procedureName))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    // A commandTimeout of 0 is passed on to GetCommandTimeout, which, as
                    // documented above, then uses the configured delay instead.
                    command.CommandTimeout = GetCommandTimeout(connect, commandTimeout);
                    // A null parameters array is allowed and means the procedure is called with no
                    // parameters.
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    // Without a monitor the command runs directly. With one, execution goes
                    // through the monitor, but both branches yield rows the same way.
                    if (monitor == null)
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The same reader object is yielded for every row, positioned on
                                // the current record. Callers must read the values before moving
                                // on, and cannot keep the yielded items, for example through
                                // ToList, to read them later.
                                yield return reader;
                            };
                        }
                    }
                    else
                    {
                        using (SqlDataReader reader = monitor.ExecuteReader(command))
                        {
                            while (reader.Read())
                            {
                                // Same rule as above: each yielded item is the shared reader on
                                // its current row, not a copy of the row.
                                yield return reader;
                            };
                        }
                    }
                }
            }
            finally
            {
                // Close runs even when reading throws, so a failed procedure does not leave the
                // connection open.
                connect.Close();
            }
        }
        #endregion

        /// <summary>
        /// Retourne l'édition Microsoft de l'instance SQL Server.
        /// </summary>
        /// <remarks>
        /// Retourne les valeurs suivantes
        ///     * Datacenter Edition
        ///     * Datacenter Edition: Core-Based Licensing
        ///     * Business Intelligence Edition
        ///     * Enterprise Edition
        ///     * Enterprise Edition: Core-Based Licensing
        ///     * Enterprise Evaluation Edition
        ///     * Express Edition
        ///     * Express Edition with Tools
        ///     * Express Edition with Advanced Services
        ///     * Personal Edition
        ///     * Standard Edition
        ///     * Standard Edition: Core-Based Licensing
        ///     * Standard Evaluation Edition
        ///     * Microsoft SQL Azure Edition
        ///     * Developer Edition
        /// </remarks>
        public string DataBaseEdition
        {
            get { return GetServerProperty(DataSource, "edition"); }
        }

        /// <summary>
        /// Retourne le bit d'identification d'édition de l'instance SQL Server.
        /// </summary>
        public long DataBaseEditionId
        {
            get
            {
                long dbEditionId = 0;
                // editionID comes back as text and is parsed below.
                string dbEception = GetServerProperty(DataSource, "editionID");

                // A missing or non-numeric editionID gives 0, so 0 means "unknown" here.
                if (long.TryParse(dbEception, out dbEditionId))
                {
                    return dbEditionId;
                }

                return 0;
            }
        }

        /// <summary>
        /// Retourne l'édition Microsoft de l'instance SQL Server.
        /// </summary>
        /// <remarks>
        /// Retourne les valeurs suivantes
        ///     * 1.9.0.1346
        ///     * 11.0.5058.0 (2012 SP1)
        ///     * 12.0.4213.0 (2014 SP1)
        /// </remarks>
        public Version SqlServerVersion
        {
            // The version is read through the shared cache, so repeated reads for the same data
            // source may not query the server again.
            get { return ISqlServerVersionProviderExtensions.GetSqlServerVersion(SqlServerVersionCache.Instance, DataSource); }
        }

        Version ISqlServerVersionProvider.GetSqlServerVersion(string dataSource)
        {
            Version sqlVersion = null;
            string strversion = GetServerProperty(dataSource, "ProductVersion");
            // An empty or missing ProductVersion returns null without attempting to parse.
            if (!string.IsNullOrEmpty(strversion))
            {
                try
                {
                    // ProductVersion has the form major.minor.build.revision, such as 12.0.4213.0.
                    // Any text that Version cannot parse is swallowed by the catches below, and
                    // the result stays null.
                    sqlVersion = new Version(strversion);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
                catch (ArgumentException)
                {
                }
            }

            return sqlVersion;
        }


        /// <summary>
        /// Retourne la liste des instances de travail à utiliser pour l'installation.
        /// </summary>
        /// <returns>La liste des instances de travail à utiliser pour l'installation.</returns>
        /// <exception cref="Exception">Lorsque la clé <c>SqlServerInstances</c> du fichier Parameter.Setup.config n'existe pas ou est vide.</exception>
        /// <seealso cref="SetupParametersExtensions.GetSqlServerInstances"/>
        public static string[] GetDataSources()
        {
            string[] dataSources;
            // When the forced default is set to true, only the server from the default connection
            // string is used, and SqlServerInstances is not read. For example, "Data
            // Source=SRV\INST;..." gives a single entry, SRV\INST.
            if (SetupParameters.Default.Service.ForceDefaultDBConnectionStrings.HasValue && SetupParameters.Default.Service.ForceDefaultDBConnectionStrings.Value)
            {
                SqlConnectionStringBuilder setupConnection = new SqlConnectionStringBuilder(SetupParameters.Default.Service.Default_DBConnectionString);
                dataSources = new string[] { setupConnection.DataSource };
            }
            else
            {
                dataSources = SetupParameters.Default.Service.GetSqlServerInstances();
                // Null and empty lists are treated alike and stop the setup with an exception, so
                // callers always get at least one entry.
                if ((dataSources == null) || (dataSources.Length == 0))
                {
                    throw new Exception("The Key 'SqlServerInstances in file Parameter.Setup.config (Service) does not exist or is blank.");
                }
            }
            return dataSources;
        }

        internal static string DefaultDataSource
        {
            get
            {
                var dataSources = GetDataSources();
                // GetDataSources either returns entries or throws, so the first configured server
                // is the default.
                return (dataSources.Length > 0) ? dataSources[0] : string.Empty;
            }
        }


        /// <summary>
        /// Compare deux versions de bases.
        /// </summary>
        /// <param name="masterVersion">Version de référence.</param>
        /// <param name="dataBaseVersion">Version à traiter.</param>
        /// <returns>Le résultat de la comparaison.</returns>
        public static VersionDataBase CompareDataBaseVersion([SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long", Justification = "Nommage existant")]  Version masterVersion, Version dataBaseVersion)
        {
            // Lower is the result whenever the reference is neither equal to nor greater than the
            // other version, meaning the database is newer.
            VersionDataBase compareVersion = VersionDataBase.Lower;

            if (masterVersion == null)
            {
                throw new ArgumentNullException("masterVersion", "La version de référence ne doit pas être nulle.");
            }

            if (dataBaseVersion == null)
            {
                throw new ArgumentNullException("dataBaseVersion", "La version à traiter ne doit pas être nulle.");
            }

            // Version equality compares every component, including undefined ones. So 1.0 and
            // 1.0.0 are not equal: the reference 1.0 compares below 1.0.0, and the result is
            // Lower.
            if (masterVersion.Equals(dataBaseVersion))
            {
                compareVersion = VersionDataBase.Equal;
            }
            else if (masterVersion.CompareTo(dataBaseVersion) > 0)
            {
                compareVersion = VersionDataBase.Greater;
            }

            return compareVersion;
        }

        /// <summary>
        /// Retourne la valeur de la propriété DataSource.
        /// </summary>
        /// <value>The data source.</value>
        public string DataSource
        {
            get { return _dataSource; }
        }

        /// <summary>
        /// Initialise une nouvelle instance selon la source de données actuelle.
        /// </summary>
        /// <overloads>Cette surcharge utilise la source de données actuelle.</overloads>
        public SqlHelper() : this(null) { }

        /// <summary>
        /// This query lists XP_msver rows, then appends the OS details from sys.dm_os_windows_info,
        /// unpivoted into Name/Value pairs. NULL text values fall back to the numeric
        /// Internal_Value, and PhysicalMemory always shows Internal_Value. Rows still without a
        /// value are dropped before the final select.
        /// </summary>
        readonly string serverInstanceInformations =

@"CREATE TABLE #SVer (ID INT,  Name  SYSNAME, Internal_Value INT, Value NVARCHAR(512))
INSERT #SVer EXEC Master.dbo.XP_msver

INSERT INTO #SVer (ID ,  Name  , Internal_Value , Value )
SELECT @@ROWCOUNT+1, Code, null,  Valeur
FROM(SELECT
             CAST(windows_release AS VARCHAR(512)) AS windows_release,
             CAST(windows_service_pack_level AS VARCHAR(512)) AS windows_service_pack_level,
             CAST(windows_sku AS VARCHAR(512)) AS windows_sku,
             CAST(os_language_version AS VARCHAR(512)) AS os_language_version
       FROM sys.dm_os_windows_info) AS P
UNPIVOT
(Valeur FOR Code IN (windows_release, windows_service_pack_level, windows_sku, os_language_version)) AS UNPV

UPDATE #SVer SET Value = Internal_Value WHERE Value IS NULL
UPDATE #SVer SET Value = Internal_Value WHERE Name = 'PhysicalMemory' and Internal_Value IS NOT NULL

DELETE #SVer WHERE Value IS NULL;

SELECT Name, Value FROM #SVer

DROP TABLE #SVer";

        private readonly string _paramLevelOfCompatibility = "@eCompatibilityLevel";
        private readonly string _paramDataBaseName = "@eDataBaseName";
        private readonly string _resEnableSQL2016Compatibility = "ZALNETRO.PSDatabaseCompatibilityLevelChange";
        private readonly string _paramCacheDBExclusionAction = "@eAction";
        private readonly string _paramCacheDBExclusionDataBaseName = "@eBdD";

        /// <summary>
        /// Initialise une nouvelle instance en précisant la source de données.
        /// </summary>
        /// <param name="dataSource">l'adresse du server SQL a utilisé pour toutes les procedures suivantes. 
        /// Si null ou vide, l'instance actuelle est utilisée.</param>
        /// <overloads>Cette surcharge utilise la source de données spécifiée par dataSource.</overloads>
        public SqlHelper(string dataSource)
        {
            // A null or empty source takes the server of the current default connection, read once
            // here. Later changes to that connection do not affect this instance.
            if (string.IsNullOrEmpty(dataSource))
            {
                using (ConnectBase cb = ConnectBase.Create())
                {
                    _dataSource = cb.CurrentConnection.DataSource;
                }
            }
            else
            {
                _dataSource = dataSource;
            }
        }

        /// <summary>
        /// Initialise une nouvelle instance en précisant la source de données.
        /// </summary>
        /// <param name="hostName">Nom de l'hôte.</param>
        /// <param name="instanceName">Nom de l'instance SQL Server. instanceName peut être null ou vide.</param>
        /// <overloads>Cette surcharge utilise la source de données spécifiée par dataSource.</overloads>
        public SqlHelper(string hostName, string instanceName)
            : this(string.IsNullOrEmpty(instanceName) ? hostName : string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", hostName, instanceName))
        {
        }
        #region CheckIntegrity
        /// <summary>
        /// Contrôle l’intégrité d’une base de données
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <returns>0 si la base de données est intègre, -1 sinon.</returns>
        public int CheckIntegrity(string baseName)
        {
            int result = 0;
            SqlParameter[] parameters = new SqlParameter[] { SqlParameterHelper.GetParameter("Databases", baseName) };
            string ProcedureName = "[ZALNETRO-Master].[ZALNETRO].[DatabaseIntegrityCheck]";

            // The connection opens on the checked database itself, while the procedure is called
            // by its three-part name in ZALNETRO-Master.
            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                using (SqlCommand command = connect.CreateSqlCommand(ProcedureName))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // When the procedure returns several rows, each overwrites the
                            // previous one, so the last row's "Return Value" is the result. With
                            // no rows the result stays 0.
                            result = reader.GetValue<int>("Return Value");
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        #region CheckBaseState
        /// <summary>
        /// Retourne l'état de la base spécifiée
        /// Cf. documentation de sys.database (propriété dbid) se trouvant dans MSDN
        /// </summary>
        /// <param name="baseName">Nom de la base.</param>
        /// <returns>
        /// état de la base spécifiée:
        ///		0 ONLINE
        ///		1 RESTORING
        ///		2 RECOVERING
        ///		3 RECOVERY PENDING
        ///		4 SUSPECT
        ///		5 EMERGENCY
        ///		6 OFFLINE
        ///		-1 NEW
        /// </returns>
        public int CheckBaseState(string baseName)
        {
            // -1 is the result for a name unknown to the server and with no .mdf file.
            int iRetour = -1;

            using (ConnectBase connect = new ConnectBase(this.DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                SqlCommand iwbdtaCommand = connect.CreateSqlCommand("SELECT [state] FROM [sys].[databases] Where [name] = @Base");
                iwbdtaCommand.Parameters.Add(SqlParameterHelper.GetParameter("@Base", baseName));

                // ExecuteScalar returns null when no database has this name, so iRetour keeps its
                // initial -1.
                object oRetour = iwbdtaCommand.ExecuteScalar();
                if (oRetour != null)
                {
                    iRetour = Convert.ToInt32(oRetour, CultureInfo.InvariantCulture);
                }

                // Only the not-found case (-1) checks the disk. A database listed on the server
                // keeps its state even if a file with the same name exists.
                if ((iRetour < 0) &&
                    (ExistFile(Path.Combine(DatabaseDirectoryPath, baseName + ".mdf"))))
                {
                    // The value 7 is not a sys.databases state. It is returned only when the
                    // database has no row on the server but its .mdf file is still in the database
                    // directory, so callers can tell a detached file apart from a new name, which
                    // stays -1.
                    iRetour = 7;
                }
            }

            return iRetour;
        }
        #endregion

        /// <summary>
        /// Nettoyer d'éventuelles Tables Temporaires inutilisées durant un certain temps
        /// </summary>
        /// <param name="dataSource">Instance SQL.</param>
        /// <param name="filter">Pourcentage des objects à remonter, les autres sont filtré.</param>
        /// <param name="typeObject">Type d'object à filtrer.</param>
        /// <param name="age">Age maximum pour la suppression.</param>
        /// <param name="withDebug">Si true on materialise les requêtes.</param>
        /// <returns>retourne un Business Résult avec l'analyse des erreurs.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "Nommage existant")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Nommage existant")]
        public static BusinessResult CleanTempTables(string dataSource, string filter = "%", string typeObject = "U", int age = 2, bool withDebug = false)
        {
            // Errors from the procedure are collected in result rather than thrown, which is why
            // success is tested afterwards.
            BusinessResult result = new BusinessResult();
            // Connects to tempdb, where the temporary tables live, while calling the procedure by
            // its three-part name in ZALNETRO-Master.
            using (ConnectBase cbIntern = new ConnectBase(dataSource, "tempdb", ConnectionType.AdminIP))
            using (DataAccessInternalSession session = new DataAccessInternalSession(cbIntern, TransactionScopeOption.Required, result, ConnectionAccess.ReadWrite))
            {
                using (DataAccessCommand command = session.CreateStoredProcCommand("[ZALNETRO-Master].[ZALNETRO].[PSTempDBCleanUp]"))
                {
                    // The defaults are '%' for every name, 'U' for user tables, an age of 2 and
                    // debug off. The meaning of the age unit belongs to the procedure.
                    command.SetParam("@eFilter", filter);
                    command.SetParam("@eTypeObject", typeObject);
                    command.SetParam("@eAge", age);
                    command.SetParam("@eDebug", withDebug);

                    command.ExecuteNonQuery();
                }

                if (result.IsSuccess)
                {
                    // The session is completed only on success. Otherwise disposing it leaves the
                    // work uncommitted under the Required scope.
                    session.Complete();
                }
            }

            return result;
        }

        /// <summary>
        /// Retourne la liste des bases
        /// </summary>
        /// <returns>
        /// Liste des bases.
        /// </returns>
        public Dictionary<string, string> GetBases()
        {
            Dictionary<string, string> bases = new Dictionary<string, string>();
            using (ConnectBase connect = new ConnectBase(this.DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                // dbid > 4 skips the four system databases that SQL Server creates with ids 1 to
                // 4, so only user databases are returned.
                SqlCommand iwbdtaCommand = connect.CreateSqlCommand("SELECT [name],[filename] FROM [master].[sys].[sysdatabases] WHERE dbid > 4");

                using (SqlDataReader reader = iwbdtaCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Keys are database names. Dictionary.Add throws on a duplicate key, but
                        // names are unique on one instance.
                        bases.Add(reader.GetStringValue("name"), reader.GetStringValue("filename"));
                    }
                }
            }

            return bases;
        }


        /// <summary>
        /// Retourne la liste des tables d'une base
        /// </summary>
        /// <returns>
        /// Liste des tables d'une base.
        /// </returns>
        public List<string> GetTablesFromDatabase(string baseName)
        {
            List<string> tables = new List<string>();

            using (ConnectBase connect = new ConnectBase(this.DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                // Doubling ']' keeps the name inside the bracketed identifier. For example, a]b
                // becomes [a]]b]. A null name becomes empty brackets, which SQL Server rejects.
                string escapedBaseName = (baseName ?? string.Empty).Replace("]", "]]");
                // The query crosses into the named database through three-part names while
                // connected to master. The designer table sysdiagrams is left out, and results are
                // sorted by table name, not by schema.
                string result = "SELECT s.name as schemaName, t.name as tableName FROM [" + escapedBaseName + "].[sys].[tables] t, [" + escapedBaseName + "].[sys].[schemas] s " +
                    "WHERE s.schema_id=t.schema_id AND t.name != 'sysdiagrams' Order by tableName";

                SqlCommand iwbdtaCommand = connect.CreateSqlCommand(result);

                using (SqlDataReader reader = iwbdtaCommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each entry has the form schema.table, such as dbo.Orders.
                        tables.Add(string.Format(CultureInfo.CurrentCulture, "{0}.{1}", reader.GetStringValue("schemaName"), reader.GetStringValue("tableName")));
                    }
                }
            }
            return tables;
        }

        /// <summary>
        /// Vérifie si le répertoire des bases de données est non défini dans le fichier de configuration.
        /// </summary>
        public static bool IsDedicatedServer
        {
            // The comparison ignores case and uses the current culture, so C:\Data and c:\data
            // count as the default path. An empty setting also counts as dedicated.
            get { return string.IsNullOrEmpty(SetupParameters.Default.Service.DatabaseDirectoryPath) || string.Equals(SetupParameters.Default.Service.DatabaseDirectoryPath, _defaultDatabaseDirectoryPath, StringComparison.CurrentCultureIgnoreCase); }
        }

        #region DateTimeNow
        /// <summary>
        /// Retourne la date/heure actuelle du sytème.
        /// </summary>
        /// <value>
        /// La date/heure actuelle du sytème.
        /// </value>
        /// <exception cref="InvalidOperationException">Si la connexion désignée par l'instance actuelle n'est pas ouverte.</exception>
        /// <exception cref="InvalidOperationException">Si la connexion désignée par l''instance actuelle n'existe plus.</exception> 
        public DateTime DateTimeNow
        {
            get
            {
                // Suppress keeps the clock query out of any ambient transaction, so reading the
                // time never enlists in or escalates the caller's transaction.
                using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
                {
                    using (ConnectBase connect = new ConnectBase(DataSource, MasterBaseName, ConnectionType.AdminIP))
                    {
                        connect.Open();
                        // GETDATE returns the server's local time, not the client's and not UTC.
                        // For example, a client and server in different time zones get different
                        // hours.
                        SqlCommand iwbdtaCommand = connect.CreateSqlCommand("SELECT GETDATE()");

                        // The cast assumes GETDATE always returns a datetime, which it does.
                        return (DateTime)iwbdtaCommand.ExecuteScalar();
                    }
                }
            }
        }
        #endregion

        #region CheckDatabaseSize
        /// <summary>
        /// Vérifie que la taille de la base de données spécifiée est inférieure au seuil défini dans SetupParameters.
        /// </summary>
        /// <param name="baseName">Nom de la base.</param>
        /// <exception cref="InvalidOperationException">Si la connexion désignée par le service n'est pas ouverte.</exception>
        /// <exception cref="SqlException">Si la base <paramref name="baseName"/> n'existe pas.</exception>
        /// <exception cref="SqlException">Si les données de la base <paramref name="baseName"/> sont corrompues.</exception>
        /// <exception cref="SqlException">Si la base <paramref name="baseName"/> n'est pas accessible.</exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Nommage existant")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Nommage existant")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Nommage existant")]
        public bool CheckDatabaseSize(string baseName)
        {
            return CheckDatabaseSize(DataSource, baseName);
        }

        /// <summary>
        /// Vérifie que la taille de la base de données spécifiée est inférieure au seuil défini dans SetupParameters.
        /// </summary>
        /// <param name="baseName">Nom de la base.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Renvoi du résultat de la méthode")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Renvoi du résultat de la méthode")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Renvoi du résultat de la méthode")]
        public bool CheckDatabaseSize(string dataSource, string baseName)
        {
            // This overload connects to the common base on the given server, not to baseName,
            // because the alert procedure lives there.
            using (ConnectBase connect = new ConnectBase(dataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand command = connect.CreateStoredProcCommand("ZALNETRO.GetAlerteBdD"))
                {
                    SqlParameter param = command.CreateParameter();

                    // eBdD is sent only for a non-empty name. Otherwise the procedure runs with
                    // its own default, which the comment below treats as checking every base.
                    if (!string.IsNullOrEmpty(baseName))
                    {
                        param.ParameterName = "eBdD";
                        param.Value = baseName;
                        command.Parameters.Add(param);
                    }

                    // eSeuil is sent only when a percentage is configured. Without one, the
                    // procedure uses its own threshold.
                    if (SetupParameters.Default.Service.DatabaseSizeLimitPercentage.HasValue)
                    {
                        param = command.CreateParameter();
                        param.ParameterName = "eSeuil";
                        param.Value = SetupParameters.Default.Service.DatabaseSizeLimitPercentage.Value;
                        command.Parameters.Add(param);
                    }

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        string resultat = null;
                        // Only the first row is inspected. A non-empty PB column there means an
                        // alert, and any later rows are ignored.
                        if (reader.Read())
                        {
                            resultat = reader.GetStringValue("PB");
                            if (!string.IsNullOrEmpty(resultat))
                            {
                                //Une alerte en BD a été détectée pour "databaseName". Consultez le journal.
                                return false;
                            }
                        }
                    }
                }

                //Si aucune alerte n'a été remontée quel que soit la base on considère que l'on n'en a pas d'autres.
                return true;
            }
        }
        
        /// <summary>
        /// One alert query runs per user database from GetBases, on this instance's data source.
        /// The result lists the names whose check returned false, and is empty when none did.
        /// </summary>
        public IEnumerable<string> CheckAllDatabasesSizes()
        {
            ICollection<string> databaseNamesWithBadSize = new List<string>();
            // Only user databases are checked, since GetBases skips the system ones.
            ICollection<string> databaseNames = GetBases().Keys;
            foreach (var databaseName in databaseNames)
            {
                if (!CheckDatabaseSize(databaseName))
                {
                    databaseNamesWithBadSize.Add(databaseName);
                }
            }
            return databaseNamesWithBadSize;
        }
        #endregion

        #region SelectDataBasesFromExPropKeyValues
        /// <summary>
        /// Sélectionne les bases de données dont les propriétés étendues correspondent aux conditions spécifiées. A utiliser en lien avec SetupParameters.
        /// </summary>
        /// <param name="predicate">Fonction prenant les propriétés étendues en paramètre et renvoi true si les conditions de recherches sont respectées.</param>
        /// <param name="criteriasNumber">Nombre de propriétés étendues testées dans la Fonction précédente.</param>
        /// <returns>La liste des bases de données dont les propriétés correspondent.</returns>
        public Collection<BaseExtendedProperties> SelectDataBasesFromExPropKeyValues(Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            return SelectDataBasesFromExPropKeyValues(_resGetExPropKeyValuesCommands, predicate, criteriasNumber);
        }

        /// <summary>
        /// Sélectionne les bases de données dont les propriétés étendues correspondent aux conditions spécifiées. A utiliser en lien avec SetupParameters en remontant uniquement les Bases de Données actives.
        /// </summary>
        /// <param name="predicate">Fonction prenant les propriétés étendues en paramètre et renvoi true si les conditions de recherches sont respectées.</param>
        /// <param name="criteriasNumber">Nombre de propriétés étendues testées dans la Fonction précédente.</param>
        /// <returns>La liste des bases de données dont les propriétés correspondent.</returns>
        public Collection<BaseExtendedProperties> SelectDataBasesFromExPropKeyValuesProcSto(Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            return SelectDataBasesFromExPropKeyValues(_resGetExPropKeyValuesProcStoCommands, predicate, criteriasNumber);
        }
        #endregion

        /// <overloads>
        /// Récupère éventuellement, en fonction de l'environnement et de la nature de l'information récupérée, des données issues des fichiers de configuration de l'environnement client.
        /// Cette méthode agit donc comme un super setup contextuel IWSection_Parameters.Exe.
        /// </overloads>
        #region GetParameter
        /// <overloads>
        /// Spécification de la clé et récupération du paramètre.
        /// Si aucune clé n'est transmise, récupère la clé par défaut qui a pour valeur 'MSSQLServer'.
        /// </overloads>
        /// <summary>
        /// Récupère un paramètre
        /// </summary>
        /// <param name="paramName">Paramètre dont on souhaite connaître l'état.</param>
        /// <returns>
        /// Paramètre reçu.
        /// </returns>
        /// <example>
        /// string nameSqlMachine = GetParameter("<c>Nom d'ordinateur</c>");
        /// </example>
        /// <example>
        /// string LogicListSchedExcl = GetParameter("<c>Liste Ordonno Exclues</c>");
        /// </example>
        /// <example>
        /// string SACRespectDuValeurParamatreRPP = GetParameter("<c>SACRespectDuValeurParamatreRPP</c>");  "1" ou "0"
        /// </example>
        public string GetParameter(string paramName)
        {
            // MSSQLServer is the key used when none is given.
            return GetParameter(paramName, "MSSQLServer");
        }

        #region SetParameter
        /// <summary>
        /// Spécifie une clé, récupère ou modifie le paramètre.
        /// </summary>
        /// <param name="paramName">Le nom de la clé à récupérer/modifier.</param>
        /// <param name="keyName">La valeur du champ keyName à récupérer/modifier. Par défaut, la valeur utilisée pour le champ keyName est 'MSSQLServer'.</param>
        /// <returns>
        /// La valeur du champ filterValue associée à keyName du paramétrage
        /// REMARQUE : si la clé n'est pas trouvée, la colonne filterValue contiendra la valeur retournée par la procédure.
        /// </returns>
        public string GetParameter(string paramName, string keyName)
        {
            string result = string.Empty;

            // execution en mode ConnectDB.AdminIP
            SqlParameter[] parameters = new SqlParameter[] {
                                SqlParameterHelper.GetParameter(_paramNameParameter, paramName),
                                SqlParameterHelper.GetParameter(_paramNameKey, keyName) };

            string stringParameters = string.Empty;
            // The SQL text comes from an embedded resource of this assembly and is read again on
            // every call.
            Assembly thisExe = Assembly.GetExecutingAssembly();
            using (StreamReader reader = new StreamReader(thisExe.GetManifestResourceStream(_resGetParameterCommands)))
            {
                stringParameters = reader.ReadToEnd();
            }
            using (ConnectBase connect = new ConnectBase(this.DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                using (SqlCommand command = connect.CreateSqlCommand(string.Empty))
                {
                    command.Parameters.AddRange(parameters);
                    command.CommandText = stringParameters;

                    // The "as string" cast turns no row, a NULL value or a non-string value into
                    // null, so the result may be null rather than empty.
                    result = command.ExecuteScalar() as string;
                }
            }
            return result;
        }
        #endregion
        #endregion

        #region GetExtendedPropertiesCurrentDataBase
        /// <summary>
        /// Récupère les propriétés d'extention de la base de données
        /// </summary>
        /// <param name="baseName">Nom de la base.</param>
        /// <returns>
        /// Les propriétés étendues de la base de données.
        /// </returns>
        public BaseExtendedProperties GetExtendedPropertiesOfCurrentDataBase(string baseName)
        {
            // Null or empty names return null before any connection is made, so callers must
            // handle null as "no properties".
            if (string.IsNullOrEmpty(baseName))
            {
                return null;
            }

            BaseExtendedProperties bdExten = null;

            // Suppress keeps this read out of any ambient transaction, so a failure here cannot
            // doom the caller's transaction.
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                ConnectBase coTmp = null;
                // With no data source, the plain ConnectBase constructor is used. Otherwise an
                // explicit AdminIP connection string for master is built with a timeout argument
                // of 0.
                if (string.IsNullOrEmpty(DataSource))
                {
                    coTmp = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
                }
                else
                {
                    string stringConnection = GetConnectionStringWithAdminIP(DataSource, MasterBaseName, 0);
                    coTmp = new ConnectBase(ConnectionType.AdminIP, stringConnection);
                }

                using (coTmp)
                {
                    coTmp.Open();
                    // The function in the target database returns the properties. Both columns are
                    // cast to varchar(50), so longer names or values come back cut to 50
                    // characters. The ']' doubling keeps the name inside brackets.
                    using (SqlCommand cmd = coTmp.CreateSqlCommand("SELECT cast(name as varchar(50)), cast(value as varchar(50)) from [" + baseName.Replace("]", "]]") + "].[ZALNETRO].[ftListExtendedProperty](null, null, null, null, null, null, null)"))
                    {
                        try
                        {

                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                // An empty result still yields a non-null object with no
                                // properties, which differs from the null returned on error.
                                bdExten = new BaseExtendedProperties();
                                bdExten.DataBaseName = baseName;
                                // positionnement sur le premier objet
                                if (dataReader.Read())
                                {
                                    // si il y a un resultat
                                    if (dataReader.FieldCount >= 2)
                                    {
                                        do
                                        {
                                            string key;
                                            string value;
                                            try
                                            {
                                                key = dataReader.GetString(0);
                                                value = dataReader.IsDBNull(1) ? string.Empty : dataReader.GetString(1);

                                            }
                                            catch (InvalidOperationException)
                                            {
                                                key = string.Empty;
                                                value = string.Empty;
                                            }
                                            catch (IndexOutOfRangeException)
                                            {
                                                key = string.Empty;
                                                value = string.Empty;
                                            }
                                            catch (InvalidCastException)
                                            {
                                                key = string.Empty;
                                                value = string.Empty;
                                            }

                                            bdExten.ExtendedProperties.Add(key, value);
                                        } while (dataReader.Read());
                                    }
                                }
                            }
                        }
                        catch (SqlException sqlEx)
                        {
                            // A database without the ZALNETRO function falls back to reading
                            // sys.extended_properties directly through the Core method.
                            if (IsCouldNotFindStoredProcedureOrFunctionError(sqlEx))
                            {
                                return GetExtendedPropertiesOfCurrentDataBaseCore(baseName);
                            }

                            // Any other SQL error is traced and turned into null rather than
                            // thrown.
                            Trace.Write(sqlEx);
                            return null;
                        }
                    }
                }
            }

            return bdExten;
        }

        /// <summary>
        /// Récupère les propriétés d'extention de la base de données
        /// </summary>
        /// <param name="baseName">Nom de la base.</param>
        /// <returns>
        /// Les propriétés étendues de la base de données.
        /// </returns>
        public BaseExtendedProperties GetExtendedPropertiesOfCurrentDataBaseCore(string baseName)
        {
            if (string.IsNullOrEmpty(baseName))
            {
                return null;
            }

            BaseExtendedProperties bdExten = null;

            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                ConnectBase coTmp = null;
                if (string.IsNullOrEmpty(DataSource))
                {
                    coTmp = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
                }
                else
                {
                    string stringConnection = GetConnectionStringWithAdminIP(DataSource, MasterBaseName, 0);
                    coTmp = new ConnectBase(ConnectionType.AdminIP, stringConnection);
                }

                using (coTmp)
                {
                    coTmp.Open();
                    // Only database-level properties (class_desc DATABASE) are read, cast to
                    // varchar(50) like the function-based variant.
                    using (SqlCommand cmd = coTmp.CreateSqlCommand("SELECT cast(name as varchar(50)), cast(value as varchar(50)) from [" + baseName.Replace("]", "]]") + "].sys.extended_properties where class_desc='DATABASE'"))
                    {
                        try
                        {

                            using (SqlDataReader dataReader = cmd.ExecuteReader())
                            {
                                bdExten = new BaseExtendedProperties();
                                bdExten.DataBaseName = baseName;
                                // positionnement sur le premier objet
                                if (dataReader.Read())
                                {
                                    // si il y a un resultat
                                    if (dataReader.FieldCount >= 2)
                                    {
                                        do
                                        {
                                            string key;
                                            string value;
                                            try
                                            {
                                                key = dataReader.GetString(0);
                                                value = dataReader.IsDBNull(1) ? string.Empty : dataReader.GetString(1);

                                            }
                                            catch (InvalidOperationException)
                                            {
                                                key = string.Empty;
                                                value = string.Empty;
                                            }
                                            catch (IndexOutOfRangeException)
                                            {
                                                key = string.Empty;
                                                value = string.Empty;
                                            }
                                            catch (InvalidCastException)
                                            {
                                                key = string.Empty;
                                                value = string.Empty;
                                            }

                                            bdExten.ExtendedProperties.Add(key, value);
                                        } while (dataReader.Read());
                                    }
                                }
                            }
                        }
                        catch (SqlException)
                        {
                            // this is for Database withtout Extended Properties (like master)
                            return null;
                        }
                    }
                }
            }

            return bdExten;
        }
        #endregion

        #region ExecuteScriptFile, ExecuteScriptResource & ExecuteScriptStream

        #region ExecuteScriptFile
        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql contenu dans <paramref name="scriptFile"/>.
        /// </summary>
        /// <param name="scriptFile">Nom du fichier de scripts SQL à exécuter.</param>
        public void ExecuteScriptFile(string scriptFile)
        {
            // An empty base name is passed, so the connection opens without a chosen database and
            // the script runs in the server's default context.
            ExecuteScriptFile(string.Empty, scriptFile, null);
        }

        /// <summary>
        /// Exécute le script sql contenu dans <paramref name="scriptFile"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptFile">Nom du fichier de scripts SQL à exécuter.</param>
        public void ExecuteScriptFile(string baseName, string scriptFile)
        {
            ExecuteScriptFile(baseName, scriptFile, null);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <param name="scriptFile">Nom du fichier de scripts SQL à exécuter.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        public void ExecuteScriptFile(string scriptFile, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptFile(string.Empty, scriptFile, scriptParameters);
        }

        /// <overloads>Exécute le script sql contenu dans <paramref name="scriptFile"/> en utilisant une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql contenu dans <paramref name="scriptFile"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptFile">Nom du fichier de scripts SQL à exécuter.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        /// <seealso cref="ExecuteScriptStream(StreamReader, string, Dictionary{string, string}, int)"/>
        public void ExecuteScriptFile(string baseName, string scriptFile, Dictionary<string, string> scriptParameters)
        {
            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                // Passing 0 as the timeout makes GetCommandTimeout supply the configured delay for
                // this connection.
                connect.ExecuteScriptFile(scriptFile, scriptParameters, GetCommandTimeout(connect, 0));
            }
        }
        #endregion

        #region ExecuteScriptResource
        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql contenu dans la resource contenue dans la dll <paramref name="assemblyName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="assemblyName">Nom de l'assembly, contenant la ressource, à exécuter.</param>
        /// <param name="resourceName">Nom de la ressource<c>.sql</c> à exécuter.</param>
        /// <param name="resourceEncoding">Encoding.</param>
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, (Dictionary<string, string>)null, resourceEncoding);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <summary>
        /// Exécute le script sql contenu dans la resource contenue dans la dll <paramref name="assemblyName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="assemblyName">Nom de l'assembly, contenant la ressource, à exécuter.</param>
        /// <param name="resourceName">Nom de la ressource<c>.sql</c> à exécuter.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="resourceEncoding">Encoding.</param>
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, int timeout, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, (Dictionary<string, string>)null, timeout, resourceEncoding);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql contenu dans la resource contenue dans la dll <paramref name="assemblyName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="assemblyName">Nom de l'assembly, contenant la ressource, à exécuter.</param>
        /// <param name="resourceName">Nom de la ressource<c>.sql</c> à exécuter.</param>
        /// <param name="parameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        /// <param name="resourceEncoding">Encoding.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, Dictionary<string, string> parameters, Encoding resourceEncoding = null)
        {
            // GetCommandTimeout(null, 0) returns the configured default timeout without needing a
            // connection.
            ExecuteScriptResource(baseName, assemblyName, resourceName, parameters, GetCommandTimeout(null, 0), resourceEncoding);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <summary>
        /// Exécute le script sql contenu dans la resource contenue dans la dll <paramref name="assemblyName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="assemblyName">Nom de l'assembly, contenant la ressource, à exécuter.</param>
        /// <param name="resourceName">Nom de la ressource<c>.sql</c> à exécuter.</param>
        /// <param name="parameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="resourceEncoding">Encoding.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, Dictionary<string, string> parameters, int timeout, Encoding resourceEncoding = null)
        {
            string assFullPath = assemblyName;
            Assembly asm;

            // A relative assembly name is resolved next to the currently running assembly. For
            // example, Scripts.dll becomes <that folder>\Scripts.dll.
            if (!Path.IsPathRooted(assFullPath))
            {
                assFullPath = Path.Combine(PathUtils.GetCurrentAssemblyPath(), assemblyName);
            }

            // LoadFrom is tried only when the file exists. Otherwise the name is handed to
            // Assembly.Load as an assembly name, which fails unless it is a loadable identity.
            if (EnumerableHelper.IsNotNullOrEmpty(assFullPath) && File.Exists(assFullPath))
            {
                try
                {
                    asm = Assembly.LoadFrom(assFullPath);
                }
                catch (FileNotFoundException)
                {
                    // A file that exists but cannot be found when loading falls back to loading by
                    // name.
                    asm = Assembly.Load(assemblyName);
                }
            }
            else
            {
                asm = Assembly.Load(assemblyName);
            }

            // Resource names are case-sensitive and must include the assembly's default namespace
            // prefix. A wrong name gives null.
            Stream stream = asm.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                throw new ResourceNotFoundException(string.Format(CultureInfo.CurrentCulture, "La ressource {0} n'a pas été trouvée dans l'assembly {1}", resourceName, assemblyName));
            }

            // With no encoding given, StreamReader uses UTF-8 and switches to the encoding of a
            // byte order mark if one is present. Non-UTF-8 scripts without a BOM need an explicit
            // encoding.
            using (StreamReader script = (resourceEncoding == null) ? new StreamReader(stream) : new StreamReader(stream, resourceEncoding))
            {
                ExecuteScriptStream(script, baseName, parameters, timeout);
            }
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql contenu dans la resource contenue dans la dll <paramref name="assemblyName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="assemblyName">Nom de l'assembly, contenant la ressource, à exécuter.</param>
        /// <param name="resourceName">Nom de la ressource<c>.sql</c> à exécuter.</param>
        /// <param name="parameters">Liste de paramètres à passer avec le script sql (format : C# prédéfinis comme SqlParameter)</param>
        /// <param name="resourceEncoding">Encoding.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, SqlParameter[] parameters, Encoding resourceEncoding = null)
        {
            ExecuteScriptResource(baseName, assemblyName, resourceName, parameters, GetCommandTimeout(null, 0), resourceEncoding);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <summary>
        /// Exécute le script sql contenu dans la resource contenue dans la dll <paramref name="assemblyName"/>.
        /// </summary>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="assemblyName">Nom de l'assembly, contenant la ressource, à exécuter.</param>
        /// <param name="resourceName">Nom de la ressource<c>.sql</c> à exécuter.</param>
        /// <param name="parameters">Liste de paramètres à passer avec le script sql (format : C# prédéfinis comme SqlParameter)</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="resourceEncoding">Encoding.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptResource(string baseName, string assemblyName, string resourceName, SqlParameter[] parameters, int timeout, Encoding resourceEncoding = null)
        {
            string assFullPath = assemblyName;
            Assembly asm;

            if (!Path.IsPathRooted(assFullPath))
            {
                assFullPath = Path.Combine(PathUtils.GetCurrentAssemblyPath(), assemblyName);
            }

            // Unlike the dictionary overload, this one calls LoadFrom without checking the file
            // first and relies on FileNotFoundException to fall back to Assembly.Load.
            try
            {
                asm = Assembly.LoadFrom(assFullPath);
            }
            catch (FileNotFoundException)
            {
                asm = Assembly.Load(assemblyName);
            }

            Stream stream = asm.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                throw new ResourceNotFoundException(string.Format(CultureInfo.CurrentCulture, "La ressource {0} n'a pas été trouvée dans l'assembly {1}", resourceName, assemblyName));
            }

            // Disposing the reader also closes the resource stream.
            using (StreamReader script = (resourceEncoding == null) ? new StreamReader(stream) : new StreamReader(stream, resourceEncoding))
            {
                ExecuteScriptStream(script, baseName, parameters, timeout);
            }
        }
        #endregion

        #region ExecuteScriptStream
        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream)
        {
            // An empty base name and no parameters are passed, and the timeout is resolved from
            // configuration further down the chain.
            ExecuteScriptStream(scriptStream, string.Empty, null);
        }

        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        /// <param name="timeout">The timeout.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream, int timeout)
        {
            ExecuteScriptStream(scriptStream, string.Empty, timeout);
        }

        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream, string baseName)
        {
            ExecuteScriptStream(scriptStream, baseName, GetCommandTimeout(null, 0));
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="timeout">The timeout.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream, string baseName, int timeout)
        {
            ExecuteScriptStream(scriptStream, baseName, null, timeout);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream, string baseName, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(scriptStream, baseName, scriptParameters, GetCommandTimeout(null, 0));
        }

        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        /// <param name="timeout">The timeout.</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream, string baseName, Dictionary<string, string> scriptParameters, int timeout)
        {
            // A new connection is opened and closed for each script, so session state such as
            // temporary tables does not carry over between calls.
            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                connect.ExecuteScriptStream(scriptStream, scriptParameters, timeout);
            }
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans scriptStream.
        /// </summary>
        /// <param name="scriptStream">Contenu du script à exécuter.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Script", Justification = "Nommage existant")]
        public void ExecuteScriptStream(string scriptStream, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(scriptStream, string.Empty, scriptParameters);
        }

        /// <overloads>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/> en utilisant une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/>
        /// </overloads>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <seealso cref="ScriptReaderFactory.GetStreamReader(Stream)"/>
        public void ExecuteScriptStream(StreamReader readerStream)
        {
            ExecuteScriptStream(readerStream, GetCommandTimeout(null, 0));
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="timeout">The timeout.</param>
        /// <seealso cref="ScriptReaderFactory.GetStreamReader(Stream)"/>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, int timeout)
        {
            ExecuteScriptStream(readerStream, string.Empty, timeout);
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/>.
        /// </summary>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(readerStream, string.Empty, scriptParameters);
        }

        /// <summary>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/>.
        /// </summary>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, string baseName)
        {
            ExecuteScriptStream(readerStream, baseName, GetCommandTimeout(null, 0));
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/>.
        /// </summary>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="timeout">The timeout.</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, int timeout)
        {
            // The reader is not disposed here, so the caller keeps ownership of readerStream.
            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                // This overload passes no parameters to the script.
                connect.ExecuteScriptStream(readerStream, (Dictionary<string, string>)null, timeout);
            }
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/>.
        /// </summary>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, Dictionary<string, string> scriptParameters)
        {
            ExecuteScriptStream(readerStream, baseName, scriptParameters, GetCommandTimeout(null, 0));
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée.</overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/>.
        /// </summary>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptParameters">Dictionnaire de paramètres (format : nom du paramètre / valeur)</param>
        /// <param name="timeout">The timeout.</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, Dictionary<string, string> scriptParameters, int timeout)
        {
            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                connect.ExecuteScriptStream(readerStream, scriptParameters, timeout);
            }
        }

        /// <overloads>Cette surcharge utilise la base de données actuellement sélectionnée et une valeur par défaut de 600 seconds pour le délai d'attente.<seealso cref="SetupParameters.Default.Service.SqlCommandTimeout"/></overloads>
        /// <summary>
        /// Exécute le script sql spécifié dans <paramref name="readerStream"/>.
        /// </summary>
        /// <param name="readerStream">Flux de scripts à exécuter.</param>
        /// <param name="baseName">Nom de la base de données.</param>
        /// <param name="scriptParameters">Liste de paramètres à passer avec le script sql (format : C# prédéfinis comme SqlParameter)</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "stream", Justification = "Nommage existant")]
        public void ExecuteScriptStream(StreamReader readerStream, string baseName, SqlParameter[] scriptParameters)
        {
            // GetCommandTimeout(null, 0) supplies the configured default timeout for this
            // SqlParameter-based call.
            ExecuteScriptStream(readerStream, baseName, scriptParameters, GetCommandTimeout(null, 0));
        }

        #endregion
        #endregion
    }
}
