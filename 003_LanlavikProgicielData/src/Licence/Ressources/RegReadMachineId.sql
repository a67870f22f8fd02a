-- Machine id of the computer that hosts the SQL Server instance, read from the registry.
DECLARE @MachineGuid nvarchar(64);
EXEC master.dbo.xp_regread N'HKEY_LOCAL_MACHINE', N'SOFTWARE\Microsoft\Cryptography', N'MachineGuid', @MachineGuid OUTPUT;
SELECT @MachineGuid;
