-- The application databases (those holding procedures in the IW or ZALNETRO schema) with their database-level
-- extended properties: one row per database, the first
-- column its name, then one column per property name (NULL when a database has no such property).
SET NOCOUNT ON;
CREATE TABLE #properties (DataBaseName sysname NOT NULL, PropertyName sysname NOT NULL, PropertyValue nvarchar(4000) NULL);
DECLARE @database sysname;
DECLARE databases CURSOR LOCAL FAST_FORWARD FOR
    SELECT [name] FROM sys.databases WHERE database_id > 4 AND state = 0 AND HAS_DBACCESS([name]) = 1 ORDER BY [name];
OPEN databases;
FETCH NEXT FROM databases INTO @database;
WHILE @@FETCH_STATUS = 0
BEGIN
    DECLARE @read nvarchar(max) =
        N'SELECT @db, ep.[name], CAST(ep.[value] AS nvarchar(4000)) FROM ' + QUOTENAME(@database) + N'.sys.extended_properties AS ep WHERE ep.class = 0;';
    DECLARE @hasProcedures bit = 0;
    DECLARE @check nvarchar(max) =
        N'SELECT @has = CASE WHEN EXISTS (SELECT 1 FROM ' + QUOTENAME(@database) + N'.sys.procedures AS p JOIN '
        + QUOTENAME(@database) + N'.sys.schemas AS s ON s.schema_id = p.schema_id WHERE s.[name] IN (N''IW'', N''ZALNETRO'')) THEN 1 ELSE 0 END;';
    EXEC sys.sp_executesql @check, N'@has bit OUTPUT', @has = @hasProcedures OUTPUT;
    IF @hasProcedures = 0
    BEGIN
        FETCH NEXT FROM databases INTO @database;
        CONTINUE;
    END
    INSERT INTO #properties (DataBaseName, PropertyName, PropertyValue)
        EXEC sys.sp_executesql @read, N'@db sysname', @db = @database;
    IF NOT EXISTS (SELECT 1 FROM #properties WHERE DataBaseName = @database)
        INSERT INTO #properties (DataBaseName, PropertyName, PropertyValue) VALUES (@database, N'', NULL);
    FETCH NEXT FROM databases INTO @database;
END
CLOSE databases;
DEALLOCATE databases;
DECLARE @columns nvarchar(max) =
    STUFF((SELECT DISTINCT N', ' + QUOTENAME(PropertyName) FROM #properties WHERE PropertyName <> N'' FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)'), 1, 2, N'');
IF @columns IS NULL
    SELECT DISTINCT DataBaseName FROM #properties;
ELSE
BEGIN
    DECLARE @pivot nvarchar(max) =
        N'SELECT DataBaseName, ' + @columns + N' FROM (SELECT DataBaseName, PropertyName, PropertyValue FROM #properties) AS source
          PIVOT (MAX(PropertyValue) FOR PropertyName IN (' + @columns + N')) AS properties ORDER BY DataBaseName;';
    EXEC sys.sp_executesql @pivot;
END
DROP TABLE #properties;
