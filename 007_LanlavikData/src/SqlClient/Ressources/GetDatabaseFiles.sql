-- Files (logical and physical names) recorded in a primary data file that is not attached.
-- Parameter: SqlDatabaseFileName (path of the .mdf). Columns: Name, FileName.
DECLARE @files TABLE (status int, fileid int, name nvarchar(128), filename nvarchar(520));
DECLARE @sql nvarchar(max) = N'DBCC CHECKPRIMARYFILE (' + N'''' + REPLACE(@SqlDatabaseFileName, N'''', N'''''') + N'''' + N', 3) WITH NO_INFOMSGS';
INSERT INTO @files EXEC (@sql);
SELECT RTRIM(name) AS [Name], RTRIM(filename) AS [FileName] FROM @files;
