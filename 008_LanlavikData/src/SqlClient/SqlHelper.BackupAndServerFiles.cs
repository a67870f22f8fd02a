using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ZALNETRO.Data.TenantDataBase.Internal;
using ZALNETRO.Data.TenantDataBase.SQL.Server.Helpers;
using ZALNETRO.Services;
using ZALNETRO.Services.Tenants;
using Lanlavik.Configuration;
using Lanlavik.Data.Backup;
using Lanlavik.Data.Internal;
using Lanlavik.Data.TenantDataBase.SqlServer.Security.Internal;
using Lanlavik.Data.TenantDataBase.SQLServer.Common;
using Lanlavik.Diagnostics;
using Lanlavik.IO;

namespace Lanlavik.Data.SqlClient
{
    /// <summary>
    /// SqlHelper permet de gérer les sauvegardes / restore via les scripts Sql qui sont stockés en embedded dans la DLL.
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Runs a stored procedure and hands its reader to func. The procedure still runs when func
        /// is null, but the method then returns null rather than an empty collection.
        /// </summary>
        private static Collection<T> ExecuteStoredProcedures<T>(
            ConnectBase connect,
            string procStoKey,
            Func<SqlDataReader, Collection<T>> func = null,
            Dictionary<string, object> parameters = null)
        {
            Collection<T> collection = null;

            using (SqlCommand sqlCommand = connect.CreateStoredProcCommand(procStoKey))
            {
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (KeyValuePair<string, object> item in parameters)
                    {
                        // Entries with an empty key or a null value are left out rather than sent
                        // as DBNull, so the procedure falls back to its own default for those
                        // parameters.
                        if (!string.IsNullOrEmpty(item.Key) && item.Value != null)
                        {
                            sqlCommand.Parameters.AddWithValue(item.Key, item.Value);
                        }
                    }
                }

                using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                {
                    if (func != null)
                    {
                        // The reader is disposed as soon as func returns, so func must read
                        // everything it needs before then and must not keep the reader.
                        collection = func(sqlDataReader);
                    }
                }
            }

            return collection;
        }

        #region ISqlServerVersionProvider

        /// <summary>
        /// Obtient la version des schémas utilisé dans la base de données.
        /// </summary>
        /// <exception cref="SqlHelperException">Erreur à la lecture de la base de données <see cref="SqlHelperException"/></exception>
        /// <param name="baseName">Nom de la base de données</param>
        /// <returns>Dictionnaire pour les noms des schemas et leur versions.</returns>
        public Dictionary<string, Version> GetSchemasVersion(string baseName)
        {
            // Maps each schema name to its version. A schema whose value is NULL maps to null, so
            // callers must expect null values as well as missing keys.
            Dictionary<string, Version> dictionnary = new Dictionary<string, Version>();

            string sqlText = string.Empty;
            Assembly assemblySchema = Assembly.GetExecutingAssembly();

            using (TextReader tr = new StreamReader(assemblySchema.GetManifestResourceStream(_resGetSchemaVersionCommands)))
            {
                sqlText = tr.ReadToEnd();
            }

            // The schema name is sent as an empty string, so the embedded script gets no single
            // schema to filter on.
            SqlParameter[] parameters = new[]{
                    SqlParameterHelper.GetParameter(_paramNameBaseName, baseName),
                    SqlParameterHelper.GetParameter(_paramNameSchemaName, string.Empty)
                };

            using (ConnectBase connect = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand sqlCommand = connect.CreateSqlCommand(sqlText))
                {
                    sqlCommand.Parameters.AddRange(parameters);

                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // A bad row is skipped instead of failing the whole read. A null
                            // SCHEMA_NAME, a value that Version cannot parse (for example "abc" or
                            // "1"), a part that is too large, and a schema name seen twice
                            // (Dictionary.Add throws ArgumentException) all drop only that row.
                            try
                            {
                                dictionnary.Add(
                                    reader["SCHEMA_NAME"] as string,
                                    reader["value"] == DBNull.Value ? null : new Version(reader["value"] as string));
                            }
                            catch (ArgumentNullException)
                            {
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
                    }
                }
            }

            return dictionnary;
        }

        #endregion

        #region "Fonctions génériques"

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath)
        {
            // Uses a timestamped file name and the default timeout of 600.
            return BackupDatabase(baseName, destinationPath, false);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <param name="bakFileName">Nom du fichier de backup</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, string bakFileName)
        {
            // A given file name always goes with simpleBackupFileName = true, so that name is used
            // as it is.
            return BackupDatabase(baseName, destinationPath, bakFileName, true);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <param name="simpleBackupFileName">[True] = 'Base.bak'  / [False]= 'Base_yyyyMMdd_hhmmss_txxxxxxx.bak'</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, bool simpleBackupFileName)
        {
            // 600 is the default command timeout for every backup overload that takes no timeout.
            return BackupDatabase(baseName, destinationPath, simpleBackupFileName, 600);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <param name="simpleBackupFileName">[True] = 'Base.bak'  / [False]= 'Base_yyyyMMdd_hhmmss_txxxxxxx.bak'</param>
        /// <param name="bakFileName">Nom du fichier de backup</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        private string[] BackupDatabase(string baseName, string destinationPath, string bakFileName, bool simpleBackupFileName)
        {
            return BackupDatabase(baseName, destinationPath, bakFileName, simpleBackupFileName, 600);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <param name="simpleBackupFileName">[True] = 'Base.bak'  / [False]= 'Base_yyyyMMdd_hhmmss_txxxxxxx.bak'</param>
        /// <param name="timeout">Temps d'execution maximum de la sauvegarde.</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, bool simpleBackupFileName, int timeout)
        {
            return BackupDatabase(baseName, destinationPath, simpleBackupFileName, timeout, null);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <param name="simpleBackupFileName">[True] = 'Base.bak'  / [False]= 'Base_yyyyMMdd_hhmmss_txxxxxxx.bak'</param>
        /// <param name="bakFileName">Nom du fichier de backup</param>
        /// <param name="timeout">Temps d'execution maximum de la sauvegarde.</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        private string[] BackupDatabase(string baseName, string destinationPath, string bakFileName, bool simpleBackupFileName, int timeout)
        {
            // This overload is the only one that sets BakFileName, and it sets no Monitor.
            BackupParameters parameters = new BackupParameters
            {
                BaseName = baseName,
                PathOfBakFile = destinationPath,
                BakFileName = bakFileName,
                SimpleBackupFileName = simpleBackupFileName,
                Timeout = timeout
            };

            return BackupDatabase(parameters);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="baseName">Nom de la base de donnée.</param>
        /// <param name="destinationPath">Chemin de destination sur le serveur SQL.</param>
        /// <param name="simpleBackupFileName">[True] = 'Base.bak'  / [False]= 'Base_yyyyMMdd_hhmmss_txxxxxxx.bak'</param>
        /// <param name="timeout">Temps d'execution maximum de la sauvegarde.</param>
        /// <param name="monitor">L'objet monitor à utilisé pour l'execution.</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        public string[] BackupDatabase(string baseName, string destinationPath, bool simpleBackupFileName, int timeout, ExecutionMonitor monitor)
        {
            BackupParameters parameters = new BackupParameters
            {
                BaseName = baseName,
                PathOfBakFile = destinationPath,
                Monitor = monitor,
                SimpleBackupFileName = simpleBackupFileName,
                Timeout = timeout
            };

            return BackupDatabase(parameters);
        }

        /// <summary>
        /// Execute la sauvegarde full de la base de données.
        /// </summary>
        /// <param name="parameters">Les paramètres de la sauvegarde.</param>
        /// <returns>Retourne une collection des fichiers créés.</returns>
        public string[] BackupDatabase(BackupParameters parameters)
        {
            // A null parameter set gives null, not an empty array, and nothing is executed.
            if (parameters == null)
            {
                return null;
            }

            // Récupération du paramètre de retour.
            SqlParameter outputIdParam = new SqlParameter("ReturnValue", SqlDbType.Int);
            outputIdParam.Direction = ParameterDirection.ReturnValue;

            string pathOfBackup = parameters.PathOfBakFile;
            // Single quotes are doubled before the path reaches the procedure, so D:\Bak'1 is sent
            // as D:\Bak''1.
            if (!string.IsNullOrEmpty(pathOfBackup) && pathOfBackup.Contains("'"))
            {
                pathOfBackup = pathOfBackup.Replace("'", "''");
            }

            // Timestamped backups get a cleanup value of 48. A fixed name (simple name or an
            // explicit BakFileName) sends null instead, so a file that is overwritten each time is
            // not also given a cleanup window.
            int? cleanUpTime = 24 * 2;
            if (parameters.SimpleBackupFileName || parameters.BakFileName.IsNotNullOrEmpty())
            {
                cleanUpTime = null;
            }

            // Paramètres de la procedure stockée.
            SqlParameter[] sqlParameters = new[] {
                        SqlParameterHelper.GetParameter("Databases", parameters.BaseName),
                        SqlParameterHelper.GetParameter("Directory", pathOfBackup),
                        SqlParameterHelper.GetParameter("FileName", parameters.BakFileName),
                        SqlParameterHelper.GetParameter("BackupType", "FULL"),
                        SqlParameterHelper.GetParameter("CleanupTime", cleanUpTime),
                        SqlParameterHelper.GetParameter("UseDataBaseNameOnlyForBackupName", parameters.SimpleBackupFileName ? "Y" : "N"),
                        outputIdParam
                    };

            // Nom de la procedure stockée
            string procedureStockeeName = "[ZALNETRO-Master].[ZALNETRO].[DatabaseBackup]";

            // Paramètres de la connexion.
            ConnectBase connect;
            // Without a DataSource the connection is built from the base name alone and uses the
            // ConnectBase constructor that takes no server.
            if (!string.IsNullOrEmpty(DataSource))
            {
                connect = new ConnectBase(DataSource, parameters.BaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            else
            {
                connect = new ConnectBase(parameters.BaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }

            // Ouverture de la connexion.
            connect.Open();

            // Execution de la procedure.
            try
            {
                using (SqlCommand sqlCommand = connect.CreateSqlCommand(procedureStockeeName))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    // The requested timeout is passed through GetCommandTimeout rather than set
                    // directly.
                    sqlCommand.CommandTimeout = GetCommandTimeout(connect, parameters.Timeout);

                    if (sqlParameters != null)
                    {
                        sqlCommand.Parameters.AddRange(sqlParameters);
                    }

                    // With a monitor the execution goes through it, so its
                    // ExecutionMonitorException is wrapped below like a SqlException.
                    using (SqlDataReader sqlDataReader = parameters.Monitor != null ? parameters.Monitor.ExecuteReader(sqlCommand) : sqlCommand.ExecuteReader())
                    {
                        // Each row returned by the procedure is one created file. Every row must
                        // have a non-null string CurrentFilePath, or the cast throws.
                        return sqlDataReader.Cast<IDataRecord>().Select(record => (string)record["CurrentFilePath"]).ToArray();
                    }
                }
            }
            catch (SqlException e)
            {
                // Callers only see SqlHelperException; the original error is kept as
                // InnerException.
                throw new SqlHelperException(e.Message, e);
            }
            catch (ExecutionMonitorException e)
            {
                throw new SqlHelperException(e.Message, e);
            }
            finally
            {
                // Fermeture de la connexion.
                if (connect != null)
                {
                    // The connection is closed on both success and failure, after the reader and
                    // command are disposed.
                    connect.Close();
                }
            }
        }

        #endregion

        #region "Fonctions serveurs"

        /// <summary>
        /// Copie un fichier du serveur vers
        /// </summary>
        /// <param name="login">Information de connexion : Login</param>
        /// <param name="password">Information de connexion : Password</param>
        /// <param name="sourceFile">Fichier à copier (chemin complet)</param>
        /// <param name="destPath">Chemin de destination</param>
        public void CopyFiles(string sourceFile, string destPath, string login, string password)
        {
            // Copies a file through the embedded script run against master, using the proxy
            // credentials given.
            SqlParameter[] parameters = new[] {
                    SqlParameterHelper.GetParameter("ProxyLogin", login),
                    SqlParameterHelper.GetParameter("ProxyPassword", password),
                    SqlParameterHelper.GetParameter("SourceFile", sourceFile),
                    SqlParameterHelper.GetParameter("DestPath", destPath)
                };

            ExecuteScriptResource(_resCopyFilesCommands, SqlHelper.MasterBaseName, parameters);
        }

        /// <summary>
        /// Obtient la taille du fichier.
        /// </summary>
        /// <param name="filePathName">Chemin complet du fichier</param>
        /// <returns>Taille du fichier</returns>
        public long GetFileLength(string filePathName)
        {
            // -2 is returned only when the static overload receives no connection. Here the
            // connection is always supplied, so the value comes from the procedure.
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
        /// <param name="connect">Connexion à utiliser.</param>
        /// <param name="filePathName">Chemin complet du fichier</param>
        /// <returns>Taille du fichier</returns>
        public static long GetFileLength(ConnectBase connect, string filePathName)
        {
            // -2 stays as the result when connect is null and nothing is executed.
            long fileLength = -2;
            if (connect != null)
            {
                using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.ReadFileLength"))
                {
                    cmd.CommandTimeout = GetCommandTimeout(connect, 60);

                    SqlParameter param = new SqlParameter("@filePathName", SqlDbType.NVarChar);
                    param.Value = filePathName;
                    cmd.Parameters.Add(param);

                    SqlParameter resultControl = new SqlParameter("@fileLength", SqlDbType.BigInt);
                    // The procedure returns the length through this InputOutput parameter; its
                    // starting value is 0.
                    resultControl.Direction = ParameterDirection.InputOutput;
                    resultControl.Value = 0;
                    cmd.Parameters.Add(resultControl);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // The procedure's output is read only after ExecuteNonQuery has completed.
                        fileLength = Convert.ToInt64(resultControl.Value, CultureInfo.InvariantCulture);
                    }
                    catch (SqlException sqlEx)
                    {
                        // The error is traced and then rethrown unchanged, so callers get the
                        // SqlException itself, not a SqlHelperException.
                        Trace.Write(sqlEx);

                        throw;
                    }
                }
            }

            return fileLength;
        }

        /// <summary>
        /// Copie le fichier source vers le fichier de destination, les fichiers peuvent se trouver sur des serveurs distants.
        /// </summary>
        /// <param name="sourceFileName">Fichier à copier : Chemin + Fichier.bak</param>
        /// <param name="destFileName">Chemin de destination + Fichier + Extension désiré (par exemple .txt)</param>
        public void CopyFiles(string sourceFileName, string destFileName)
        {
            // Unlike the proxy overload, this copy runs as a procedure in the common base and
            // needs no login.
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.CopyFile"))
                {
                    // 600 seconds allows for large backup files copied between servers.
                    cmd.CommandTimeout = GetCommandTimeout(connect, 600);

                    SqlParameter param = new SqlParameter("@sourceFileName", SqlDbType.NVarChar);
                    param.Value = sourceFileName;
                    cmd.Parameters.Add(param);

                    SqlParameter result = new SqlParameter("@destFileName", SqlDbType.NVarChar);
                    result.Value = destFileName;
                    cmd.Parameters.Add(result);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlException sqlEx)
                    {
                        foreach (SqlError error in sqlEx.Errors)
                        {
                            // 6522 is the SQL Server error raised when a .NET routine running
                            // inside the server throws. Its message carries fields separated by
                            // "%%".
                            if (error.Number == 6522)
                            {
                                // Splitting on '%' with empty entries removed turns "a%%b%%c" into
                                // [a, b, c]. The second and third pieces become the two values of
                                // the exception.
                                string[] messages = error.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                throw new FileStreamThroughSqlServerException(messages[1], messages[2]);
                            }
                        }

                        // Any other SQL error is wrapped with the original as inner exception.
                        throw new SqlHelperException(sqlEx.Message, sqlEx);
                    }
                }
            }
        }

        /// <summary>
        /// Vérifie si le fichier existe.
        /// </summary>
        /// <param name="filePathName">Chemin complet du fichier</param>
        /// <returns>Si true le fichier existe, si false le fichier n'existe pas</returns>
        public bool ExistFile(string filePathName)
        {
            bool fileExist = false;
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.ExistFile"))
                {
                    cmd.CommandTimeout = GetCommandTimeout(connect, 60);

                    SqlParameter param = new SqlParameter("@filePathName", SqlDbType.NVarChar);
                    param.Value = filePathName;
                    cmd.Parameters.Add(param);

                    // The procedure writes a bit here. It starts at 0, so the result is false
                    // unless the procedure sets it.
                    SqlParameter result = new SqlParameter("@resultControl", SqlDbType.Bit);
                    result.Direction = ParameterDirection.InputOutput;
                    result.Value = 0;
                    cmd.Parameters.Add(result);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // The procedure's answer is read only after the call; until then fileExist
                        // stays false.
                        fileExist = Convert.ToBoolean(result.Value, CultureInfo.InvariantCulture);
                    }
                    catch (SqlException sqlEx)
                    {
                        Trace.Write(sqlEx);

                        throw;
                    }
                }
            }

            return fileExist;
        }

        /// <summary>
        /// Vérifie si le dossier existe.
        /// </summary>
        /// <param name="pathName">Chemin complet du dossier</param>
        /// <returns>Si true le dossier existe, si false le dossier n'existe pas</returns>
        public bool ExistDirectory(string pathName)
        {
            bool directoryExist = false;
            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.ExistDirectory"))
                {
                    cmd.CommandTimeout = GetCommandTimeout(connect, 60);

                    SqlParameter param = new SqlParameter("@pathName", SqlDbType.NVarChar);
                    param.Value = pathName;
                    cmd.Parameters.Add(param);

                    SqlParameter result = new SqlParameter("@resultControl", SqlDbType.Bit);
                    result.Direction = ParameterDirection.InputOutput;
                    result.Value = 0;
                    cmd.Parameters.Add(result);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // Same contract as ExistFile: false unless the procedure sets the bit.
                        directoryExist = Convert.ToBoolean(result.Value, CultureInfo.InvariantCulture);
                    }
                    catch (SqlException sqlEx)
                    {
                        Trace.Write(sqlEx);

                        throw;
                    }
                }
            }

            return directoryExist;
        }

        /// <summary>
        /// Obtient les droits sur un fichier en lecture et / ou en ecriture
        /// </summary>
        /// <param name="filePathName">Chemin et nom du fichier à controler.</param>
        /// <returns>Somme des droits en lecture et en ecriture null pas de droit</returns>
        public FileAccess? GetFileAccess(string filePathName)
        {
            FileAccess? result = null;

            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                // ExistFile opens its own connection. This one is opened only when the file
                // exists, so a missing file returns null without a second call.
                if (ExistFile(filePathName))
                {
                    connect.Open();

                    using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.GetAccessFile"))
                    {
                        cmd.CommandTimeout = GetCommandTimeout(connect, 60);

                        SqlParameter param = new SqlParameter("@filePathName", SqlDbType.NVarChar);
                        param.Value = filePathName;
                        cmd.Parameters.Add(param);

                        SqlParameter columnSQLAccess = new SqlParameter("@controlSQLAccess", SqlDbType.Int);
                        columnSQLAccess.Direction = ParameterDirection.InputOutput;
                        columnSQLAccess.Value = 0;
                        cmd.Parameters.Add(columnSQLAccess);

                        try
                        {
                            cmd.ExecuteNonQuery();

                            int intValue = Convert.ToInt32(columnSQLAccess.Value, CultureInfo.InvariantCulture);

                            // Only 1, 2 and 3 are kept. These are FileAccess.Read, Write and
                            // ReadWrite; 0 or any other value means no right, so the result stays
                            // null.
                            if (intValue >= 1 && intValue <= 3)
                            {
                                result = (FileAccess)intValue;
                            }
                        }
                        catch (SqlException sqlEx)
                        {
                            Trace.Write(sqlEx);

                            throw;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Obtient les droits sur un dossier en lecture et / ou en ecriture
        /// </summary>
        /// <param name="pathName">Chemin du dossier à controler.</param>
        /// <returns>Somme des droits en lecture et en ecriture null pas de droit</returns>
        public FileAccess? GetDirectoryAccess(string pathName)
        {
            FileAccess? result = null;
            // A missing folder returns null before any connection is opened.
            if (ExistDirectory(pathName))
            {
                using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    connect.Open();

                    using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.GetAccessDirectory"))
                    {
                        cmd.CommandTimeout = GetCommandTimeout(connect, 60);

                        SqlParameter param = new SqlParameter("@pathName", SqlDbType.NVarChar);
                        param.Value = pathName;
                        cmd.Parameters.Add(param);

                        SqlParameter columnSQLAccess = new SqlParameter("@controlSQLAccess", SqlDbType.Int);
                        columnSQLAccess.Direction = ParameterDirection.InputOutput;
                        columnSQLAccess.Value = 0;
                        cmd.Parameters.Add(columnSQLAccess);

                        try
                        {
                            cmd.ExecuteNonQuery();

                            int intValue = Convert.ToInt32(columnSQLAccess.Value, CultureInfo.InvariantCulture);

                            // Same mapping as for files: 1 = Read, 2 = Write, 3 = ReadWrite,
                            // anything else gives null.
                            if (intValue >= 1 && intValue <= 3)
                            {
                                result = (FileAccess)intValue;
                            }
                        }
                        catch (SqlException sqlEx)
                        {
                            Trace.Write(sqlEx);

                            throw;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Permet d'obtenir l'espace disponible sur l'unité de chemin spécifié sur le serveur SQL.
        /// </summary>
        /// <param name="pathUsed">Chemin dont il faut obtenir l'unité, ne doit pas se terminer par une anti-slash.</param>
        /// <returns>
        /// -2 : l'éspace disponible sur le disque est inconnu
        /// -1 : le paramètre d'entrée "pathUsed" est vide ou null
        /// -3 : connexion / login ou password incorrect
        /// 10 : erreur à la copie du fichier
        /// 11 : chemin reseau utilisé comme base distante
        /// 12 : droits insuffisants pour copier le fichier
        /// 13 : espace non disponible sur le disque
        /// 14 : le chemin utilisé n'existe pas
        /// </returns>
        public long GetFreeSpaceOnSqlServer(string pathUsed)
        {
            // The size starts at 0 and is also sent as the input value of the output parameter.
            long size = 0;

            using (ConnectBase connect = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                using (SqlCommand cmd = connect.CreateStoredProcCommand("ZALNETRO.GetFreeSpace"))
                {
                    // 240 seconds, longer than the other checks, because the procedure may have to
                    // reach the target drive.
                    cmd.CommandTimeout = GetCommandTimeout(connect, 240);

                    SqlParameter param = new SqlParameter("@path", SqlDbType.NVarChar);
                    param.Value = pathUsed;
                    cmd.Parameters.Add(param);

                    SqlParameter result = new SqlParameter("@size", SqlDbType.BigInt);
                    result.Direction = ParameterDirection.InputOutput;
                    result.Value = size;
                    cmd.Parameters.Add(result);

                    try
                    {
                        cmd.ExecuteNonQuery();

                        // The negative codes and the 10–14 codes listed above come back through
                        // the same value as a real size. When the text is not a number, TryParse
                        // leaves size at 0.
                        Int64.TryParse(result.Value.ToString(), out size);
                    }
                    catch (SqlException sqlEx)
                    {
                        foreach (SqlError error in sqlEx.Errors)
                        {
                            // For a 6522 error only the server message is kept, without the
                            // SqlException as inner exception.
                            if (error.Number == 6522)
                            {
                                throw new SqlHelperException(error.Message);
                            }
                        }

                        throw new SqlHelperException(sqlEx.Message, sqlEx);
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Met une base de données déconnectée en ligne.
        /// </summary>
        /// <exception cref="SqlHelperException">Erreur à la lecture de la base de données <see cref="SqlHelperException"/></exception>
        /// <param name="baseName">Nom de la base</param>
        public void SetOnlineDatabase(string baseName)
        {
            // Bringing a base online never drops connections.
            SetOnlineOfflineDatabase(baseName, true, false);
        }

        /// <summary>
        /// Met une base de données hors ligne.
        /// </summary>
        /// <exception cref="SqlHelperException">Erreur à la lecture de la base de données <see cref="SqlHelperException"/></exception>
        /// <param name="baseName">Nom de la base</param>
        public void SetOfflineDatabase(string baseName)
        {
            // By default, taking a base offline also drops its open sessions.
            SetOfflineDatabase(baseName, true);
        }

        /// <summary>
        /// Met une base de données hors ligne.
        /// </summary>
        /// <exception cref="SqlHelperException">Erreur à la lecture de la base de données <see cref="SqlHelperException"/></exception>
        /// <param name="baseName">Nom de la base</param>
        /// <param name="dropConnections">Drop connections</param>
        /// <remarks>
        /// Dropconnections permet de déconnecter les sessions établies avec la base de données.
        /// </remarks>
        public void SetOfflineDatabase(string baseName, bool dropConnections)
        {
            SetOnlineOfflineDatabase(baseName, false, dropConnections);
        }

        /// <summary>
        /// Donne le chemin physique de la base de données en ms SQL Server.
        /// </summary>
        /// <exception cref="SqlHelperException">Erreur à la lecture de la base de données <see cref="SqlHelperException"/></exception>
        /// <param name="baseName">Nom de la base à trouver</param>
        /// <returns>Donne le chemin physique de la base de données en ms SQL Server</returns>
        public string GetDatabaseFile(string baseName)
        {
            string databasePath = string.Empty;

            using (ConnectBase connect = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connect.Open();

                // Reads the primary file path from sysdatabases in master, whatever base the
                // helper otherwise targets.
                SqlCommand cmd = connect.CreateSqlCommand("SELECT filename FROM [master].[sys].[sysdatabases] WHERE name = @Base");
                cmd.Parameters.Add(SqlParameterHelper.GetParameter("@Base", baseName));

                // An unknown base gives no row. ExecuteScalar then returns null, and
                // Convert.ToString turns it into an empty string rather than throwing.
                databasePath = Convert.ToString(cmd.ExecuteScalar(), CultureInfo.CurrentCulture);
            }

            return databasePath;
        }

        /// <summary>
        /// Récupère le chemin d'accès aux fichiers de la base pour le serveur SQL.
        /// </summary>
        /// <exception cref="SqlHelperException">Problème lors de la lecture de la clé <see cref="SqlHelperException"/></exception>
        /// <returns>Le chemin d'accès selon la configuration IIS</returns>
        /// <remarks>
        /// Récupère book pour le paramètre de la clé DefaultData dans le registre, avec setup pour le paramètre de la clé SQLDataRoot dans le registre.
        /// </remarks>
        public string DatabaseDirectoryPath
        {
            get
            {
                string databaseDirectoryPath = string.Empty;
                // A shared server takes the folder from the setup configuration and turns it into
                // a physical path. A dedicated server reads its own parameter, falling back to the
                // default root plus "Data".
                if (!IsDedicatedServer)
                {
                    databaseDirectoryPath = SetupParameters.Default.Service.DatabaseDirectoryPath;
                    databaseDirectoryPath = PathUtils.GetPhysicalPath(databaseDirectoryPath);
                }
                else
                {
                    databaseDirectoryPath = GetParameter(_paramNameSqlDatabaseDirectoryPath);
                    if (string.IsNullOrEmpty(databaseDirectoryPath))
                    {
                        // Fallback example: a default root of D:\Sql gives D:\Sql\Data.
                        databaseDirectoryPath = Path.Combine(GetParameter(_paramNameSqlDatabaseDirectoryPathDefault, _paramNameSetupKey), "Data");
                    }
                }

                return databaseDirectoryPath;
            }
        }

        /// <summary>
        /// Le booléen indiquant si le dossier physique de log SQL est le même que le dossier de données.
        /// </summary>
        public static bool IsDatabaseDirectoryLogPathSamePathAsDatabaseDirectoryPath
        {
            // This is a process-wide static flag, so setting it affects every SqlHelper instance.
            get { return SqlHelper._isDatabaseDirectoryLogPathSamePathAsDatabaseDirectoryPath; }
        }

        /// <summary>
        /// Booléen indiquant si le dossier physique de log SQL est identique à celui des données.
        /// </summary>
        /// <param name="areTheSame">true s'ils le sont false sinon.</param>
        public static void SetDatabaseDirectoryLogPathSamePathAsDatabaseDirectoryPath(bool areTheSame)
        {
            SqlHelper._isDatabaseDirectoryLogPathSamePathAsDatabaseDirectoryPath = areTheSame;
        }

        /// <summary>
        /// Récupère le chemin des logs de la base de donnée utilisé par le serveur SQL.
        /// </summary>
        /// <exception cref="SqlHelperException">Problème lors de la lecture de la clé <see cref="SqlHelperException"/></exception>
        /// <returns>Le chemin d'accès des logs selon la configuration IIS</returns>
        /// <remarks>
        /// Récupère  pour le paramètre de la clé DefaultData dans le registre, avec setup pour le paramètre de la clé SQLDataRoot dans le registre.
        /// </remarks>
        public string DatabaseDirectoryLogPath
        {
            get
            {
                string tenantLogPath = string.Empty;

                // Si le paramétre du fichier Parameters.Setup.config est nul ou vide on lève une exception pour informer l'utilasteur
                // Que ce paramétre est OBLIGATOIRE !
                if (string.IsNullOrEmpty(SetupParameters.Default.Service.DatabaseDirectoryLogPath))
                {
                    throw new SqlHelperException("Le paramètre 'DatabaseDirectoryLogPath' dans la partie service est non présent ou vide dans le fichier Parameter.Setup.config");
                }

                if (!IsDedicatedServer)
                {
                    // Test si les dossiers de données et de logs sont les mêmes.
                    if (!IsDatabaseDirectoryLogPathSamePathAsDatabaseDirectoryPath)
                    {
                        tenantLogPath = SetupParameters.Default.Service.DatabaseDirectoryLogPath;

                        tenantLogPath = PathUtils.GetPhysicalPath(tenantLogPath);
                    }
                    else
                    {
                        // When both folders are declared the same, the data path is returned, so
                        // this follows DatabaseDirectoryPath rather than the log setting.
                        return DatabaseDirectoryPath;
                    }
                }
                else
                {
                    tenantLogPath = GetParameter(_paramNameSqlDatabaseDirectoryLogPath);
                    if (string.IsNullOrEmpty(tenantLogPath))
                    {
                        // The dedicated fallback for logs is the same root\Data folder as for data
                        // files.
                        tenantLogPath = Path.Combine(GetParameter(_paramNameSqlDatabaseDirectoryPathDefault, _paramNameSetupKey), "Data");
                    }
                }

                return tenantLogPath;
            }
        }

        /// <summary>
        /// Récupère le chemin d'accès des backups selon la configuration du tenant en cours du serveur SQL.
        /// </summary>
        /// <exception cref="SqlHelperException">Problème lors de la lecture de la clé <see cref="SqlHelperException"/></exception>
        /// <returns>Le chemin d'accès selon la configuration IIS</returns>
        /// <remarks>
        /// Récupère book pour le paramètre de la clé DefaultData dans le registre, avec setup pour le paramètre de la clé SQLDataRoot dans le registre.
        /// </remarks>
        public string DatabaseDirectoryBackupPath
        {
            get
            {
                string databaseDirectoryBackupPath = string.Empty;

                // Si le paramétre du fichier Parameters.Setup.config est nul ou vide on lève une exception pour informer l'utilasteur
                // Que ce paramétre est OBLIGATOIRE !
                if (string.IsNullOrEmpty(SetupParameters.Default.Service.DatabaseDirectoryPath))
                {
                    throw new SqlHelperException("Le paramètre 'DatabaseDirectoryPath' dans la partie service est non présent ou vide dans le fichier Parameter.Setup.config");
                }

                if (!IsDedicatedServer)
                {
                    databaseDirectoryBackupPath = SetupParameters.Default.Service.DatabaseDirectoryPath;
                    databaseDirectoryBackupPath = PathUtils.GetPhysicalPath(databaseDirectoryBackupPath);
                }
                else
                {
                    databaseDirectoryBackupPath = GetParameter(_paramNameSqlDatabaseDirectoryPath);
                    if (string.IsNullOrEmpty(databaseDirectoryBackupPath))
                    {
                        databaseDirectoryBackupPath = Path.Combine(GetParameter(_paramNameSqlDatabaseDirectoryPathDefault, _paramNameSetupKey), "Data");
                    }
                }

                // The backup folder sits next to the data folder. D:\Sql\Data becomes
                // D:\Sql\Data\..\Backup\ and is not normalised, so it keeps the "..".
                databaseDirectoryBackupPath = Path.Combine(databaseDirectoryBackupPath, "..\\Backup\\");

                return databaseDirectoryBackupPath;
            }
        }

        #endregion

        /// <summary>
        /// Méthode pour savoir si la base Common côté serveur est à jour
        /// </summary>
        /// <returns>Indique si la clé et le login des CLR existent sur le serveur SQL</returns>
        public BusinessResult<bool> CheckUpgradeCommonBase()
        {
            // Both flags start false, so any error caught below leaves the result false.
            bool existKey = false;
            bool existLogins = false;

            BusinessResult<bool> result = new BusinessResult<bool>();

            try
            {
                using (ConnectBase connect = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    connect.Open();

                    // Vérifie que la clé existe bien.
                    using (SqlCommand cmd = connect.CreateSqlCommand("SELECT name FROM sys.asymmetric_keys WHERE name = N'IWCLRKey'"))
                    {
                        // Both the asymmetric key and the login must be present on the server for
                        // the CLR configuration to count as in place.
                        existKey = cmd.ExecuteScalar() != null;
                    }

                    using (SqlCommand cmd = connect.CreateSqlCommand("SELECT name FROM sys.syslogins WHERE name = N'IWCLR'"))
                    {
                        existLogins = cmd.ExecuteScalar() != null;
                    }
                }
            }
            catch (SqlException ex)
            {
                SqlExceptionHandler.Analyze(ex, result);
            }
            catch (SqlHelperException ex)
            {
                // The helper's own exception is analysed through the SqlException it wraps.
                SqlExceptionHandler.Analyze(ex.InnerException as SqlException, result);
            }

            // The value is set even after an error, so callers must check the violations as well
            // as the boolean.
            result.Value = (existKey & existLogins);

            return result;
        }

        /// <summary>
        /// En fonction du résultat des tests effectués, crée la configuration côté serveur SQL pour les CLR
        /// </summary>
        /// <returns>résultats des tests</returns>
        public BusinessResult UpgradeCommonBase()
        {
            BusinessResult<bool> checkResult = CheckUpgradeCommonBase();

            // The upgrade runs only when the key and the login already exist; otherwise an error
            // violation is added and nothing is executed.
            if (checkResult.Value)
            {
                using (TextReader tr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(_resGetCommonDatabaseVersionCommands)))
                using (ConnectBase connect = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                {
                    connect.Open();
                    string sql = tr.ReadToEnd();

                    using (SqlCommand sqlCmd = connect.CreateSqlCommand(sql))
                    using (IDataReader dataReader = sqlCmd.ExecuteReader())
                    {
                        string deployScriptVersion;
                        string maintenanceScriptVersion;
                        // When the version query returns no row, both versions are empty. The CLR
                        // deployment then always runs.
                        if (dataReader.Read())
                        {
                            deployScriptVersion = dataReader.GetStringValue("VersionCLR");
                            maintenanceScriptVersion = dataReader.GetStringValue("VersionProc");
                        }
                        else
                        {
                            deployScriptVersion = string.Empty;
                            maintenanceScriptVersion = string.Empty;
                        }

                        // The CLR objects are deployed before the maintenance plan is created.
                        RunDeployScript(deployScriptVersion);
                        CreateMaintenancePlan(maintenanceScriptVersion);
                    }
                }
            }
            else
            {
                checkResult.Violations.Add(BusinessErrorKinds.DatabaseRef.DataBaseRefBase, BusinessViolationLevel.Error, ResourceTypes.errors, "Errors.UpdateCommonBaseImpossibleMessage");
            }

            // checkResult, including any added violation, is merged into a plain BusinessResult
            // because callers do not expect a boolean here.
            var ret = new BusinessResult();
            ret.Merge(checkResult);
            return ret;
        }

        /// <summary>
        /// Exécute le fichier Deploy avec la version courante du CLR pour activer les objets CLR
        /// </summary>
        /// <param name="databaseCLRVersion">Version de la base côté serveur en cours</param>
        private void RunDeployScript(string databaseCLRVersion = "")
        {
            bool upgradeRequired = false;

            // An empty version means no CLR is installed yet, so a deployment is required.
            if (!string.IsNullOrEmpty(databaseCLRVersion))
            {
                Version versionDatabaseAssembly;
                // A version that cannot be parsed becomes null, and no upgrade runs in that case.
                if (!Version.TryParse(databaseCLRVersion, out versionDatabaseAssembly))
                {
                    versionDatabaseAssembly = null;
                }

                // The assembly's own version must parse. It is only read when a database version
                // is present, and Version.Parse throws if it does not.
                Version versionScriptProc = Version.Parse(_assemblyScriptVersion);
                if (versionDatabaseAssembly != null && versionDatabaseAssembly < versionScriptProc)
                {
                    upgradeRequired = true;
                }
            }
            else
            {
                upgradeRequired = true;
            }

            if (upgradeRequired)
            {
                // These placeholders in the embedded script are replaced with the common base name
                // and the assembly version before it runs.
                var replaceVariables = new Dictionary<string, string>();
                replaceVariables.Add("$(SqlDatabaseName)", _lanlavikCommonBaseName);
                replaceVariables.Add("$(Version)", _assemblyScriptVersion);

                Assembly assemblySchema = Assembly.GetExecutingAssembly();
                using (TextReader tr = new StreamReader(assemblySchema.GetManifestResourceStream(_resDeployAssemblyCommands)))
                {
                    // The script is run against master, not against the common base named in its
                    // variables.
                    ExecuteScriptStream(FileUtils.CutOutString(tr.ReadToEnd()), MasterBaseName, replaceVariables);
                }
            }
        }
        #region for Clean Upload

        /// <summary>
        /// Méthode permettant la restauration de base de données
        /// </summary>
        /// <param name="backupFile">Chemin et nom du fichier à restaurer</param>
        /// <param name="logicalBaseName">Nom de la base demandée</param>
        /// <param name="pathBase">Chemin de la base de données en cours</param>
        public void RestoreBase(string backupFile, string logicalBaseName, string pathBase)
        {
            // No physical name is given, and the default timeout of 600 applies.
            RestoreBase(backupFile, logicalBaseName, string.Empty, pathBase, 600);
        }

        /// <summary>
        /// Méthode permettant la restauration de base de données
        /// </summary>
        /// <param name="backupFile">Chemin et nom du fichier à restaurer</param>
        /// <param name="logicalBaseName">Nom de la base demandée</param>
        /// <param name="physicalBaseName">Nom physique de la base</param>
        /// <param name="pathBase">Chemin de la base de données en cours</param>
        public void RestoreBase(string backupFile, string logicalBaseName, string physicalBaseName, string pathBase)
        {
            RestoreBase(backupFile, logicalBaseName, physicalBaseName, pathBase, 600);
        }

        /// <summary>
        /// Méthode permettant la restauration de base de données
        /// </summary>
        /// <param name="backupFile">Chemin et nom du fichier à restaurer</param>
        /// <param name="logicalBaseName">Nom de la base demandée</param>
        /// <param name="physicalBaseName">Nom physique de la base</param>
        /// <param name="pathBase">Chemin de la base de données en cours</param>
        /// <param name="ndfFiles">Collection des fichiers NDF pour les systèmes à 2 volumes (Fichier estampille à mettres sur un volume spécifique et pas à la racine).</param>
        public void RestoreBase(string backupFile, string logicalBaseName, string physicalBaseName, string pathBase, IDictionary<string, string> ndfFiles)
        {
            // With NDF files no log path is given. The null values differ from the empty strings
            // used by the other overloads.
            RestoreBase(backupFile, logicalBaseName, physicalBaseName, pathBase, null, ndfFiles, 600, null);
        }

        /// <summary>
        /// Méthode permettant la restauration de base de données
        /// </summary>
        /// <param name="backupFile">Chemin et nom du fichier à restaurer</param>
        /// <param name="logicalBaseName">Nom de la base demandée</param>
        /// <param name="physicalBaseName">Nom physique de la base</param>
        /// <param name="pathBase">Chemin de la base de données en cours</param>
        /// <param name="commandTimeout">Temps mort de la commande Sql</param>
        public void RestoreBase(string backupFile, string logicalBaseName, string physicalBaseName, string pathBase, int commandTimeout)
        {
            // An empty log path is passed rather than null.
            RestoreBase(backupFile, logicalBaseName, physicalBaseName, pathBase, string.Empty, commandTimeout);
        }

        /// <summary>
        /// Méthode permettant la restauration de base de données
        /// </summary>
        /// <param name="backupFile">Chemin et nom du fichier à restaurer</param>
        /// <param name="logicalBaseName">Nom de la base demandée</param>
        /// <param name="physicalBaseName">Nom physique de la base</param>
        /// <param name="pathBase">Chemin de la base de données en cours</param>
        /// <param name="pathLogBase">Chemin physique du fichier de log</param>
        /// <param name="commandTimeout">Temps mort de la commande Sql</param>
        public void RestoreBase(string backupFile, string logicalBaseName, string physicalBaseName, string pathBase, string pathLogBase, int commandTimeout)
        {
            RestoreBase(backupFile, logicalBaseName, physicalBaseName, pathBase, pathLogBase, commandTimeout, null);
        }

        /// <summary>
        /// Méthode permettant la restauration de base de données
        /// </summary>
        /// <param name="backupFile">Chemin et nom du fichier à restaurer</param>
        /// <param name="logicalBaseName">Nom de la base demandée</param>
        /// <param name="physicalBaseName">Nom physique de la base</param>
        /// <param name="ndfFiles">Collection des fichiers NDF pour les systèmes à 2 volumes (Fichier estampille à mettres sur un volume spécifique et pas à la racine).</param>
        /// <param name="commandTimeout">Temps mort de la commande Sql</param>
        public void RestoreBase(string backupFile, string logicalBaseName, string physicalBaseName, IDictionary<string, string> ndfFiles, int commandTimeout)
        {
            // No data path and no log path are given; file placement comes from ndfFiles.
            RestoreBase(backupFile, logicalBaseName, physicalBaseName, null, null, ndfFiles, commandTimeout, null);
        }
        #endregion
    }
}
