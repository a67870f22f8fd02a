using Lanlavik.Configuration;
using Lanlavik.Configuration.ExtensionMethods;
using Lanlavik.Data.ExplicitWithNoLock.SqlClient;
using Lanlavik.Diagnostics;
using Lanlavik.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Transactions;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// Classe de services autour de SQL Server et de l'administration de celui-ci.
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Edition SQL Server Express
        /// </summary>
        public const string ExpressEdition = "Express Edition";
        /// <summary>
        /// Edition SQL Server Express with Advanced Services.
        /// </summary>
        public const string ExpressEditionWithMstudio = "Express Edition with Advanced Services";
        /// <summary>
        /// Edition SQL Server Standard
        /// </summary>
        public const string StandardEdition = "Standard Edition";
        /// <summary>
        /// Edition SQL Server Workgroup
        /// </summary>
        public const string WorkGroupEdition = "Workgroup Edition";
        /// <summary>
        /// Edition SQL Server Enterprise
        /// </summary>
        public const string EnterpriseEdition = "Enterprise Edition";

        /// <summary>
        /// Edition SQL Server EnterpriseEval
        /// </summary>
        public const string EnterpriseEvalEdition = "Enterprise Evaluation Edition";

        /// <summary>
        /// Edition SQL Server Developer
        /// </summary>
        public const string DevEdition = "Developer Edition";

        /// <summary>
        /// Identifiant numérique de l'édition Express.
        /// </summary>
        public const double ExpressEditionId = -1592396055.0;
        /// <summary>
        /// Identifiant numérique de l'édition Express with Mstudio.
        /// </summary>
        public const double ExpressEditionWithMstudioId = -133711905;
        /// <summary>
        /// Identifiant numérique de l'édition Standard.
        /// </summary>
        public const double StandardEditionId = -1534726760;
        /// <summary>
        /// Identifiant numérique de l'édition Workgroup.
        /// </summary>
        public const double WorkGroupEditionId = 1333529388;
        /// <summary>
        /// Identifiant numérique de l'édition Enterprise.
        /// </summary>
        public const double EnterpriseEditionId = 1804890536;
        /// <summary>
        /// Identifiant numérique de l'édition Enterprise Evaluation
        /// </summary>
        public const double EnterpriseEvalEditionId = 610778273;
        /// <summary>
        /// Identifiant numérique de l'édition Developer
        /// </summary>
        public const double DevEditionId = -2117995310;
        /// <summary>
        /// Identifiant numérique de l'édition Enterprise
        /// </summary>
        public const double EntreprisePerCoreEditionId = 1872460670;
        /// <summary>
        /// Identifiant numérique de l'édition Enterprise
        /// </summary>
        public const double BusinessIntelligenceEditionId = 284895786;

        /// <summary>
        /// La base LANLAVIK commune.
        /// </summary>
        internal const string _lanlavikCommonBaseName = "IW-Master";
        /// <summary>
        /// Chemin physique magique pour spécifier l'emplacement physique courant de SQL Server.
        /// </summary>
        private const string _defaultDatabaseDirectoryPath = "default";
        /// <summary>
        /// Nom du paramêtre de la Key IW.SqlServerInstances pour spécifier l'emplacement par défaut pour les fichiers de sauvegarde.
        /// </summary>
        private const string _paramNameBackupDirectoryPath = "BackupDirectory";
        /// <summary>
        /// Nom du paramêtre de la Key IW.SqlServerInstances pour spécifier l'emplacement des fichiers des bases de données LANLAVIK.
        /// </summary>
        private const string _paramNameSqlDatabaseDirectoryPath = "DefaultData";
        /// <summary>
        /// Nom du paramêtre de la Key IW.SqlServerInstances pour spécifier l'emplacement des fichiers de log des bases de données LANLAVIK.
        /// </summary>
        private const string _paramNameSqlDatabaseDirectoryLogPath = "DefaultLog";

        /// <summary>
        /// Nom du paramêtre de la Key IW.SqlServerInstances pour spécifier l'emplacement principal des bases de données.
        /// </summary>
        private const string _paramNameSqlDatabaseDirectoryPathDefault = "SQLDataRoot";

        /// <summary>
        /// Nom du paramètre de la Key CONFIG_LANLAVIK pour les configurations d'installation.
        /// </summary>
        private const string _paramNameSetupKey = "Setup";

        /// <summary>
        /// Register's name of DataBase backup Directory.
        /// </summary>
        private const string _paramBackupDirectory = "BackupDirectory";
        /// <summary>
        /// Register's name of CreateJobs.
        /// </summary>
        private const string _paramCreateJobs = "CreateJobs";
        /// <summary>
        /// Name of Instance
        /// </summary>
        private const string _instanceIP = "IP";

        /// <summary>
        /// Name of Instance 08R2
        /// </summary>
        private const string _instanceIP08R2 = "IP08R2";

        /// <summary>
        /// Name of Instance 16
        /// </summary>
        private const string _instanceIP16 = "IP16";

        /// <summary>
        /// Numéro de version des fichiers IW.SqlServer.Scripts.dll attendu par la version de la dll.
        /// Ce numéro de version provient du fichier AssemblyInfo.cs
        /// </summary>
        private const string _assemblyScriptVersion = "7.41.0.0";
        /// <summary>
        /// Numéro de version du moteur de script attendu par la version de la dll.
        /// </summary>
        internal const string _proceduresVersion = "129";

        private const string _paramNameBaseName = "@SqlDatabaseName";
        private const string _paramNameFileBaseName = "@SqlDatabaseFileName";
        private const string _paramNameFileLogName = "@SqlLogFileName";
        private const string _paramNameBasePath = "@SqlDatabasePath";
        private const string _paramNameLogPath = "@SqlDatabaseLogPath";
        private const string _paramNameBaseSize = "@SqlDatabaseSize";
        private const string _paramNameBaseLand = "@SqlDatabaseLanguage";
        private const string _paramNamePath = "@SqlPath";
        private const string _paramNameParameter = "@SqlParameterName";
        private const string _paramNameKey = "@SqlKeyName";
        private const string _paramNameSchemaName = "@SqlSchemaName";
        private const string _paramNameVersion = "@SqlVersion";
        private const string _paramNameOnline = "@SqlDatabaseOnline";
        private const string _paramNewBaseName = "@SqlNewDatabaseName";
        private const string _paramDropConnection = "@DropConnection";
        private const string _paramAttachRebuildLog = "@AttachRebuildLog";
        private const string _paramAction = "@Action";
        private const string _paramMdfFile = "@eMDFFile";

        private const string _resAttachCommands = "Lanlavik.Data.SqlClient.Ressources.AttachDatabase.sql";
        private const string _resDetachCommands = "Lanlavik.Data.SqlClient.Ressources.DetachDatabase.sql";
        private const string _resCreateCommands = "Lanlavik.Data.SqlClient.Ressources.CreateDatabase.sql";
        private const string _resDeleteCommands = "Lanlavik.Data.SqlClient.Ressources.DeleteDatabase.sql";
        private const string _resExistCommands = "Lanlavik.Data.SqlClient.Ressources.ExistDatabase.sql";
        private const string _resCreateDirectoryCommands = "Lanlavik.Data.SqlClient.Ressources.CreateDirectory.sql";
        private const string _resGetParameterCommands = "Lanlavik.Data.SqlClient.Ressources.GetParameter.sql";
        private const string _resCreateMaintenanceCommands = "Lanlavik.Data.SqlClient.Ressources.CreateMaintenance.sql";
        private const string _resCreateMaintenanceJobsCommands = "Lanlavik.Data.SqlClient.Ressources.CreateMaintenanceJobs.sql";
        private const string _resSetSchemaVersionCommands = "Lanlavik.Data.SqlClient.Ressources.SetSchemaVersion.sql";
        private const string _resGetSchemaVersionCommands = "Lanlavik.Data.SqlClient.Ressources.GetSchemaVersion.sql";
        private const string _resCopyFilesCommands = "Lanlavik.Data.SqlClient.Ressources.CopyFiles.sql";
        private const string _resOnlineOfflineCommands = "Lanlavik.Data.SqlClient.Ressources.OnlineOfflineDatabase.sql";
        private const string _resRenameCommands = "Lanlavik.Data.SqlClient.Ressources.RenameDatabase.sql";
        private const string _resShrinkFileLogCommands = "Lanlavik.Data.SqlClient.Ressources.ShrinkLogFile.sql";
        private const string _resAlterUserWithLoginCommands = "Lanlavik.Data.SqlClient.Ressources.AlterUserWithLogin.sql";
        private const string _resGetExPropKeyValuesCommands = "Lanlavik.Data.SqlClient.Ressources.GetExPropKeyValues.sql";
        private const string _resGetExPropKeyValuesProcStoCommands = "Lanlavik.Data.SqlClient.Ressources.GetExPropKeyValuesProcSto.sql";
        private const string _resDeployAssemblyCommands = "Lanlavik.Data.SqlClient.Ressources.IW.SqlServer.DeployScript.sql";
        private const string _resGetDatabaseFilesCommands = "Lanlavik.Data.SqlClient.Ressources.GetDatabaseFiles.sql";
        private const string _resRepairDatabaseCommands = "Lanlavik.Data.SqlClient.Ressources.RepairDatabase.sql";
        private const string _resGetCommonDatabaseVersionCommands = "Lanlavik.Data.SqlClient.Ressources.GetCommonDatabaseVersions.sql";
        private const string _resServiceBrokerCommand = "Lanlavik.Data.SqlClient.Ressources.ServiceBrokerCommand.sql";
        private const string _resBackUpControlResultCommands = "Lanlavik.Data.SqlClient.Ressources.BackUpControlResult.sql";
        private const string _resBackUpsConsistencyControlCommands = "Lanlavik.Data.SqlClient.Ressources.BackUpsConsistencyControl.sql";
        private const string _resBackupsGlobalControlCommands = "Lanlavik.Data.SqlClient.Ressources.BackupsGlobalControl.sql";

        /// <summary>
        /// Nom de la base master de SQL Server.
        /// </summary>
        internal const string MasterBaseName = "master";

        private readonly string _dataSource;

        private static string GetPassWordSa()
        {
            string listC = "DIGITS_PLACEHOLDER";
            string listM = "UPPERCASE_LETTERS_PLACEHOLDER";
            string listMin = "LOWERCASE_LETTERS_PLACEHOLDER";

            StringBuilder cleDeChiffrement = new StringBuilder();
            for (int i = 0; i < 25; i++)
            {
                switch (i)
                {
                    case 0:
                        cleDeChiffrement.Append(listM.Substring(25, 1));
                        break;
                    case 1:
                        cleDeChiffrement.Append(listMin.Substring(25, 1));
                        break;
                    case 2:
                        cleDeChiffrement.Append(listC.Substring(4, 1));
                        break;
                    case 3:
                        cleDeChiffrement.Append(listC.Substring(6, 1));
                        break;
                    case 4:
                        cleDeChiffrement.Append(listMin.Substring(22, 1));
                        break;
                    case 5:
                        cleDeChiffrement.Append(listM.Substring(17, 1));
                        break;
                    case 6:
                        cleDeChiffrement.Append(listMin.Substring(25, 1));
                        break;
                    case 7:
                        cleDeChiffrement.Append(listC.Substring(3, 1));
                        break;
                    case 8:
                        cleDeChiffrement.Append(listC.Substring(4, 1));
                        break;
                    case 9:
                        cleDeChiffrement.Append(listC.Substring(6, 1));
                        break;
                    case 10:
                        cleDeChiffrement.Append(listC.Substring(4, 1));
                        break;
                    case 11:
                        cleDeChiffrement.Append(listMin.Substring(6, 1));
                        break;
                    case 12:
                        cleDeChiffrement.Append(listC.Substring(4, 1));
                        break;
                    case 13:
                        cleDeChiffrement.Append(listC.Substring(6, 1));
                        break;
                    case 14:
                        cleDeChiffrement.Append(listC.Substring(9, 1));
                        break;
                    case 15:
                        cleDeChiffrement.Append(listMin.Substring(25, 1));
                        break;
                    case 16:
                        cleDeChiffrement.Append(listMin.Substring(25, 1));
                        break;
                    case 17:
                        cleDeChiffrement.Append(listC.Substring(8, 1));
                        break;
                    case 18:
                        cleDeChiffrement.Append(listM.Substring(7, 1));
                        break;
                    case 19:
                        cleDeChiffrement.Append(listMin.Substring(18, 1));
                        break;
                    case 20:
                        cleDeChiffrement.Append(listC.Substring(8, 1));
                        break;
                    case 21:
                        cleDeChiffrement.Append(listMin.Substring(19, 1));
                        break;
                    case 22:
                        cleDeChiffrement.Append(listC.Substring(8, 1));
                        break;
                    case 23:
                        cleDeChiffrement.Append(listMin.Substring(25, 1));
                        break;
                    case 24:
                        cleDeChiffrement.Append(listC.Substring(4, 1));
                        break;
                }
            }

            return cleDeChiffrement.ToString();
        }

        private static string GetPassWordInstall()
        {
            string listC = "DIGITS_PLACEHOLDER";
            string listM = "UPPER_PLACEHOLDER";
            string listMin = "LOWER_PLACEHOLDER";


            return GetPassword(listC, listM, listMin).ToString();
        }

        internal static StringBuilder GetPassword(string listC, string listM, string listMin)
        {
            StringBuilder cleDeChiffrement = new StringBuilder();
            for (int i = 0; i < 15; i++)
            {
                switch (i)
                {
                    case 0:
                        cleDeChiffrement.Append(listM.Substring(0, 1));
                        break;
                    case 1:
                        cleDeChiffrement.Append(listC.Substring(0, 1));
                        break;
                    case 2:
                        cleDeChiffrement.Append(listC.Substring(1, 1));
                        break;
                    case 3:
                        cleDeChiffrement.Append(listMin.Substring(0, 1));
                        break;
                    case 4:
                        cleDeChiffrement.Append(listMin.Substring(1, 1));
                        break;
                    case 5:
                        cleDeChiffrement.Append(listC.Substring(2, 1));
                        break;
                    case 6:
                        cleDeChiffrement.Append(listM.Substring(1, 1));
                        break;
                    case 7:
                        cleDeChiffrement.Append(listC.Substring(3, 1));
                        break;
                    case 8:
                        cleDeChiffrement.Append(listC.Substring(0, 1));
                        break;
                    case 9:
                        cleDeChiffrement.Append(listC.Substring(5, 1));
                        break;
                    case 10:
                        cleDeChiffrement.Append(listM.Substring(2, 1));
                        break;
                    case 11:
                        cleDeChiffrement.Append(listMin.Substring(2, 1));
                        break;
                    case 12:
                        cleDeChiffrement.Append(listMin.Substring(3, 1));
                        break;
                    case 13:
                        cleDeChiffrement.Append(listC.Substring(3, 1));
                        break;
                    case 14:
                        cleDeChiffrement.Append(listMin.Substring(1, 1));
                        break;
                    default:
                        break;
                }
            }

            return cleDeChiffrement;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string LoginInstall
        {
            get { return SqlHelper._loginInstall; }
            set { SqlHelper._loginInstall = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string PassWordInstall
        {
            get
            {
                if (string.IsNullOrEmpty(_passWordInstall))
                {
                    _passWordInstall = GetPassWordInstall();
                }
                return SqlHelper._passWordInstall;
            }
            set { SqlHelper._passWordInstall = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
        public static string LoginSA
        {
            get { return SqlHelper._loginSA; }
            set { SqlHelper._loginSA = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string PassWordSa
        {
            get
            {
                if (string.IsNullOrEmpty(_passWordSa))
                {
                    _passWordSa = GetPassWordSa();
                }
                return SqlHelper._passWordSa;
            }
            set { SqlHelper._passWordSa = value; }
        }

        /// <summary>
        /// Echappe un nom d'objet destiné à être placé entre crochets dans une requête.
        /// </summary>
        private static string EscapeBracketIdentifier(string name)
        {
            // Doubling ']' keeps a name such as a]b valid inside [..]; it becomes [a]]b]. A null
            // name becomes an empty identifier.
            return (name ?? string.Empty).Replace("]", "]]");
        }

        /// <summary>
        /// Set the database to multiuser mode
        /// </summary>
        internal void SetMultiUserDataBase(ConnectBase connect, string baseName)
        {
            if (connect == null)
            {
                // With no connection supplied, a temporary admin connection to master is used,
                // because ALTER DATABASE cannot run from a session inside the database being
                // altered.
                using (ConnectBase con = new ConnectBase(this.DataSource, SqlHelper.MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    con.Open();
                    // ROLLBACK IMMEDIATE cuts any session still holding the database, including
                    // the one left over from single-user mode, so that the switch does not block.
                    con.CreateSqlCommand("ALTER DATABASE [" + EscapeBracketIdentifier(baseName) + "] SET MULTI_USER WITH ROLLBACK IMMEDIATE").ExecuteNonQuery();
                }
                return;
            }

            using (SqlCommand command = connect.CreateSqlCommand("ALTER DATABASE [" + EscapeBracketIdentifier(baseName) + "] SET MULTI_USER WITH ROLLBACK IMMEDIATE"))
            {
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Set the database to singleuser mode
        /// </summary>
        private void SetSingleUserDataBase(ConnectBase connect, string baseName)
        {
            if (connect == null)
            {
                using (ConnectBase con = new ConnectBase(this.DataSource, SqlHelper.MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    con.Open();
                    // ROLLBACK AFTER 20 SECONDS lets open transactions finish for up to 20 seconds
                    // before they are rolled back and the sessions are cut.
                    con.CreateSqlCommand("ALTER DATABASE [" + EscapeBracketIdentifier(baseName) + "] SET SINGLE_USER WITH ROLLBACK AFTER 20 SECONDS").ExecuteNonQuery();
                }
                return;
            }
            using (SqlCommand command = connect.CreateSqlCommand("ALTER DATABASE [" + EscapeBracketIdentifier(baseName) + "] SET SINGLE_USER WITH ROLLBACK AFTER 20 SECONDS"))
            {
                command.ExecuteNonQuery();
            }
        }

        private static Collection<BaseExtendedProperties> SelectDataBasesFromExPropKeyValues(SqlCommand command, Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            // A null connection gives a default of 30, so the timeout here is 600 seconds unless
            // the caller's value is raised.
            command.CommandTimeout = GetCommandTimeout(null, 600);
            Collection<BaseExtendedProperties> databases = new Collection<BaseExtendedProperties>();

            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Base Name
                    string baseName = reader.GetString(0);
                    string propKeyValue;
                    BaseExtendedProperties database = new BaseExtendedProperties();
                    database.DataBaseName = baseName;

                    // Column 0 holds the base name; every later column becomes a property keyed by
                    // the column name. Null or unreadable values are stored as an empty string.
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        try
                        {
                            if (!reader.IsDBNull(i))
                            {
                                propKeyValue = reader.GetString(i);
                            }
                            else
                            {
                                propKeyValue = string.Empty;
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            propKeyValue = string.Empty;
                        }
                        catch (IndexOutOfRangeException)
                        {
                            propKeyValue = string.Empty;
                        }
                        catch (InvalidCastException)
                        {
                            propKeyValue = string.Empty;
                        }
                        database.ExtendedProperties.Add(reader.GetName(i), propKeyValue);
                    }

                    // The predicate must match exactly criteriasNumber properties. With two
                    // criteria, for example, a database matching only one of them is left out. A
                    // null predicate keeps every database.
                    if (predicate == null || database.ExtendedProperties.Where(predicate).Count() == criteriasNumber)
                    {
                        databases.Add(database);
                    }
                }
            }
            return databases;
        }

        private Collection<BaseExtendedProperties> SelectDataBasesFromExPropKeyValues(string ressourceNameRequestSql, Func<KeyValuePair<string, string>, bool> predicate, int criteriasNumber)
        {
            Collection<BaseExtendedProperties> databases = null;

            // The transaction is suppressed so that the admin query on master does not enlist in
            // an ambient transaction opened by the caller.
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                using (SqlConnection connection = SqlHelper.GetSqlConnectionWithAdminIP(DataSource, SqlHelper.MasterBaseName))
                {
                    connection.Open();
                    String request;
                    // The SQL text is read from an embedded resource. A wrong resource name gives
                    // a null stream, and the StreamReader constructor throws
                    // ArgumentNullException.
                    using (StreamReader streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(ressourceNameRequestSql)))
                    {
                        request = streamReader.ReadToEnd();
                    }

                    using (SqlCommand command = new SqlCommand(request, connection))
                    {
                        databases = SelectDataBasesFromExPropKeyValues(command, predicate, criteriasNumber);
                    }
                }
            }
            return databases;
        }

        /// <summary>
        /// Permet de récupérer le chemin physique du fichier de base de données pour une base Lanlavik planifiée.
        /// --gere uniquement le cas des bases planifiees.
        /// </summary>
        /// <param name="cfgiLogicalName">Chemin logique</param>
        /// <returns>Chemin physique dans le sous-répertoire Base</returns>
        private static string GetPhysicalDatabasePathWithoutExtension(string cfgiLogicalName)
        {
            // On recupere le nom de la base CFGI.
            string databseName = Path.GetFileName(cfgiLogicalName);
            // Suppression  du premier caractere
            databseName = databseName.Substring(1, databseName.Length - 1);
            string logicalPath = Path.GetDirectoryName(cfgiLogicalName);
            return Lanlavik.IO.PathUtils.GetPhysicalPath(Path.Combine(Path.Combine(logicalPath, "Base"), databseName));
        }


        /// <summary>
        /// permet de regénerer le chemin du fichier log à partir de celui du fichier MDF.
        /// </summary>
        /// <param name="mdfFile">chemin complet du fichier MDF</param>
        /// <returns>Chemin complet du fichier .log de la base associé au fichier MDF</returns>
        private static string GetLdfFile(string mdfFile)
        {
            // ChangeExtension with an empty string leaves a trailing dot, which the next line
            // removes. For example, "C:\d\Base.mdf" becomes "C:\d\Base_log.ldf".
            string ldfFileName = Path.ChangeExtension(mdfFile, string.Empty);
            //Enleve le ".
            ldfFileName = ldfFileName.Substring(0, ldfFileName.Length - 1);
            ldfFileName += "_log.ldf";
            return ldfFileName;
        }

        /// <summary>
        /// Renomme le fichier rapidement
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        private void RenameFile(string sourceFileName, string destFileName)
        {
            try
            {
                // The rename is done through a stored procedure in the common base, so it runs on
                // the SQL Server machine with the rights of that server and not those of the
                // caller.
                using (ConnectBase connect = new ConnectBase(this.DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    connect.Open();
                    using (SqlCommand command = connect.CreateStoredProcCommand("IW.RenameFile"))
                    {
                        command.CommandTimeout = GetDefaultCommandTimeout(connect);
                        SqlParameter paramSourceFileName = new SqlParameter("@sourceFileName", SqlDbType.NVarChar);
                        paramSourceFileName.Value = sourceFileName;
                        command.Parameters.Add(paramSourceFileName);
                        SqlParameter paramDestFileName = new SqlParameter("@destFileName", SqlDbType.NVarChar);
                        paramDestFileName.Value = destFileName;
                        command.Parameters.Add(paramDestFileName);
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (SqlException ex)
                        {
                            foreach (SqlError err in ex.Errors)
                            {
                                if (err.Number == 6522)
                                {
                                    // For error 6522 the message is split on '%' into pieces, and
                                    // pieces 1 and 2 are used as the text and detail of the
                                    // SqlHelperException. A message with fewer than three pieces
                                    // throws IndexOutOfRangeException here.
                                    string[] errorMessage = err.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    throw new SqlHelperException(errorMessage[1], errorMessage[2]);
                                }
                            }
                            // Any other SQL error is wrapped with its original message so that
                            // callers only have to catch SqlHelperException.
                            throw new SqlHelperException(ex.Message, ex);
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                throw new SqlHelperException(ex.Message, ex);
            }

        }

        /// <summary>
        /// Retourne la valeur d'une propriété de l'instance SQL Server spécifiée en paramètre.
        /// </summary>
        /// <param name="dataSource">Instance SQL.</param>
        /// <param name="propertyName">Nom de la propriété.</param>
        /// <returns>Valeur de la propriété.</returns>
        private static string GetServerProperty(string dataSource, string propertyName)
        {
            using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
            {
                // L'arrêt du service de SQL Server ne remonte pas d'exception. 
                // Pour cela on se met sur la base master sur laquelle il n'y a pas de vérification sur les droits utilisateurs. Dans ce cas une exception est remontée
                using (ConnectBase connect = new ConnectBase(dataSource, SqlHelper.MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    connect.Open();
                    string result = string.Empty;
                    // The property name is passed as a parameter rather than concatenated, so the
                    // caller's string never becomes SQL text.
                    SqlCommand command = connect.CreateSqlCommand("SELECT SERVERPROPERTY(@propertyName)");
                    command.Parameters.AddWithValue("propertyName", propertyName);                    
                    try
                    {
                        object res = command.ExecuteScalar();
                        if (res != null)
                        {
                            result = res.ToString();
                        }
                    }
                    catch (SqlException)
                    {
                        //Call Server in a DB that can be not Up to date and the Result var must have default value
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Gets the server machine name.
        /// </summary>
        /// <value></value>
        public string SqlServerMachineName
        { get { return GetServerProperty(this.DataSource, "MachineName"); } }

        /// <summary>
        /// Indique explicitement à sql Server s'il faut rendre la base de données en ligne/hors-ligne
        /// </summary>
        /// <param name="baseName"></param>
        /// <param name="online"></param>
        /// <param name="dropConnections"></param>
        private void SetOnlineOfflineDatabase(string baseName, bool online, bool dropConnections)
        {
            // Pooled connections to the database are cleared first so that idle pooled sessions do
            // not keep it in use while it goes offline.
            SqlHelper.ClearConnectionPools(baseName);
            // When connections are to be dropped before going offline, the database is first
            // forced to single user. Sessions get 20 seconds before their transactions are rolled
            // back.
            if ((dropConnections == true) && (online == false))
            {
                this.SetSingleUserDataBase(null, baseName);
            }

            try
            {
                Dictionary<String, String> param = new Dictionary<string, string>();
                param.Add(SqlHelper._paramNameBaseName, baseName);
                param.Add(SqlHelper._paramNameOnline, online ? "1" : "0");
                this.ExecuteScriptResource(SqlHelper._resOnlineOfflineCommands, SqlHelper.MasterBaseName, param);
            }
            finally
            {
                // Multi-user mode is restored in finally so that a failing online/offline script
                // does not leave the database stuck in single-user mode.
                if ((dropConnections == true) && (online == false))
                {
                    this.SetMultiUserDataBase(null, baseName);
                }
            }
        }

        /// <summary>
        /// Verification de la connexion
        /// </summary>
        /// <returns></returns>
        public static bool TestInstance(string serverName, string instanceName)
        {

            SqlConnectionStringBuilder sqlConn = new SqlConnectionStringBuilder(
                String.Format(CultureInfo.InvariantCulture,
                "server={0}\\{1};database={2};user id={3}; pwd='{4}'",
                serverName,
                instanceName,
                SqlHelper.MasterBaseName,
                SqlHelper.LoginInstall,
                SqlHelper.PassWordInstall)
                );

            // A 5-second connect timeout keeps the test short when the instance is unreachable.
            sqlConn.ConnectTimeout = 5;

            SqlConnection connZero = new SqlConnection(sqlConn.ConnectionString);
            // The connection is disposed only on success. On failure, only the listed exception
            // types give false; any other exception propagates.
            try
            {
                connZero.Open();
                connZero.Dispose();
                return true;
            }
            catch (InvalidOperationException) { return false; }
            catch (SqlException) { return false; }
        }

        internal static int GetDefaultCommandTimeout(ConnectBase connect)
        {
            const int DefaultTimeout = 30; //on rallonge pour les users
            int result = DefaultTimeout;
            if (connect == null)
            {
                return result;
            }
            // The connection timeout is used as a floor. For example, a 60-second connect timeout
            // raises the 30-second default to 60.
            int ctoReadOnly = connect.CurrentConnection.ConnectionTimeout;
            if (ctoReadOnly > DefaultTimeout)
            {
                result = ctoReadOnly;
            }
            // A configured admin command timeout overrides both the default and the connection
            // timeout, even when it is lower.
            if (SetupParameters.Default.Service.AdminSqlCommandTimeout.HasValue)
            {
                result = SetupParameters.Default.Service.AdminSqlCommandTimeout.Value;
            }
            return result;
        }

        /// <summary>
        /// The requested timeout is never allowed below the default. For example, 0 or 10 becomes
        /// 30, while 600 stays 600.
        /// </summary>
        internal static int GetCommandTimeout(ConnectBase connect, int timeout)
        {
            int defaultTimeout = GetDefaultCommandTimeout(connect);
            if (timeout < defaultTimeout)
            {
                return defaultTimeout;
            }
            return timeout;
        }

        /// <summary>
        /// Renvoi une connexion SQL avec le user Admin-IP
        /// </summary>
        /// <returns></returns>
        internal static SqlConnection GetSqlConnectionWithAdminIP(string dataSource, string dataBaseName)
        {
            return new SqlConnection(GetConnectionStringWithAdminIP(dataSource, dataBaseName));
        }

        /// <summary>
        /// Build the connectString with the user admin-ip
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="dataBaseName"></param>
        /// <returns></returns>
        internal static string GetConnectionStringWithAdminIP(string dataSource, string dataBaseName, int timeout = 0)
        {
            return ConnectBase.BuildConnectionString(new ConnectionStringRuleBase().AdminIP_DBConnectionString, dataSource, dataBaseName, "", "", timeout).ConnectionString;
        }

        /// <summary>
        /// Vide les connections.
        /// </summary>
        /// <param name="databaseName"></param>
        public static void ClearConnectionPools(string databaseName)
        {
            Assembly asm = System.Reflection.Assembly.GetAssembly(typeof(SqlConnection));
            if (asm != null)
            {
                Type t = Check(asm.GetType("System.Data.SqlClient.SqlConnectionFactory"));
                // SingletonInstance is a static field, so the argument to GetValue is ignored. The
                // factory instance it returns holds every SqlClient pool group in the process.
                object fi = Check(Check(t.GetField("SingletonInstance")).GetValue(t));

                const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic;
                // This reads the private _connectionPoolGroups field of DbConnectionFactory by
                // reflection. It depends on System.Data internals, so a framework change that
                // renames the field or type makes Check return null and the chain throw
                // NullReferenceException.
                IDictionary dict = Check(Check(Check(Check(asm.GetType("System.Data.ProviderBase.DbConnectionFactory")).GetField("_connectionPoolGroups", BF)).GetValue(fi)) as IDictionary);

                foreach (object k in dict.Keys)
                {
                    // Each key of the pool-group dictionary is a SqlConnectionPoolKey; its
                    // non-public ConnectionString property gives the string whose InitialCatalog
                    // is matched against the database name.
                    string connectionString = (string)Check(Check(asm.GetType("System.Data.SqlClient.SqlConnectionPoolKey")).GetProperty("ConnectionString", BF)).GetValue(k);
                    ClearConnectionPool(databaseName, connectionString);
                }
            }
            else
            {
                Check(asm);
            }
        }


        /// <summary>
        /// This returns its argument unchanged, so a null from reflection is passed on and fails at
        /// the next member access rather than here.
        /// </summary>
        private static T Check<T>(T obj)
        {
            return obj;
        }

        /// <summary>
        /// Vide le pool de connexions d'une base.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="connectionString"></param>
        private static void ClearConnectionPool(string databaseName, string connectionString)
        {
            SqlConnectionStringBuilder conn = new SqlConnectionStringBuilder(connectionString);
            // Only pools whose initial catalog equals the database name, ignoring case, are
            // cleared. Pools opened on master or on any other database stay alive.
            if (String.Compare(conn.InitialCatalog, databaseName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                using (SqlConnection connection = new SqlConnection(conn.ConnectionString))
                {
                    // ClearPool only needs a connection carrying the same connection string to
                    // find the pool. The temporary connection is never opened.
                    SqlConnection.ClearPool(connection);
                }
            }
        }

        /// <summary>
        /// Execute a stored procedure on a database with parameters.
        /// </summary>
        /// <param name="baseName">Name of database</param>
        /// <param name="procedureName">Name of stored procedure</param>
        /// <param name="parameters">Collection of Sqlparameters</param>
        public void ExecuteStoredProcedure(string baseName, string procedureName, SqlParameter[] parameters)
        {
            // A timeout of 0 falls back to the default command timeout through GetCommandTimeout.
            this.ExecuteStoredProcedure(baseName, procedureName, parameters, 0);
        }

        /// <summary>
        /// Execute a stored procedure on a database with parameters.
        /// </summary>
        /// <param name="baseName">Name of database</param>
        /// <param name="procedureName">Name of stored procedure</param>
        /// <param name="parameters">Collection of Sqlparameters</param>
        public void ExecuteStoredProcedure(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout)
        {
            using (ConnectBase connect = new ConnectBase(this.DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                using (SqlCommand command = connect.CreateSqlCommand(procedureName))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = GetCommandTimeout(connect, commandTimeout);

                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Execute a stored procedure on a database with parameters and return a BusinessResult.
        /// </summary>
        /// <param name="baseName">Name of database</param>
        /// <param name="procedureName">Name of stored procedure</param>
        /// <param name="parameters">Collection of Sqlparameters</param>
        /// <returns>Return BusinessResult of stored procedure execution</returns>
        public BusinessResult ExecuteStoredProcedureWithBusinessResult(string baseName, string procedureName, SqlParameter[] parameters)
        {
            return ExecuteStoredProcedureWithBusinessResult(baseName, procedureName, parameters, 0);
        }

        /// <summary>
        /// Execute a stored procedure on a database with parameters and return a BusinessResult.
        /// </summary>
        /// <param name="baseName">Name of database</param>
        /// <param name="procedureName">Name of stored procedure</param>
        /// <param name="parameters">Collection of Sqlparameters</param>
        /// <returns>Return BusinessResult of stored procedure execution</returns>
        public BusinessResult ExecuteStoredProcedureWithBusinessResult(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout)
        {
            // SQL errors, whether raw or wrapped in SqlHelperException, are written into the
            // result instead of being thrown. Other exceptions still propagate.
            BusinessResult result = new BusinessResult();

            try
            {
                this.ExecuteStoredProcedure(baseName, procedureName, parameters, commandTimeout);
            }
            catch (SqlException sqlex)
            {
                SqlExceptionHandler.Analyze(sqlex, result);
            }
            catch (SqlHelperException sqlHelperEx)
            {
                // If the wrapped inner exception is not a SqlException, Analyze receives null.
                SqlExceptionHandler.Analyze(sqlHelperEx.InnerException as SqlException, result);
            }

            return result;
        }

        /// <summary>
        /// Execute a stored procedure on a database and return a DataReader.
        /// </summary>
        /// <param name="baseName">Name of database</param>
        /// <param name="procedureName">Name of stored procedure</param>
        /// <param name="parameters">Collection of Sqlparameters</param>
        /// <returns>Reader of stored procedure execution</returns>
        public System.Collections.Generic.IEnumerable<SqlDataReader> ExecuteStoredProcedureDataReader(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout)
        {
            return this.ExecuteStoredProcedureDataReader(baseName, procedureName, parameters, commandTimeout, null);
        }

        /// <summary>
        /// Execute a stored procedure on a database and return a DataReader.
        /// </summary>
        /// <param name="baseName">Name of database</param>
        /// <param name="procedureName">Name of stored procedure</param>
        /// <param name="parameters">Collection of Sqlparameters</param>
        /// <returns>Reader of stored procedure execution</returns>
        public System.Collections.Generic.IEnumerable<SqlDataReader> ExecuteStoredProcedureDataReader(string baseName, string procedureName, SqlParameter[] parameters, int commandTimeout, ExecutionMonitor monitor)
        {
            // This is an iterator. Nothing, including opening the connection, runs until
            // enumeration starts, and the connection is closed in finally only when enumeration
            // ends or the enumerator is disposed.
            ConnectBase connect;

            //When InitCache was not already called (PMP Server injecter), DataSource should be null
            if (!String.IsNullOrEmpty(this.DataSource))
            {
                // An empty DataSource makes ConnectBase pick its own default instance instead of
                // this helper's one.
                connect = new ConnectBase(this.DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            else
            {
                connect = new ConnectBase(baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }

            connect.Open();
            try
            {
                using (SqlCommand command = connect.CreateSqlCommand(procedureName))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandTimeout = GetCommandTimeout(connect, commandTimeout);

                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    if (monitor == null)
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The same reader is yielded for every row. A caller must read the
                                // values before moving to the next item and must not keep the
                                // reader after the loop.
                                yield return reader;
                            }
                        }
                    }
                    else
                    {
                        // A monitor, when given, executes the command itself so that it can track
                        // the execution.
                        using (SqlDataReader reader = monitor.ExecuteReader(command))
                        {
                            while (reader.Read())
                            {
                                yield return reader;
                            }
                        }
                    }
                }
            }
            finally
            {
                connect.Close();
            }
        }

        /// <summary>
        /// Gets the edition of the server running SQL server.
        /// </summary>
        public string DataBaseEdition
        {
            get
            {
                return GetServerProperty(this.DataSource, "edition");
            }
        }

        /// <summary>
        /// Obtient l'identifiant de l'édition de la machine exécutant SQL Server
        /// </summary>   
        public long DataBaseEditionId
        {
            get
            {
                Int64 result = 0;
                // A missing or non-numeric edition ID returns 0, which matches none of the edition
                // ID constants.
                if (Int64.TryParse(GetServerProperty(this.DataSource, "editionID"), out result))
                {
                    return result;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// </summary>
        public Version SqlServerVersion
        {
            // The version is read through a shared cache keyed by data source, so repeated reads
            // do not query the server each time.
            get { return ISqlServerVersionProviderExtensions.GetSqlServerVersion(SqlServerVersionCache.Instance, this.DataSource); }
        }

        Version ISqlServerVersionProvider.GetSqlServerVersion(string dataSource)
        {
            Version result = null;
            string productVersion = GetServerProperty(dataSource, "ProductVersion");

            // An empty or unparsable ProductVersion gives null instead of an exception; callers
            // must handle a null version.
            if (!string.IsNullOrEmpty(productVersion))
            {
                try
                {
                    result = new Version(productVersion);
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
                    //On segnale pas l'erreur car ça corrige une erreur d'installation
                }
            }

            return result;
        }

        /// <summary>
        /// Collection des déclaration possible en attendant de valoriser la liste dans le fichier Config
        /// </summary>
        /// <returns></returns>
        public static string[] GetDataSources()
        {
            string[] dsCollection;
            // When default connection strings are forced, only the data source of the default
            // connection string is returned and the configured instance list is ignored.
            if (SetupParameters.Default.Service.ForceDefaultDBConnectionStrings.HasValue && SetupParameters.Default.Service.ForceDefaultDBConnectionStrings.Value == true)
            {
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(SetupParameters.Default.Service.Default_DBConnectionString);
                dsCollection = new string[] { sb.DataSource };
            }
            else
            {
                dsCollection = SetupParameters.Default.Service.GetSqlServerInstances();
                if (dsCollection == null
                    || dsCollection.Length == 0)
                {
                    // An empty or missing instance list is a configuration error. Because of this
                    // throw, DefaultDataSource never sees an empty array from this branch.
                    throw new Exception("The Key 'SqlServerInstances in file Parameter.Setup.config (Service) does not exist or is blank.");
                }
            }
            return dsCollection;
        }

        /// <summary>
        /// Instance SQL par défaut.
        /// </summary>
        internal static string DefaultDataSource
        {
            get
            {
                string[] dsCollection = GetDataSources();
                if (dsCollection.Length > 0)
                {
                    // The first configured instance is taken as the default.
                    return dsCollection[0];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Compare deux versions de base de données.
        /// </summary>
        /// <param name="masterVersion"></param>
        /// <param name="dataBaseVersion"></param>
        /// <returns></returns>
        public static VersionDataBase CompareDataBaseVersion(Version masterVersion, Version dataBaseVersion)
        {
            // The result is Lower unless the versions are equal or the master version is greater,
            // so Lower means the database version is ahead of the master.
            VersionDataBase compareResult = VersionDataBase.Lower;
            if (masterVersion == null)
            {
                throw new ArgumentNullException("masterVersion", "La version de référence ne doit pas être nulle.");
            }

            if (dataBaseVersion == null)
            {
                throw new ArgumentNullException("dataBaseVersion", "La version à traiter ne doit pas être nulle.");
            }

            if (masterVersion.Equals(dataBaseVersion))
            {
                compareResult = VersionDataBase.Equal;
            }
            else
            {
                if (masterVersion.CompareTo(dataBaseVersion) > 0)
                {
                    compareResult = VersionDataBase.Greater;
                }
            }

            return compareResult;
        }

        /// <summary>
        /// Instance SQL utilisée.
        /// </summary>
        public string DataSource
        {
            get { return this._dataSource; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlHelper"/> class.
        /// </summary>
        public SqlHelper()
            : this(null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlHelper"/> class.
        /// </summary>
        public SqlHelper(string dataSource)
        {
            // With no data source, the instance of the default ConnectBase connection is used. The
            // connection is only used to read the name and is disposed right away.
            if (string.IsNullOrEmpty(dataSource))
            {
                using (ConnectBase connectBase = ConnectBase.Create())
                {
                    this._dataSource = connectBase.CurrentConnection.DataSource;
                }
            }
            else
            {
                this._dataSource = dataSource;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlHelper"/> class.
        /// </summary>
        public SqlHelper(string hostName, string instanceName)
            : this(string.IsNullOrEmpty(instanceName)
                    ? hostName
                    : string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", hostName, instanceName))
        {
        }

        #region ISqlHelperCheckDataBaseSize Members

        /// <summary>
        /// Effectue le controle d'intégrité de la base
        /// </summary>
        /// <param name="baseName"></param>
        /// <returns>Code d'erreur retourné par le controle d'intégrité</returns>
        public int CheckIntegrity(string baseName)
        {
            int errorCode = 0;
            SqlParameter[] parameters = new SqlParameter[] { SqlParameterHelper.GetParameter("Databases", baseName) };
            // The procedure is called fully qualified in the common base, so it runs there
            // whatever database the connection is opened on.
            string checkProc = "[" + _lanlavikCommonBaseName + "].[IW].[DatabaseIntegrityCheck]";

            using (ConnectBase connect = new ConnectBase(this.DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();
                using (SqlCommand cmdUpdate = connect.CreateSqlCommand(checkProc))
                {
                    cmdUpdate.CommandType = CommandType.StoredProcedure;
                    if (parameters != null)
                    {
                        cmdUpdate.Parameters.AddRange(parameters);
                    }

                    using (SqlDataReader reader = cmdUpdate.ExecuteReader())
                    {
                        // Only the "Return Value" of the last row is kept. With no rows the result
                        // stays 0.
                        while (reader.Read())
                        {
                            errorCode = DataReaderHelper.GetValue<int>(reader, "Return Value");
                        }
                    }
                }
            }
            return errorCode;
        }

        #endregion
    }
}
