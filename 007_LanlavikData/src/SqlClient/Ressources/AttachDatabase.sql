-- Attaches a database from its files. Values given by the caller: SqlDatabaseName, AttachRebuildLog (True: the
-- log file is rebuilt), ListeAttachFiles (the list of FILENAME clauses built by SqlHelper.AttachBase, placed as is).
IF UPPER(N'@AttachRebuildLog') = N'TRUE'
    CREATE DATABASE [@SqlDatabaseName] ON @ListeAttachFiles FOR ATTACH_REBUILD_LOG;
ELSE
    CREATE DATABASE [@SqlDatabaseName] ON @ListeAttachFiles FOR ATTACH;
