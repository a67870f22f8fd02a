-- After a restore, maps the SQL users of the database to the server logins of the same name (their SIDs
-- differ on another server). Value given by the caller: SqlDatabaseName.
DECLARE @database sysname = N'@SqlDatabaseName';
DECLARE @statements nvarchar(max);
DECLARE @list nvarchar(max) =
    N'SELECT @result = STUFF((SELECT N''; ALTER USER '' + QUOTENAME(dp.[name]) + N'' WITH LOGIN = '' + QUOTENAME(sp.[name])
        FROM ' + QUOTENAME(@database) + N'.sys.database_principals AS dp
        JOIN sys.server_principals AS sp ON sp.[name] = dp.[name] COLLATE DATABASE_DEFAULT
        WHERE dp.[type] = ''S'' AND dp.principal_id > 4 AND sp.[type] = ''S'' AND dp.[sid] <> sp.[sid]
        FOR XML PATH(''''), TYPE).value(''.'', ''nvarchar(max)''), 1, 2, N'''');';
EXEC sys.sp_executesql @list, N'@result nvarchar(max) OUTPUT', @result = @statements OUTPUT;
IF @statements IS NOT NULL
BEGIN
    DECLARE @run nvarchar(max) = N'USE ' + QUOTENAME(@database) + N'; ' + @statements + N';';
    EXEC sys.sp_executesql @run;
END
