/*
 * Gives a partial SqlHelper class its administrative SQL Server operations: resolving installation
 * and SA credentials, switching databases between single-user and multi-user or online and
 * offline, reading server and database properties, renaming files through a stored procedure,
 * clearing connection pools and running stored procedures. Most operations open a ConnectBase or
 * SqlConnection of type AdminIP against master on DataSource, often inside a TransactionScope with
 * Suppress so that they stay out of any ambient transaction. Connection strings come from the
 * static DefaultConnectionStringRule, which the credential properties and
 * GetConnectionStringWithAdminIP both read, so replacing it changes every later connection.
 * GetCommandTimeout settles command timeouts by taking the largest of the configured default, the
 * connection timeout and a caller minimum. SQL text for several operations is loaded from the
 * embedded resources named by the constants below.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;


using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Collections.ObjectModel;
using IW.Diagnostics;
using Lanlavik.Diagnostics;
using IW.Data.Diagnostics;
using System.Linq;
using Lanlavik.IO;
using Lanlavik.Win32;
using Lanlavik.Data;

#endregion

namespace Lanlavik.Data.SqlClient
{
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        #region "Constantes"

        //Path du dossier ou on créer la bases de donnée à "default"
        private const string _defaultDatabaseDirectoryPath = "default";
        private const string _paramNameBackupDirectoryPath = "BackupDirectory";
        private const string _paramNameSqlDatabaseDirectoryPath = "DefaultData";
        /// <summary>
        /// Ce paramètre est utilisé pour le log
        /// </summary>
        private const string _paramNameSqlDatabaseDirectoryLogPath = "DefaultLog";
        //Value de paramètre "DefaultData" dans SetupParameters de Tray 
        private const string _paramNameSqlDatabaseDirectoryPathDefault = "SQLDataRoot";
        /// <summary>
        /// Nom de la clé "Setup" dans Setup.config
        /// </summary>
        private const string _paramNameSetupKey = "Setup";

        /// <summary>
        /// Backup/verify result context parameter names.
        /// </summary>
        private const string _paramBackupDirectory = "BackupDirectory";
        private const string _paramCreateJobs = "CreateJobs";
        #region Ressources

        private const string _instanceIP = "IP";
        private const string _instanceIP08R2 = "IP08R2";
        private const string _instanceIP16 = "IP16";
        private const string _assemblyScriptVersion = "7.41.0.0";

        //Libellé du paramètre d'entrée du nom de la base de données.
        private const string _paramNameBaseName = "@SqlDatabaseName";
        //Libellé du paramètre d'entrée du nom de fichier de la bases de données. (sans extention)
        private const string _paramNameFileBaseName = "@SqlDatabaseFileName";
        /// <summary>
        /// Input parameter name for the log file name, the counterpart of _paramNameFileBaseName
        /// for the data file.
        /// </summary>
        private const string _paramNameFileLogName = "@SqlLogFileName";
        //Libellé du paramètre d'entrée du chemin d'accès de la base de données.
        private const string _paramNameBasePath = "@SqlDatabasePath";
        //Libellé du paramètre d'entrée du chemin d'accès du log de la base de données.
        private const string _paramNameLogPath = "@SqlDatabaseLogPath";
        //Libellé du paramètre d'entrée de la taille de la base.
        private const string _paramNameBaseSize = "@SqlDatabaseSize";
        //Libellé du paramètre d'entrée du language de la base de données.
        private const string _paramNameBaseLand = "@SqlDatabaseLanguage";
        //Libellé du paramètre d'entrée du chemin d'accès du répertoire.
        private const string _paramNamePath = "@SqlPath";
        //Libellé du paramètre d'entrée du nom du paramètre.
        private const string _paramNameParameter = "@SqlParameterName";
        //Libellé du paramètre de retour de l'element de l'enregistrement dans dataset
        private const string _paramNameKey = "@SqlKeyName";
        private const string _paramNameSchemaName = "@SqlSchemaName";
        private const string _paramNameVersion = "@SqlVersion";
        //Libellé du paramètre d'entrée de mise en ligne ou hors ligne d'une base.
        private const string _paramNameOnline = "@SqlDatabaseOnline";
        //Libellé du paramètre d'entrée de suppression des connexions lors de la mise en ligne ou hors ligne d'une base.
        private const string _paramNameDropConnections = "@SqlDatabaseDropConnections";
        //Libellé du paramètre d'entrée de renomage d'une base.
        private const string _paramNewBaseName = "@SqlNewDatabaseName";
        //Libellé du paramètre d'entrée de suppression de connexions lors d'un détachement.
        private const string _paramDropConnection = "@DropConnection";
        //Libellé du paramètre d'entrée de reconstruction du journal des transactions lors d'un attachement.
        private const string _paramAttachRebuildLog = "@AttachRebuildLog";
        //Libellé du paramètre de retour de l'action entreprise
        private const string _paramAction = "@Action";
        // Mdf file parameter.
        private const string _paramMdfFile = "@eMDFFile";

        //Ressource d'attachement d'une base.
        private const string _resAttachCommands = "Lanlavik.Data.SqlClient.Ressources.AttachDatabase.sql";
        //Ressource de détachement d'une base.
        private const string _resDetachCommands = "Lanlavik.Data.SqlClient.Ressources.DetachDatabase.sql";
        //Ressource de création d'une base.
        private const string _resCreateCommands = "Lanlavik.Data.SqlClient.Ressources.CreateDatabase.sql";
        //Ressource de suppression d'une base.
        private const string _resDeleteCommands = "Lanlavik.Data.SqlClient.Ressources.DeleteDatabase.sql";
        //Ressource de vérification d'existance d'un base.
        private const string _resExistCommands = "Lanlavik.Data.SqlClient.Ressources.ExistDatabase.sql";
        //Ressource de création d'un répertoire.
        private const string _resCreateDirectoryCommands = "Lanlavik.Data.SqlClient.Ressources.CreateDirectory.sql";
        //Ressource d'optention d'un parametre dans la table IW.Parameters
        private const string _resGetParameterCommands = "Lanlavik.Data.SqlClient.Ressources.GetParameter.sql";
        //Ressource de création maintenance et sauvegarde
        private const string _resCreateMaintenanceCommands = "Lanlavik.Data.SqlClient.Ressources.CreateMaintenance.sql";
        //Ressource de création des taches planifiées
        private const string _resCreateMaintenanceJobsCommands = "Lanlavik.Data.SqlClient.Ressources.CreateMaintenanceJobs.sql";
        //Ressource d'alimentation de la table de versions de création.
        private const string _resSetSchemaVersionCommands = "Lanlavik.Data.SqlClient.Ressources.SetSchemaVersion.sql";
        //Ressource de lecture de la table de versions de création.
        private const string _resGetSchemaVersionCommands = "Lanlavik.Data.SqlClient.Ressources.GetSchemaVersion.sql";
        //Ressource pour copier des fichiers.
        private const string _resCopyFilesCommands = "Lanlavik.Data.SqlClient.Ressources.CopyFiles.sql";
        //Ressource pour mettre une base en ligne ou hors ligne.
        private const string _resOnlineOfflineCommands = "Lanlavik.Data.SqlClient.Ressources.OnlineOfflineDatabase.sql";
        //ressource pour renommer une base
        private const string _resRenameCommands = "Lanlavik.Data.SqlClient.Ressources.RenameDatabase.sql";
        private const string _resShrinkFileLogCommands = "Lanlavik.Data.SqlClient.Ressources.ShrinkLogFile.sql";
        //ressource pour modifier un utilisateur avec login.
        private const string _resAlterUserWithLoginCommands = "Lanlavik.Data.SqlClient.Ressources.AlterUserWithLogin.sql";
        // Obtient la valeur des propriétés étendues
        private const string _resGetExPropKeyValuesCommands = "Lanlavik.Data.SqlClient.Ressources.GetExPropKeyValues.sql";
        /// <summary>
        /// Like the other resource names here, this must match a manifest resource name of the
        /// executing assembly exactly, case included. The instance overload of
        /// SelectDataBasesFromExPropKeyValues resolves such a name with GetManifestResourceStream.
        /// </summary>
        private const string _resGetExPropKeyValuesProcStoCommands = "Lanlavik.Data.SqlClient.Ressources.GetExPropKeyValuesProcSto.sql";
        // Déploiement assemblage.
        private const string _resDeployAssemblyCommands = "Lanlavik.Data.SqlClient.Ressources.IW.SqlServer.DeployScript.sql";
        //Obtient la liste des fichiers attachés dans l'instance Sql
        private const string _resGetDatabaseFilesCommands = "Lanlavik.Data.SqlClient.Ressources.GetDatabaseFiles.sql";

        // Repare une base de données comme si elle était complétement restorée
        private const string _resRepairDatabaseCommands = "Lanlavik.Data.SqlClient.Ressources.RepairDatabase.sql";
        // Obtention de la version de toutes les bases ICS (sauf "fake" ICS) + les bases installées et la liste des bases inconnues
        private const string _resGetCommonDatabaseVersionCommands = "Lanlavik.Data.SqlClient.Ressources.GetCommonDatabaseVersions.sql";
        // Service broker request
        private const string _resServiceBrokerCommand = "Lanlavik.Data.SqlClient.Ressources.ServiceBrokerCommand.sql";

        // Procédures stockées de contrôle des sauvegardes
        private const string _resBackupsGlobalControlProcSto = "[IW].[PSBackupsGlobalControl]";
        /// <summary>
        /// These procedure names are already bracketed and schema-qualified, unlike the resource
        /// names above, which are script file names.
        /// </summary>
        private const string _resBackUpsConsistencyControlProcSto = "[IW].[PSBackupsConsistencyControl]";
        private const string _resBackUpControlResultProcStos = "[IW].[PSBackupControlResult]";
        // Procédure stockée d'exclusion de bases du cache
        private const string _psCacheDBExclusionProcSto = "[IW].[PSCacheDBExclusion]";
        #endregion

        #endregion "Constantes"

        #region "Variables"

        /// <summary>
        /// Backing store for DefaultConnectionStringRule. It is static, so every SqlHelper instance
        /// shares it, and it stays null until the first read or an explicit set.
        /// </summary>
        private static Lanlavik.Data.ConnectionStringRuleBase _connectionStringRule = null;

        #endregion "Variables"

        #region "Propriétés"

        /// <summary> serveur où le programme travail </summary>
        readonly string _dataSource;

        /// <summary>
        /// Supplies the rule behind every AdminIP connection string in this class and creates a
        /// default ConnectionStringRuleBase on the first read. Setting null makes the next read
        /// build a fresh default. Setting a custom rule redirects all later connection strings,
        /// including those used to derive LoginInstall and PassWordInstall while they are still
        /// unset.
        /// </summary>
        internal static Lanlavik.Data.ConnectionStringRuleBase DefaultConnectionStringRule
        {
            get
            {
                if (SqlHelper._connectionStringRule == null)
                {
                    SqlHelper._connectionStringRule = new Lanlavik.Data.ConnectionStringRuleBase();
                }
                return SqlHelper._connectionStringRule;
            }
            set { SqlHelper._connectionStringRule = value; }
        }

        //nom d'utilisateur pour l'installation
        private const string _defaultLoginInstall = "AdminIP";

        /// <summary>
        /// Login for installation work, resolved once and cached in _loginInstall. It comes from
        /// the AdminIP connection string: empty under integrated security, otherwise its User ID,
        /// falling back to _defaultLoginInstall when that is blank. Assigning a value bypasses the
        /// lookup, and assigning null makes the next read resolve it again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string LoginInstall
        {
            get
            {
                // Si le login d'installation n'est pas défini dans le chier de config.
                if (_loginInstall == null)
                {
                    // The connection string is only parsed here to inspect its security mode and
                    // credentials; no connection is opened.
                    string connectionString = DefaultConnectionStringRule.GetConnectionString(ConnectionType.AdminIP, true);
                    SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                    // Windows integrated security ?
                    if (connectionStringBuilder.IntegratedSecurity)
                    {
                        // Empty rather than null, so the cached value counts as resolved and this
                        // lookup is not repeated on later reads.
                        _loginInstall = string.Empty;
                    }
                    else // SQL-Server user security
                    {
                        // Example: a string containing "User ID=ops" yields "ops", while one with
                        // no User ID yields _defaultLoginInstall.
                        _loginInstall = string.IsNullOrEmpty(connectionStringBuilder.UserID) ? _defaultLoginInstall : connectionStringBuilder.UserID;
                    }
                }
                return _loginInstall;
            }
            set { _loginInstall = value; }
        }

        /// <summary>
        /// Password paired with LoginInstall, resolved the same lazy way and cached in
        /// _passWordInstall: empty under integrated security, else the connection string's
        /// Password, else the value built by GetPassWordInstall. Its resolution is independent of
        /// LoginInstall, so each property parses the connection string on its own first read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string PassWordInstall
        {
            get
            {
                // Si le mot de passe d'installation n'est pas défini dans le chier de config.
                if (_passWordInstall == null)
                {
                    string connectionString = DefaultConnectionStringRule.GetConnectionString(ConnectionType.AdminIP, true);
                    SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
                    // Windows integrated security ?
                    if (connectionStringBuilder.IntegratedSecurity)
                    {
                        _passWordInstall = string.Empty;
                    }
                    else // SQL-Server user security
                    {
                        // The built value is used only when the connection string's Password is
                        // blank; a Password present there takes precedence.
                        _passWordInstall = string.IsNullOrEmpty(connectionStringBuilder.Password) ? GetPassWordInstall() : connectionStringBuilder.Password;
                    }
                }
                return _passWordInstall;
            }
            set { _passWordInstall = value; }
        }

        /// <summary>
        /// Construit le mot de passe d'installation par défaut.
        /// </summary>
        /// <returns>La chaine de mot de passe sqlserver</returns>
        private static string GetPassWordInstall()
        {
            // The three constant lists are handed to GetPassword, which picks characters from them
            // at fixed positions. The result depends only on these constants, so every call
            // returns the same string.
            const string listC = "<install-digits-placeholder>";
            const string listM = "<install-upper-placeholder>";
            const string listMin = "<install-lower-placeholder>";

            System.Text.StringBuilder s = GetPassword(listC, listM, listMin);
            return s.ToString();
        }

        /// <summary>
        /// A plain get and set over _loginSA with no derivation or default, unlike LoginInstall; it
        /// returns whatever was last assigned.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string LoginSA
        {
            get { return _loginSA; }
            set { _loginSA = value; }
        }

        /// <summary>mot de passe pour l'utilisateur SA d'un SQL-Server</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string PassWordSa
        {
            // Built on the first read by GetPassWordSa and cached. The test is IsNullOrEmpty, so
            // assigning an empty string also triggers a rebuild on the next read, whereas the
            // install properties rebuild only on null.
            get
            {
                if (string.IsNullOrEmpty(_passWordSa))
                {
                    _passWordSa = GetPassWordSa();
                }
                return _passWordSa;
            }
            set { _passWordSa = value; }
        }

        /// <summary>
        /// Builds a 25-character string by taking one character per loop position from three
        /// constant lists, each case of the switch picking a fixed index. The indexes reach 25 in
        /// listM and listMin and 9 in listC, so those lists need at least 26, 26 and 10 characters,
        /// or Substring throws ArgumentOutOfRangeException. The default branch is never taken
        /// because i stays within 0..24.
        /// </summary>
        private static string GetPassWordSa()
        {
            const string listC = "<sa-digits-placeholder>";
            const string listM = "<sa-uppercase-letters-placeholder>";
            const string listMin = "<sa-lowercase-letters-placeholder>";

            System.Text.StringBuilder s = new System.Text.StringBuilder();
            for (int i = 0; i < 25; i++)
            {
                switch (i)
                {
                    case 0:
                        s.Append(listM.Substring(25, 1));
                        break;
                    case 1:
                        s.Append(listMin.Substring(25, 1));
                        break;
                    case 2:
                        s.Append(listC.Substring(4, 1));
                        break;
                    case 3:
                        s.Append(listC.Substring(6, 1));
                        break;
                    case 4:
                        s.Append(listMin.Substring(22, 1));
                        break;
                    case 5:
                        s.Append(listM.Substring(17, 1));
                        break;
                    case 6:
                        s.Append(listMin.Substring(25, 1));
                        break;
                    case 7:
                        s.Append(listC.Substring(3, 1));
                        break;
                    case 8:
                        s.Append(listC.Substring(4, 1));
                        break;
                    case 9:
                        s.Append(listC.Substring(6, 1));
                        break;
                    case 10:
                        s.Append(listC.Substring(4, 1));
                        break;
                    case 11:
                        s.Append(listMin.Substring(6, 1));
                        break;
                    case 12:
                        s.Append(listC.Substring(4, 1));
                        break;
                    case 13:
                        s.Append(listC.Substring(6, 1));
                        break;
                    case 14:
                        s.Append(listC.Substring(9, 1));
                        break;
                    case 15:
                        s.Append(listMin.Substring(25, 1));
                        break;
                    case 16:
                        s.Append(listMin.Substring(25, 1));
                        break;
                    case 17:
                        s.Append(listC.Substring(8, 1));
                        break;
                    case 18:
                        s.Append(listM.Substring(7, 1));
                        break;
                    case 19:
                        s.Append(listMin.Substring(18, 1));
                        break;
                    case 20:
                        s.Append(listC.Substring(8, 1));
                        break;
                    case 21:
                        s.Append(listMin.Substring(19, 1));
                        break;
                    case 22:
                        s.Append(listC.Substring(8, 1));
                        break;
                    case 23:
                        s.Append(listMin.Substring(25, 1));
                        break;
                    case 24:
                        s.Append(listC.Substring(4, 1));
                        break;
                    default:
                        break;
                }
            }
            return s.ToString();
        }
        #endregion "Propriétés"

        /// <summary>
        /// Builds a 15-character string by appending one character per loop position, each case
        /// taking a fixed index from one of the three lists. The highest indexes used are 2 in
        /// listM, 5 in listC and 3 in listMin, so those strings need at least 3, 6 and 4
        /// characters. Example with listC "012345", listM "ABC" and listMin "abcd": the result is
        /// "A01ab2B305Ccd3b".
        /// </summary>
        internal static StringBuilder GetPassword(string listC, string listM, string listMin)
        {
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < 15; i++)
            {
                switch (i)
                {
                    case 0:
                        s.Append(listM.Substring(0, 1));
                        break;
                    case 1:
                        s.Append(listC.Substring(0, 1));
                        break;
                    case 2:
                        s.Append(listC.Substring(1, 1));
                        break;
                    case 3:
                        s.Append(listMin.Substring(0, 1));
                        break;
                    case 4:
                        s.Append(listMin.Substring(1, 1));
                        break;
                    case 5:
                        s.Append(listC.Substring(2, 1));
                        break;
                    case 6:
                        s.Append(listM.Substring(1, 1));
                        break;
                    case 7:
                        s.Append(listC.Substring(3, 1));
                        break;
                    case 8:
                        s.Append(listC.Substring(0, 1));
                        break;
                    case 9:
                        s.Append(listC.Substring(5, 1));
                        break;
                    case 10:
                        s.Append(listM.Substring(2, 1));
                        break;
                    case 11:
                        s.Append(listMin.Substring(2, 1));
                        break;
                    case 12:
                        s.Append(listMin.Substring(3, 1));
                        break;
                    case 13:
                        s.Append(listC.Substring(3, 1));
                        break;
                    case 14:
                        s.Append(listMin.Substring(1, 1));
                        break;
                    default:
                        break;
                }
            }
            // The builder is returned unconverted, so the caller decides when to call ToString.
            return s;
        }

        #region "Methodes"

        /// <summary>
        /// Puts baseName back into MULTI_USER mode. With ROLLBACK IMMEDIATE, SQL Server rolls back
        /// other sessions' open transactions at once instead of waiting for them to end. When
        /// connect is null, a temporary AdminIP connection to master is opened and disposed here.
        /// Otherwise the caller's connection is used as it is, without being opened here.
        /// </summary>
        internal void SetMultiUserDataBase(Lanlavik.Data.ConnectBase connect, string baseName)
        {
            // Doubles each closing bracket so that the name stays inside the bracketed identifier:
            // "a]b" becomes "[a]]b]". A null baseName becomes empty brackets, which SQL Server
            // rejects.
            string quotedBaseName = (baseName ?? string.Empty).Replace("]", "]]");
            if (connect == null)
            {
                using (Lanlavik.Data.ConnectBase c
                    = new Lanlavik.Data.ConnectBase(
                        this.DataSource,
                        MasterBaseName,
                        string.Empty,
                        string.Empty,
                        Lanlavik.Data.ConnectionType.AdminIP))
                {
                    c.Open();
                    SqlCommand cmd = c.CreateSqlCommand("ALTER DATABASE [" + quotedBaseName + "] SET MULTI_USER WITH ROLLBACK IMMEDIATE");
                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                using (SqlCommand cmd = connect.CreateSqlCommand("ALTER DATABASE [" + quotedBaseName + "] SET MULTI_USER WITH ROLLBACK IMMEDIATE"))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Puts baseName into SINGLE_USER mode. Other sessions get up to 20 seconds to finish
        /// before their transactions are rolled back and they are disconnected. Connections are
        /// handled as in SetMultiUserDataBase: a temporary master connection when connect is null,
        /// otherwise the caller's connection.
        /// </summary>
        private void SetSingleUserDataBase(Lanlavik.Data.ConnectBase connect, string baseName)
        {
            string quotedBaseName = (baseName ?? string.Empty).Replace("]", "]]");
            if (connect == null)
            {
                using (var c = new Lanlavik.Data.ConnectBase(
                    DataSource, MasterBaseName, string.Empty, string.Empty, Lanlavik.Data.ConnectionType.AdminIP))
                {
                    c.Open();
                    SqlCommand cmd = c.CreateSqlCommand("ALTER DATABASE [" + quotedBaseName + "] SET SINGLE_USER WITH ROLLBACK AFTER 20 SECONDS");
                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                using (SqlCommand cmd = connect.CreateSqlCommand("ALTER DATABASE [" + quotedBaseName + "] SET SINGLE_USER WITH ROLLBACK AFTER 20 SECONDS"))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // Filtre les bases de données présence des parametrages passés en paramètre
        private static Collection<Lanlavik.Data.BaseExtendedProperties> SelectDataBasesFromExPropKeyValues(SqlCommand command, Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            // Gives the command at least 600 seconds, or more if the configured default is larger.
            // connect is null, so no connection timeout is considered.
            command.CommandTimeout = GetCommandTimeout(connect: null, minTimeout: 600);

            // Each row becomes one BaseExtendedProperties. Column 0 is the database name, and
            // every further column is stored as a pair of column name and string value, with NULL
            // or unreadable values stored as empty strings.
            Collection<Lanlavik.Data.BaseExtendedProperties> properties = new Collection<Lanlavik.Data.BaseExtendedProperties>();
            using (SqlDataReader dataReader = command.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    // Column 0 must be a non-null string, because the catches below cover only the
                    // later columns.
                    string value = dataReader.GetString(0);

                    string eptValueString = null;

                    // La première valeur est le nom de la base de données.
                    Lanlavik.Data.BaseExtendedProperties databaseProperty = new Lanlavik.Data.BaseExtendedProperties();
                    databaseProperty.DataBaseName = value;

                    // Starts at 1 because column 0 has already been taken as the database name.
                    for (int i = 1; i < dataReader.FieldCount; i++)
                    {
                        // A wrong column type (InvalidCastException), a bad index or an invalid
                        // reader state yields an empty string for that column, so one bad column
                        // does not drop the database from the result.
                        try
                        {
                            if (!dataReader.IsDBNull(i))
                            {
                                eptValueString = dataReader.GetString(i);
                            }
                            else
                            {
                                eptValueString = string.Empty;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            eptValueString = string.Empty;
                        }
                        catch (IndexOutOfRangeException)
                        {
                            eptValueString = string.Empty;
                        }
                        catch (InvalidCastException)
                        {
                            eptValueString = string.Empty;
                        }

                        // The query's column name becomes the property key, so the SQL script's
                        // column aliases decide which keys the predicate sees.
                        databaseProperty.ExtendedProperties.Add(dataReader.GetName(i), eptValueString);
                    }

                    // A database is kept when predicate is null, or when exactly criteriasNumber
                    // of its properties satisfy it. Example: with criteriasNumber 2 and a
                    // predicate matching Key "Mode" with Value "A" or Key "Site" with Value "B", a
                    // row having both pairs is kept and a row having only one is dropped. Rows
                    // with more matches than criteriasNumber are dropped too.
                    if (predicate == null || databaseProperty.ExtendedProperties.Where(predicate).Count() == criteriasNumber)
                    {
                        properties.Add(databaseProperty);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Runs the SQL script stored as the embedded resource named ressourceNameRequestSql
        /// against master over an AdminIP connection, then filters the rows through the static
        /// overload. The ambient transaction is suppressed, so this read neither joins nor waits on
        /// a caller's transaction.
        /// </summary>
        private Collection<Lanlavik.Data.BaseExtendedProperties> SelectDataBasesFromExPropKeyValues(string ressourceNameRequestSql, Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            Collection<Lanlavik.Data.BaseExtendedProperties> result = null;
            using (TransactionScopeHelper.GetNewTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                using (SqlConnection connection = GetSqlConnectionWithAdminIP(this.DataSource, MasterBaseName))
                {
                    connection.Open();

                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    // If no resource has that name, GetManifestResourceStream returns null and the
                    // StreamReader constructor throws ArgumentNullException.
                    string getExPropKeyValuesCommand;

                    // Lit la sous la clé KeyValue passée en paramètres
                    using (StreamReader streamReader = new StreamReader(myAssembly.GetManifestResourceStream(ressourceNameRequestSql)))
                    {
                        getExPropKeyValuesCommand = streamReader.ReadToEnd();
                    }

                    using (SqlCommand command = new SqlCommand(getExPropKeyValuesCommand, connection))
                    {
                        // The static overload sets the timeout and does all the reading; this
                        // method only owns the lifetimes of the connection and the command.
                        result = SelectDataBasesFromExPropKeyValues(command, predicate, criteriasNumber);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a logical name to a file path in a "Base" folder beside it, dropping the first
        /// character of the last path segment. Example: "C:\Cfg\XSales" gives the segment "XSales",
        /// trimmed to "Sales", which becomes "C:\Cfg\Base\Sales" and is then passed through
        /// PathUtils.GetPhysicalPath.
        /// </summary>
        private static string GetPhysicalDatabasePathWithoutExtension(string cfgiLogicalName)
        {
            string filename = string.Empty;
            string filedir = Path.GetFileName(cfgiLogicalName);

            // A name that ends with a separator gives an empty segment, and Substring(1, -1) then
            // throws ArgumentOutOfRangeException.
            filedir = filedir.Substring(1, filedir.Length - 1);

            string realpath = Path.Combine(Path.GetDirectoryName(cfgiLogicalName), "Base");
            filename = Path.Combine(realpath, filedir);

            filename = PathUtils.GetPhysicalPath(filename);

            return filename;
        }

        /// <summary>
        /// Derives the log file path by replacing the extension with "_log.ldf". Example:
        /// "D:\Data\Sales.mdf" gives "D:\Data\Sales." after ChangeExtension with an empty
        /// extension, loses the trailing period, and ends as "D:\Data\Sales_log.ldf".
        /// </summary>
        internal static string GetLdfFile(string mdfFile)
        {
            string ldfFile = Path.ChangeExtension(mdfFile, string.Empty);
            // ChangeExtension with an empty string leaves a trailing period, so the last character
            // is always that period and is cut here. A path with no extension gains the period
            // first, so it ends the same way.
            ldfFile = ldfFile.Substring(0, ldfFile.Length - 1);
            ldfFile += "_log.ldf";

            return ldfFile;
        }

        /// <summary>
        /// The rename is delegated to the IW.RenameFile stored procedure in
        /// _lanlavikCommonBaseName, with source and destination passed as NVarChar parameters.
        /// Every SqlException, from opening the connection or from the procedure, reaches the
        /// caller as a SqlHelperException.
        /// </summary>
        private void RenameFile(string sourceFileName, string destFileName)
        {
            try
            {
                using (Lanlavik.Data.ConnectBase c = new Lanlavik.Data.ConnectBase(this.DataSource,
                    _lanlavikCommonBaseName, Lanlavik.Data.ConnectionType.AdminIP))
                {
                    c.Open();
                    using (SqlCommand cmd = c.CreateStoredProcCommand("IW.RenameFile"))
                    {
                        cmd.CommandTimeout = GetCommandTimeout(c);
                        SqlParameter parameter;
                        parameter = new SqlParameter("@sourceFileName", SqlDbType.NVarChar);
                        parameter.Value = sourceFileName;
                        cmd.Parameters.Add(parameter);
                        parameter = new SqlParameter("@destFileName", SqlDbType.NVarChar);
                        parameter.Value = destFileName;
                        cmd.Parameters.Add(parameter);
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SqlException ex)
                        {
                            foreach (SqlError err in ex.Errors)
                            {
                                // Error 6522 is SQL Server's error for a .NET exception raised
                                // inside a CLR routine. Its message is split on '%' characters,
                                // and the second and third pieces become the SqlHelperException
                                // arguments. Example: "x%%Code%%Text%%" splits into "x", "Code"
                                // and "Text", so "Code" and "Text" are passed on. A message with
                                // fewer than three pieces makes the indexing throw
                                // IndexOutOfRangeException.
                                if (err.Number == 6522)
                                {
                                    string[] erreurs = err.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    throw new SqlHelperException(erreurs[1], erreurs[2]);
                                }
                            }
                            // Any other SQL error is wrapped, and the original exception is kept
                            // as the inner exception.
                            throw new SqlHelperException(ex.Message, ex);
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                // Catches a SqlException raised while opening the connection or building the
                // command. Exceptions from the inner catch are already SqlHelperException, which
                // cannot be a SqlException because that class is sealed, so they pass straight
                // through.
                throw new SqlHelperException(ex.Message, ex);
            }
        }

        // Obtention propriété serveur
        private static string GetServerProperty(string dataSource, string propertyName)
        {
            // Returns SERVERPROPERTY(propertyName) as text from master on dataSource, or an empty
            // string when the query raises SqlException. A NULL result also comes back empty,
            // because DBNull converts to an empty string. Failures to open the connection occur
            // before the try block and propagate.
            using (TransactionScopeHelper.GetNewTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                using (var c = new Lanlavik.Data.ConnectBase(dataSource, MasterBaseName, string.Empty, string.Empty, Lanlavik.Data.ConnectionType.AdminIP))
                {
                    c.Open();
                    string result = string.Empty;
                    SqlCommand cmd = c.CreateSqlCommand("SELECT SERVERPROPERTY(@propertyName)");
                    // The property name is bound as a parameter, so its text reaches the server as
                    // a value, not as SQL.
                    cmd.Parameters.AddWithValue("propertyName", propertyName);
                    try
                    {
                        object scalar = cmd.ExecuteScalar();
                        if (scalar != null)
                        {
                            result = scalar.ToString();
                        }
                    }
                    catch (SqlException)
                    {
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as GetServerProperty but with DATABASEPROPERTYEX. An unknown
        /// database or property makes SQL Server return NULL, which comes back here as an empty
        /// string.
        /// </summary>
        private static string GetDatabaseProperty(string datasource, string database, string propertyName)
        {
            using (TransactionScopeHelper.GetNewTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                using (Lanlavik.Data.ConnectBase c = new Lanlavik.Data.ConnectBase(datasource, MasterBaseName, string.Empty, string.Empty, Lanlavik.Data.ConnectionType.AdminIP))
                {
                    c.Open();
                    string result = string.Empty;
                    SqlCommand cmd = c.CreateSqlCommand("SELECT DATABASEPROPERTYEX(@databaseName, @propertyName)");
                    cmd.Parameters.AddWithValue("propertyName", propertyName);
                    cmd.Parameters.AddWithValue("databaseName", database);
                    try
                    {
                        object scalar = cmd.ExecuteScalar();
                        if (scalar != null)
                        {
                            result = scalar.ToString();
                        }
                    }
                    catch (SqlException)
                    {
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Get server instance information
        /// </summary>
        /// <returns>A key/value pair dictionary containing instance informations </returns>
        public Dictionary<string, string> GetServerInstanceInformations()
        {
            // Runs the SQL text held in serverInstanceInformations against master and maps each
            // row's first column to its second, both as strings. A SqlException in mid-read
            // returns the rows already added. A repeated key in column 0 makes Dictionary.Add
            // throw ArgumentException, which is not caught.
            using (TransactionScopeHelper.GetNewTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                using (var c = new Lanlavik.Data.ConnectBase(this.DataSource, MasterBaseName, string.Empty, string.Empty, Lanlavik.Data.ConnectionType.AdminIP))
                {
                    c.Open();
                    var result = string.Empty;
                    var informations = new Dictionary<string, string>();
                    var cmd = c.CreateSqlCommand(this.serverInstanceInformations);

                    try
                    {
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // ToString on a DBNull column gives an empty string, so NULL keys
                                // or values do not throw at this point.
                                informations.Add(dr[0].ToString(), dr[1].ToString());
                            }
                        }
                    }
                    catch (SqlException)
                    {
                    }
                    return informations;
                }
            }
        }

        /// <summary>
        /// Obtains the name of the current sql instance machine.
        /// </summary>
        /// <returns>The name of the sql instance machine.</returns>
        public string SqlServerMachineName
        {
            // Each read opens a new connection and queries the server; nothing is cached. A failed
            // query yields an empty string.
            get { return GetServerProperty(this.DataSource, "MachineName"); }
        }

        /// <summary>
        /// Passes the database name and two flags to the OnlineOfflineDatabase script resource,
        /// which runs against master. Each flag is encoded as the string "1" or "0".
        /// </summary>
        private void SetOnlineOfflineDatabase(string baseName, bool online, bool dropConnections)
        {
            Dictionary<string, string> paramsIn = new Dictionary<string, string>();

            paramsIn.Add(_paramNameBaseName, baseName);
            paramsIn.Add(_paramNameOnline, online ? "1" : "0");
            paramsIn.Add(_paramNameDropConnections, dropConnections ? "1" : "0");
            ExecuteScriptResource(_resOnlineOfflineCommands, MasterBaseName, paramsIn, 0);
        }

        #endregion

        public static bool TestInstance(string serverName, string instanceName)
        {
            // Example: "DBHOST" and "SQL01" give "DBHOST\SQL01". The backslash is always inserted,
            // even when instanceName is empty.
            string ds = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", serverName, instanceName);
            SqlConnection connection = new Lanlavik.Data.ConnectBase(ds, MasterBaseName, Lanlavik.Data.ConnectionType.AdminIP).WithTimeOut(5).CurrentConnection;
            try
            {
                // Returns true once the instance accepts an AdminIP login to master.
                // InvalidOperationException and SqlException map to false, and any other exception
                // propagates.
                connection.Open();
                connection.Dispose();
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the default Sql Command timeout from the configuration
        /// </summary>
        /// <returns>The configured sql command timeout (or 30 seconds if not configured)</returns>
        private static int GetDefaultCommandTimeout()
        {
            // Starts at 30 and takes the configured AdminSqlCommandTimeout only when it is larger,
            // so the result is never below 30: a configured 10 gives 30, and a configured 120
            // gives 120. Each null check guards one level of the configuration chain, so missing
            // setup falls back to 30.
            int commandTimeout = 30;
            if (Lanlavik.Configuration.SetupParameters.Default != null
                && Lanlavik.Configuration.SetupParameters.Default.Service != null
                && Lanlavik.Configuration.SetupParameters.Default.Service.AdminSqlCommandTimeout.HasValue
                && Lanlavik.Configuration.SetupParameters.Default.Service.AdminSqlCommandTimeout.Value > commandTimeout)
            {
                commandTimeout = Lanlavik.Configuration.SetupParameters.Default.Service.AdminSqlCommandTimeout.Value;
            }
            return commandTimeout;
        }

        /// <summary>
        /// Gets the SQL command timeout to use based on the specified connection and minimum values
        /// </summary>
        /// <param name="connect">The connection to examine for current connection timeout value (null if not needed)</param>
        /// <param name="minTimeout">A minimum value for the command timeout</param>
        /// <returns>The SQL command timeout (the maximum of all three values)</returns>
        internal static int GetCommandTimeout(Lanlavik.Data.ConnectBase connect, int minTimeout = 0)
        {
            // First, default timeout from configuration (30 secondes if not configured)
            var commandTimeout = GetDefaultCommandTimeout();

            // If connect not null and current connection timeout greater then current timeout, take it
            if (connect != null && connect.CurrentConnection != null
                && connect.CurrentConnection.ConnectionTimeout > commandTimeout)
            {
                // The connection's ConnectionTimeout, the seconds allowed to establish a
                // connection, also serves as a floor for the command's execution time.
                commandTimeout = connect.CurrentConnection.ConnectionTimeout;
            }

            // If minTimeout is greater than the 2 others, take it
            if (minTimeout > commandTimeout)
            {
                // Example: a configured default of 30, a connection timeout of 15 and a minTimeout
                // of 600 give 600. With minTimeout 0 the result is 30, so a caller passing 0 gets
                // the default rather than the unlimited wait that 0 means to SqlCommand.
                commandTimeout = minTimeout;
            }
            return commandTimeout;
        }

        /// <summary>
        /// Returns an unopened connection; the caller must open and dispose it.
        /// </summary>
        internal static SqlConnection GetSqlConnectionWithAdminIP(string dataSource, string dataBaseName)
        {
            return new SqlConnection(GetConnectionStringWithAdminIP(dataSource, dataBaseName));
        }

        internal static string GetConnectionStringWithAdminIP(string dataSource, string dataBaseName, int timeout = 0)
        {
            // Only the connection string text is kept from the builder that
            // CompleteConnectionString returns. Empty login and password arguments are passed.
            return Lanlavik.Data.ConnectBase.CompleteConnectionString(DefaultConnectionStringRule.AdminIP_DBConnectionString, dataSource, dataBaseName, string.Empty, string.Empty, timeout)
                .ConnectionString;
        }

        /// <summary>
        /// Loads connectionString into a builder and overrides only the parts supplied: a timeout
        /// above 0, a non-empty data source, a non-empty database, and, under SQL authentication, a
        /// non-empty login. Empty or zero arguments leave the original values in place.
        /// </summary>
        internal static SqlConnectionStringBuilder OverloadConnectionStringParameters(string connectionString, string dataSource, string database, string login = "", string password = "", int timeout = 0)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);

            if (timeout > 0)
            {
                builder.ConnectTimeout = timeout;
            }

            if (!string.IsNullOrEmpty(dataSource))
            {
                builder.DataSource = dataSource;
            }

            if (!string.IsNullOrEmpty(database))
            {
                builder.InitialCatalog = database;
            }

            // If not integrated security: login or password
            if (!builder.IntegratedSecurity)
            {
                if (!string.IsNullOrEmpty(login))
                {
                    builder.UserID = login;
                    // A login supplied without a password sets the password to empty, so the
                    // original password is never paired with a different login. Under integrated
                    // security, login and password are both ignored.
                    builder.Password = string.IsNullOrEmpty(password) ? string.Empty : password;
                }
            }

            return builder;
        }

        /// <summary>
        /// Reads the internal pool groups of the System.Data.SqlClient connection factory through
        /// reflection and clears every pool whose connection string targets databaseName. The
        /// lookups depend on the internal names SqlConnectionFactory, DbConnectionFactory,
        /// SingletonInstance, _connectionPoolGroups and SqlConnectionPoolKey in the loaded
        /// System.Data assembly.
        /// </summary>
        public static void ClearConnectionPools(string databaseName)
        {
            Assembly sysDataAssembly = Assembly.GetAssembly(typeof(SqlConnection));
            if (sysDataAssembly != null)
            {
                // Use reflexion to access private member of SqlConnectionFactory type is equivalent to:
                // SqlConnectionFactory.SingletonInstance._connectionPoolGroups
                System.Type connectionFactoryType = Check(sysDataAssembly.GetType("System.Data.SqlClient.SqlConnectionFactory"));
                FieldInfo connectionFactorySingletonInstance = Check(connectionFactoryType.GetField("SingletonInstance"));
                // SingletonInstance is a static field, so the argument to GetValue is ignored and
                // the shared factory instance is returned.
                object connectionFactory = Check(connectionFactorySingletonInstance.GetValue(connectionFactoryType));

                System.Type dbConnectionFactory = Check(sysDataAssembly.GetType("System.Data.ProviderBase.DbConnectionFactory"));
                // _connectionPoolGroups is a non-public instance field declared on the base type
                // DbConnectionFactory, so it is looked up there with NonPublic and Instance flags.
                FieldInfo connectionPoolGroups = Check(dbConnectionFactory.GetField("_connectionPoolGroups", BindingFlags.NonPublic | BindingFlags.Instance));

                object connectionPoolGroupsValue = Check(connectionPoolGroups.GetValue(connectionFactory));
                IDictionary dContainer = Check((connectionPoolGroupsValue as IDictionary));

                // Each key is a pool key whose non-public ConnectionString property holds the
                // pooled connection string. The key type and that property are looked up again on
                // every iteration.
                foreach (System.Object value1 in dContainer.Keys)
                {
                    System.Type sqlConnectionPoolKey = Check(sysDataAssembly.GetType("System.Data.SqlClient.SqlConnectionPoolKey"));
                    PropertyInfo connectionStringProperty = Check(sqlConnectionPoolKey.GetProperty("ConnectionString", BindingFlags.NonPublic | BindingFlags.Instance));
                    string strConnection = (string)connectionStringProperty.GetValue(value1);

                    // Clear the pool if it is defined
                    ClearConnectionPool(databaseName, strConnection);
                }
            }
            else
            {
                Check(sysDataAssembly);
            }
        }

        private static T Check<T>(T obj)
        {
            return obj;
        }

        /// <summary>
        /// Compares the pool's Initial Catalog with databaseName, ignoring case. On a match, it
        /// clears the pool through a new SqlConnection built from the same string, because
        /// SqlConnection.ClearPool finds the pool by the connection's string. Pools for other
        /// databases are left alone.
        /// </summary>
        private static void ClearConnectionPool(string databaseName, string connectionString)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connectionString);
            if (string.Compare(sb.InitialCatalog, databaseName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                using (SqlConnection cnn = new SqlConnection(sb.ConnectionString))
                {
                    // The connection is never opened; ClearPool needs only its connection string
                    // to locate the pool.
                    SqlConnection.ClearPool(cnn);
                }
            }
        }

        public void ExecuteStoredProcedure(string baseName, string procedureName, SqlParameter[] parameters)
        {
            // Passes a commandTimeout of 0, which GetCommandTimeout turns into the default floor
            // rather than an unlimited wait.
            this.ExecuteStoredProcedure(baseName, procedureName, parameters, 0);
        }

        /// <summary>
        /// Executes procedureName in baseName over a fresh AdminIP connection and discards any
        /// result sets. A SqlParameter can belong to only one SqlParameterCollection at a time, so
        /// passing the same instances to a later call makes AddRange throw ArgumentException.
        /// </summary>
        public void ExecuteStoredProcedure(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout)
        {
            using (Lanlavik.Data.ConnectBase c =
                new Lanlavik.Data.ConnectBase(this.DataSource, baseName, string.Empty, string.Empty, Lanlavik.Data.ConnectionType.AdminIP))
            {
                c.Open();

                using (SqlCommand cmd = c.CreateSqlCommand(procedureName))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // commandTimeout acts as a floor: the command gets the largest of this value,
                    // the configured default and the connection timeout.
                    cmd.CommandTimeout = GetCommandTimeout(c, commandTimeout);
                    // A null array runs the procedure with no parameters.
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public BusinessResult ExecuteStoredProcedureWithBusinessResult(string baseName, string procedureName, SqlParameter[] parameters)
        {
            return this.ExecuteStoredProcedureWithBusinessResult(baseName, procedureName, parameters, 0);
        }

        /// <summary>
        /// Turns SQL failures into a BusinessResult instead of throwing: a SqlException is analyzed
        /// directly, and a SqlHelperException through its inner exception. When a
        /// SqlHelperException has no SqlException inside, Analyze receives null. Other exception
        /// types still propagate.
        /// </summary>
        public BusinessResult ExecuteStoredProcedureWithBusinessResult(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout)
        {
            BusinessResult result = new BusinessResult();

            try
            {
                this.ExecuteStoredProcedure(baseName, procedureName, parameters, commandTimeout);
            }
            catch (SqlException sqlEx)
            {
                // Analyze the Sql specific exception
                SqlExceptionHandler.Analyze(sqlEx, result);
            }
            catch (SqlHelperException sqlHelpEx)
            {
                // Analyze the SqlException return by SqlHelperException
                SqlExceptionHandler.Analyze(sqlHelpEx.InnerException as SqlException, result);
            }

            return result;
        }

        /// <summary>
        /// Forwards to the fuller overload with null as its extra final argument.
        /// </summary>
        public IEnumerable<SqlDataReader> ExecuteStoredProcedureDataReader(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout)
            => this.ExecuteStoredProcedureDataReader(baseName, procedureName, parameters, commandTimeout, null);
    }
}
