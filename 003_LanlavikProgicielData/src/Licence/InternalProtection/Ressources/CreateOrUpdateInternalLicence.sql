-- Stores the internal licence in the master database of the instance. Parameter: @InternalLicence.
IF OBJECT_ID(N'dbo.InternalLicence', N'U') IS NULL
    CREATE TABLE dbo.InternalLicence (InternalLicence varbinary(max) NULL);
IF EXISTS (SELECT 1 FROM dbo.InternalLicence)
    UPDATE dbo.InternalLicence SET InternalLicence = @InternalLicence;
ELSE
    INSERT INTO dbo.InternalLicence (InternalLicence) VALUES (@InternalLicence);
