-- Reads a value of the SQL Server instance's registry (DefaultData, DefaultLog, BackupDirectory under
-- the key "MSSQLServer"; SQLDataRoot under "Setup"). Parameters: SqlParameterName, SqlKeyName.
DECLARE @key nvarchar(512) = N'Software\Microsoft\MSSQLServer\' + @SqlKeyName;
DECLARE @value nvarchar(4000);
EXEC master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', @key, @SqlParameterName, @value OUTPUT;
SELECT @value;
