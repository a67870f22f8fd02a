-- Creates a database. Values given by the caller: SqlDatabaseName, SqlDatabasePath (path of the data
-- file), SqlDatabaseLogPath (path of the log file), SqlDatabaseSize (MB), SqlDatabaseLanguage (FR or EN).
-- Without a data path (CreateBase(name), as on Azure) the server places the files itself; without a log
-- path, the log file.
DECLARE @database sysname = N'@SqlDatabaseName';
DECLARE @dataPath nvarchar(4000) = N'@SqlDatabasePath';
DECLARE @logPath nvarchar(4000) = N'@SqlDatabaseLogPath';
DECLARE @size int = CAST(N'@SqlDatabaseSize' AS int);
DECLARE @language nvarchar(10) = N'@SqlDatabaseLanguage';
DECLARE @collation sysname = CASE WHEN UPPER(@language) = N'EN' THEN N'Latin1_General_CI_AS' ELSE N'French_CI_AS' END;
IF @size IS NULL OR @size < 10 SET @size = 10;
DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@database);
IF @dataPath <> N''
    SET @sql = @sql
    + N' ON PRIMARY (NAME = ' + QUOTENAME(@database) + N', FILENAME = ' + N'''' + REPLACE(@dataPath, N'''', N'''''') + N''''
    + N', SIZE = ' + CAST(@size AS nvarchar(10)) + N'MB, FILEGROWTH = 10%)';
IF @dataPath <> N'' AND @logPath <> N''
    SET @sql = @sql
    + N' LOG ON (NAME = ' + QUOTENAME(@database + N'_log') + N', FILENAME = ' + N'''' + REPLACE(@logPath, N'''', N'''''') + N''''
    + N', SIZE = 5MB, FILEGROWTH = 10%)';
SET @sql = @sql + N' COLLATE ' + @collation;
EXEC sys.sp_executesql @sql;
