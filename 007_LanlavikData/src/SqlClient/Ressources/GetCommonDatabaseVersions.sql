-- Versions installed on the server (database extended properties): VersionCLR, the SQLCLR assembly deployed in the
-- common database IW-Master, and VersionProc, the maintenance procedures created in ZALNETRO-Master. NULL when absent.
DECLARE @versionClr nvarchar(128), @versionProc nvarchar(128);
IF DB_ID(N'IW-Master') IS NOT NULL
    EXEC sys.sp_executesql
        N'SELECT @clr = CAST(MAX([value]) AS nvarchar(128)) FROM [IW-Master].sys.extended_properties WHERE class = 0 AND [name] = N''VersionCLR'';',
        N'@clr nvarchar(128) OUTPUT', @clr = @versionClr OUTPUT;
IF DB_ID(N'ZALNETRO-Master') IS NOT NULL
    EXEC sys.sp_executesql
        N'SELECT @proc = CAST(MAX([value]) AS nvarchar(128)) FROM [ZALNETRO-Master].sys.extended_properties WHERE class = 0 AND [name] = N''VersionProc'';',
        N'@proc nvarchar(128) OUTPUT', @proc = @versionProc OUTPUT;
SELECT @versionClr AS [VersionCLR], @versionProc AS [VersionProc];
