-- Versions installed in the common database IW-Master (its extended properties): VersionCLR (the deployed
-- SQLCLR assembly) and VersionProc (the maintenance procedures). NULL when absent.
DECLARE @versionClr nvarchar(128), @versionProc nvarchar(128);
IF DB_ID(N'IW-Master') IS NOT NULL
    EXEC sys.sp_executesql
        N'SELECT @clr = CAST(MAX(CASE WHEN [name] = N''VersionCLR'' THEN [value] END) AS nvarchar(128)),
                 @proc = CAST(MAX(CASE WHEN [name] = N''VersionProc'' THEN [value] END) AS nvarchar(128))
          FROM [IW-Master].sys.extended_properties WHERE class = 0;',
        N'@clr nvarchar(128) OUTPUT, @proc nvarchar(128) OUTPUT',
        @clr = @versionClr OUTPUT, @proc = @versionProc OUTPUT;
SELECT @versionClr AS [VersionCLR], @versionProc AS [VersionProc];
