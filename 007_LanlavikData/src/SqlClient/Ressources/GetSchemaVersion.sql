-- Versions of the schemas, kept in the extended property "Version" of each schema of the current
-- database. Parameters: SqlDatabaseName (unused: the connection is on that database), SqlSchemaName
-- (empty: every schema that has a version). Columns: SCHEMA_NAME, value.
SELECT s.[name] AS [SCHEMA_NAME], CAST(ep.[value] AS nvarchar(128)) AS [value]
FROM sys.schemas AS s
LEFT JOIN sys.extended_properties AS ep
    ON ep.class = 3 AND ep.major_id = s.schema_id AND ep.minor_id = 0 AND ep.[name] = N'Version'
WHERE (@SqlSchemaName = N'' AND ep.[value] IS NOT NULL) OR s.[name] = @SqlSchemaName;
