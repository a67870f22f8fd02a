-- Shrinks the log file of the current database.
DECLARE @logFileId int = (SELECT TOP (1) file_id FROM sys.database_files WHERE type = 1 ORDER BY file_id);
IF @logFileId IS NOT NULL
    DBCC SHRINKFILE (@logFileId, 1) WITH NO_INFOMSGS;
