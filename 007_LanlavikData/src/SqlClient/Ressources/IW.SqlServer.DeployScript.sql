-- Deploys the common database $(SqlDatabaseName) (IW-Master) and its schema IW, then records the deployed version
-- $(Version) (VersionCLR) as an extended property of that database. SqlHelper.UpgradeCommonBase runs it against
-- master, on a server whose key IWCLRKey and login IWCLR exist. Plainest form: the SQL CLR assembly IW.SqlServer is
-- not in this tree, so the procedure that the domain lookup calls, GetApplicationDomains, is T-SQL here.
IF DB_ID(N'$(SqlDatabaseName)') IS NULL
    CREATE DATABASE [$(SqlDatabaseName)];
GO
USE [$(SqlDatabaseName)];
GO
IF SCHEMA_ID(N'IW') IS NULL
    EXEC (N'CREATE SCHEMA [IW]');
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
IF EXISTS (SELECT 1 FROM sys.extended_properties WHERE class = 0 AND [name] = N'VersionCLR')
    EXEC sys.sp_updateextendedproperty @name = N'VersionCLR', @value = N'$(Version)';
ELSE
    EXEC sys.sp_addextendedproperty @name = N'VersionCLR', @value = N'$(Version)';
GO
USE [master];
GO
