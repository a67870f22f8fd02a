namespace Lanlavik.Data.SqlClient
{
    using Diagnostics;
    using Lanlavik;
    using Lanlavik.Data;
    using Lanlavik.Data.SqlClient.FullText;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Transactions;

    /// <summary>
    /// Helper for basic sql data base action
    /// </summary>
    public partial class SqlHelper : ISqlHelperCheckDataBaseSize, ISqlServerVersionProvider
    {
        /// <summary>
        /// Express Edition
        /// </summary>
        public static readonly string ExpressEdition = "Express Edition";

        public static readonly string ExpressEditionWithMstudio = "Express Edition with Advanced Services";

        public static readonly string StandardEdition = "Standard Edition";

        public static readonly string WorkGroupEdition = "Workgroup Edition";

        public static readonly string EnterpriseEdition = "Enterprise Edition";

        public static readonly string EnterpriseEvalEdition = "Enterprise Evaluation Edition";

        public static readonly string DevEdition = "Developer Edition";

        public static readonly double ExpressEditionId = -1.592396055E+09;

        public static readonly double ExpressEditionWithMstudioId = -1.33711905E+08;

        public static readonly double StandardEditionId = -1.53472676E+09;

        public static readonly double WorkGroupEditionId = 1.333529388E+09;

        public static readonly double EnterpriseEditionId = 1.804890536E+09;

        public static readonly double EnterpriseEvalEditionId = 6.10778273E+08;

        public static readonly double DevEditionId = -2.11799531E+09;

        public static readonly double EntreprisePerCoreEditionId = 1.87246067E+09;

        public static readonly double BusinessIntelligenceEditionId = 2.84895786E+08;

        internal static readonly string _lanlavikCommonBaseName = "IW-Master";

        internal static readonly string _proceduresVersion = "205";

        internal static readonly string MasterBaseName = "master";

        internal static string _loginInstall = null;

        internal static string _passWordInstall = null;

        private static string _loginSA = "sa";

        private static string _passWordSa = string.Empty;

        private static bool _isDatabaseDirectoryLogPathSamePathAsDatabaseDirectoryPath = false;

        #region HandleRessourceEventArgs

        internal class HandleRessourceEventArgs : EventArgs
        {
            /// <summary>
            /// DataSource de la base a creer
            /// </summary>
            public string LogicalDataBaseName { get; set; }

            /// <summary>
            /// Le nom de la DLL contenant les ressources d'installation SQL (et ses dépendance)
            /// </summary>
            /// <remarks>String.Empty pour dire l'assembly en cours</remarks>
            public string ResourceAssemblyName { get; set; }

            /// <summary>
            /// Le nom de la ressource contenant le script SQL de création
            /// </summary>
            public string ResourceName { get; set; }
        }

        #endregion HandleRessourceEventArgs

        #region Misc

        /// <summary>
        /// Determines whether user with specified role exists.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>
        ///     <c>true</c> if exists table the specified table name; otherwise, <c>false</c>.
        /// </returns>
        internal static bool ExistsUserWithRole(string dataSource,
                                                string baseName,
                                                string userName,
                                                string roleName)
        {
            Requires.NotNullOrEmpty(dataSource, "dataSource");
            Requires.NotNullOrEmpty(baseName, "baseName");
            Requires.NotNullOrEmpty(userName, "userName");

            Boolean vExists = false;

            using (ConnectBase vConnectBase = new ConnectBase(dataSource, baseName, ConnectionType.AdminIP))
            {
                vConnectBase.Open();

                // The LEFT OUTER JOINs keep users with no role membership, so a user without roles
                // is still found when @roleName is null.
                const String vSql = @"SELECT TOP 1
                                    U.name, R.name
                                    FROM sys.database_principals AS U
                                    LEFT OUTER JOIN sys.database_role_members AS DRM
                                    ON U.principal_id = DRM.member_principal_id
                                    LEFT OUTER JOIN sys.database_principals AS R
                                    ON R.principal_id = DRM.role_principal_id
                                    WHERE(u.type LIKE 'S' OR u.type LIKE 'U')
                                    AND u.name = @userName
                                    AND(ISNULL(@roleName, null) is null OR R.name = @roleName)";

                using (SqlCommand vSqlCommand = vConnectBase.CreateSqlCommand(vSql))
                {
                    vSqlCommand.CommandTimeout = GetCommandTimeout(vConnectBase);

                    SqlParameter vEUserName = new SqlParameter("@userName", SqlDbType.NVarChar);
                    vEUserName.Value = userName;
                    vSqlCommand.Parameters.Add(vEUserName);

                    SqlParameter vERoleName = new SqlParameter("@roleName", SqlDbType.NVarChar);

                    // An empty or null role is sent as DBNull, so the role filter drops out and
                    // the query only checks that the user exists.
                    if (roleName.IsNullOrEmpty())
                    {
                        vERoleName.Value = DBNull.Value;
                    }
                    else
                    {
                        vERoleName.Value = roleName;
                    }

                    vSqlCommand.Parameters.Add(vERoleName);

                    // Only HasRows is read; TOP 1 keeps the result to one row even when the user
                    // belongs to several roles.
                    SqlDataReader vDatareader = vSqlCommand.ExecuteReader();

                    vExists = vDatareader.HasRows;
                }
            }

            return vExists;
        }

        /// <summary>
        /// Drops the user if exists.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="userName">Name of the user.</param>
        internal static void DropUserIfExists(string dataSource,
                                              string baseName,
                                              string userName)
        {
            Requires.NotNullOrEmpty(dataSource, "dataSource");
            Requires.NotNullOrEmpty(baseName, "baseName");
            Requires.NotNullOrEmpty(userName, "userName");

            using (ConnectBase vConnectBase = new ConnectBase(dataSource, baseName, ConnectionType.AdminIP))
            {
                vConnectBase.Open();

                // DROP USER cannot take a parameter as its name, so the statement is built on the
                // server with QUOTENAME and run through sp_executesql; the name stays
                // bracket-quoted and is never concatenated in C#.
                const String vSql = @"IF EXISTS(SELECT 1 FROM sys.sysusers WHERE [Name] = @userName)
                                    BEGIN
                                        DECLARE @vScript NVarChar(max)
                                        SELECT @vScript = 'DROP USER ' + QUOTENAME(@userName)
    
                                        EXEC sys.sp_executesql @vScript
                                    END";

                using (SqlCommand vSqlCommand = vConnectBase.CreateSqlCommand(vSql))
                {
                    vSqlCommand.CommandTimeout = GetCommandTimeout(vConnectBase);

                    // The name is given without the '@' prefix; it must still match @userName in
                    // the batch text.
                    SqlParameter vEUserName = new SqlParameter("userName", SqlDbType.NVarChar);
                    vEUserName.Value = userName;
                    vSqlCommand.Parameters.Add(vEUserName);

                    vSqlCommand.ExecuteNonQuery();
                }
            }
        }

        #endregion Misc

        #region FullText

        /// <summary>
        /// Creates the full text catalog.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="isAccentSensitivive">if set to <c>true</c> [is accent sensitivive].</param>
        /// <param name="ownerName">Name of the owner.</param>
        public void CreateFullTextCatalog(string databaseName, string catalogName, bool isAccentSensitivive, string ownerName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eCatalogName", catalogName);
            vSqlParams[1] = new SqlParameter("@eAction", "CREATE");
            vSqlParams[2] = new SqlParameter("@eOwnerName", ownerName);
            vSqlParams[3] = new SqlParameter("@eIsAccentSensitive", isAccentSensitivive);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextCatalog]", vSqlParams);
        }

        /// <summary>
        /// Drops the full text catalog.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        public void DropFullTextCatalog(string databaseName, string catalogName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eCatalogName", catalogName);
            vSqlParams[1] = new SqlParameter("@eAction", "DROP");
            vSqlParams[2] = new SqlParameter("@eOwnerName", DBNull.Value);
            vSqlParams[3] = new SqlParameter("@eIsAccentSensitive", DBNull.Value);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextCatalog]", vSqlParams);
        }

        /// <summary>
        /// Same call as DropFullTextCatalog with the "FORCE DROP" verb; what the procedure does
        /// differently for it is decided on the server.
        /// </summary>
        public void ForceDropFullTextCatalog(string databaseName, string catalogName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eCatalogName", catalogName);
            vSqlParams[1] = new SqlParameter("@eAction", "FORCE DROP");
            vSqlParams[2] = new SqlParameter("@eOwnerName", DBNull.Value);
            vSqlParams[3] = new SqlParameter("@eIsAccentSensitive", DBNull.Value);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextCatalog]", vSqlParams);
        }

        /// <summary>
        /// Rebuilds the full text catalog.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        public void RebuildFullTextCatalog(string databaseName, string catalogName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eCatalogName", catalogName);
            vSqlParams[1] = new SqlParameter("@eAction", "REBUILD");
            vSqlParams[2] = new SqlParameter("@eOwnerName", DBNull.Value);
            vSqlParams[3] = new SqlParameter("@eIsAccentSensitive", DBNull.Value);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextCatalog]", vSqlParams);
        }

        /// <summary>
        /// Reorganizes the full text catalog.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        public void ReorganizeFullTextCatalog(string databaseName, string catalogName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eCatalogName", catalogName);
            vSqlParams[1] = new SqlParameter("@eAction", "REORGANIZE");
            vSqlParams[2] = new SqlParameter("@eOwnerName", DBNull.Value);
            vSqlParams[3] = new SqlParameter("@eIsAccentSensitive", DBNull.Value);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextCatalog]", vSqlParams);
        }

        /// <summary>
        /// Enables the full text index.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        public void EnableFullTextIndex(string databaseName, string tableName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "ENABLE");
            // The procedure takes a mode even for ENABLE and DISABLE, so an empty string is passed
            // rather than leaving the parameter out.
            vSqlParams[2] = new SqlParameter("@eMode", string.Empty);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams);
        }

        /// <summary>
        /// Disables the full text index.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        public void DisableFullTextIndex(string databaseName, string tableName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "DISABLE");
            vSqlParams[2] = new SqlParameter("@eMode", string.Empty);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams);
        }

        /// <summary>
        /// Sets the full text index change tracking.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="mode">The mode.</param>
        public void SetFullTextIndexChangeTracking(string databaseName, string tableName, ChangeTrackingMode mode)
        {
            // The array is indexed by the enum's integer value, so the order here must follow the
            // ChangeTrackingMode declaration; a mode whose value is outside 0..2 throws
            // IndexOutOfRangeException.
            String[] vModes = { "MANUAL", "AUTO", "OFF" };

            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "CHANGE TRACKING");
            vSqlParams[2] = new SqlParameter("@eMode", vModes[(int)mode]);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams);
        }

        /// <summary>
        /// Starts the full text index population.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="mode">The mode.</param>
        public void StartFullTextIndexPopulation(string databaseName, string tableName, StartPopulationMode mode)
        {
            // Indexed by the StartPopulationMode value, as in SetFullTextIndexChangeTracking;
            // changing the enum order changes which population verb is sent.
            String[] vModes = { "FULL", "INCREMENTAL", "UPDATE" };

            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "START POPULATION");
            vSqlParams[2] = new SqlParameter("@eMode", vModes[(int)mode]);

            // Population uses a 600 second command timeout instead of the default, unlike the
            // other full-text calls.
            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams, 600);
        }

        /// <summary>
        /// Adds the stop word full text stop list.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="stoplistName">Name of the stoplist.</param>
        /// <param name="stopword">The stopword.</param>
        /// <param name="language">Language of the stopword (e.g.french)</param>
        public void AddStopWordFullTextStopList(string databaseName, string stoplistName, string stopword, string language)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eStopList", stoplistName);
            vSqlParams[1] = new SqlParameter("@eAction", "ADD");
            vSqlParams[2] = new SqlParameter("@eWord", stopword);
            vSqlParams[3] = new SqlParameter("@eLanguage", language);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexStopList]", vSqlParams);
        }

        /// <summary>
        /// Drops the stop word full text stop list.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="stoplistName">Name of the stoplist.</param>
        /// <param name="stopword">The stopword.</param>
        /// <param name="language">Language of the stopword (e.g.french)</param>
        public void DropStopWordFullTextStopList(string databaseName, string stoplistName, string stopword, string language)
        {
            SqlParameter[] vSqlParams = new SqlParameter[4];
            vSqlParams[0] = new SqlParameter("@eStopList", stoplistName);
            vSqlParams[1] = new SqlParameter("@eAction", "DROP");
            vSqlParams[2] = new SqlParameter("@eWord", stopword);
            vSqlParams[3] = new SqlParameter("@eLanguage", language);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexStopList]", vSqlParams);
        }

        /// <summary>
        /// Sets the full text index stop list off.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        public void SetFullTextIndexStopListOff(string databaseName, string tableName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "SET STOPLIST");
            vSqlParams[2] = new SqlParameter("@eMode", "OFF");

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams);
        }

        /// <summary>
        /// Sets the full text index stop list system.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        public void SetFullTextIndexStopListSystem(string databaseName, string tableName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "SET STOPLIST");
            vSqlParams[2] = new SqlParameter("@eMode", "SYSTEM");

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams);
        }

        /// <summary>
        /// Sets the full text index stop list.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="stoplistName">Name of the stoplist.</param>
        public void SetFullTextIndexStopList(string databaseName, string tableName, string stoplistName)
        {
            SqlParameter[] vSqlParams = new SqlParameter[3];
            vSqlParams[0] = new SqlParameter("@eTable", tableName);
            vSqlParams[1] = new SqlParameter("@eAction", "SET STOPLIST");
            // For "SET STOPLIST" the mode carries either OFF, SYSTEM or a stop list name, so a
            // stop list actually called OFF or SYSTEM could not be set through this method.
            vSqlParams[2] = new SqlParameter("@eMode", stoplistName);

            ExecuteStoredProcedure(databaseName, "[IW].[PSFullTextIndexChange]", vSqlParams);
        }

        /// <summary>
        /// Gets the full text info.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns>Collection of FullTextInfo</returns>
        public Collection<FullTextInfo> GetFullTextInfo(string databaseName)
        {
            return GetFullTextInfo(databaseName, null, null);
        }

        /// <summary>
        /// Gets the full text info.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>Collection of FullTextInfo</returns>
        public Collection<FullTextInfo> GetFullTextInfo(string databaseName, string catalogName, string tableName)
        {
            Collection<FullTextInfo> vInfos = new Collection<FullTextInfo>();

            using (ConnectBase vConnectBase = new ConnectBase(DataSource, databaseName, ConnectionType.AdminIP))
            {
                vConnectBase.Open();

                using (SqlCommand vSqlCommand = vConnectBase.CreateSqlCommand("SELECT * from [IW].[ftFullTextInfo] (@catalogName, @tablename)"))
                {
                    SqlParameter[] vSqlParams = new SqlParameter[2];

                    if (!string.IsNullOrWhiteSpace(catalogName))
                    {
                        vSqlParams[0] = new SqlParameter("@catalogName", catalogName);
                    }
                    else
                    {
                        vSqlParams[0] = new SqlParameter("@catalogName", DBNull.Value);
                    }

                    if (!string.IsNullOrWhiteSpace(tableName))
                    {
                        vSqlParams[1] = new SqlParameter("@tablename", tableName);
                    }
                    else
                    {
                        vSqlParams[1] = new SqlParameter("@tablename", DBNull.Value);
                    }

                    vSqlCommand.Parameters.AddRange(vSqlParams);

                    using (SqlDataReader vReader = vSqlCommand.ExecuteReader())
                    {
                        while (vReader.Read())
                        {
                            // Every column except StartTime and LastPopulated is read with a
                            // non-null getter, so a NULL in any of those columns throws
                            // SqlNullValueException. Integer flags are turned into booleans with
                            // "> 0".
                            vInfos.Add(new FullTextInfo
                            {
                                IsEnabled = vReader.GetInt32(vReader.GetOrdinal("IsEnabled")) > 0,
                                CatalogName = vReader.GetString(vReader.GetOrdinal("CatalogName")),
                                TableName = vReader.GetString(vReader.GetOrdinal("TableName")),
                                IndexSizeMB = vReader.GetInt32(vReader.GetOrdinal("IndexSizeMB")),
                                IsAccentSensitive = vReader.GetInt32(vReader.GetOrdinal("IsAccentSensitive")) > 0,
                                UniqueKeyCount = vReader.GetInt32(vReader.GetOrdinal("UniqueKeyCount")),
                                RowCountThousands = vReader.GetInt32(vReader.GetOrdinal("RowCountThousands")),
                                IsClusteredIndexScan = vReader.GetBoolean(vReader.GetOrdinal("IsClusteredIndexScan")),
                                ImportStatus = vReader.GetInt32(vReader.GetOrdinal("ImportStatus")) > 0,
                                CurrentState = vReader.GetString(vReader.GetOrdinal("CurrentState")),
                                IsPaused = vReader.GetBoolean(vReader.GetOrdinal("IsPaused")),
                                PopulationStatus = vReader.GetString(vReader.GetOrdinal("PopulationStatus")),
                                PopulationType = vReader.GetString(vReader.GetOrdinal("PopulationType")),
                                StatusOfPopulation = vReader.GetString(vReader.GetOrdinal("StatusOfPopulation")),
                                CompletionType = vReader.GetString(vReader.GetOrdinal("CompletionType")),
                                QueuePopulationType = vReader.GetString(vReader.GetOrdinal("QueuePopulationType")),
                                StartTime = vReader.IsDBNull(vReader.GetOrdinal("StartTime")) ? DateTime.MinValue : vReader.GetDateTime(vReader.GetOrdinal("StartTime")),
                                LastPopulated = vReader.IsDBNull(vReader.GetOrdinal("LastPopulated")) ? DateTime.MinValue : vReader.GetDateTime(vReader.GetOrdinal("LastPopulated")),
                            }
                            );
                        }
                    }
                }
            }

            return vInfos;
        }

        #endregion FullText

        #region Compatibility

        /// <summary>
        /// Enables the sql2016 compatibility.
        /// </summary>
        /// <param name="dataBaseName">Name of data base.</param>
        public void EnableSql2016Compatibility(string dataBaseName)
        {
            Requires.NotNullOrEmpty(dataBaseName, "databaseName");
            EnableCompatibility(dataBaseName, DatabaseCompatibilityLevelHelper.SqlServer2016);
        }

        /// <summary>
        /// Enables the sql2008 compatibility.
        /// </summary>
        /// <param name="dataBaseName">Name of data base.</param>
        public void EnableSql2008Compatibility(string dataBaseName)
        {
            Requires.NotNullOrEmpty(dataBaseName, "databaseName");
            EnableCompatibility(dataBaseName, DatabaseCompatibilityLevelHelper.SqlServer2008);
        }

        /// <summary>
        /// Enables the sqlServer compatibility with version.
        /// </summary>
        /// <param name="dataBaseName">Nom de la base de données sur laquelle on veut activer le mode de compatibilité</param>
        /// <param name="level">Le niveau de compatibilité</param>
        private void EnableCompatibility(string dataBaseName,int level)
        {
            Requires.NotNullOrEmpty(dataBaseName, "databaseName");

            List<SqlParameter> vParamsPS = new List<SqlParameter>
            {
                    new SqlParameter(_paramDataBaseName, dataBaseName),
                    new SqlParameter(_paramLevelOfCompatibility, level)
            };

            try
            {
                // The ambient transaction is suppressed so this call is not enlisted in a caller's
                // transaction.
                using (TransactionScopeHelper.GetNewTransactionScope(TransactionScopeOption.Suppress))
                {
                    ExecuteStoredProcedure(SqlHelper._lanlavikCommonBaseName, _resEnableSQL2016Compatibility, vParamsPS.ToArray());
                }
            }
            catch (SqlException vSqlException)
            {
                // Only SqlException is wrapped; other exceptions pass through unchanged.
                throw new SqlHelperException(vSqlException.Message, vSqlException);
            }
        }

        #endregion Compatibility

        #region DataBaseCacheExclusion

        /// <summary>
        /// Add DataBase Into Cache Exclusion
        /// </summary>
        /// <param name="dataBaseName">Database name</param>
        /// <returns>BusinessResult</returns>
        public BusinessResult AddDataBaseIntoCacheExclusion(string dataBaseName)
        {
            BusinessResult vResult = new BusinessResult();

            List<SqlParameter> vParams = new List<SqlParameter>
            {
                    new SqlParameter(_paramCacheDBExclusionAction, SqlDbType.NVarChar) { Value = "Add" },
                    new SqlParameter(_paramCacheDBExclusionDataBaseName, SqlDbType.NVarChar) { Value = dataBaseName }
            };
            vResult.Merge(ExecuteStoredProcedures<string>(_lanlavikCommonBaseName, _psCacheDBExclusionProcSto, vParams.ToArray(), 30));

            return vResult;
        }

        /// <summary>
        /// Get all database in cache exclusion
        /// </summary>
        /// <returns>List of  database with its */number of Hit in database control cache validity panel</returns>
        public BusinessResult<Collection<string>> GetDataBaseInCacheExclusion()
        {
            return GetDataBaseInCacheExclusion(string.Empty);
        }

        /// <summary>
        /// Get database in cache exclusion
        /// </summary>
        /// <param name="dataBaseName">database name</param>
        /// <returns>List of  database with its */number of Hit in database control cache validity panel</returns>
        public BusinessResult<Collection<string>> GetDataBaseInCacheExclusion(string dataBaseName)
        {
            // An empty or null name is sent as DBNull; the no-argument overload uses this to
            // request all databases.
            object DBNameValue = DBNull.Value;

            if (!string.IsNullOrEmpty(dataBaseName))
            {
                DBNameValue = dataBaseName;
            }


            List<SqlParameter> vParams = new List<SqlParameter>
            {
                    new SqlParameter(_paramCacheDBExclusionAction, SqlDbType.NVarChar) { Value = "Get" },
                    new SqlParameter(_paramCacheDBExclusionDataBaseName, SqlDbType.NVarChar) { Value = DBNameValue }
            };

            return ExecuteStoredProcedures<string>(_lanlavikCommonBaseName, _psCacheDBExclusionProcSto, vParams.ToArray(), 30, GetGetCacheExclusionTableFromDataReader);
        }

        /// <summary>
        /// Delete Database Cache Exclusion
        /// </summary>
        /// <param name="dataBaseName">database name</param>
        /// <returns>BusinessResult</returns>
        public BusinessResult DeleteDataBaseCacheExclusion(string dataBaseName)
        {
            BusinessResult vResult = new BusinessResult();

            List<SqlParameter> vParams = new List<SqlParameter>
            {
                    new SqlParameter(_paramCacheDBExclusionAction, SqlDbType.NVarChar) { Value = "Del" },
                    new SqlParameter(_paramCacheDBExclusionDataBaseName, DBNull.Value) { Value = dataBaseName }
            };
            vResult.Merge(ExecuteStoredProcedures<string>(_lanlavikCommonBaseName, _psCacheDBExclusionProcSto, vParams.ToArray(), 30));

            return vResult;
        }

        /// <summary>
        /// Get cache Exclusion table from Data reader
        /// </summary>
        /// <param name="dataReader">DataReader</param>
        /// <returns>Collection Of string </returns>
        private Collection<string> GetGetCacheExclusionTableFromDataReader(SqlDataReader dataReader)
        {
            Collection<string> vDataBaseList = new Collection<string>();

            if (dataReader != null)
            {
                while (dataReader.Read())
                {
                    // Rows whose DBName is NULL or empty are skipped, so the collection holds only
                    // named databases.
                    var vElement = dataReader["DBName"] as string ?? string.Empty;
                    if (!string.IsNullOrEmpty(vElement))
                    {
                        vDataBaseList.Add(vElement);
                    }
                }
            }

            return vDataBaseList;
        }

        /// <summary>
        /// Without a reader function the procedure still runs but Value stays null. SqlException,
        /// and SqlHelperException wrapping one, are turned into result errors; any other exception
        /// propagates after the connection is closed.
        /// </summary>
        private BusinessResult<Collection<T>> ExecuteStoredProcedures<T>(string baseName, string procStoKey, SqlParameter[] parameters, int commandTimeout, Func<SqlDataReader, Collection<T>> func = null)
        {
            BusinessResult<Collection<T>> vResult = new BusinessResult<Collection<T>>();
            vResult.Value = null;

            ConnectBase vConnectBase;
            // Without a DataSource the connection is built from the base name alone.
            if (!string.IsNullOrEmpty(DataSource))
            {
                vConnectBase = new ConnectBase(DataSource, baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            else
            {
                vConnectBase = new ConnectBase(baseName, string.Empty, string.Empty, ConnectionType.AdminIP);
            }
            vConnectBase.Open();

            try
            {
                using (SqlCommand vSqlCommand = vConnectBase.CreateStoredProcCommand(procStoKey))
                {
                    vSqlCommand.CommandType = CommandType.StoredProcedure;
                    vSqlCommand.CommandTimeout = GetCommandTimeout(vConnectBase, commandTimeout);
                    if (parameters != null)
                    {
                        vSqlCommand.Parameters.AddRange(parameters);
                    }
                    using (SqlDataReader dataReader = vSqlCommand.ExecuteReader())
                    {
                        if (func != null)
                        {
                            vResult.Value = func(dataReader);
                        }
                    }
                }
            }
            catch (SqlException vSqlException)
            {
                SqlExceptionHandler.Analyze(vSqlException, vResult);
            }
            catch (SqlHelperException ex)
            {
                // If the inner exception is not a SqlException, null is passed to Analyze.
                SqlExceptionHandler.Analyze(ex.InnerException as SqlException, vResult);
            }
            finally
            {
                vConnectBase.Close();
            }

            return vResult;
        }

        #endregion DataBaseCacheExclusion
    }
}
