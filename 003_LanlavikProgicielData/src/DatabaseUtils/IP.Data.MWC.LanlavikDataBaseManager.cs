using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using Lanlavik.Data;
using Lanlavik.Data.SqlClient;
using System.Data.Common;
using Lanlavik.Progiciel;

namespace Lanlavik.Progiciel.Data.DatabaseUtils
{
    /// <summary>
    /// Contains the main functionalities to manage Lanlavik Databases.
    /// </summary>
    public static class DataBaseManager
    {
        #region METHODES PUBLIQUES

        public static Lanlavik.Data.BusinessResult<Version> UpgradeOrCreateFrameworkSchemas(string dataSource, string logicalDataBaseName)
        {
            Collection<string> frameworkSchemaNames = new Collection<string>();
            frameworkSchemaNames.Add("IP");
            frameworkSchemaNames.Add("IW");
            // Only the IP and IW framework schemas are upgraded or created; the returned result
            // carries the version.
            BusinessResult<Version> result = Lanlavik.Data.SqlClient.SqlHelper.UpgradeOrCreateSchemas(dataSource, logicalDataBaseName, frameworkSchemaNames, "IP.Res.Unlocalized.Service");

            return result;
        }

        /// <summary>
        /// Gets the connection string based on hostname and dataBaseName.
        /// </summary>
        /// <param name="fullHostName">Full hostname to use with the connection string</param>
        /// <param name="baseName">Databasename to use with the connection string</param>
        /// <returns>A valid connection string</returns>
        public static string GetConnectionString(string fullHostName, string baseName)
        {
            return GetConnectionString(fullHostName, baseName, 15);
        }

        /// <summary>
        /// Sets the database as multi user.
        /// </summary>
        /// <param name="instanceName">Name of the instance used to set the database</param>
        /// <param name="baseName">Name of the database to set</param>
        public static void SetMultiUserDataBase(string instanceName, string baseName)
        {
            // Opens a Single-type connection with empty credentials before switching the database
            // to multi-user.
            using (ConnectBase database = new ConnectBase(instanceName, baseName, String.Empty, String.Empty, ConnectionType.Single))
            {
                database.Open();
                new Lanlavik.Data.SqlClient.SqlHelper().SetMultiUserDataBase(database, baseName);
            }
        }

        /// <summary>
        /// Gets the connection string based on hostname and dataBaseName.
        /// </summary>
        /// <param name="fullHostName">Full hostname to use with the connection string</param>
        /// <param name="baseName">Databasename to use with the connection string</param>
        /// <param name="timeout">Time out before going in error</param>
        /// <returns>A valid connection string</returns>
        public static string GetConnectionString(string fullHostName, string baseName, int timeout)
        {
            return Lanlavik.Data.SqlClient.SqlHelper.GetConnectionStringWithAdminIP(fullHostName, baseName, timeout);
        }

        /// <summary>
        /// Gets the connection string based on hostname, databaseName and instanceName.
        /// </summary>
        /// <param name="hostName">Hostname to use with the connection string</param>
        /// <param name="baseName">Databasename to use with the connection string</param>
        /// <param name="instanceName">InstanceName to use with the connection string</param>
        /// <returns>A valid connection string</returns>
        public static string GetConnectionString(string hostName, string baseName, string instanceName)
        {
            return GetConnectionString(hostName, baseName, instanceName, 15);
        }

        /// <summary>
        /// Gets the connection string based on hostname, databaseName and instanceName.
        /// </summary>
        /// <param name="hostName">Hostname to use with the connection string</param>
        /// <param name="baseName">Databasename to use with the connection string</param>
        /// <param name="instanceName">InstanceName to use with the connection string</param>
        /// <param name="timeout">Time out before going in error</param>
        /// <returns>A valid connection string</returns>
        public static string GetConnectionString(string hostName, string baseName, string instanceName, int timeout)
        {
            // Builds the data source as host\instance; for example "srv" and "SQL1" give
            // "srv\SQL1".
            return GetConnectionString(hostName + "\\" + instanceName, baseName, timeout);
        }

        /// <summary>
        /// Attach a Database.
        /// </summary>
        /// <param name="physicalBaseName">Name of the physical database.</param>
        /// <param name="baseDir">Directory where the database can be found.</param>
        public static void AttachBase(string physicalBaseName, string baseDir)
        {
            // The physical name doubles as the logical name, and the data and log directories are
            // the same.
            AttachBase(physicalBaseName, physicalBaseName, baseDir, null);
        }

        /// <summary>
        /// Attach a Database.
        /// </summary>
        /// <param name="logicalBaseName">Name to use to attach the database. The physical name is used if you pass an empty string.</param>
        /// <param name="physicalBaseName">Name of the physical database.</param>
        /// <param name="baseDir">Directory where the database can be found.</param>
        public static void AttachBase(string physicalBaseName, string logicalBaseName, string baseDir)
        {
            AttachBase(physicalBaseName, logicalBaseName, baseDir, null);
        }

        /// <summary>
        /// Attach a Database.
        /// </summary>
        /// <param name="logicalBaseName">Name to use to attach the database. The physical name is used if you pass an empty string.</param>
        /// <param name="physicalBaseName">Name of the physical database.</param>
        /// <param name="baseDir">Directory where the database can be found.</param>
        public static void AttachBase(string physicalBaseName, string logicalBaseName, string baseDir, string dataSource)
        {
            AttachBase(physicalBaseName, logicalBaseName, baseDir, baseDir, dataSource);
        }

        /// <summary>
        /// Attach a Database.
        /// </summary>
        /// <param name="logicalBaseName">Name to use to attach the database. The physical name is used if you pass an empty string.</param>
        /// <param name="physicalBaseName">Name of the physical database.</param>
        /// <param name="baseDataDir">Directory where the database data can be found.</param>
        /// <param name="baseLogDir">Directory where the database log can be found.</param>
        public static void AttachBase(string physicalBaseName, string logicalBaseName, string baseDataDir, string baseLogDir, string dataSource)
        {
            AttachBase(physicalBaseName, logicalBaseName, baseDataDir, baseLogDir, null, false, dataSource);
        }

        /// <summary>
        /// Attach a Database.
        /// </summary>
        /// <param name="logicalBaseName">Name to use to attach the database. The physical name is used if you pass an empty string.</param>
        /// <param name="physicalBaseName">Name of the physical database.</param>
        /// <param name="baseDataDir">Directory where the database data can be found.</param>
        /// <param name="baseLogDir">Directory where the database log can be found.</param>
        /// <param name="ndfFiles">Physicals Template for ndf secondary files.</param>
        public static void AttachBase(string physicalBaseName,
                                      string logicalBaseName,
                                      string baseDataDir,
                                      string baseLogDir,
                                      IDictionary<string, string> ndfFiles,
                                      string dataSource)
        {
            AttachBase(physicalBaseName, logicalBaseName, baseDataDir, baseLogDir, ndfFiles, false, dataSource);
        }

        /// <summary>
        /// Attach a Database.
        /// </summary>
        /// <param name="logicalBaseName">Name to use to attach the database. The physical name is used if you pass an empty string.</param>
        /// <param name="physicalBaseName">Name of the physical database.</param>
        /// <param name="baseDataDir">Directory where the database data can be found.</param>
        /// <param name="baseLogDir">Directory where the database log can be found.</param>
        /// <param name="ndfFiles">Physicals Template for ndf secondary files.</param>
        /// <param name="rebuildLog">Flag indiquant si l'on reconstruit le fichier log.</param>
        /// <param name="dataSource">dataSource.</param>
        public static void AttachBase(string physicalBaseName,
                                      string logicalBaseName,
                                      string baseDataDir,
                                      string baseLogDir,
                                      IDictionary<string, string> ndfFiles,
                                      bool rebuildLog,
                                      string dataSource)
        {
            Errors.Clear();

            try
            {
                SqlHelper sqlHelper = new SqlHelper(dataSource);
                // The log's logical name is always the physical name plus "_log", and the attach
                // timeout is 60.
                sqlHelper.AttachBase(logicalBaseName, physicalBaseName, baseDataDir, baseLogDir, physicalBaseName + "_log", ndfFiles, rebuildLog, 60);
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Creates a Maintenance Plan.
        ///  - Shrink DataBae.
        ///  - Backup DataBase.
        ///  - .
        /// </summary>
        public static void CreateMaintenancePlan(string dataSource)
        {
            Errors.Clear();

            try
            {
                SqlHelper sqlHelper = new Lanlavik.Data.SqlClient.SqlHelper(dataSource);

                sqlHelper.CreateMaintenancePlan(@"");
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Controls the databaseBack Up.
        /// </summary>
        public static Collection<DataBaseBackupResult> ControlDataBaseBackups(string instanceName, bool completeCheckUp)
        {
            Errors.Clear();
            // null means the check threw; Errors then holds the reason.
            Collection<DataBaseBackupResult> result = null;
            try
            {
                result = SqlHelper.ControlDataBaseBackups(instanceName, completeCheckUp);
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }

            return result;
        }

        public static Collection<DataBaseBackupResult> ControlDataBaseBackups(string instanceName, string languageId, string countryId, bool completeCheckUp)
        {
            Errors.Clear();
            Collection<DataBaseBackupResult> result = null;
            try
            {
                result = SqlHelper.ControlDataBaseBackups(instanceName, languageId, countryId, completeCheckUp);
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
            return result;
        }

        /// <summary>
        /// Creates a Maintenance jobs.
        ///  - Check DataBae integrity.
        ///  - Backup DataBase.
        ///  - .
        /// </summary>
        public static void CreateMaintenanceJobs(string dataSource, string folder)
        {
            Errors.Clear();

            try
            {
                SqlHelper sqlHelper = new Lanlavik.Data.SqlClient.SqlHelper(dataSource);
                // The folder is checked through the SQL helper, so it must exist as the server
                // sees it.
                if (sqlHelper.ExistDirectory(folder))
                {
                    sqlHelper.CreateMaintenanceJobs(folder);
                }
                else
                {
                    Errors.Add(FrameworkResources.Instance.GetString("Errors.FolderNotFound"));
                    Errors.Add("-----");
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        public static void RestoreServiceBroker(string dataSource, string baseName)
        {
            Errors.Clear();

            try
            {
                SqlHelper sqlHelper = new Lanlavik.Data.SqlClient.SqlHelper(dataSource);
                // Passes the "RESTORE" command for the database's Service Broker.
                sqlHelper.ServiceBrokerCommand(baseName, "RESTORE");
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Errors is not cleared here, so these messages are appended to whatever earlier calls
        /// left.
        /// </summary>
        public static void UpdateCommonBase(string dataSource)
        {
            try
            {
                BusinessResult res = new Lanlavik.Data.SqlClient.SqlHelper(dataSource).UpgradeCommonBase();
                if (res.HasViolations())
                {
                    Errors.Add(res.GetAllViolationMessages());
                    Errors.Add("-----");
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Detach a database given its name.
        /// </summary>
        /// <param name="baseName">Database name</param>
        public static void DetachBase(string baseName)
        {
            DetachBase(baseName, null);
        }

        /// <summary>
        /// Detach a database given its name.
        /// </summary>
        /// <param name="baseName">Database name</param>
        public static void DetachBase(string baseName, string dataSource)
        {
            Errors.Clear();

            try
            {
                var sqlHelper = new SqlHelper(dataSource);

                var databaseFile = sqlHelper.GetDatabaseFile(baseName);

                // A database whose data file is gone and whose state is 3 (SUSPECT) cannot be
                // detached cleanly, so it is dropped; in every other case it is detached.
                if (!sqlHelper.ExistFile(databaseFile) && sqlHelper.CheckBaseState(baseName) == 3)
                {
                    sqlHelper.DropBase(baseName);
                }
                else
                {
                    sqlHelper.DetachDataBase(baseName, true, 0);
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Update or Create an extended property
        /// </summary>
        /// <param name="dataSource">Database instance where to execute this script.</param>
        /// <param name="baseName">Database name.</param>
        /// <param name="key">Name of the property.</param>
        /// <param name="value">Value of the property.</param>
        public static void UpdateOrCreateExtendedProperty(string dataSource, string baseName, string key, object value)
        {
            Errors.Clear();

            try
            {
                var sqlHelper = new SqlHelper(dataSource);
                // Tries an update first and treats any SqlException as a missing property, adding
                // it instead. An update failure for another reason leads to an add attempt, whose
                // failure is then logged.
                try
                {
                    sqlHelper.UpdateMetaData(baseName, key, value);
                }
                catch (SqlException)
                {
                    sqlHelper.AddMetaData(baseName, key, value);
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Delete an extended property.
        /// </summary>
        /// <param name="dataSource">Database instance where to execute this script.</param>
        /// <param name="baseName">Database name.</param>
        /// <param name="key">Name of the property.</param>
        public static void DeleteExtendedProperty(string dataSource, string baseName, string key)
        {
            Errors.Clear();

            try
            {
                new SqlHelper(dataSource).DeleteMetaData(baseName, key);
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Removes a database physically from the disk.
        /// </summary>
        /// <param name="baseName">The database name.</param>
        /// <param name="dataSource">DataSource name to check on.</param>
        public static void DeleteBase(string baseName, string dataSource)
        {
            Errors.Clear();

            try
            {
                var sqlHelper = new SqlHelper(dataSource);

                // CheckBaseState returns -1 for an unknown database, so deleting a missing base is
                // a silent no-op that adds nothing to Errors.
                if ((sqlHelper.CheckBaseState(baseName) != -1))
                {
                    sqlHelper.DeleteBase(baseName);
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        public static void DeleteBase(string baseName)
        {
            DeleteBase(baseName, null);
        }

        /// <summary>
        /// Rebuild all indexes corresponding to the database tables.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        public static void RebuildIndex(string baseName)
        {
            RebuildIndex(baseName, null);
        }

        /// <summary>
        /// Rebuild all indexes corresponding to the database tables.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        public static void RebuildIndex(string baseName, string dataSource)
        {
            // Does not clear Errors, so FullBackUp can call it in its loop; errors pile up until
            // the next method that clears the list.
            try
            {
                new SqlHelper(dataSource).RebuildIndex(baseName);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Rebuild partially indexes corresponding to the database tables given.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        /// <param name="fileTablesPath">File contains list of tables need to rebuild their indexes.</param>
        public static void RebuildPartialIndex(string baseName, string fileTablesPath)
        {
            RebuildPartialIndex(baseName, fileTablesPath, null);
        }

        /// <summary>
        /// Rebuild partially indexes corresponding to the database tables given.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        /// <param name="fileTablesPath">File contains list of tables need to rebuild their indexes.</param>
        public static void RebuildPartialIndex(string baseName, string fileTablesPath, string dataSource)
        {
            // Errors is cleared once; each table's failure is appended, and the loop goes on with
            // the next table.
            Errors.Clear();

            string linesFile;
            try
            {
                using (StreamReader sr = new StreamReader(fileTablesPath))
                {
                    linesFile = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
                return;
            }

            // Replace Caracter without effect by ";".
            linesFile = linesFile.Replace("\r\n", ";");
            string[] linesContent = linesFile.Split(';');

            foreach(string line in linesContent)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    try
                    {
                        // The line is trimmed only after the empty check, so a whitespace-only
                        // line still reaches RebuildIndex as an empty table name.
                        new SqlHelper(dataSource).RebuildIndex(baseName, line.Trim());
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(ex.Source);
                        Errors.Add(ex.Message);
                        Errors.Add("-----");
                    }
                }
            }
        }

        /// <summary>
        /// Check the integrity of a Database.
        /// </summary>
        /// <param name="baseName">Database anme to check.</param>
        public static int CheckBaseIntegrity(string baseName)
        {
            return CheckBaseIntegrity(baseName, null);
        }

        /// <summary>
        /// Check the integrity of a Database.
        /// </summary>
        /// <param name="baseName">Database anme to check.</param>
        public static int CheckBaseIntegrity(string baseName, string dataSource)
        {
            // Always returns -1, whatever the integrity check finds; failures show up only in
            // Errors.
            Errors.Clear();

            try
            {
                new SqlHelper(dataSource).CheckIntegrity(baseName);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            return -1;
        }

        /// <summary>
        /// Gets the attachment state of a Database.
        /// </summary>
        /// <param name="baseName">Database anme to check.</param>
        public static void CheckBaseAttachment(string baseName)
        {
            CheckBaseAttachment(baseName, null);
        }

        /// <summary>
        /// Gets the attachment state of a Database.
        /// </summary>
        /// <param name="baseName">Database anme to check.</param>
        public static int CheckBaseAttachment(string baseName, string dataSource)
        {
            Errors.Clear();

            int returnValue = -1;

            try
            {
                returnValue = new SqlHelper(dataSource).CheckBaseState(baseName);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }

            return returnValue;
        }

        /// <summary>
        /// Get list of table from database.
        /// </summary>
        /// <param name="baseName">Database anme.</param>
        public static List<string> GetTablesFromDatabase(string baseName)
        {
            return GetTablesFromDatabase(baseName, null);
        }

        /// <summary>
        /// Get list of table from database.
        /// </summary>
        /// <param name="baseName">Database anme.</param>
        public static List<string> GetTablesFromDatabase(string baseName, string dataSource)
        {
            Errors.Clear();

            var returnValue = new List<string>();

            try
            {
                returnValue = new SqlHelper(dataSource).GetTablesFromDatabase(baseName);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }

            return returnValue;
        }

        /// <summary>
        /// Check the state of a database.
        ///     0 : ONLINE.
        ///     1 : OFFLINE.
        ///     2 : UPDATING.
        ///     3 : SUSPECT.
        ///     4 : RESTORING.
        ///     5 : RECOVERING.
        ///     6 : RECOVERY PENDING.
        /// </summary>
        /// <param name="baseName">Database anme to check.</param>
        public static int CheckBaseState(string baseName)
        {
            return CheckBaseState(baseName, null);
        }

        /// <summary>
        /// Check the state of a database.
        ///     0 : ONLINE.
        ///     1 : OFFLINE.
        ///     2 : UPDATING.
        ///     3 : SUSPECT.
        ///     4 : RESTORING.
        ///     5 : RECOVERING.
        ///     6 : RECOVERY PENDING.
        /// </summary>
        /// <param name="baseName">Database anme to check.</param>
        public static int CheckBaseState(string baseName, string dataSource)
        {
            // Errors.DataBaseNotFound is thrown only to reach the catch, so a missing database
            // returns -1 with its message in Errors.
            Errors.Clear();

            int returnValue = -1;

            try
            {
                returnValue = new SqlHelper(dataSource).CheckBaseState(baseName);

                if (returnValue == -1)
                {
                    throw new Exception(FrameworkResources.Instance.GetString("Errors.DataBaseNotFound"));
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }

            return returnValue;
        }

        /// <summary>
        /// Sets a Database online given its name.
        /// </summary>
        /// <param name="baseName">Database name</param>
        public static void SetOnlineDatabase(string baseName, string dataSource)
        {
            Errors.Clear();

            try
            {
                new SqlHelper(dataSource).SetOnlineDatabase(baseName);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Sets a Database online given its name.
        /// </summary>
        /// <param name="baseName">Database name</param>
        public static void SetOnlineDatabase(string baseName)
        {
            SetOnlineDatabase(baseName, null);
        }

        /// <summary>
        /// Sets a Database offline given its name.
        /// </summary>
        /// <param name="baseName">Database name</param>
        public static void SetOfflineDatabase(string baseName, string dataSource)
        {
            Errors.Clear();

            try
            {
                new SqlHelper(dataSource).SetOfflineDatabase(baseName, true);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Sets a Database offline given its name.
        /// </summary>
        /// <param name="baseName">Database name</param>
        public static void SetOfflineDatabase(string baseName)
        {
            SetOfflineDatabase(baseName, null);
        }

        /// <summary>
        /// Full backup of all databases.
        /// </summary>
        public static void FullBackUp()
        {
            FullBackUp(null, false);
        }

        /// <summary>
        /// Full backup of all databases.
        /// </summary>
        /// <param name="simpleBackupFileName">Flag indicating if backup file name use only the database name</param>
        public static void FullBackUp(bool simpleBackupFileName)
        {
            FullBackUp(null, simpleBackupFileName);
        }

        /// <summary>
        /// Full backup of all databases.
        /// </summary>
        /// <param name="dataSource">DataSource name to check on</param>
        /// <param name="simpleBackupFileName">Flag indicating if backup file name use only the database name</param>
        public static void FullBackUp(string dataSource, bool simpleBackupFileName)
        {
            Errors.Clear();

            try
            {
                var bases = new SqlHelper(dataSource).GetBases();

                // Each database has its indexes rebuilt and is then backed up. RebuildIndex does
                // not clear Errors, but GenerateBackUp does, so only the errors from the last
                // database survive the loop.
                foreach (var databaseName in bases)
                {
                    // Do not backup IW-Master base
                    if (string.Equals(databaseName.Key, "IW-Master", StringComparison.Ordinal)) continue;

                    // Rebuild Indexes.
                    RebuildIndex(databaseName.Key, dataSource);

                    // Database Backup.
                    try
                    {
                        GenerateBackUp(databaseName.Key, databaseName.Value, simpleBackupFileName, dataSource);
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(ex.Source);
                        Errors.Add(ex.Message);
                        Errors.Add("-----");
                    }
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Create a backup of a database.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        /// <returns>Backup file path or name if the backup is put in Bases\Backup otherwise null.</returns>
        public static string GenerateBackUp(string baseName)
        {
            return GenerateBackUp(baseName, false);
        }

        /// <summary>
        /// Create a backup of a database.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        /// <param name="simpleBackupFileName">Flag indicating if backup file name use only the database name.</param>
        /// <returns>Backup file path or name if the backup is put in Bases\Backup otherwise null.</returns>
        public static string GenerateBackUp(string baseName, bool simpleBackupFileName)
        {
            return GenerateBackUp(baseName, simpleBackupFileName, null);
        }

        /// <summary>
        /// Create a backup of a database.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        /// <param name="simpleBackupFileName">Flag indicating if backup file name use only the database name.</param>
        /// <param name="dataSource">DataSource name to check on.</param>
        /// <returns>Backup file path or name if the backup is put in Bases\Backup otherwise null.</returns>
        public static string GenerateBackUp(string baseName, bool simpleBackupFileName, string dataSource)
        {
            Errors.Clear();
            // Returns an empty string, not null, when the database is not found or the backup
            // fails.
            var backupFilePath = string.Empty;
            try
            {
                var bases = new SqlHelper(dataSource).GetBases();

                if (bases != null && bases.ContainsKey(baseName))
                {
                    backupFilePath = GenerateBackUp(baseName, bases[baseName], simpleBackupFileName, dataSource);
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
            return backupFilePath;
        }

        /// <summary>
        /// Backs up into a Backup folder that sits next to the database folder, then moves the file
        /// there and deletes every subfolder of Backup. For example, a base at D:\Bases\Data\X.mdf
        /// is backed up to D:\Bases\Data\..\Backup\.
        /// </summary>
        private static string GenerateBackUp(string baseName, string basePath, bool simpleBackupFileName, string dataSource)
        {
            var backupFilePath = string.Empty;
            SqlHelper sqlHelper;
            try
            {
                sqlHelper = new Lanlavik.Data.SqlClient.SqlHelper(dataSource);
                var bases = sqlHelper.GetBases();

                // GetBases is called again here even when the caller has just checked it, so a
                // database detached in between is skipped silently and an empty path is returned.
                if (bases.ContainsKey(baseName))
                {
                    var databaseDirectoryPath = Path.GetDirectoryName(basePath);
                    databaseDirectoryPath = Path.Combine(databaseDirectoryPath, @"..\Backup\");

                    if (!Directory.Exists(databaseDirectoryPath))
                    {
                        Directory.CreateDirectory(databaseDirectoryPath);
                    }

                    // Only the first file name returned by BackupDatabase is used; an empty array
                    // throws IndexOutOfRangeException, which neither catch clause handles.
                    string[] backupFileNames = sqlHelper.BackupDatabase(baseName, databaseDirectoryPath, simpleBackupFileName);

                    backupFilePath = Path.GetFileName(backupFileNames[0]);
                    backupFilePath = Path.Combine(databaseDirectoryPath, backupFilePath);
                    // File.Move throws if the target exists, and IO errors are not caught here, so
                    // they reach the caller, where FullBackUp catches them.
                    File.Move(backupFileNames[0], backupFilePath);

                    /* et on supprime les dossiers des versions précédentes */
                    foreach (var dir in Directory.GetDirectories(databaseDirectoryPath))
                    {
                        IO.DirectoryHelper.Delete(dir, true);
                    }
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
            return backupFilePath;
        }

        /// <summary>
        /// Rebuilds the indexes of a database and backs it up into the given directory.
        /// </summary>
        /// <param name="baseName">Database name.</param>
        /// <param name="backupDirectory">Directory where the backup is written.</param>
        /// <param name="dataSource">DataSource name to check on.</param>
        /// <param name="simpleBackupFileName">Flag indicating if backup file name use only the database name.</param>
        /// <returns>Backup file path, null on error.</returns>
        public static string BackupBase(string baseName, string backupDirectory, string dataSource, bool simpleBackupFileName)
        {
            // Unlike the private GenerateBackUp, this writes straight into backupDirectory and
            // deletes nothing. Exceptions other than SqlHelperException and SqlException, such as
            // IO errors from Directory.CreateDirectory, reach the caller.
            Errors.Clear();

            try
            {
                SqlHelper sqlHelper = new SqlHelper(dataSource);

                if (!Directory.Exists(backupDirectory))
                {
                    Directory.CreateDirectory(backupDirectory);
                }

                // The index rebuild runs before the backup, so a rebuild failure means no backup
                // is taken.
                sqlHelper.RebuildIndex(baseName);
                string[] backupFileNames = sqlHelper.BackupDatabase(baseName, backupDirectory, simpleBackupFileName);

                return backupFileNames[0];
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }

            return null;
        }

        public static void ShrinkDataBase(string dataSource, string dataBaseName)
        {
            Errors.Clear();

            try
            {
                // The dataSource check throws inside the try, so a null or empty value becomes an
                // entry in Errors rather than an exception to the caller.
                Requires.NotNullOrEmpty(dataSource, "dataSource");

                BusinessResult busResult = new SqlHelper(dataSource).ShrinkDataBase(dataBaseName);
                if (busResult.HasViolations())
                {
                    // Violation messages are added without the "-----" separator that other paths
                    // use.
                    Errors.Add(busResult.GetAllViolationMessages());
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        public static void CompressDataBase(string dataSource, string dataBaseName)
        {
            Errors.Clear();

            try
            {
                Requires.NotNullOrEmpty(dataSource, "dataSource");

                BusinessResult busResult = new SqlHelper(dataSource).CompressDataBase(dataBaseName);
                if (busResult.HasViolations())
                {
                    Errors.Add(busResult.GetAllViolationMessages());
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        public static void UncompressDataBase(string dataSource, string dataBaseName)
        {
            Errors.Clear();

            try
            {
                Requires.NotNullOrEmpty(dataSource, "dataSource");

                BusinessResult busResult = new SqlHelper(dataSource).UncompressDataBase(dataBaseName);
                if (busResult.HasViolations())
                {
                    Errors.Add(busResult.GetAllViolationMessages());
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        public static void CompressIndexes(string dataSource, string dataBaseName, Lanlavik.Data.SqlClient.IndexCompressionMode mode, string timeoutInMinutes)
        {
            Errors.Clear();

            try
            {
                Requires.NotNullOrEmpty(dataSource, "dataSource");
                Requires.NotNullOrEmpty(dataBaseName, "dataBaseName");
                Requires.NotNullOrEmpty(timeoutInMinutes, "timeoutInMinutes");

                int timeout;
                // The timeout is parsed as whole minutes; text such as "1.5" or "abc" adds an
                // error and compresses nothing.
                if (!int.TryParse(timeoutInMinutes, out timeout))
                {
                    Errors.Add(FrameworkResources.Instance.GetString("Errors.TimeoutTextInvalid", timeoutInMinutes));
                    return;
                }

                SqlHelper sqlHelper = new SqlHelper(dataSource);
                var sqlServerVersion = sqlHelper.GetSqlServerVersion(dataSource);
                // Index compression is refused below SQL Server 2016; the message names the
                // version actually found.
                if (sqlServerVersion < Lanlavik.Data.SqlClient.SqlServerVersionHelper.Sql2016)
                {
                    Errors.Add(FrameworkResources.Instance.GetString("Errors.DatabaseVersionIncompatibleError_MustBe2016OrNewer",
                                                                     Lanlavik.Data.SqlClient.SqlServerVersionHelper.GetSqlServerVersionLabel(sqlServerVersion)));
                    return;
                }
                BusinessResult busResult = sqlHelper.CompressIndexes(dataBaseName, mode, timeout);
                if (busResult.HasViolations())
                {
                    Errors.Add(busResult.GetAllViolationMessages());
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Restore a database given a mdf database copy and the database name.
        /// </summary>
        /// <param name="fileName">The name of the mdf file.</param>
        /// <param name="logicalBaseName">The database name.</param>
        public static void RestoreBackUp(string fileName, string logicalBaseName)
        {
            RestoreBackUp(fileName, logicalBaseName, String.Empty, null);
        }

        /// <summary>
        /// Restore a database given a mdf database copy and the database name.
        /// </summary>
        /// <param name="fileName">The name of the mdf file.</param>
        /// <param name="logicalBaseName">The database logical name (reference to the current physical database).</param>
        /// <param name="physicalBaseName">The physical database name.</param>
        public static void RestoreBackUp(string fileName, string logicalBaseName, string physicalBaseName)
        {
            RestoreBackUp(fileName, logicalBaseName, physicalBaseName, null);
        }

        public static void RestoreBackUp(string fileName, string logicalBaseName, string physicalBaseName, string dataSource)
        {
            RestoreBackUp(fileName, logicalBaseName, physicalBaseName, String.Empty, String.Empty, null, dataSource);
        }

        public static void RestoreBackUp(string fileName, string logicalBaseName, string physicalBaseName, string basePath, string logPath, IDictionary<string, string> ndfFiles, string dataSource)
        {
            Errors.Clear();

            try
            {
                // Database over write.
                SqlHelper sqlHelper = new SqlHelper(dataSource);
                var databaseDirectoryPath = string.Empty;
                var finalBasePath = basePath;
                var bases = sqlHelper.GetBases();

                // An empty basePath falls back to the helper's default database directory; an
                // attached database below can still override it.
                if (string.IsNullOrEmpty(finalBasePath))
                {
                    finalBasePath = sqlHelper.DatabaseDirectoryPath;
                }

                // When the logical name is already attached, its current file location wins over
                // any basePath passed in, so the restore overwrites the database where it already
                // lives.
                if (bases != null && bases.ContainsKey(logicalBaseName))
                {
                    databaseDirectoryPath = bases[logicalBaseName];
                    finalBasePath = Path.GetDirectoryName(Lanlavik.IO.PathUtils.GetPhysicalPath(databaseDirectoryPath));
                }

                // Le dossier n'a pas de base on recherche le dossier du fichier parent.
                if (string.IsNullOrEmpty(databaseDirectoryPath))
                {
                    databaseDirectoryPath = Path.GetDirectoryName(fileName);
                    databaseDirectoryPath = Lanlavik.IO.PathUtils.GetPhysicalPath(databaseDirectoryPath);
                }

                // On controle la présence du dossier avant de restaurer lesbases dessus
                if (!string.IsNullOrEmpty(finalBasePath))
                {
                    if (!sqlHelper.ExistDirectory(finalBasePath))
                    {
                        sqlHelper.CreateDirectory(finalBasePath);
                    }
                }

                // Passes 1200 as the restore timeout, far above the 60 used for attach and the 15
                // used for connection strings.
                sqlHelper.RestoreBase(fileName, logicalBaseName, physicalBaseName, finalBasePath, logPath, ndfFiles, 1200, null);
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Restores over a database only when CheckBaseState reports 4 or 5; any other state adds a
        /// message and restores nothing. State 4 is first switched to emergency state, and a
        /// failure there is logged but does not stop the restore.
        /// </summary>
        internal static void RestoreBackUpOnSuspectBase(string fileName, string logicalBaseName, string physicalBaseName, string basePath, string logPath, IDictionary<string, string> ndfFiles, string dataSource)
        {
            Errors.Clear();

            try
            {
                // Database over write.
                SqlHelper sqlHelper = new SqlHelper(dataSource);
                var baseState = sqlHelper.CheckBaseState(logicalBaseName);
                if (baseState == 4 || baseState == 5)
                {
                    if (baseState == 4)
                    {
                        string errMsg = string.Empty;
                        if (!sqlHelper.SetEmergencyState(logicalBaseName, out errMsg))
                        {
                            Errors.Add(errMsg);
                        }
                    }
                    // RestoreBackUp clears Errors on entry, so any message added here by a failed
                    // SetEmergencyState is lost once the restore runs.
                    DataBaseManager.RestoreBackUp(fileName, logicalBaseName, physicalBaseName, basePath, logPath, ndfFiles, dataSource);
                }
                else
                {
                    Errors.Add("La base n'est pas en état suspect.");
                    Errors.Add("-----");
                }
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            catch (SqlException exSql)
            {
                Errors.Add(exSql.Source);
                Errors.Add(exSql.Message);
                Errors.Add("-----");
            }
        }

        /// <summary>
        /// Retourne la liste des noms de base de données de la base de données maître présente sur le serveur indiqué.
        /// </summary>
        /// <param name="hostName">Nom du serveur.</param>
        /// <returns>Objet List of string contenant la liste des noms de base de données du serveur spécifié.</returns>
        public static List<string> GetBases(string hostName, string dataSource)
        {
            // hostName is ignored; only dataSource selects the server.
            return GetBases(dataSource);
        }

        /// <summary>
        /// Returns null only when the helper throws; the message goes to Errors.
        /// </summary>
        public static Lanlavik.Data.SqlClient.AttachmentVersionCompatibilityResult? CheckAttachmentResult(int baseVersion, string dataSource)
        {
            Errors.Clear();
            try
            {
                return new Lanlavik.Data.SqlClient.SqlHelper(dataSource).CheckAttachmentResultForVersion(baseVersion);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }

            return null;
        }

        public static int GetDatabaseFileSqlVersion(string mdfFile, string dataSource)
        {
            Errors.Clear();

            int sqlVersion = -1;
            try
            {
                var result = new Lanlavik.Data.SqlClient.SqlHelper(dataSource).GetDatabaseFileSqlVersion(mdfFile);
                // -1 means the version could not be read, either from violations or from an
                // exception.
                if (result.IsSuccess == true)
                {
                    sqlVersion = result.Value;
                }
                else
                {
                    Errors.Add(result.GetAllViolationMessages());
                    Errors.Add("-----");
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }

            return sqlVersion;
        }

        /// <summary>
        /// Retourne la liste des noms de base de données de la base de données maître présente sur le serveur indiqué.
        /// </summary>
        /// <returns>Objet List of string contenant la liste des noms de base de données du serveur spécifié.</returns>
        public static List<string> GetBases(string dataSource)
        {
            Errors.Clear();

            // On failure an empty list is returned, and only Errors tells it apart from a server
            // with no databases.
            var bases = new List<string>();
            try
            {
                var bd = new Lanlavik.Data.SqlClient.SqlHelper(dataSource).GetBases();

                foreach (var basePath in bd)
                {
                    bases.Add(basePath.Key);
                }
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
            }
            return bases;
        }

        /// <summary>
        /// Test connection DataBase with SA login id.
        /// </summary>
        /// <param name="hostName">Host Name of SQL Server.</param>
        /// <param name="instanceName">InstanceName of SQL Server.</param>
        /// <param name="connectionString">connectionString with user: [sa] and a timeout: [15].</param>
        public static Lanlavik.Data.SqlClient.ConnexionSqlServerTestResult TestSqlServerSALogin(string hostName, string instanceName, ref string connectionString)
        {
            Errors.Clear();

            string exceptionMessage = string.Empty;
            // No try/catch here: failures come back through exceptionMessage, and anything the
            // helper throws reaches the caller.
            var result = new Lanlavik.Data.SqlClient.SqlHelper(hostName, instanceName).TestSqlServerSALogin(ref connectionString, out exceptionMessage);
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                Errors.Add(exceptionMessage);
                Errors.Add("-----");
            }

            return result;
        }

        /// <summary>
        /// Test connection DataBase with Admin login id.
        /// </summary>
        /// <param name="hostName">Host Name of SQL Server.</param>
        /// <param name="instanceName">InstanceName of SQL Server.</param>
        /// <param name="connectionString">connectionString with user: [Admin] and a timeout: [15].</param>
        public static Lanlavik.Data.SqlClient.ConnexionSqlServerTestResult TestSqlServerAdminLogin(string hostName, string instanceName, ref string connectionString)
        {
            Errors.Clear();

            string exceptionMessage = string.Empty;
            var result = new Lanlavik.Data.SqlClient.SqlHelper(hostName, instanceName).TestSqlServerAdminLogin(ref connectionString, out exceptionMessage);
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                Errors.Add(exceptionMessage);
                Errors.Add("-----");
            }

            return result;
        }

        /// <summary>
        /// Test connection DataBase with integrated security.
        /// </summary>
        /// <param name="hostName">Host Name of SQL Server.</param>
        /// <param name="instanceName">InstanceName of SQL Server.</param>
        /// <param name="connectionString">connectionString with For NT user.</param>
        public static Lanlavik.Data.SqlClient.ConnexionSqlServerTestResult TestSqlServerIntegratedSecurityLogin(string hostName, string instanceName, ref string connectionString)
        {
            Errors.Clear();

            string exceptionMessage = string.Empty;
            var result = new Lanlavik.Data.SqlClient.SqlHelper(hostName, instanceName).TestSqlServerIntegratedSecurityLogin(ref connectionString, out exceptionMessage);
            if (!string.IsNullOrEmpty(exceptionMessage))
            {
                Errors.Add(exceptionMessage);
                Errors.Add("-----");
            }

            return result;
        }

        /// <summary>
        /// Reset SqlServer Admin Login id.
        /// </summary>
        /// <param name="hostName">Host Name of SQL Server.</param>
        /// <param name="instanceName">InstanceName of SQL Server.</param>
        /// <returns>Return new connection string</returns>
        public static string ResetSqlServerAdminPassword(string hostName, string instanceName)
        {
            Errors.Clear();
            try
            {
                return new Lanlavik.Data.SqlClient.SqlHelper(hostName, instanceName).ResetSqlServerAdminPassword();
            }
            catch (SqlHelperException ex)
            {
                // Assumes a SqlHelperException always has an inner exception; without one this
                // line throws NullReferenceException. On failure the error message is returned in
                // place of a connection string.
                Errors.Add(ex.InnerException.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
                return ex.Message;
            }
        }

        /// <summary>
        /// Reset SqlServer SA Login id.
        /// </summary>
        /// <param name="hostName">Host Name of SQL Server.</param>
        /// <param name="instanceName">InstanceName of SQL Server.</param>
        /// <returns>Return new connection string</returns>
        public static string ResetSqlServerSAPassword(string hostName, string instanceName)
        {
            Errors.Clear();
            try
            {
                return new Lanlavik.Data.SqlClient.SqlHelper(hostName, instanceName).ResetSqlServerSAPassword();
            }
            catch (SqlHelperException ex)
            {
                Errors.Add(ex.InnerException.Source);
                Errors.Add(ex.Message);
                Errors.Add("-----");
                return ex.Message;
            }
        }

        /// <summary>
        /// Create dummy transactions to be able to shrink the database log if necessary.
        /// each user begin & close a transaction.
        /// </summary>
        /// <param name="dataSource">Source name to check on.</param>
        /// <param name="baseName">Database name to check on.</param>
        /// <returns>The result of the operation.</returns>
        public static bool RepairDataBase(string dataSource, string baseName)
        {
            Errors.Clear();
            try
            {
                // Any exception gives false; only its message is kept, with a six-dash separator.
                return new Lanlavik.Data.SqlClient.SqlHelper(dataSource).RepairDatabase(baseName);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Message);
                Errors.Add("------");
            }

            return false;
        }

        /// <summary>
        /// Gets the database version for the selected Radical Application.
        /// </summary>
        /// <param name="radicalApp">The radical application.</param>
        /// <returns>The version of the database. Null if not found.</returns>
        public static Version GetVersionOfDataBaseMultiApp(RadicalApplication radicalApp)
        {
            Version foundVersion = null;
            using (ConnectBase connectBase = ConnectBase.Create())
            {
                BaseExtendedProperties properties = null;
                IEnumerable<BaseExtendedProperties> databases =
                    new Lanlavik.Data.SqlClient.SqlHelper(connectBase.CurrentConnection.DataSource).SelectDataBasesFromExPropKeyValuesProcSto(null, 0).Select(element => element);

                foreach (var database in databases)
                {
                    // Only the current database
                    if ((database != null) && database.DataBaseName.Equals(connectBase.CurrentDatabase, StringComparison.InvariantCultureIgnoreCase) &&
                        database.ExtendedProperties.ContainsKey("ApplicationName"))
                    {
                        var appRadical = database.ExtendedProperties["ApplicationName"];
                        // Matches when the last two characters of ApplicationName equal the first
                        // two of the enum name, ignoring case. For example, "XXAB" matches a
                        // member named "ABcd".
                        if (!String.IsNullOrEmpty(appRadical) && (appRadical.Length >= 2) && // Is the string of length >= 2
                            (radicalApp.ToString().Length >= 2) &&
                            appRadical.Substring((appRadical.Length - 2)).Equals(radicalApp.ToString().Substring(0, 2), StringComparison.InvariantCultureIgnoreCase))
                        {
                            properties = database;
                            break;
                        }
                    }
                }

                if ((properties != null) && properties.ExtendedProperties.ContainsKey("VersionBase"))
                {
                    var strValue = properties.ExtendedProperties["VersionBase"];
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        // new Version throws on text such as "1" or "abc"; this method has no
                        // catch, so the exception reaches the caller.
                        foundVersion = new Version(strValue);
                    }
                }
            }
            return foundVersion;
        }

        /// <summary>
        /// Gets the database version for the selected Application Name.
        /// </summary>
        /// <param name="applicationName">The application Name.</param>
        /// <returns>The version of the database. Null if not found.</returns>
        public static Version GetVersionOfDataBaseMultiApp(string applicationName)
        {
            Version foundVersion = null;
            using (ConnectBase connectBase = ConnectBase.Create())
            {
                BaseExtendedProperties properties = null;
                IEnumerable<BaseExtendedProperties> databases =
                    new Lanlavik.Data.SqlClient.SqlHelper(connectBase.CurrentConnection.DataSource).SelectDataBasesFromExPropKeyValuesProcSto(null, 0).Select(element => element);

                foreach (var database in databases)
                {
                    // Only the current database
                    if ((database != null) && database.DataBaseName.Equals(connectBase.CurrentDatabase, StringComparison.InvariantCultureIgnoreCase) &&
                        database.ExtendedProperties.ContainsKey("ApplicationName"))
                    {
                        var appNames = database.ExtendedProperties["ApplicationName"];
                        // Needs the whole ApplicationName to match, ignoring case, unlike the
                        // two-character suffix match of the RadicalApplication overload.
                        if (!String.IsNullOrEmpty(appNames) && appNames.Equals(applicationName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            properties = database;
                            break;
                        }
                    }
                }

                if ((properties != null) && properties.ExtendedProperties.ContainsKey("VersionBase"))
                {
                    var strValue = properties.ExtendedProperties["VersionBase"];
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        foundVersion = new Version(strValue);
                    }
                }
            }
            return foundVersion;
        }

        /// <summary>
        /// Returns true when any connection is open. Exceptions are not caught and Errors is left
        /// alone.
        /// </summary>
        public static bool CheckActiveConnections(string baseName, string datasource)
        {
            var sql = new Lanlavik.Data.SqlClient.SqlHelper(datasource);
            var nbrConnections = sql.GetNumberOfConnections(baseName);

            return nbrConnections != 0;
        }

        /// <summary>
        /// Gets the exceptions list.
        /// </summary>
        public static List<string> Errors = new List<string>();
        #endregion
    }
}
