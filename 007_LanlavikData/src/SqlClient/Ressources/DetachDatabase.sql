-- Detaches a database, keeping its files. Values given by the caller: SqlDatabaseName, DropConnection (1: cut
-- the connections first).
DECLARE @database sysname = N'@SqlDatabaseName';
DECLARE @dropConnections bit = CAST(N'@DropConnection' AS bit);
IF DB_ID(@database) IS NOT NULL
BEGIN
    IF @dropConnections = 1
    BEGIN
        DECLARE @single nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@database) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE;';
        EXEC sys.sp_executesql @single;
    END
    EXEC master.dbo.sp_detach_db @dbname = @database, @skipchecks = N'true';
END
