-- Creates or updates the SQL Agent operator that receives the notifications (msdb).
-- The caller replaces @SqlOperatorName and @SqlOperatorEMail with their values.
DECLARE @OperatorName sysname = N'@SqlOperatorName';
DECLARE @OperatorEMail nvarchar(100) = N'@SqlOperatorEMail';
IF EXISTS (SELECT 1 FROM msdb.dbo.sysoperators WHERE name = @OperatorName)
    EXEC msdb.dbo.sp_update_operator @name = @OperatorName, @enabled = 1, @email_address = @OperatorEMail;
ELSE
    EXEC msdb.dbo.sp_add_operator @name = @OperatorName, @enabled = 1, @email_address = @OperatorEMail;
