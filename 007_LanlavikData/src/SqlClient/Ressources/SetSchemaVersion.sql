-- Sets the version of a schema of the current database (extended property "Version" of the schema).
-- Values given by the caller: SqlSchemaName, SqlVersion.
DECLARE @schema sysname = N'@SqlSchemaName';
DECLARE @version sql_variant = CAST(N'@SqlVersion' AS nvarchar(128));
IF SCHEMA_ID(@schema) IS NULL
BEGIN
    DECLARE @create nvarchar(max) = N'CREATE SCHEMA ' + QUOTENAME(@schema);
    EXEC sys.sp_executesql @create;
END
IF EXISTS (SELECT 1 FROM sys.extended_properties
           WHERE class = 3 AND major_id = SCHEMA_ID(@schema) AND minor_id = 0 AND [name] = N'Version')
    EXEC sys.sp_updateextendedproperty @name = N'Version', @value = @version, @level0type = N'SCHEMA', @level0name = @schema;
ELSE
    EXEC sys.sp_addextendedproperty @name = N'Version', @value = @version, @level0type = N'SCHEMA', @level0name = @schema;
