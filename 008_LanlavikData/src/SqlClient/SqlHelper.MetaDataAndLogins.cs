namespace Lanlavik.Data.SqlClient
{
    using Lanlavik.Data.Internal;
    using Lanlavik.Data.MWC;
    using Lanlavik.Data.Xml;
    using Lanlavik.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Transactions;
    using System.Xml;

    /// <summary>
    /// Helper class for sql commands.
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Uncompress the database.
        /// </summary>
        /// <param name="dataBaseName">Name of the data base.</param>
        /// <returns>IW result.</returns>
        public BusinessResult UncompressDataBase(string dataBaseName)
        {
            var result = new BusinessResult();
            try
            {
                Requires.NotNullOrEmpty(dataBaseName, nameof(dataBaseName));
                SqlParameter[] parameters = new[] { SqlParameterHelper.GetParameter("eMode", "OFF") };
                result.Merge(this.ExecuteStoredProcedureWithBusinessResult(dataBaseName, "[IW].[PSCompress]", parameters));
            }
            catch (Exception ex)
            {
                // All failures, including a null or empty name, are returned as errors in the
                // result instead of being thrown.
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Compresses or uncompresses indexes.
        /// </summary>
        /// <param name="dataBaseName">Name of the data base.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="timeoutInMinutes">The timeout in minutes.</param>
        /// <returns>
        /// IW result.
        /// </returns>
        public BusinessResult CompressIndexes(string dataBaseName, IndexCompressionMode mode, int timeoutInMinutes)
        {
            var result = new BusinessResult();
            try
            {
                Requires.NotNullOrEmpty(dataBaseName, nameof(dataBaseName));
                // The enum name is sent uppercased as the eMode value, in the same form as the
                // literal "OFF" used by UncompressDataBase.
                SqlParameter[] parameters = new[] { SqlParameterHelper.GetParameter("eMode", mode.ToString().ToUpperInvariant()) };
                // The timeout is given in minutes and converted to seconds, so 5 minutes becomes
                // 300 seconds.
                result.Merge(this.ExecuteStoredProcedureWithBusinessResult(dataBaseName, "[IW].[PSIndexCompression]", parameters, timeoutInMinutes * 60));
            }
            catch (Exception ex)
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets the state of the data base.
        /// </summary>
        /// <param name="dataBaseName">Name of the data base.</param>
        /// <returns>State of the data base.</returns>
        public StateDataBase GetDataBaseState(string dataBaseName)
        {
            StateDataBase state = StateDataBase.Offline;
            try
            {
                ConnectBase connexion = null;
                // With no DataSource set, the connection is built from parts. Otherwise the admin
                // connection string helper is used.
                if (string.IsNullOrEmpty(DataSource))
                {
                    connexion = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
                }
                else
                {
                    string param = GetConnectionStringWithAdminIP(DataSource, MasterBaseName, 0);
                    connexion = new ConnectBase(ConnectionType.AdminIP, param);
                }

                using (connexion)
                {
                    connexion.Open();
                    var bRes = new BusinessResult();
                    using (var esc = new ExtendedSqlCommand(connexion, bRes))
                    {
                        esc.SetParam("name", dataBaseName);
                        esc.CommandText = string.Format(CultureInfo.InvariantCulture, "SELECT name, state, state_desc FROM [master].[sys].[databases] WHERE name = @{0}", "name");
                        try
                        {
                            using (var d = esc.ExecuteReader())
                            {
                                if (d.Read())
                                {
                                    // 127 marks a NULL or missing state column, and in that case
                                    // the Offline default is kept. Enum.Parse on the number string
                                    // accepts values that are not defined in StateDataBase.
                                    var value = DataReaderHelper.GetValue<byte>(d, "state", 127);
                                    if (value != 127)
                                    {
                                        byte state1 = value;
                                        state = (StateDataBase)Enum.Parse(typeof(StateDataBase), state1.ToString(CultureInfo.InvariantCulture), true);
                                    }
                                }
                            }
                        }
                        catch (SqlException ex)
                        {
                            try
                            {
                                SqlExceptionHandler.Analyze(ex, bRes);
                            }
                            catch (SqlCriticalException)
                            {
                                // Only a SqlException judged critical maps to Suspect. Other SQL
                                // errors and any other exceptions leave the Offline default.
                                return StateDataBase.Suspect;
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.Write(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex);
            }

            return state;
        }

        /// <summary>
        /// Runs the service broker command on the base.
        /// </summary>
        /// <param name="baseName">Name of the base (Server.Database)</param>
        /// <param name="action">The action (+ or -).</param>
        public void ServiceBrokerCommand(string baseName, string action)
        {
            this.ServiceBrokerCommand(null, baseName, action);
        }

        /// <summary>
        /// Give open or close instruction to the service broker of the specified base.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="baseName">Name of the base (Server.Database)</param>
        /// <param name="action">The action (+ or -).</param>
        public void ServiceBrokerCommand(ConnectBase connection, string baseName, string action)
        {
            Dictionary<string, string> parametres = new Dictionary<string, string>();
            parametres.Add(_paramNameBaseName, baseName);
            parametres.Add(_paramAction, action);
            var a = Assembly.GetExecutingAssembly();
            // The script is read from an embedded resource. GetManifestResourceStream returns null
            // if the resource name is missing, which makes the StreamReader constructor throw.
            using (var reader = new StreamReader(a.GetManifestResourceStream(_resServiceBrokerCommand)))
            {
                // Without a caller connection, a temporary admin connection to the common base is
                // opened and disposed here. A caller-supplied connection is used as is and is not
                // disposed.
                if (connection == null)
                {
                    using (ConnectBase tmpConnection = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                    {
                        tmpConnection.Open();
                        tmpConnection.ExecuteScriptStream(reader, parametres, GetCommandTimeout(tmpConnection, 70));
                    }
                }
                else
                {
                    connection.ExecuteScriptStream(reader, parametres, GetCommandTimeout(connection, 70));
                }
            }
        }

        /// <summary>
        /// Shrinks the log file.
        /// </summary>
        /// <param name="baseName">Name of the base (Server.Database)</param>
        /// <param name="timeout">The timeout.</param>
        public void ShrinkLogFile(string baseName, int timeout = 30)
        {
            this.ExecuteScriptResource(_resShrinkFileLogCommands, baseName, null, GetCommandTimeout(null, timeout));
        }

        /// <summary>
        /// Gets the data base access mode.
        /// </summary>
        /// <param name="dataBaseName">Name of the data base.</param>
        /// <returns>data Base Access Mode</returns>
        public DataBaseAccessStatus GetDataBaseAccessMode(string dataBaseName)
        {
            DataBaseAccessStatus status = DataBaseAccessStatus.Error;
            if (!string.IsNullOrEmpty(dataBaseName))
            {
                // The transaction is suppressed so this read does not enlist in an ambient
                // transaction of the caller.
                using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
                {
                    using (ConnectBase connection = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
                    {
                        connection.Open();
                        using (SqlCommand command =
                            connection.CreateSqlCommand(
                                "SELECT user_access FROM [sys].[databases] Where [name] = @DBASE"))
                        {
                            command.Parameters.AddWithValue("DBASE", dataBaseName);
                            object result = command.ExecuteScalar();
                            // A database that does not exist returns null and keeps Error.
                            // Otherwise user_access is cast straight to DataBaseAccessStatus.
                            if (result != null)
                            {
                                status = (DataBaseAccessStatus)Convert.ToInt32(result.ToString(), CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Gets the number of connections.
        /// </summary>
        /// <param name="dataBaseName">Name of the data base.</param>
        /// <returns>Number of connection; </returns>
        public int GetNumberOfConnections(string dataBaseName)
        {
            int nbConnections = 0;
            using (ConnectBase connection = new ConnectBase(DataSource, MasterBaseName, string.Empty, string.Empty, ConnectionType.AdminIP))
            {
                connection.Open();
                var businessResult = new BusinessResult();
                using (ExtendedSqlCommand command = new ExtendedSqlCommand(connection, businessResult))
                {
                    command.CommandText = "SELECT COUNT(dbid) as NumberOfConnections FROM sys.sysprocesses WHERE dbid > 0 AND DB_NAME(dbid) = @DBASE GROUP BY  DB_NAME(dbid) ";
                    command.SetParam("DBASE", dataBaseName);
                    try
                    {
                        // The grouped query returns no row for a database without connections, and
                        // the `as int?` conversion turns that null into 0.
                        nbConnections = (command.ExecuteScalar() as int?).GetValueOrDefault();
                    }
                    catch (SqlException ex)
                    {
                        try
                        {
                            SqlExceptionHandler.Analyze(ex, businessResult);
                        }
                        catch (SqlCriticalException)
                        {
                            // A critical SQL error returns 0. Non-critical SQL errors and other
                            // exceptions also end with 0, because the count is never assigned.
                            return 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.Write(ex);
                    }
                }

                return nbConnections;
            }
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="path">Path of file to delete.</param>
        public void DeleteFile(string path)
        {
            try
            {
                ConnectBase connection;
                connection = new ConnectBase(DataSource, _lanlavikCommonBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);

                using (connection)
                {
                    connection.Open();
                    using (SqlCommand sqlCommand = connection.CreateStoredProcCommand("IW.DeleteFile"))
                    {
                        sqlCommand.CommandTimeout = GetCommandTimeout(connection, 0);
                        SqlParameter paramFileName = new SqlParameter("@path", SqlDbType.NVarChar)
                        {
                            Value = path
                        };
                        sqlCommand.Parameters.Add(paramFileName);
                        try
                        {
                            sqlCommand.ExecuteNonQuery();
                        }
                        catch (SqlException ex)
                        {
                            foreach (SqlError err in ex.Errors)
                            {
                                // Only the first error numbered 6522 is turned into a
                                // SqlHelperException built from its message parts; if no error has
                                // that number, the SqlException is wrapped as a whole.
                                if (err.Number == 6522)
                                {
                                    // ToCharArray gives two identical '%' characters, so this
                                    // splits on every single '%', not on the two-character
                                    // sequence "%%".
                                    string[] errTab = err.Message.Split("%%".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    // A message split on "%" with empty pieces dropped must yield
                                    // at least three parts; index 1 and index 2 become the two
                                    // arguments of the thrown exception, and a shorter message
                                    // throws IndexOutOfRangeException instead.
                                    throw new SqlHelperException(errTab[1], errTab[2]);
                                }
                            }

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
        /// Resets the password of the sa user.
        /// </summary>
        /// <returns>An empty string.</returns>
        public string ResetSqlServerSAPassword()
        {
            return this.ResetSqlServerPassword(LoginSA, PassWordSa);
        }

        /// <summary>
        /// Resets the password of the install user.
        /// </summary>
        /// <returns>An empty string.</returns>
        public string ResetSqlServerAdminPassword()
        {
            return this.ResetSqlServerPassword(LoginInstall, PassWordInstall);
        }

        /// <summary>
        /// Resets the password for the sql server user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <returns>An empty string.</returns>
        private string ResetSqlServerPassword(string user, string password)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[2]
                {
                    SqlParameterHelper.GetParameter("User", user),
                    SqlParameterHelper.GetParameter("Password", password)
                };
                // The login name is bracket-quoted and the password is quoted with single quotes
                // through QUOTENAME. That means neither value can end the dynamic ALTER LOGIN
                // statement early. QUOTENAME returns NULL for input longer than 128 characters,
                // which leaves @Command NULL.
                string cmd = "DECLARE @Command nvarchar(max) = N'ALTER LOGIN ' + QUOTENAME(@User) + N' WITH PASSWORD = ' + QUOTENAME(@Password, N''''); EXEC (@Command);";
                // This connects with Windows integrated security and no database name, so the
                // caller's Windows account must be allowed to run ALTER LOGIN.
                using (var conn = new SqlConnection(string.Format(CultureInfo.InvariantCulture, "server={0};database=;Connect Timeout=60;Integrated Security=true", this.DataSource)))
                {
                    using (var command = new SqlCommand(cmd, conn))
                    {
                        command.Parameters.AddRange(parameters);
                        conn.Open();
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (SqlException ex)
            {
                throw new SqlHelperException(ex.Message, ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Test la connexion SQL Server login avec le user et mot de passe passé en parametres.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>
        /// test result
        /// </returns>
        private ConnexionSqlServerTestResult TestSqlServerLogin(string user, string password, ref string connectionString, out string errorMessage)
        {
            errorMessage = string.Empty;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(string.Format(CultureInfo.InvariantCulture, "server={0};database=master;Connect Timeout=60", this.DataSource));
            // Integrated security is used only when both user and password are empty. UserID and
            // Password are still set to empty strings afterwards.
            if (string.IsNullOrEmpty(user) && string.IsNullOrEmpty(password))
            {
                builder.IntegratedSecurity = true;
            }

            builder.UserID = string.IsNullOrEmpty(user) ? string.Empty : user;
            builder.Password = string.IsNullOrEmpty(password) ? string.Empty : password;
            try
            {
                // Ordinal comparison, so a user name that differs from LoginInstall or LoginSA
                // only in case is not masked.
                if (!string.Equals(user, LoginInstall, StringComparison.Ordinal) && !string.Equals(user, LoginSA, StringComparison.Ordinal))
                {
                    connectionString = builder.ConnectionString;
                }
                else
                {
                    // The displayed connection string is masked only for the install and sa
                    // logins, by replacing their known passwords with asterisks. The string
                    // actually used to connect is left unmasked.
                    connectionString = builder.ConnectionString.Replace(PassWordInstall, "**********").Replace(PassWordSa, "**********");
                }

                using (var conn = new SqlConnection(builder.ConnectionString))
                {
                    conn.Open();
                    return ConnexionSqlServerTestResult.Connected;
                }
            }
            catch (InvalidOperationException invalidOperationException)
            {
                errorMessage += invalidOperationException.Source;
                errorMessage += invalidOperationException.Message;
                return ConnexionSqlServerTestResult.Error;
            }
            catch (SqlException sqlError)
            {
                errorMessage += sqlError.Source;
                errorMessage += sqlError.Message;
                // Only SqlException number 10061 is reported as Disabled. Every other SqlException
                // falls through to Error, and exceptions of other types propagate to the caller.
                if (sqlError.Number == 10061)
                {
                    return ConnexionSqlServerTestResult.Disabled;
                }
            }

            return ConnexionSqlServerTestResult.Error;
        }

        /// <summary>
        /// Connects to sql server with integrated security user.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>test result</returns>
        public ConnexionSqlServerTestResult TestSqlServerIntegratedSecurityLogin(ref string connectionString, out string errorMessage)
        {
            return this.TestSqlServerLogin(string.Empty, string.Empty, ref connectionString, out errorMessage);
        }

        /// <summary>
        /// Tests the SQL server admin login.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>test result</returns>
        public ConnexionSqlServerTestResult TestSqlServerAdminLogin(ref string connectionString, out string errorMessage)
        {
            return this.TestSqlServerLogin(LoginInstall, PassWordInstall, ref connectionString, out errorMessage);
        }

        /// <summary>
        /// Connects to sql server with SA user.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>test result</returns>
        public ConnexionSqlServerTestResult TestSqlServerSALogin(ref string connectionString, out string errorMessage)
        {
            return this.TestSqlServerLogin(LoginSA, PassWordSa, ref connectionString, out errorMessage);
        }

        /// <summary>
        /// Adds the meta data.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddMetaData(string logicalDataBaseName, string key, object value)
        {
            Requires.NotNull(key, nameof(key));
            Requires.NotNull(value, nameof(value));

            try
            {
                this.InternalUpdateMetadata(logicalDataBaseName, key, value);
            }
            catch (SqlException ex)
            {
                // On repasse sur l'ancienne méthode pour la compatibilité avec les anciennes bases
                if (IsCouldNotFindStoredProcedureOrFunctionError(ex))
                {
                    this.AddMetaDataCore(logicalDataBaseName, key, value);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds the META data core.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddMetaDataCore(string logicalDataBaseName, string key, object value)
        {
            Requires.NotNull(key, nameof(key));
            Requires.NotNull(value, nameof(value));

            ConnectBase connection = null;
            if (string.IsNullOrEmpty(DataSource))
            {
                connection = new ConnectBase(DataSource, logicalDataBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            else
            {
                string param = GetConnectionStringWithAdminIP(DataSource, logicalDataBaseName, 0);
                connection = new ConnectBase(ConnectionType.AdminIP, param);
            }

            // sp_addextendedproperty fails if the name already exists. Use UpdateMetaData for an
            // existing key.
            string ligneAExecuter = string.Format(CultureInfo.InvariantCulture, "EXEC sys.sp_addextendedproperty @name=N'{0}', @value=N'{1}'", EscapeSqlLiteral(key), EscapeSqlLiteral(value.ToString()));
            using (connection)
            {
                connection.Open();
                connection.ExecuteScriptStream(ligneAExecuter);
            }
        }

        /// <summary>
        /// Updates the meta data.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void UpdateMetaData(string logicalDataBaseName, string key, object value)
        {
            Requires.NotNull(key, nameof(key));
            Requires.NotNull(value, nameof(value));

            try
            {
                this.InternalUpdateMetadata(logicalDataBaseName, key, value);
            }
            catch (SqlException ex)
            {
                // On repasse sur l'ancienne méthode pour la compatibilité avec les anciennes bases
                if (IsCouldNotFindStoredProcedureOrFunctionError(ex))
                {
                    this.UpdateMetaDataCore(logicalDataBaseName, key, value);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Internals the update metadata.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        private void InternalUpdateMetadata(string logicalDataBaseName, string key, object value)
        {
            string ligneAExecuter = string.Format(CultureInfo.InvariantCulture, "EXEC IW.PSExtendedPropertyMAJ @eName=N'{0}', @eValue=N'{1}'", EscapeSqlLiteral(key), EscapeSqlLiteral(value.ToString()));
            this.ExecuteScriptStream(ligneAExecuter, logicalDataBaseName);
        }

        /// <summary>
        /// Updates the MetaData (base method).
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void UpdateMetaDataCore(string logicalDataBaseName, string key, object value)
        {
            Requires.NotNull(key, nameof(key));
            Requires.NotNull(value, nameof(value));

            // sp_updateextendedproperty fails if the name does not exist yet.
            string ligneAExecuter = string.Format(CultureInfo.InvariantCulture, "EXEC sys.sp_updateextendedproperty @name=N'{0}', @value=N'{1}'", EscapeSqlLiteral(key), EscapeSqlLiteral(value.ToString()));
            this.ExecuteScriptStream(ligneAExecuter, logicalDataBaseName);
        }

        /// <summary>
        /// Deletes Meta-Data.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        public void DeleteMetaData(string logicalDataBaseName, string key)
        {
            Requires.NotNull(key, nameof(key));

            try
            {
                // @eAction=0 is the delete form of the same procedure used for add and update.
                this.ExecuteScriptStream(string.Format(CultureInfo.InvariantCulture, "EXEC IW.PSExtendedPropertyMAJ @eName=N'{0}', @eAction=0", EscapeSqlLiteral(key)), logicalDataBaseName);
            }
            catch (SqlException ex)
            {
                // On repasse sur l'ancienne méthode pour la compatibilité avec les anciennes bases
                if (IsCouldNotFindStoredProcedureOrFunctionError(ex))
                {
                    this.DeleteMetaDataCore(logicalDataBaseName, key);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes the meta data core.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="key">The key.</param>
        public void DeleteMetaDataCore(string logicalDataBaseName, string key)
        {
            Requires.NotNull(key, nameof(key));

            ConnectBase connection = null;

            if (string.IsNullOrEmpty(DataSource))
            {
                connection = new ConnectBase(DataSource, logicalDataBaseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            else
            {
                string param = GetConnectionStringWithAdminIP(DataSource, logicalDataBaseName, 0);
                connection = new ConnectBase(ConnectionType.AdminIP, param);
            }

            string ligneAExecuter = string.Format(CultureInfo.InvariantCulture, "EXEC sys.sp_dropextendedproperty @name=N'{0}'", EscapeSqlLiteral(key));
            using (connection)
            {
                connection.Open();
                connection.ExecuteScriptStream(ligneAExecuter);
            }
        }

        /// <summary>
        /// Escapes a value for use inside a SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubling single quotes keeps the value inside an N'...' literal. A null value stays
            // null and is formatted as an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Is the properties exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns><c>true</c> if the stored procedure or object could not be found; otherwise, <c>false</c>.</returns>
        private static bool IsCouldNotFindStoredProcedureOrFunctionError(SqlException ex)
        {
            // Errors 2812 and 208 are the SQL Server errors for a missing stored procedure and a
            // missing object. Only these two trigger the fallback to the sys.*extendedproperty
            // procedures.
            return ex != null
               && ex.Errors != null
               && ex.Errors.OfType<SqlError>().Any(e => e.Number == 2812 || e.Number == 208);
        }

        /// <summary>
        /// Checks the result for version.
        /// </summary>
        /// <param name="baseVersion">The base version.</param>
        /// <returns>The attachment compatibility result.</returns>
        [CLSCompliant(false)]
        public AttachmentVersionCompatibilityResult CheckAttachmentResultForVersion(int baseVersion)
        {
            var srcVersion = this.SqlServerVersion;
            // Servers older than the Sql2016 major version are checked strictly only when they are
            // the Sql2008R2 major: below 661 needs migration, exactly 661 is normal, and anything
            // higher cannot be attached. Every other older server always reports Normal.
            if (srcVersion.Major < SqlServerVersionHelper.Sql2016.Major)
            {
                if (srcVersion.Major == SqlServerVersionHelper.Sql2008R2.Major)
                {
                    if (baseVersion < 661)
                    {
                        return AttachmentVersionCompatibilityResult.Migration;
                    }
                    else if (baseVersion == 661)
                    {
                        return AttachmentVersionCompatibilityResult.Normal;
                    }
                    else
                    {
                        return AttachmentVersionCompatibilityResult.Incompatible;
                    }
                }
                else
                {
                    return AttachmentVersionCompatibilityResult.Normal;
                }
            }

            // For Sql2016 and later, versions from 655 up to 851 need migration, 852 and up are
            // normal, and anything below 655 is incompatible.
            if (baseVersion >= 655 && baseVersion < 852)
            {
                return AttachmentVersionCompatibilityResult.Migration;
            }
            else if (baseVersion >= 852)
            {
                return AttachmentVersionCompatibilityResult.Normal;
            }

            return AttachmentVersionCompatibilityResult.Incompatible;
        }

        /// <summary>
        /// Retrieves the version of sql of the database from its mdf file.
        /// </summary>
        /// <param name="mdfFileName">
        /// The mdf file name.
        /// </param>
        public BusinessResult<int> GetDatabaseFileSqlVersion(string mdfFileName)
        {
            var result = new BusinessResult<int>();

            if (string.IsNullOrEmpty(mdfFileName))
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, "Errors.ArgumentError", mdfFileName ?? "[null]", "mdfFileName");
                result.Value = -1;
            }

            // This also runs after an empty name, so a null or empty name gets both the argument
            // error and the file-not-found error.
            if (!File.Exists(mdfFileName))
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, "Errors.FileNotFound", mdfFileName);
                result.Value = -1;
            }

            // The stored procedure is called only when neither check above added an error.
            if (result.IsSuccess)
            {
                SqlParameter[] parameters = new SqlParameter[1] { SqlParameterHelper.GetParameter("eFileName", mdfFileName) };
                try
                {
                    using (ConnectBase connection = new ConnectBase(this.DataSource, "IW-Master", string.Empty, string.Empty, ConnectionType.AdminIP))
                    {
                        connection.Open();
                        using (SqlCommand command = connection.CreateSqlCommand("[IW].[PSMDFInfo]"))
                        {
                            command.CommandType = CommandType.StoredProcedure;
                            command.CommandTimeout = GetCommandTimeout(connection, 30);
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters);
                            }

                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                // Column index 1 of the last row returned wins. If there are no
                                // rows, Value keeps its default of 0.
                                while (reader.Read())
                                {
                                    result.Value = Convert.ToInt32(reader[1], CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }
                }
                catch (SqlException ex)
                {
                    // SQL errors are recorded in the result rather than thrown. Other exceptions
                    // propagate.
                    SqlExceptionHandler.Analyze(ex, result);
                    return result;
                }

                return result;
            }

            return result;
        }

        /// <summary>
        /// Gets the database file SQL version from header.
        /// </summary>
        /// <param name="mdfFileName">Name of the MDF file.</param>
        /// <returns>The SQL version read from the file header, or -1 on error.</returns>
        public static BusinessResult<int> GetDataBaseFileSqlVersionFromHeader(string mdfFileName)
        {
            var result = new BusinessResult<int>();

            if (string.IsNullOrEmpty(mdfFileName))
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, "Errors.ArgumentError", mdfFileName ?? "[null]", "mdfFileName");
                result.Value = -1;
                return result;
            }

            if (!File.Exists(mdfFileName))
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, "Errors.FileNotFound", mdfFileName);
                result.Value = -1;
                return result;
            }

            try
            {
                // Read the data base file start
                FileStream mdfFileStream = new FileStream(mdfFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                using (BinaryReader reader = new BinaryReader(mdfFileStream))
                {
                    // The first 73828 bytes are skipped, and the 16-bit integer that follows is
                    // taken as the version. A file shorter than 73830 bytes makes ReadBytes return
                    // fewer bytes, and ReadInt16 then throws EndOfStreamException, which the catch
                    // below reports as a read error with -1.
                    reader.ReadBytes(73828);
                    result.Value = reader.ReadInt16();
                }
            }
            catch (Exception e)
            {
                result.AddError(BusinessErrorKinds.DatabaseRef.SqlExecutionError, ResourceTypes.Framework, "Errors.DataBaseFileReadingError", e.Message);
                result.Value = -1;
            }

            return result;
        }

        /// <summary>
        /// Import data from a xml in a sql table.
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="resourceAssemblyName">Name of the resource assembly.</param>
        /// <param name="resourceXmlName">Name of the resource XML.</param>
        /// <exception cref="FormatException">
        /// In case of malformed name of script
        /// </exception>
        private void ImportDataFromXmlRes(string logicalDataBaseName, string resourceAssemblyName, string resourceXmlName)
        {
            string tableToCopy = string.Empty;

            SqlOrXmlRessourceScriptNameWithVersion refConfigXmlScriptWithVersion = null;

            if (SqlOrXmlRessourceScriptNameWithVersion.TryGetSqlRessourceScriptNameWithVersion(resourceXmlName, out refConfigXmlScriptWithVersion))
            {
                // The table name is taken from the resource name and inserted into the SQL text
                // without quoting.
                tableToCopy = refConfigXmlScriptWithVersion.Libelle;
            }
            else
            {
                throw new FormatException(FrameworkResources.Instance.GetString("Errors.ResourceNameFormatError", resourceXmlName));
            }

            string delete = GetSqlDeleteClauseForXmlImport(tableToCopy);

            // The whole destination table is emptied before the bulk load, because the delete
            // clause below is always empty. The delete and the load run on separate connections
            // with no shared transaction, so a failed load leaves the table empty.
            this.ExecuteScriptStream(string.Format(CultureInfo.InvariantCulture, "DELETE FROM {0} {1}", tableToCopy, delete), logicalDataBaseName);

            using (SqlConnection sqlConnection = GetSqlConnectionWithAdminIP(DataSource, logicalDataBaseName))
            {
                sqlConnection.Open();
                using (Stream s = Assembly.Load(resourceAssemblyName).GetManifestResourceStream(resourceXmlName))
                {
                    XmlReaderSettings setting = new XmlReaderSettings();
                    setting.IgnoreComments = true;
                    setting.IgnoreProcessingInstructions = true;
                    setting.IgnoreWhitespace = true;
                    using (XmlReader r = XmlReader.Create(s, setting))
                    {
                        using (SqlBulkCopy bcp = new SqlBulkCopy(sqlConnection))
                        {
                            XmlDataReader reader = new XmlDataReader(r);
                            if (reader != null)
                            {
                                // Reading the schema first makes a bad schema fail before any rows
                                // are sent.
                                reader.GetSchemaTable(); // Permet d'avoir une erreur en cas de schema faux.
                                // 600 seconds, which is ten minutes, for the bulk load.
                                bcp.BulkCopyTimeout = 600;
                                bcp.DestinationTableName = tableToCopy;
                                bcp.WriteToServer(reader);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets th sql delete clause for XML import.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>The delete clause to add to the clear script.</returns>
        private static string GetSqlDeleteClauseForXmlImport(string tableName)
        {
            return string.Empty;
        }

        /// <summary>
        /// Update or create data base schema from a list of name of resource file (just names of the schemas,
        /// without differential nor _sql).
        /// </summary>
        /// <param name="dataSource">Datasource to be acted on.</param>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="schemaNames">Names of the schemas.</param>
        /// <param name="resourceAssemblyName">Name of the resource assembly.</param>
        /// <returns>First version number of the schema, or -1 if none</returns>
        /// <exception cref="ApplicationException">
        /// Error if no file is found
        /// </exception>
        public static BusinessResult<Version> UpgradeOrCreateSchemas(string dataSource, string logicalDataBaseName, Collection<string> schemaNames, string resourceAssemblyName)
        {
            // The default search functions pick the differential and full scripts from the
            // resource assembly.
            return UpgradeOrCreateSchemas(dataSource, logicalDataBaseName, schemaNames, resourceAssemblyName, SearchDifferentialScriptNames, SearchFullScriptNames);
        }

        /// <summary>
        /// Update or create data base schema from a list of name of resource file (just names of the schemas,
        /// without differential nor _sql).
        /// </summary>
        /// <param name="dataSource">Datasource to update</param>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="schemaNames">Names of the schemas.</param>
        /// <param name="resourceAssemblyName">Name of the resource assembly.</param>
        /// <param name="searchDifferentialScriptNames">The search differential script names.</param>
        /// <param name="searchfullScriptNames">The searchfull script names.</param>
        /// <returns>First version number of the schema, or -1 if none</returns>
        /// <exception cref="ApplicationException">Error if no file is found</exception>
        internal static BusinessResult<Version> UpgradeOrCreateSchemas(
            string dataSource,
            string logicalDataBaseName, 
            Collection<string> schemaNames, 
            string resourceAssemblyName, 
            Func<Assembly, IOrderedEnumerable<string>> searchDifferentialScriptNames, 
            Func<Assembly, IOrderedEnumerable<string>> searchfullScriptNames)
        {
            // A fresh helper bound to the given data source does the work. The upgrade runs
            // against that data source only.
            SqlHelper helper = new SqlHelper(dataSource);
            return helper.UpgradeOrCreateSchemas(logicalDataBaseName, schemaNames, resourceAssemblyName, searchDifferentialScriptNames, searchfullScriptNames);
        }

        /// <summary>
        /// Update or create data base schema from a list of name of resource file (just names of the schemas,
        /// without differential nor _sql).
        /// </summary>
        /// <param name="logicalDataBaseName">Name of the logical data base.</param>
        /// <param name="schemaNames">Names of the schemas.</param>
        /// <param name="resourceAssemblyName">Name of the resource assembly.</param>
        /// <returns>First version number of the schema,or -1 if none</returns>
        /// <exception cref="ApplicationException">
        /// Error if no file is found
        /// </exception>
        internal BusinessResult<Version> UpgradeOrCreateSchemas(string logicalDataBaseName, Collection<string> schemaNames, string resourceAssemblyName)
        {
            return this.UpgradeOrCreateSchemas(logicalDataBaseName, schemaNames, resourceAssemblyName, SearchDifferentialScriptNames, SearchFullScriptNames);
        }
    }
}
