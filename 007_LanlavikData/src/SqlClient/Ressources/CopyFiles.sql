-- Copies a file on the SQL Server machine, through xp_cmdshell run under the given proxy account.
-- Parameters: ProxyLogin, ProxyPassword (Windows account; empty: the service account), SourceFile, DestPath.
IF ISNULL(@ProxyLogin, N'') <> N''
    EXEC sys.sp_xp_cmdshell_proxy_account @ProxyLogin, @ProxyPassword;
DECLARE @command nvarchar(4000) =
    N'copy /Y "' + REPLACE(@SourceFile, N'"', N'') + N'" "' + REPLACE(@DestPath, N'"', N'') + N'"';
DECLARE @result int;
EXEC @result = master.dbo.xp_cmdshell @command, no_output;
IF @result <> 0
    RAISERROR (N'The copy of %s to %s failed.', 16, 1, @SourceFile, @DestPath);
