-- Creates (or replaces) the maintenance procedures where SqlHelper calls them, database ZALNETRO-Master, schema ZALNETRO:
-- DatabaseBackup, DatabaseIntegrityCheck, IndexRebuildAll, and records their version (VersionProc, the
-- value of SqlHelper._proceduresVersion) as an extended property of ZALNETRO-Master.
IF DB_ID(N'ZALNETRO-Master') IS NULL
    CREATE DATABASE [ZALNETRO-Master];
GO
USE [ZALNETRO-Master];
GO
IF SCHEMA_ID(N'ZALNETRO') IS NULL
    EXEC (N'CREATE SCHEMA [ZALNETRO]');
GO
IF OBJECT_ID(N'[ZALNETRO].[SplitDatabases]', N'IF') IS NOT NULL
    DROP FUNCTION [ZALNETRO].[SplitDatabases];
GO
-- The databases named by a comma-separated list; USER_DATABASES stands for every online user database.
CREATE FUNCTION [ZALNETRO].[SplitDatabases] (@Databases nvarchar(max))
RETURNS TABLE
AS
RETURN
    WITH items AS (
        SELECT LTRIM(RTRIM(n.x.value(N'.', N'nvarchar(128)'))) AS item
        FROM (SELECT CAST(N'<d>' + REPLACE((SELECT @Databases FOR XML PATH(N'')), N',', N'</d><d>') + N'</d>' AS xml) AS doc) AS t
        CROSS APPLY t.doc.nodes(N'/d') AS n(x))
    SELECT d.[name] AS DatabaseName
    FROM sys.databases AS d
    JOIN items AS i ON i.item = d.[name] OR (i.item = N'USER_DATABASES' AND d.database_id > 4 AND d.[name] NOT IN (N'IW-Master', N'ZALNETRO-Master'))
    WHERE d.state = 0;
GO
IF OBJECT_ID(N'[ZALNETRO].[DatabaseBackup]', N'P') IS NOT NULL
    DROP PROCEDURE [ZALNETRO].[DatabaseBackup];
GO
-- Backs up databases into a folder and returns the paths of the files written (column CurrentFilePath).
-- BackupType: FULL, DIFF or LOG. FileName: the file name to use (one database). UseDataBaseNameOnlyForBackupName:
-- Y names the file <database>.bak, N adds the type and the time. CleanupTime: .bak files of the folder older than
-- this number of hours are deleted.
CREATE PROCEDURE [ZALNETRO].[DatabaseBackup]
    @Databases nvarchar(max),
    @Directory nvarchar(4000),
    @FileName nvarchar(4000) = NULL,
    @BackupType nvarchar(10) = N'FULL',
    @CleanupTime int = NULL,
    @UseDataBaseNameOnlyForBackupName nvarchar(1) = N'N'
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @files TABLE (CurrentFilePath nvarchar(4000));
    DECLARE @database sysname, @file nvarchar(4000), @sql nvarchar(max);
    IF RIGHT(@Directory, 1) <> N'\' SET @Directory = @Directory + N'\';
    DECLARE databases CURSOR LOCAL FAST_FORWARD FOR SELECT DatabaseName FROM [ZALNETRO].[SplitDatabases](@Databases);
    OPEN databases;
    FETCH NEXT FROM databases INTO @database;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @file = @Directory + CASE
            WHEN ISNULL(@FileName, N'') <> N'' THEN @FileName
            WHEN @UseDataBaseNameOnlyForBackupName = N'Y' THEN @database + N'.bak'
            ELSE @database + N'_' + UPPER(@BackupType) + N'_' + REPLACE(REPLACE(REPLACE(CONVERT(nvarchar(19), GETDATE(), 120), N'-', N''), N' ', N'_'), N':', N'') + N'.bak' END;
        SET @sql = CASE UPPER(@BackupType) WHEN N'LOG' THEN N'BACKUP LOG ' ELSE N'BACKUP DATABASE ' END + QUOTENAME(@database)
            + N' TO DISK = @path WITH INIT, STATS = 10' + CASE UPPER(@BackupType) WHEN N'DIFF' THEN N', DIFFERENTIAL' ELSE N'' END;
        EXEC sys.sp_executesql @sql, N'@path nvarchar(4000)', @path = @file;
        INSERT INTO @files (CurrentFilePath) VALUES (@file);
        FETCH NEXT FROM databases INTO @database;
    END
    CLOSE databases;
    DEALLOCATE databases;
    IF @CleanupTime IS NOT NULL
    BEGIN
        DECLARE @before datetime = DATEADD(HOUR, -@CleanupTime, GETDATE());
        EXEC master.sys.xp_delete_file 0, @Directory, N'bak', @before, 0;
    END
    SELECT CurrentFilePath FROM @files;
    RETURN 0;
END
GO
IF OBJECT_ID(N'[ZALNETRO].[DatabaseIntegrityCheck]', N'P') IS NOT NULL
    DROP PROCEDURE [ZALNETRO].[DatabaseIntegrityCheck];
GO
-- Checks the integrity of databases (DBCC CHECKDB); returns one row, [Return Value]: 0 when every check
-- passed, else the number of the first error met.
CREATE PROCEDURE [ZALNETRO].[DatabaseIntegrityCheck]
    @Databases nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @result int = 0, @database sysname, @sql nvarchar(max);
    DECLARE databases CURSOR LOCAL FAST_FORWARD FOR SELECT DatabaseName FROM [ZALNETRO].[SplitDatabases](@Databases);
    OPEN databases;
    FETCH NEXT FROM databases INTO @database;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        BEGIN TRY
            SET @sql = N'DBCC CHECKDB (' + QUOTENAME(@database) + N') WITH NO_INFOMSGS;';
            EXEC sys.sp_executesql @sql;
        END TRY
        BEGIN CATCH
            IF @result = 0 SET @result = ERROR_NUMBER();
        END CATCH
        FETCH NEXT FROM databases INTO @database;
    END
    CLOSE databases;
    DEALLOCATE databases;
    SELECT @result AS [Return Value];
    RETURN @result;
END
GO
IF OBJECT_ID(N'[ZALNETRO].[IndexRebuildAll]', N'P') IS NOT NULL
    DROP PROCEDURE [ZALNETRO].[IndexRebuildAll];
GO
-- Rebuilds every index of every user table of the databases.
CREATE PROCEDURE [ZALNETRO].[IndexRebuildAll]
    @eDatabases nvarchar(max)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @database sysname, @statements nvarchar(max), @sql nvarchar(max);
    DECLARE databases CURSOR LOCAL FAST_FORWARD FOR SELECT DatabaseName FROM [ZALNETRO].[SplitDatabases](@eDatabases);
    OPEN databases;
    FETCH NEXT FROM databases INTO @database;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @statements = NULL;
        SET @sql = N'SELECT @list = (SELECT N''ALTER INDEX ALL ON '' + QUOTENAME(s.[name]) + N''.'' + QUOTENAME(t.[name]) + N'' REBUILD; ''
                     FROM ' + QUOTENAME(@database) + N'.sys.tables AS t JOIN ' + QUOTENAME(@database) + N'.sys.schemas AS s ON s.schema_id = t.schema_id
                     WHERE t.is_ms_shipped = 0 FOR XML PATH(''''), TYPE).value(''.'', ''nvarchar(max)'');';
        EXEC sys.sp_executesql @sql, N'@list nvarchar(max) OUTPUT', @list = @statements OUTPUT;
        IF @statements IS NOT NULL
        BEGIN
            SET @sql = N'USE ' + QUOTENAME(@database) + N'; ' + @statements;
            EXEC sys.sp_executesql @sql;
        END
        FETCH NEXT FROM databases INTO @database;
    END
    CLOSE databases;
    DEALLOCATE databases;
END
GO
IF EXISTS (SELECT 1 FROM sys.extended_properties WHERE class = 0 AND [name] = N'VersionProc')
    EXEC sys.sp_updateextendedproperty @name = N'VersionProc', @value = N'205';
ELSE
    EXEC sys.sp_addextendedproperty @name = N'VersionProc', @value = N'205';
GO
USE [master];
GO
