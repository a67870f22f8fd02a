-- Creates a database. Values given by the caller: SqlDatabaseName, SqlDatabasePath (folder of the data
-- file), SqlDatabaseLogPath (folder of the log file), SqlDatabaseSize (MB), SqlDatabaseLanguage (FR or EN).
DECLARE @database sysname = N'@SqlDatabaseName';
DECLARE @dataPath nvarchar(4000) = N'@SqlDatabasePath';
DECLARE @logPath nvarchar(4000) = N'@SqlDatabaseLogPath';
DECLARE @size int = CAST(N'@SqlDatabaseSize' AS int);
DECLARE @language nvarchar(10) = N'@SqlDatabaseLanguage';
DECLARE @collation sysname = CASE WHEN UPPER(@language) = N'EN' THEN N'Latin1_General_CI_AS' ELSE N'French_CI_AS' END;
IF @size IS NULL OR @size < 10 SET @size = 10;
IF RIGHT(@dataPath, 1) <> N'\' SET @dataPath = @dataPath + N'\';
IF RIGHT(@logPath, 1) <> N'\' SET @logPath = @logPath + N'\';
DECLARE @sql nvarchar(max) =
    N'CREATE DATABASE ' + QUOTENAME(@database)
    + N' ON PRIMARY (NAME = ' + QUOTENAME(@database) + N', FILENAME = ' + N'''' + REPLACE(@dataPath + @database + N'.mdf', N'''', N'''''') + N''''
    + N', SIZE = ' + CAST(@size AS nvarchar(10)) + N'MB, FILEGROWTH = 10%)'
    + N' LOG ON (NAME = ' + QUOTENAME(@database + N'_log') + N', FILENAME = ' + N'''' + REPLACE(@logPath + @database + N'_log.ldf', N'''', N'''''') + N''''
    + N', SIZE = 5MB, FILEGROWTH = 10%)'
    + N' COLLATE ' + @collation;
EXEC sys.sp_executesql @sql;
