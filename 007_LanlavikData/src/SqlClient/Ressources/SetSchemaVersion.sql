-- Sets the version of a schema of the current database (extended property "Version" of the schema), creating the
-- schema when missing. Values given by the caller: SqlSchemaName, SqlVersion.
IF SCHEMA_ID(N'@SqlSchemaName') IS NULL
    EXEC (N'CREATE SCHEMA [@SqlSchemaName]');
IF EXISTS (SELECT 1 FROM sys.extended_properties
           WHERE class = 3 AND major_id = SCHEMA_ID(N'@SqlSchemaName') AND minor_id = 0 AND [name] = N'Version')
    EXEC sys.sp_updateextendedproperty @name = N'Version', @value = N'@SqlVersion', @level0type = N'SCHEMA', @level0name = N'@SqlSchemaName';
ELSE
    EXEC sys.sp_addextendedproperty @name = N'Version', @value = N'@SqlVersion', @level0type = N'SCHEMA', @level0name = N'@SqlSchemaName';
