-- Service Broker of a database. Values given by the caller: SqlDatabaseName, Action (RESTORE: a new broker
-- for a restored database; ENABLE; DISABLE).
DECLARE @database sysname = N'@SqlDatabaseName';
DECLARE @action nvarchar(20) = UPPER(N'@Action');
DECLARE @option nvarchar(40) =
    CASE @action WHEN N'RESTORE' THEN N'NEW_BROKER' WHEN N'ENABLE' THEN N'ENABLE_BROKER' WHEN N'DISABLE' THEN N'DISABLE_BROKER' END;
IF @option IS NULL
    RAISERROR (N'Unknown Service Broker action %s.', 16, 1, @action);
ELSE
BEGIN
    DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@database) + N' SET ' + @option + N' WITH ROLLBACK IMMEDIATE;';
    EXEC sys.sp_executesql @sql;
END
