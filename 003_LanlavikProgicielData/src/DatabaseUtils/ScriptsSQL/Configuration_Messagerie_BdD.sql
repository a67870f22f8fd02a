-- Turns Database Mail on and creates its account and profile (msdb).
-- The caller replaces @SqlProfileName, @SqlAccountName, @SqlSMTPHostName, @SqlNotifyingName and @SqlNotifyingEMail.
EXEC sp_configure 'show advanced options', 1;
RECONFIGURE;
EXEC sp_configure 'Database Mail XPs', 1;
RECONFIGURE;
GO
DECLARE @ProfileName sysname = N'@SqlProfileName';
DECLARE @AccountName sysname = N'@SqlAccountName';
DECLARE @SmtpHostName sysname = N'@SqlSMTPHostName';
DECLARE @DisplayName nvarchar(128) = N'@SqlNotifyingName';
DECLARE @EMailAddress nvarchar(128) = N'@SqlNotifyingEMail';
IF NOT EXISTS (SELECT 1 FROM msdb.dbo.sysmail_account WHERE name = @AccountName)
    EXEC msdb.dbo.sysmail_add_account_sp @account_name = @AccountName, @email_address = @EMailAddress,
        @display_name = @DisplayName, @mailserver_name = @SmtpHostName;
IF NOT EXISTS (SELECT 1 FROM msdb.dbo.sysmail_profile WHERE name = @ProfileName)
BEGIN
    EXEC msdb.dbo.sysmail_add_profile_sp @profile_name = @ProfileName;
    EXEC msdb.dbo.sysmail_add_profileaccount_sp @profile_name = @ProfileName, @account_name = @AccountName, @sequence_number = 1;
END
