-- Creates a folder on the SQL Server machine. Value given by the caller: SqlPath.
DECLARE @directory nvarchar(4000) = N'@SqlPath';
EXEC master.sys.xp_create_subdir @directory;
