using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

using Lanlavik.Data;
using Lanlavik.Data.Internal;
using Lanlavik.Diagnostics;
using Lanlavik.IO;

namespace Lanlavik.Data.SqlClient
{
	public partial class SqlHelper : ISqlHelperCheckDataBaseSize,
		ISqlServerVersionProvider
	{
        #region Méthodes publiques

        /// <summary>
        /// Restaure une base de données depuis un fichier de sauvegarde (.bak).
        /// </summary>
        /// <param name="backupFile">Fichier de sauvegarde contenant les données de la base.</param>
        /// <param name="logicalBaseName">Nom logique de la base.</param>
        /// <param name="physicalBaseName">Nom physique de la base.</param>
        /// <param name="pathBase">Chemin d'accès pour la restauration de la base.</param>
        /// <param name="pathLogBase">Chemin d'accès pour la restauration du fichier de log.</param>
        /// <param name="commandTimeout">Définit le temps avant que la commande ne s'arrête.</param>
        /// <param name="monitor">Moniteur de suivi de l'exécution de la restauration.</param>
        /// <remarks>La restauration de la base de données se comporte comme suit pour les chemins d'accès des bases de données :<list type="bullet">
        /// <item><description>Si les valeurs de pathBase et pathLogBase sont des chemins valides,
        /// les fichiers seront placés dans les chemins d'accès déclarés avec les noms de fichiers suivant le contenu
        /// des valeurs de logicalBaseName et physicalBaseName.</description></item>
        /// <item><description>Si la valeur de physicalBaseName est <c>null</c>, <c>pathBase</c> et <c>pathLogBase</c> sont des chemins valides,
        /// les fichiers seront placés dans les chemins d'accès déclarés avec les noms de fichiers suivant le contenu
        /// de la valeur logicalBaseName.</description></item>
        /// <item><description>Si la valeur de pathLogBase est <c>null</c>, pathBase est un chemin valide,
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// des valeurs de logicalBaseName et physicalBaseName.</description></item>
        /// <item><description>Si la valeur de physicalBaseName est <c>null</c>, pathBase est un chemin valide et pathLogBase est <c>null</c>,
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// de la valeur logicalBaseName.</description></item>
        /// <item><description>Si <c>pathBase</c> et <c>pathLogBase</c> sont <c>null</c> et <c>LogicalBaseName</c> et <c>PhysicalBaseName</c> contiennent un chemin valide,
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// des valeurs de <c>logicalBaseName</c> et <c>physicalBaseName</c>.</description></item>
        /// </list>
        /// Si la condition de la règle précédente devait être vraie mais <c>PhysicalBaseName</c> est <c>null</c> alors
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// de la valeur de <c>LogicalBaseName</c> et le chemin d'accès est alors choisi par défaut sur le serveur.</remarks>
        public void RestoreBase(string backupFile, string logicalBaseName, string physicalBaseName,
            string pathBase, string pathLogBase, int commandTimeout, ExecutionMonitor monitor)
        {
            RestoreBase(backupFile, logicalBaseName, physicalBaseName, pathBase, pathLogBase, null, commandTimeout, monitor);
        }

        /// <summary>
        /// Restaure une base de données depuis un fichier de sauvegarde (.bak).
        /// </summary>
        /// <param name="backupFile">Fichier de sauvegarde contenant les données de la base.</param>
        /// <param name="logicalBaseName">Nom logique de la base.</param>
        /// <param name="physicalBaseName">Nom physique de la base.</param>
        /// <param name="pathBase">Chemin d'accès pour la restauration de la base.</param>
        /// <param name="pathLogBase">Chemin d'accès pour la restauration du fichier de log.</param>
        /// <param name="ndfFiles">Collection de fichiers NDF (ou autres fichiers secondaires) où la première valeur représente son nom logique et la deuxième son chemin physique.</param>
        /// <param name="commandTimeout">Définit le temps avant que la commande ne s'arrête.</param>
        /// <param name="monitor">Moniteur de suivi de l'exécution de la restauration.</param>
        /// <remarks>La restauration de la base de données se comporte comme suit pour les chemins d'accès des bases de données :<list type="bullet">
        /// <item><description>Si les valeurs de pathBase et pathLogBase sont des chemins valides,
        /// les fichiers seront placés dans les chemins d'accès déclarés avec les noms de fichiers suivant le contenu
        /// des valeurs de logicalBaseName et physicalBaseName.</description></item>
        /// <item><description>Si la valeur de physicalBaseName est <c>null</c>, <c>pathBase</c> et <c>pathLogBase</c> sont des chemins valides,
        /// les fichiers seront placés dans les chemins d'accès déclarés avec les noms de fichiers suivant le contenu
        /// de la valeur logicalBaseName.</description></item>
        /// <item><description>Si la valeur de pathLogBase est <c>null</c>, pathBase est un chemin valide,
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// des valeurs de logicalBaseName et physicalBaseName.</description></item>
        /// <item><description>Si la valeur de physicalBaseName est <c>null</c>, pathBase est un chemin valide et pathLogBase est <c>null</c>,
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// de la valeur logicalBaseName.</description></item>
        /// <item><description>Si <c>pathBase</c> et <c>pathLogBase</c> sont <c>null</c> et <c>LogicalBaseName</c> et <c>PhysicalBaseName</c> contiennent un chemin valide,
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// des valeurs de <c>logicalBaseName</c> et <c>physicalBaseName</c>.</description></item>
        /// </list>
        /// Si la condition de la règle précédente devait être vraie mais <c>PhysicalBaseName</c> est <c>null</c> alors
        /// les fichiers seront placés dans le chemin d'accès déclaré avec les noms de fichiers suivant le contenu
        /// de la valeur de <c>LogicalBaseName</c> et le chemin d'accès est alors choisi par défaut sur le serveur.</remarks>
        // On prend en compte les noms logiques des fichiers, ainsi que la description des Filegroup incrémentée des fichiers NDF
        public void RestoreBase(string backupFile, string logicalBaseName,
            string physicalBaseName, string pathBase, string pathLogBase, IDictionary<string, string> ndfFiles,
            int commandTimeout, ExecutionMonitor monitor)
        {
            // on s'assure que la base que l'on va restaurer n'est pas utilisée.
            ClearConnectionPools(logicalBaseName);
            
            // These two prefixes get ".MDF" and "_Log.LDF" appended when the RESTORE parameters
            // are built. They are chosen from physicalBaseName first, then from a logicalBaseName
            // that holds a backslash, and otherwise from logicalBaseName in pathBase.
            string pathBaseWithoutExtension = string.Empty;
            string pathLogBaseWithoutExtension = string.Empty;
            // A physical name takes priority. Both files are then named after it, in pathBase, or
            // in pathLogBase for the log when that is given.
            if (!string.IsNullOrEmpty(physicalBaseName))
            {
                pathBaseWithoutExtension = Path.Combine(Path.GetFullPath(pathBase) ?? string.Empty,
                    physicalBaseName);
                // With no log folder, the log shares the data prefix. For example, "D:\Data\Sales"
                // gives "D:\Data\Sales.MDF" and "D:\Data\Sales_Log.LDF".
                if (!string.IsNullOrEmpty(pathLogBase))
                {
                    pathLogBaseWithoutExtension =
                        Path.Combine(Path.GetFullPath(pathLogBase) ?? string.Empty,
                            physicalBaseName);
                }
                else
                {
                    // This is the same prefix as the data file, so only the suffix keeps the two
                    // files apart.
                    pathLogBaseWithoutExtension = pathBaseWithoutExtension;
                }
            }
            else if (logicalBaseName.Contains("\\"))
            {
                // Here logicalBaseName carries a path, so the data location comes from it and
                // pathBase is not used.
                pathBaseWithoutExtension = GetPhysicalDatabasePathWithoutExtension(logicalBaseName);
                if (!string.IsNullOrEmpty(pathLogBase))
                {
                    // The log keeps the file part of that prefix but moves to pathLogBase.
                    pathLogBaseWithoutExtension =
                        Path.Combine(Path.GetFullPath(pathLogBase) ?? string.Empty,
                            Path.GetFileName(pathBaseWithoutExtension));
                }
                else
                {
                    pathLogBaseWithoutExtension = pathBaseWithoutExtension;
                }
            }
            else
            {
                // This is the default case. The file names follow the logical base name, placed in
                // pathBase.
                pathBaseWithoutExtension = Path.Combine(Path.GetFullPath(pathBase) ?? string.Empty,
                    logicalBaseName);
                if (!string.IsNullOrEmpty(pathLogBase))
                {
                    pathLogBaseWithoutExtension =
                        Path.Combine(Path.GetFullPath(pathLogBase) ?? string.Empty,
                            logicalBaseName);
                }
                else
                {
                    pathLogBaseWithoutExtension = pathBaseWithoutExtension;
                }
            }

            // On récupère le path physique (c'est toujours un UNC)
            backupFile = PathUtils.GetPhysicalPath(backupFile);

            // This check comes after the UNC conversion, because the conversion itself can return
            // an empty path.
            if (string.IsNullOrEmpty(backupFile))
                throw new ArgumentException("Le chemin vers le fichier à restaurer doit exister !", "backupFile");

            // vérifie si la base existe ou non.
            bool baseExiste = ExistBase(logicalBaseName);
            string dataLogicalFileName = null;
            string logLogicalFileName = null;
            string headerDatabaseName = null;
            IEnumerable<BackupFileEntity> ndfFileList = null;

            using (ConnectBase connBase = new ConnectBase(DataSource, MasterBaseName,
                string.Empty, string.Empty,	ConnectionType.AdminIP))
            {
                connBase.Open();
                try
                {
                    // An existing base is taken offline first, so open sessions cannot block the
                    // REPLACE restore. The finally block puts it back to multi-user.
                    if (baseExiste)
                        SetOfflineDatabase(logicalBaseName, true);

                    // Reads file list from Backup File
                    BackupHeaderEntity header = GetFilesFromBackupFile(connBase, backupFile, commandTimeout);
                    BackupFileEntity file = null;
                    // Position 1 is the first backup set in the file. It is used when no header
                    // could be read.
                    short headerPosition = 1;
                    if (header != null)
                    {
                        headerPosition = header.Position;
                        headerDatabaseName = header.DatabaseName;
                        // The primary data file is the one with type "D" in the "PRIMARY"
                        // filegroup. Its logical name is the target of the first MOVE and of the
                        // later rename.
                        file = header.Files.FirstOrDefault(f => string.Equals(f.FileType, "D", StringComparison.Ordinal) &&
                        string.Equals(f.FileGroupName, "PRIMARY", StringComparison.Ordinal));
                        if (file != null)
                        {
                            dataLogicalFileName = file.LogicalName;
                        }
                        // Only the first log file ("L") is moved and renamed. Any other log files
                        // keep the locations stored in the backup.
                        file = header.Files.FirstOrDefault(f => string.Equals(f.FileType, "L", StringComparison.Ordinal));
                        if (file != null)
                        {
                            logLogicalFileName = file.LogicalName;
                        }
                        // Secondary data files are every "D" file outside PRIMARY. This query is
                        // deferred and is enumerated again for the MOVE clauses, the renames and
                        // the filegroups.
                        ndfFileList =
                            header.Files.Cast<BackupFileEntity>().Where(fileList => string.Equals(fileList.FileType, "D", StringComparison.Ordinal)
                                && !string.Equals(fileList.FileGroupName, "PRIMARY", StringComparison.Ordinal));
                    }

                    StringBuilder queryBuilder = new StringBuilder();
                    // The whole statement is parameterised, including the database name and the
                    // MOVE targets. Clauses for secondary files are appended below with numbered
                    // parameter names.
                    queryBuilder.Append("RESTORE DATABASE @logicalBaseName FROM DISK = @backupFile WITH FILE=@headerPosition, REPLACE, MOVE @dataLogicalFileName TO @realDatabasePathWithoutExtension, MOVE @logLogicalFileName TO @realLogbasePathWithoutExtension");
                    List<SqlParameter> parameters = new List<SqlParameter>
                    {
                        SqlParameterHelper.GetParameter("@logicalBaseName", logicalBaseName),
                        SqlParameterHelper.GetParameter("@backupFile", backupFile.Replace("'", "''")),
                        SqlParameterHelper.GetParameter("@headerPosition", headerPosition),
                        SqlParameterHelper.GetParameter("@dataLogicalFileName", dataLogicalFileName),
                        SqlParameterHelper.GetParameter("@realDatabasePathWithoutExtension", string.Format(
                            CultureInfo.InvariantCulture, "{0}.MDF",
                            string.IsNullOrEmpty(pathBaseWithoutExtension) ? string.Empty : pathBaseWithoutExtension.Replace("'", "''"))),
                        SqlParameterHelper.GetParameter("@logLogicalFileName", logLogicalFileName),
                        SqlParameterHelper.GetParameter("@realLogbasePathWithoutExtension", string.Format(
                            CultureInfo.InvariantCulture, "{0}_Log.LDF",
                            string.IsNullOrEmpty(pathLogBaseWithoutExtension) ? string.Empty : pathLogBaseWithoutExtension.Replace("'", "''")))
                    };

                    if (ndfFileList != null)
                    {
                        // By default, secondary files go to the full path of pathBase, or to the
                        // folder of the data file when pathBase is not given.
                        string pathBaseNdf = string.IsNullOrEmpty(pathBase)
                            ? Path.GetDirectoryName(pathBaseWithoutExtension)
                            : Path.GetFullPath(pathBase);
                        int ndfCount = 0;
                        foreach (BackupFileEntity ndfFile in ndfFileList)
                        {
                            ndfCount++;

                            // When a map is given, each secondary file's folder is looked up by
                            // its logical name in the backup. The indexer throws if a file is
                            // missing from a non-empty map.
                            if (ndfFiles != null && ndfFiles.Count > 0)
                                pathBaseNdf = ndfFiles[ndfFile.LogicalName];


                            string ndfLogicalName = ndfFile.LogicalName;

                            // A name that starts with the source database name has that part
                            // replaced. For example, with source "Prod" and target "Test",
                            // "Prod_Idx" becomes "Test_Idx" and "Extra" becomes "Test_Extra". This
                            // new name is used only for the physical file.
                            if (ndfLogicalName.StartsWith(headerDatabaseName, StringComparison.OrdinalIgnoreCase))
                            {
                                if (!string.Equals(headerDatabaseName, logicalBaseName))
                                    ndfLogicalName = ndfLogicalName.Replace(headerDatabaseName, logicalBaseName);
                            }
                            else
                            {
                                ndfLogicalName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", logicalBaseName, ndfLogicalName);
                            }

                            // Single quotes are doubled here as well, in the same way as the other
                            // paths.
                            string pathNdfWithoutExtension = string.IsNullOrEmpty(pathBaseNdf) ? string.Empty : pathBaseNdf.Replace("'", "''");


                            // Doubled backslashes are collapsed so the backup path can be compared
                            // with the target path.
                            string currentPhysicalPath = ndfFile.PhysicalName?.Replace("\\\\", "\\");


                            // The target is the folder plus the adjusted logical name plus ".NDF",
                            // for example "D:\Data\Test_Idx.NDF".
                            string physicalPath = string.Format(CultureInfo.InvariantCulture, "{0}.NDF", Path.Combine(pathNdfWithoutExtension, ndfLogicalName));
                            // When the stored path has no doubled backslashes, the first test is
                            // already true, so a MOVE is added for that file.
                            if (string.Equals(currentPhysicalPath, ndfFile.PhysicalName, StringComparison.OrdinalIgnoreCase)
                                || !string.Equals(currentPhysicalPath, physicalPath, StringComparison.OrdinalIgnoreCase))
                            {
                                // The counter keeps the parameter names unique for each file:
                                // "_1", "_2", and so on. It also counts files that get no MOVE.
                                queryBuilder.Append(", MOVE @dataFileItemLogicalName_");
                                queryBuilder.Append(ndfCount);
                                queryBuilder.Append(" TO @sDataFilesFullPathDataFileName_");
                                queryBuilder.Append(ndfCount);

                                // The MOVE refers to the logical name found in the backup, because
                                // the logical renames happen only after the restore.
                                parameters.Add(SqlParameterHelper.GetParameter("@dataFileItemLogicalName_" + ndfCount.ToString(CultureInfo.InvariantCulture), ndfFile.LogicalName));
                                parameters.Add(SqlParameterHelper.GetParameter("@sDataFilesFullPathDataFileName_" + ndfCount.ToString(CultureInfo.InvariantCulture), physicalPath));
                            }
                        }
                    }

                    // STATS = 10 makes the server send a progress message every 10 percent, which
                    // the monitor can report.
                    if (monitor != null)
                        queryBuilder.Append(",  STATS = 10");

                    using (SqlCommand command = connBase.CreateSqlCommand(queryBuilder.ToString()))
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                        // The timeout is taken from GetCommandTimeout rather than used raw, for
                        // the restore and for every statement after it.
                        command.CommandTimeout = GetCommandTimeout(connBase, commandTimeout);
                        if (monitor == null)
                        {
                            command.ExecuteScalar();
                        }
                        else
                        {
                            try
                            {
                                monitor.ExecuteScalar(command);
                            }
                            catch (ExecutionMonitorException exception)
                            {
                                // Monitor failures are rewrapped so that callers only need to
                                // catch SqlHelperException.
                                throw new SqlHelperException(exception.Message, exception);
                            }
                        }
                    }
                    // attend que la base soit de nouveau en ligne avant de poursuivre.
                    WaitForDataBaseOnLine(logicalBaseName);

                    // mettre à jour les noms logiques des fichiers data et log
                    if (!string.IsNullOrEmpty(dataLogicalFileName) && !string.IsNullOrEmpty(logLogicalFileName))
                    {
                        // Logical names are renamed only when both the data and the log names were
                        // found in the backup.
                        string statement = string.Empty;
                        // The primary data file takes the base name. The rename is skipped when it
                        // already matches, ignoring case.
                        if (!dataLogicalFileName.Equals(logicalBaseName, StringComparison.OrdinalIgnoreCase))
                        {
                            // MODIFY FILE does not accept variables, so the statement is built
                            // with QUOTENAME and run through sp_executesql.
                            statement = @"
DECLARE @SQLString nvarchar(500);
DECLARE @ParmDefinition nvarchar(500);
SET @SQLString =
    N'ALTER DATABASE ' + QUOTENAME(@dbname) + N' MODIFY FILE (NAME = ' + QUOTENAME(@dataLogicalFileName, '''') + N', NEWNAME = ' + QUOTENAME(@logicalBaseName, '''') + N')'
SET @ParmDefinition = N'@dataLogicalFileName nvarchar(MAX), @logicalBaseName nvarchar(MAX)'
EXECUTE sp_executesql @SQLString, @ParmDefinition, @dataLogicalFileName = @dataLogicalFileName, @logicalBaseName = @logicalBaseName
";
                            SqlParameter[] sqlParameters = {
                                SqlParameterHelper.GetParameter("@dbname", logicalBaseName),
                                SqlParameterHelper.GetParameter("@logicalBaseName", logicalBaseName),
                                SqlParameterHelper.GetParameter("@dataLogicalFileName", dataLogicalFileName)
                            };

                            using (SqlCommand command = connBase.CreateSqlCommand(statement))
                            {
                                command.Parameters.AddRange(sqlParameters);
                                command.CommandTimeout = GetCommandTimeout(connBase, commandTimeout);
                                command.ExecuteScalar();
                            }
                        }

                        // The log file's logical name is set to "<base>_Log", in the same way as
                        // its physical suffix.
                        if (!logLogicalFileName.Equals(logicalBaseName + "_Log", StringComparison.OrdinalIgnoreCase))
                        {
                            statement = @"
DECLARE @SQLString nvarchar(500);
DECLARE @ParmDefinition nvarchar(500);
SET @SQLString =
    N'ALTER DATABASE ' + QUOTENAME(@dbname) + N' MODIFY FILE (NAME = ' + QUOTENAME(@logLogicalFileName, '''') + N', NEWNAME = ' + QUOTENAME(@logicalBaseName + N'_Log', '''') + N')'
SET @ParmDefinition = N'@logLogicalFileName nvarchar(MAX), @logicalBaseName nvarchar(MAX)'
EXECUTE sp_executesql @SQLString, @ParmDefinition, @logLogicalFileName = @logLogicalFileName, @logicalBaseName = @logicalBaseName
";
                            SqlParameter[] sqlParameters = {
                                SqlParameterHelper.GetParameter("@dbname", logicalBaseName),
                                SqlParameterHelper.GetParameter("@logicalBaseName", logicalBaseName),
                                SqlParameterHelper.GetParameter("@logLogicalFileName", logLogicalFileName)
                            };

                            using (SqlCommand command = connBase.CreateSqlCommand(statement))
                            {
                                command.Parameters.AddRange(sqlParameters);
                                command.CommandTimeout = GetCommandTimeout(connBase, commandTimeout);
                                command.ExecuteScalar();
                            }
                        }

                        // mettre à jour les noms logiques des fichiers ndf
                        if (ndfFileList != null && !string.Equals(headerDatabaseName, logicalBaseName))
                        {
                            foreach (BackupFileEntity file1 in ndfFileList)
                            {
                                // Only names that begin with the source name are renamed. Others
                                // keep their logical name even though their physical file got a
                                // prefix.
                                if (file1.LogicalName.StartsWith(headerDatabaseName, StringComparison.OrdinalIgnoreCase))
                                {
                                    statement = @"
DECLARE @SQLString nvarchar(500);
DECLARE @ParmDefinition nvarchar(500);
SET @SQLString =
    N'ALTER DATABASE ' + QUOTENAME(@dbname) + N' MODIFY FILE (NAME = ' + QUOTENAME(@dataFileItemLogicalName, '''') + N', NEWNAME = ' + QUOTENAME(@newDataFileItemLogicalName, '''') + N')'
SET @ParmDefinition = N'@dataFileItemLogicalName nvarchar(MAX), @newDataFileItemLogicalName nvarchar(MAX)'
EXECUTE sp_executesql @SQLString, @ParmDefinition, @dataFileItemLogicalName = @dataFileItemLogicalName, @newDataFileItemLogicalName = @newDataFileItemLogicalName
";
                                    SqlParameter[] sqlParameters = {
                                        SqlParameterHelper.GetParameter("@dbname", logicalBaseName),
                                        SqlParameterHelper.GetParameter("@dataFileItemLogicalName", file1.LogicalName),
                                        SqlParameterHelper.GetParameter("@newDataFileItemLogicalName", file1.LogicalName.Replace(headerDatabaseName, logicalBaseName))
                                    };

                                    using (SqlCommand command = connBase.CreateSqlCommand(statement))
                                    {
                                        command.Parameters.AddRange(sqlParameters);
                                        command.CommandTimeout = GetCommandTimeout(connBase, commandTimeout);
                                        command.ExecuteNonQuery();
                                    }
                                }
                            }

                            // Several secondary files can share a filegroup, so each group is
                            // renamed only once.
                            IEnumerable<string> uniqueFileGroup =
                                ndfFileList.Cast<BackupFileEntity>().Select(fileList => fileList.FileGroupName).Distinct();
                            foreach (string fileGroupName in uniqueFileGroup)
                            {
                                if (fileGroupName.StartsWith(headerDatabaseName, StringComparison.OrdinalIgnoreCase))
                                {
                                    statement = @"
DECLARE @SQLString nvarchar(500);
DECLARE @ParmDefinition nvarchar(500);
SET @SQLString =
    N'ALTER DATABASE ' + QUOTENAME(@dbname) + N' MODIFY FILEGROUP ' + QUOTENAME(@fileGroupName) + N' NAME = ' + QUOTENAME(@newFileGroupName) + ''
SET @ParmDefinition = N'@fileGroupName nvarchar(MAX), @newFileGroupName nvarchar(MAX)'
EXECUTE sp_executesql @SQLString, @ParmDefinition, @fileGroupName = @fileGroupName, @newFileGroupName = @newFileGroupName
";
                                    SqlParameter[] sqlParameters = {
                                        SqlParameterHelper.GetParameter("@dbname", logicalBaseName),
                                        SqlParameterHelper.GetParameter("@fileGroupName", fileGroupName),
                                        SqlParameterHelper.GetParameter("@newFileGroupName", fileGroupName.Replace(headerDatabaseName, logicalBaseName))
                                    };

                                    using (SqlCommand command = connBase.CreateSqlCommand(statement))
                                    {
                                        command.Parameters.AddRange(sqlParameters);
                                        command.CommandTimeout = GetCommandTimeout(connBase, commandTimeout);
                                        command.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                    }

                    // The script reads the base name from this parameter map.
                    var controlDatabaseParameters = new Dictionary<string, string>();
                    controlDatabaseParameters.Add(_paramNameBaseName, logicalBaseName);

                    //Script permettant d'associé l'utilisateur et la base au login
                    var assembly = Assembly.GetExecutingAssembly();
                    // This embedded script relinks the database users to server logins after the
                    // restore.
                    using (StreamReader streamReader = new StreamReader(assembly.GetManifestResourceStream(_resAlterUserWithLoginCommands)))
                    {
                        connBase.ExecuteScriptStream(streamReader, controlDatabaseParameters);
                    }

					try
					{
						// Service Broker is handled for the restored base. Error 913 is reported
						// with a dedicated message, and other SQL errors pass through.
						ServiceBrokerCommand(connBase, logicalBaseName, "RESTORE");
					}
					catch (SqlException exception)
					{
						if (exception.Number == 913)
						{
							throw new SqlHelperException(FrameworkResources.Instance.GetString("Errors.RestoreServiceBrokerNeededError"));
						}
						else
						{
							throw;
						}
					}

				}
                catch (SqlHelperException exception)
                {
                    // Errors are traced and rethrown unchanged. Other exception types pass through
                    // without tracing.
                    Trace.Write(exception);
                    throw;
                }
                catch (SqlException exception)
                {
                    Trace.Write(exception);
                    throw;
                }
                finally
                {
                    // Multi-user access is restored only when the base existed before and still
                    // exists, so a failed first restore is left alone.
                    if (baseExiste && ExistBase(logicalBaseName))
                        SetMultiUserDataBase(connBase, logicalBaseName);
                }
            }
        }

        /// <summary>
        /// Réparation d'une base de données corrompue.
        /// </summary>
        /// <param name="databaseName">Nom de la base à réparer.</param>
        /// <returns><c>true</c> si la base a été réparée avec succès, <c>false</c> dans les autres cas.</returns>
        public bool RepairDatabase(string databaseName)
        {
			// This runs the repair procedure from the common base, not from the damaged one.
			using (var conn = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
			{
				conn.Open();
				// ligne de commande pour corriger la base suspecte
				using (SqlCommand command = conn.CreateStoredProcCommand("IW.BdDCorrupt"))
				{
					SqlParameter param = new SqlParameter();
					param.ParameterName = "eDataBaseName";
					param.SqlDbType = SqlDbType.NVarChar;
					// 128 characters matches the length of an NVARCHAR sysname.
					param.Size = 128;
					param.Value = databaseName;

					command.Parameters.Add(param);
					try
					{
						// Any SQL error becomes false. Other exceptions still propagate.
						command.ExecuteNonQuery();
						return true;
					}
					catch (SqlException)
					{
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Réparation d'une base de données corrompue.
		/// </summary>
		/// <param name="databaseName">Nom de la base à réparer.</param>
		/// <param name="sqlErrorMessage">Message d'erreur sql associé.</param>
		/// <returns><c>true</c> si la base a été réparée avec succès, <c>false</c> dans les autres cas.</returns>
		internal bool SetEmergencyState(string databaseName, out string sqlErrorMessage)
		{
			//Contrôler si la base est en état suspect
			if ((StateDataBase)CheckBaseState(databaseName) == StateDataBase.Suspect)
			{
				// EMERGENCY is forced only on a base already in Suspect state. Any other state
				// returns false with an explanatory message.
				using (var conn = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
				{
					conn.Open();
					// ligne de commande pour forcer la mise de la base à l'état EMERGENCY
					using (SqlCommand command = conn.CreateSqlCommand(string.Format(CultureInfo.CurrentCulture, "Alter DataBase [{0}] set emergency", databaseName?.Replace("]", "]]"))))
					{
						try
						{
							command.ExecuteNonQuery();
							sqlErrorMessage = string.Empty;
							return true;
						}
						catch (SqlException exception)
						{
							sqlErrorMessage = exception.Message;
							return false;
						}
					}
				}
			}
			else
			{
				sqlErrorMessage = @"La base n'est pas en état suspect.";
				return false;
			}
		}

		/// <summary>
		/// Obtient la liste des fichiers à partir d'un fichier de sauvegarde (.bak).
		/// </summary>
		/// <param name="connection">Connection à utiliser (si cette valeur est nulle la connection sera créée automatiquement).</param>
		/// <param name="backupFilePath">Fichier de sauvegarde à partir duquel on veut la liste des fichiers inclus.</param>
		/// <param name="commandTimeout">commandTimeout à utiliser.</param>
		internal BackupHeaderEntity GetFilesFromBackupFile(ConnectBase connection, string backupFilePath, int commandTimeout = 60)
        {
            // A connection supplied by the caller is used as is and never disposed. One created
            // here is closed in finally.
            ConnectBase conn = connection;
            List<BackupFileEntity> fileList = new List<BackupFileEntity>();
            // Backup Header object to return
            BackupHeaderEntity header = null;
            // An empty path returns null without touching the server.
            if (string.IsNullOrEmpty(backupFilePath))
            {
                return header;
            }
            if (conn == null)
            {
                conn = new ConnectBase(this.DataSource, MasterBaseName, string.Empty, string.Empty,
                    ConnectionType.AdminIP);
                conn.Open();
            }
            try
            {
                // Quotes are doubled even though the value is sent as a parameter.
                string test = backupFilePath.Replace("'", "''");

                // Query for getting last Backup Header position
                string statement = "RESTORE HEADERONLY FROM  DISK = @BackupFilePath";
                using (var command = conn.CreateSqlCommand(statement))
                {
                    command.CommandTimeout = GetCommandTimeout(conn, commandTimeout);
                    command.Parameters.Add(SqlParameterHelper.GetParameter("BackupFilePath", test));
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // List containing Backup Header Position for ordering result set before picking last one
                        List<BackupHeaderEntity> headerList = new List<BackupHeaderEntity>();
                        // Loops through all rows of the result set
                        while (reader.Read())
                        {
                            // Fills Backup Header object with Backup Header Position
                            BackupHeaderEntity temp = new BackupHeaderEntity();
                            temp.Position = DataReaderHelper.GetValue<short>(reader, "position");
                            temp.BackupFinishDate = DataReaderHelper.GetValue<DateTime>(reader, "BackupFinishDate");
                            temp.DatabaseName = DataReaderHelper.GetStringValue(reader, "DatabaseName");
                            headerList.Add(temp);
                        }
                        // Last Backup Header is last Backup of the set
                        header = headerList.OrderBy(h => h.Position).LastOrDefault();
                    }
                }

                // Query for getting Backup Files list from Backup Header received with previous statement
                statement = "RESTORE FILELISTONLY FROM  DISK = @BackupFilePath WITH FILE= @LastHeader";
                using (SqlCommand sqlCommand = conn.CreateSqlCommand(statement))
                {
                    sqlCommand.Parameters.Add(SqlParameterHelper.GetParameter("BackupFilePath", test));
                    // The file list is read for that same backup set so that it matches the
                    // position used by RESTORE.
                    sqlCommand.Parameters.Add(SqlParameterHelper.GetParameter("LastHeader", header.Position));
                    using (SqlDataReader reader = sqlCommand.ExecuteReader())
                    {
                        // Loops through all rows of the result set
                        while (reader.Read())
                        {
                            // Fills Backup File object and adds it to the list ot retur
                            BackupFileEntity temp = new BackupFileEntity();
                            temp.LogicalName = DataReaderHelper.GetStringValue(reader, "LogicalName");
                            temp.PhysicalName = DataReaderHelper.GetStringValue(reader, "PhysicalName");
                            temp.FileType = DataReaderHelper.GetStringValue(reader, "Type");
                            temp.FileGroupName = DataReaderHelper.GetStringValue(reader, "FileGroupName");
                            fileList.Add(temp);
                        }
                        header.Files = fileList;
                    }
                }
            }
            catch (SqlException sqlException)
            {
                // Error 3201 means the server could not open the backup device. It becomes a
                // file-not-found error. Other SQL errors are only traced, and whatever header was
                // built is returned.
                if (sqlException.Number == 3201)
                {
                    throw new SqlHelperException(
                        FrameworkResources.Instance.GetString("Errors.FileNotFound", backupFilePath), sqlException);
                }

                Lanlavik.Diagnostics.Trace.Write(sqlException);
            }
            finally
            {
                // Only a connection opened by this method is closed.
                if (connection == null)
                    conn.Dispose();
            }
            return header;
        }

        /// <summary>
        /// Extrait la structure des fichiers d'une base de données depuis sa description standard disponible en SQLServer.
        /// </summary>
        /// <param name="dataFile">Fichier de la base dont on veut extraire la structure.</param>
        /// <returns>Une liste de <see cref="DatabaseFile"/> correspondant aux fichiers de la base définis dans le serveur SQL.</returns>
        public IEnumerable<DatabaseFile> GetFilesFromDatabaseFile(string dataFile)
        {
            using (var connBase = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty,
                ConnectionType.AdminIP))
            {
                connBase.Open();
				// The returned list is already filled, so disposing the connection here is
				// harmless.
				return GetFilesFromDatabaseFile(connBase, dataFile);
			}
		}

		/// <summary>
		/// Extrait la structure des fichiers d'une base de données depuis sa description standard disponible en SQLServer.
		/// </summary>
		/// <param name="connection">Connection à utiliser (si cette valeur est nulle la connection sera créée automatiquement).</param>
		/// <param name="dataFile">Fichier de la base dont on veut extraire la structure.</param>
		/// <returns>Une liste de <see cref="DatabaseFile"/> correspondant aux fichiers de la base définis dans le serveur SQL.</returns>
		public IEnumerable<DatabaseFile> GetFilesFromDatabaseFile(ConnectBase connection, string dataFile)
		{
			ConnectBase conn = connection;
			List<DatabaseFile> fileList = new List<DatabaseFile>();
			try
			{
                if (conn == null)
                {
                    // Without a connection, this overload opens one on master with its own
                    // constructor overload.
                    conn = new ConnectBase(MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
                    conn.Open();
                }
                using (TextReader textreader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(_resGetDatabaseFilesCommands)))
                {
                    // The query text comes from an embedded resource. The file name is its only
                    // parameter.
                    string statement = textreader.ReadToEnd();

                    SqlParameter[] sqlParameters = {
                        SqlParameterHelper.GetParameter(_paramNameFileBaseName, dataFile)
                    };
                    using (SqlCommand command = conn.CreateSqlCommand(statement))
                    {
                        command.Parameters.AddRange(sqlParameters);
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                fileList.Add(new DatabaseFile(DataReaderHelper.GetStringValue(reader, "Name"),
                                    DataReaderHelper.GetStringValue(reader, "FileName")));
                            }
                        }
                    }
                }
            }
			finally
			{
				// A connection supplied by the caller is left open.
				if (connection == null && conn != null)
					conn.Dispose();
			}
			return fileList;
		}

        /// <summary>
        /// Attend qu'une base soit utilisable pendant un laps de temps afin de s'assurer qu'elle soit
        /// pleinement opérationnelle jusqu'à 5 minutes.
        /// </summary>
        /// <param name="dataBaseName">Nom de la base à attendre.</param>
        /// <remarks>Le laps de temps est défini sur le temps d'exécution de la fonction ExistBase.</remarks>
        public void WaitForDataBaseOnLine(string dataBaseName)
        {
            // 300000 ms is five minutes.
            WaitForDataBaseOnLine(dataBaseName, 300000);
        }

        /// <summary>
        /// Attend qu'une base soit utilisable pendant un laps de temps afin de s'assurer qu'elle soit
        /// pleinement opérationnelle.
        /// </summary>
        /// <param name="dataBaseName">Nom de la base à attendre.</param>
        /// <param name="timeoutMax">Le temps d'attente maximum en milliseconde, si tout les appels pour vérifier si la base est opérationnelle dépasse `timeoutMax` alors l'appel retourne.</param>
        /// <remarks>Le laps de temps est défini sur le temps d'exécution de la fonction ExistBase.</remarks>
        public void WaitForDataBaseOnLine(string dataBaseName, int timeoutMax)
        {
            StateDataBase etatBase = GetDataBaseState(dataBaseName);
            // A negative limit falls back to five minutes. Zero gives a single extra check after
            // the first pause.
            if (timeoutMax < 0)
                timeoutMax = 300000; // 5 minutes
            System.Diagnostics.Stopwatch chrono = System.Diagnostics.Stopwatch.StartNew();
            while (etatBase != StateDataBase.Online)
            {
                // The state is polled every 5 seconds. After the limit, the loop stops with only a
                // trace, and no exception is thrown.
                Thread.Sleep(5000);
                etatBase = GetDataBaseState(dataBaseName);
                if (chrono.ElapsedMilliseconds > timeoutMax)
                {
                    Trace.WriteLine(
                        string.Format(CultureInfo.CurrentCulture, "Le temps d'attente de '{0}' ms a été atteint! La base n'est toujours pas 'en ligne'.", timeoutMax));
                    break;
                }
            }

            // The second phase runs only when the base reached Online. It then waits until a real
            // connection succeeds, with a fresh time budget.
            if (etatBase == StateDataBase.Online)
            {
                // donnons du temps à la creation/restore d'une base pour qu'elle soit accessible
                // La base est bien 'online' mais on ne peut pas directement s'y connecter.
                bool bIsOnLine = false;
                try
                {
                    // The second phase gets its own full timeoutMax, so the total wait can reach
                    // twice the limit.
                    chrono.Restart();
                    Exception innerException = null;
                    ConnectBase connBase = null;
                    // With no data source the default constructor is used. Otherwise the
                    // connection string is rebuilt with admin IP settings for this base.
                    if (string.IsNullOrEmpty(this.DataSource))
                    {
                        connBase = new ConnectBase(this.DataSource, dataBaseName, string.Empty,
                            string.Empty,
                            ConnectionType.AdminIP);
                    }
                    else
                    {
                        string newConnStr = GetConnectionStringWithAdminIP(this.DataSource, dataBaseName, 0);
                        connBase = new ConnectBase(ConnectionType.AdminIP, newConnStr);
                    }

                    while (!bIsOnLine)
                    {
                        // si lors du restore (qui prend du temps) la base est supprimé avant que l'on puisse terminer le restore,
                        // et que l'autre utilisateur recrée une base (nouvelle) alors la connexion peut ne plus marcher bien
                        // qu'il ait un retour que la base soit 'en ligne'.
                        try
                        {
                            using (connBase)
                            {
                                try
                                {
                                    connBase.Open();
                                    // logiquement le test suivant avec l'appel de 'GetDatabaseProperty' devrait suffire
                                    // mais non...
                                    bool status =
                                        GetDatabaseProperty(this.DataSource, dataBaseName, "Status").Equals("ONLINE",
                                            StringComparison.OrdinalIgnoreCase);
                                    bool isInStandByStatus =
                                        GetDatabaseProperty(this.DataSource, dataBaseName, "IsInStandBy").Equals("0",
                                            StringComparison.OrdinalIgnoreCase);
                                    // The base counts as usable only when its Status is ONLINE and
                                    // it is not in standby, which is read-only.
                                    bIsOnLine = status && isInStandByStatus;
                                }
                                catch (Exception e)
                                {
                                    // The last failure is kept so it can be traced if the time
                                    // runs out.
                                    innerException = e;
                                    bIsOnLine = false;
                                    Trace.Write(e.Message, TraceLevel.Warning);

                                    // pauses for 2 seconds between each attempt to let the server to do his thing
                                    Thread.Sleep(2000);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            innerException = e;
                            Trace.WriteLine(
                                string.Format(CultureInfo.CurrentCulture, "exception sur le 'using (ConnectBase connBase, ...)' ; typé : '{0}' !", e.GetType().FullName), TraceLevel.Warning);
                            if (Trace.CurrentTraceLevel == TraceLevel.Warning)
                                Trace.Write(e);
                        }

                        // On timeout the loop ends quietly after tracing. Callers continue as if
                        // the base were ready.
                        if (chrono.ElapsedMilliseconds > timeoutMax)
                        {
                            Trace.WriteLine(
                                string.Format(CultureInfo.CurrentCulture, "Le temps d'attente de '{0}' ms a été atteint! La base est 'en ligne', mais elle n'est toujours pas accessible.", timeoutMax));
                            if (innerException != null)
                                Trace.Write(innerException);
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Setup errors in this phase are traced as warnings and never reach the
                    // caller.
                    Trace.WriteLine(
                        "La base est 'en ligne', mais pas accessible (erreur détectée) !", TraceLevel.Warning);
                    if (Trace.CurrentTraceLevel == TraceLevel.Warning)
                        Trace.Write(e);
                }
            }
        }

        /// <summary>
        /// Réduit la taille d'une base de données, effacement des données, fichiers
        /// périmés, etc...
        /// </summary>
        /// <param name="dataBaseName">Le nom de la base à réduire.</param>
        public BusinessResult ShrinkDataBase(string dataBaseName)
        {
            BusinessResult result = new BusinessResult();
            try
            {
                // Argument and SQL failures alike end up as errors in the result instead of
                // exceptions.
                Requires.NotNullOrEmpty(dataBaseName, nameof(dataBaseName));
                SqlParameter[] sqlParameters = {
                        SqlParameterHelper.GetParameter("eDatabaseName", dataBaseName),
                        SqlParameterHelper.GetParameter("eTypeFile", (string)null)
                    };
                // The shrink procedure lives in IW-Master and takes the target base as a
                // parameter. A null file type is passed explicitly.
                result.Merge(this.ExecuteStoredProcedureWithBusinessResult("IW-Master", "[IW].[DatabaseShrink]",
                    sqlParameters));
            }
            catch (Exception exception)
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Function,
                    exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Compresse une base de données, chaque tables et index sont compressés
        /// séparément. Normalement cette procédure se passe sur le Store (fichier MWC)
        /// car le Store n'a plus de rapport avec TableManager.
        /// </summary>
        /// <param name="dataBaseName">Le nom de la base à compresser.</param>
        public BusinessResult CompressDataBase(string dataBaseName)
        {
            BusinessResult result = new BusinessResult();
            try
            {
                // An empty name is caught below and reported in the result.
                Requires.NotNullOrEmpty(dataBaseName, nameof(dataBaseName));
                SqlParameter[] sqlParameters = {
                        SqlParameterHelper.GetParameter("eMode", "ON")
                    };
                // Unlike the shrink, the compression procedure runs inside the target base itself,
                // with mode "ON".
                result.Merge(this.ExecuteStoredProcedureWithBusinessResult(dataBaseName, "[IW].[PSCompress]",
                    sqlParameters));
            }
            catch (Exception exception)
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Function,
                    exception.Message);
            }
            return result;
        }

        #endregion
    }
}
