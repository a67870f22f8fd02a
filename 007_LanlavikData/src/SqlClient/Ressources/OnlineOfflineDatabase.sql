-- Puts a database online or offline. Values given by the caller: SqlDatabaseName, SqlDatabaseOnline (1/0),
-- SqlDatabaseDropConnections (1: open transactions are rolled back at once).
DECLARE @database sysname = N'@SqlDatabaseName';
DECLARE @online bit = CAST(N'@SqlDatabaseOnline' AS bit);
DECLARE @dropConnections bit = CAST(N'@SqlDatabaseDropConnections' AS bit);
DECLARE @sql nvarchar(max) =
    N'ALTER DATABASE ' + QUOTENAME(@database)
    + CASE WHEN @online = 1 THEN N' SET ONLINE' ELSE N' SET OFFLINE' END
    + CASE WHEN @dropConnections = 1 THEN N' WITH ROLLBACK IMMEDIATE' ELSE N'' END;
EXEC sys.sp_executesql @sql;
