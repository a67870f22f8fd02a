-- Makes the maintenance job mail the operator when it fails (msdb).
-- The caller replaces @SqlTaskName and @SqlOperatorName.
DECLARE @JobName sysname = N'@SqlTaskName';
DECLARE @OperatorName sysname = N'@SqlOperatorName';
IF EXISTS (SELECT 1 FROM msdb.dbo.sysjobs WHERE name = @JobName)
    EXEC msdb.dbo.sp_update_job @job_name = @JobName, @notify_level_email = 2, @notify_email_operator_name = @OperatorName;
