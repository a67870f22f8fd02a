-- Deploys the common database $(SqlDatabaseName) (IW-Master) and its schema IW, then records the deployed version
-- $(Version) (VersionCLR) as an extended property of that database. SqlHelper.UpgradeCommonBase runs it against
-- master, on a server whose key IWCLRKey and login IWCLR exist. Plainest form: the SQL CLR assembly IW.SqlServer is
-- not in this tree, so the procedures of IW-Master that the jobs call and that T-SQL can do are T-SQL here: the domain
-- lookups (IW.GetApplicationDomains, IW.PSGetApplicationDomains), the list of the databases (IW.GetDataBasesList) and
-- the checkpoint (ZALNETRO.DatabaseCheckpoint, the name that SqlHelper calls). Those that need the assembly's file
-- access (IW.RenameFile, ZALNETRO.ReadFileLength, CopyFile, ExistFile, GetAccessFile, ...) are not deployed.
IF DB_ID(N'$(SqlDatabaseName)') IS NULL
    CREATE DATABASE [$(SqlDatabaseName)];
GO
USE [$(SqlDatabaseName)];
GO
IF SCHEMA_ID(N'IW') IS NULL
    EXEC (N'CREATE SCHEMA [IW]');
GO
IF SCHEMA_ID(N'ZALNETRO') IS NULL
    EXEC (N'CREATE SCHEMA [ZALNETRO]');
GO
IF OBJECT_ID(N'[IW].[GetApplicationDomains]', N'P') IS NOT NULL
    DROP PROCEDURE [IW].[GetApplicationDomains];
GO
-- The domains ([IP].[Domain]) of the databases that carry an ApplicationName extended property: database,
-- application, data set label, version, domain id, domain name, disabled. Each parameter given filters them; a
-- client id keeps the domains that one of its licences ([IP].[Licence]) names.
CREATE PROCEDURE [IW].[GetApplicationDomains]
    @ApplicationName nvarchar(128) = NULL,
    @DomainId int = NULL,
    @ClientId nvarchar(128) = NULL,
    @DataSetLabelParam nvarchar(128) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    CREATE TABLE #domains (DataBaseName sysname, ApplicationName nvarchar(128), DataSetLabel nvarchar(128),
        VersionBase nvarchar(128), DomainId int, DomainName nvarchar(256), IsDisabled bit);
    DECLARE @database sysname, @sql nvarchar(max);
    DECLARE databases CURSOR LOCAL FAST_FORWARD FOR SELECT [name] FROM sys.databases WHERE database_id > 4 AND state = 0;
    OPEN databases;
    FETCH NEXT FROM databases INTO @database;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @sql = N'USE ' + QUOTENAME(@database) + N';
IF OBJECT_ID(N''[IP].[Domain]'', N''U'') IS NOT NULL
    EXEC (N''INSERT INTO #domains
    SELECT DB_NAME(), CAST(a.[value] AS nvarchar(128)), ISNULL(CAST(l.[value] AS nvarchar(128)), N''''''''),
        ISNULL(CAST(v.[value] AS nvarchar(128)), N''''''''), d.[Id], d.[Name], CASE WHEN d.[IsActivated] = 1 THEN 0 ELSE 1 END
    FROM [IP].[Domain] AS d
    JOIN sys.extended_properties AS a ON a.class = 0 AND a.[name] = N''''ApplicationName''''
    LEFT JOIN sys.extended_properties AS l ON l.class = 0 AND l.[name] = N''''DataSetLabel''''
    LEFT JOIN sys.extended_properties AS v ON v.class = 0 AND v.[name] = N''''VersionBase'''''');';
        EXEC sys.sp_executesql @sql;
        IF @ClientId IS NOT NULL
        BEGIN
            SET @sql = N'USE ' + QUOTENAME(@database) + N';
IF OBJECT_ID(N''[IP].[Licence]'', N''U'') IS NULL
    DELETE FROM #domains WHERE DataBaseName = DB_NAME();
ELSE
    EXEC (N''DELETE FROM #domains WHERE DataBaseName = DB_NAME() AND NOT EXISTS
        (SELECT 1 FROM [IP].[Licence] AS c WHERE c.[DomainId] = #domains.DomainId AND c.[ClientId] = '' + @client + N'')'');';
            EXEC sys.sp_executesql @sql, N'@client nvarchar(130)', @client = QUOTENAME(@ClientId, N'''');
        END
        FETCH NEXT FROM databases INTO @database;
    END
    CLOSE databases;
    DEALLOCATE databases;
    SELECT DataBaseName, ApplicationName, DataSetLabel, VersionBase, DomainId, DomainName, IsDisabled
    FROM #domains
    WHERE (@ApplicationName IS NULL OR ApplicationName = @ApplicationName)
        AND (@DomainId IS NULL OR DomainId = @DomainId)
        AND (@DataSetLabelParam IS NULL OR DataSetLabel = @DataSetLabelParam);
END
GO
IF OBJECT_ID(N'[IW].[PSGetApplicationDomains]', N'P') IS NOT NULL
    DROP PROCEDURE [IW].[PSGetApplicationDomains];
GO
-- The domains of GetApplicationDomains (the cached lookup's parameters), and the checksum of the list in @esCheckSum.
CREATE PROCEDURE [IW].[PSGetApplicationDomains]
    @eApplicationName nvarchar(128) = NULL,
    @eDomainId int = NULL,
    @eClientId nvarchar(128) = NULL,
    @eDataSetLabelParam nvarchar(128) = NULL,
    @esCheckSum int = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    CREATE TABLE #found (DataBaseName sysname, ApplicationName nvarchar(128), DataSetLabel nvarchar(128),
        VersionBase nvarchar(128), DomainId int, DomainName nvarchar(256), IsDisabled bit);
    INSERT INTO #found EXEC [IW].[GetApplicationDomains] @eApplicationName, @eDomainId, @eClientId, @eDataSetLabelParam;
    SELECT @esCheckSum = CHECKSUM_AGG(CHECKSUM(DataBaseName, ApplicationName, DataSetLabel, VersionBase, DomainId, DomainName, IsDisabled))
    FROM #found;
    SELECT DataBaseName, ApplicationName, DataSetLabel, VersionBase, DomainId, DomainName, IsDisabled FROM #found;
END
GO
IF OBJECT_ID(N'[IW].[GetDataBasesList]', N'P') IS NOT NULL
    DROP PROCEDURE [IW].[GetDataBasesList];
GO
-- The online user databases that carry an ApplicationName extended property: database, application, data set label,
-- version, state (0, online).
CREATE PROCEDURE [IW].[GetDataBasesList]
AS
BEGIN
    SET NOCOUNT ON;
    CREATE TABLE #databases (DataBaseName sysname, ApplicationName nvarchar(128), DataSetLabel nvarchar(128),
        VersionBase nvarchar(128), DataBaseState int);
    DECLARE @database sysname, @sql nvarchar(max);
    DECLARE databases CURSOR LOCAL FAST_FORWARD FOR SELECT [name] FROM sys.databases WHERE database_id > 4 AND state = 0;
    OPEN databases;
    FETCH NEXT FROM databases INTO @database;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @sql = N'USE ' + QUOTENAME(@database) + N';
INSERT INTO #databases
SELECT DB_NAME(), CAST(a.[value] AS nvarchar(128)), ISNULL(CAST(l.[value] AS nvarchar(128)), N''''),
    ISNULL(CAST(v.[value] AS nvarchar(128)), N''''), 0
FROM sys.extended_properties AS a
LEFT JOIN sys.extended_properties AS l ON l.class = 0 AND l.[name] = N''DataSetLabel''
LEFT JOIN sys.extended_properties AS v ON v.class = 0 AND v.[name] = N''VersionBase''
WHERE a.class = 0 AND a.[name] = N''ApplicationName'';';
        EXEC sys.sp_executesql @sql;
        FETCH NEXT FROM databases INTO @database;
    END
    CLOSE databases;
    DEALLOCATE databases;
    SELECT DataBaseName, ApplicationName, DataSetLabel, VersionBase, DataBaseState FROM #databases;
END
GO
IF OBJECT_ID(N'[ZALNETRO].[DatabaseCheckpoint]', N'P') IS NOT NULL
    DROP PROCEDURE [ZALNETRO].[DatabaseCheckpoint];
GO
-- CHECKPOINT in the database named (which must exist), or in each online user database when none is.
CREATE PROCEDURE [ZALNETRO].[DatabaseCheckpoint]
    @eDatabases sysname = NULL
AS
BEGIN
    SET NOCOUNT ON;
    IF @eDatabases IS NOT NULL AND DB_ID(@eDatabases) IS NULL
    BEGIN
        RAISERROR (N'The database %s does not exist.', 16, 1, @eDatabases);
        RETURN;
    END
    DECLARE @database sysname, @sql nvarchar(max);
    DECLARE databases CURSOR LOCAL FAST_FORWARD FOR SELECT [name] FROM sys.databases
        WHERE state = 0 AND (@eDatabases IS NULL AND database_id > 4 OR [name] = @eDatabases);
    OPEN databases;
    FETCH NEXT FROM databases INTO @database;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @sql = N'USE ' + QUOTENAME(@database) + N'; CHECKPOINT;';
        EXEC (@sql);
        FETCH NEXT FROM databases INTO @database;
    END
    CLOSE databases;
    DEALLOCATE databases;
END
GO
IF EXISTS (SELECT 1 FROM sys.extended_properties WHERE class = 0 AND [name] = N'VersionCLR')
    EXEC sys.sp_updateextendedproperty @name = N'VersionCLR', @value = N'$(Version)';
ELSE
    EXEC sys.sp_addextendedproperty @name = N'VersionCLR', @value = N'$(Version)';
GO
USE [master];
GO
