-- Creates the SQL Agent jobs that run the maintenance procedures of ZALNETRO-Master on the user databases: a daily
-- full backup into the folder given, a weekly integrity check and a weekly index rebuild. Values given by the
-- caller: BackupDirectory, CreateJobs (Y: the jobs are created; an existing job of the same name is replaced).
DECLARE @backupDirectory nvarchar(4000) = N'$(BackupDirectory)';
DECLARE @createJobs nvarchar(1) = N'$(CreateJobs)';
IF @createJobs = N'Y'
BEGIN
    DECLARE @jobs TABLE (JobName sysname, Command nvarchar(max), FrequencyType int, FrequencyInterval int, StartTime int);
    INSERT INTO @jobs VALUES
        (N'ZALNETRO - DatabaseBackup - USER_DATABASES - FULL',
         N'EXECUTE [ZALNETRO].[DatabaseBackup] @Databases = N''USER_DATABASES'', @Directory = N''' + REPLACE(@backupDirectory, N'''', N'''''') + N''', @BackupType = N''FULL'', @CleanupTime = 48',
         4, 1, 220000),
        (N'ZALNETRO - DatabaseIntegrityCheck - USER_DATABASES',
         N'EXECUTE [ZALNETRO].[DatabaseIntegrityCheck] @Databases = N''USER_DATABASES''',
         8, 1, 10000),
        (N'ZALNETRO - IndexRebuildAll - USER_DATABASES',
         N'EXECUTE [ZALNETRO].[IndexRebuildAll] @eDatabases = N''USER_DATABASES''',
         8, 1, 30000);
    DECLARE @jobName sysname, @command nvarchar(max), @frequencyType int, @frequencyInterval int, @startTime int, @jobId uniqueidentifier;
    DECLARE jobs CURSOR LOCAL FAST_FORWARD FOR SELECT JobName, Command, FrequencyType, FrequencyInterval, StartTime FROM @jobs;
    OPEN jobs;
    FETCH NEXT FROM jobs INTO @jobName, @command, @frequencyType, @frequencyInterval, @startTime;
    WHILE @@FETCH_STATUS = 0
    BEGIN
        IF EXISTS (SELECT 1 FROM msdb.dbo.sysjobs WHERE [name] = @jobName)
            EXEC msdb.dbo.sp_delete_job @job_name = @jobName;
        SET @jobId = NULL;
        EXEC msdb.dbo.sp_add_job @job_name = @jobName, @enabled = 1, @job_id = @jobId OUTPUT;
        EXEC msdb.dbo.sp_add_jobstep @job_id = @jobId, @step_name = @jobName, @subsystem = N'TSQL', @database_name = N'ZALNETRO-Master', @command = @command;
        EXEC msdb.dbo.sp_add_jobschedule @job_id = @jobId, @name = @jobName, @enabled = 1,
            @freq_type = @frequencyType, @freq_interval = @frequencyInterval, @freq_recurrence_factor = 1, @active_start_time = @startTime;
        EXEC msdb.dbo.sp_add_jobserver @job_id = @jobId, @server_name = N'(local)';
        FETCH NEXT FROM jobs INTO @jobName, @command, @frequencyType, @frequencyInterval, @startTime;
    END
    CLOSE jobs;
    DEALLOCATE jobs;
END
