-- Drops a database (and its files), cutting its connections. Value given by the caller: SqlDatabaseName.
DECLARE @database sysname = N'@SqlDatabaseName';
IF DB_ID(@database) IS NOT NULL
BEGIN
    DECLARE @sql nvarchar(max) =
        N'ALTER DATABASE ' + QUOTENAME(@database) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; '
        + N'DROP DATABASE ' + QUOTENAME(@database) + N';';
    EXEC sys.sp_executesql @sql;
END
