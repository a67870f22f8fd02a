-- Stores a licence for an application, a domain and a client: creates [IP].[Licence] when missing,
-- then inserts or replaces the row. Parameters: @ApplicationName, @DomainId, @ClientId, @ProviderClientId,
-- @StreamLicence, @CLSID (encoded date of last use), @DomainName, @LicenceId.
IF SCHEMA_ID(N'IP') IS NULL
    EXEC (N'CREATE SCHEMA [IP]');
IF OBJECT_ID(N'[IP].[Licence]', N'U') IS NULL
    CREATE TABLE [IP].[Licence] (
        ApplicationName nvarchar(128) NOT NULL,
        DomainId int NOT NULL,
        ClientId nvarchar(128) NOT NULL,
        ProviderClientId nvarchar(128) NULL,
        LicenceId nvarchar(128) NULL,
        Infos varbinary(max) NULL,
        CLSID nvarchar(38) NULL,
        Updated bit NOT NULL DEFAULT (1),
        ExtendedInfos varbinary(max) NULL,
        CONSTRAINT PK_IP_Licence PRIMARY KEY (ApplicationName, DomainId, ClientId));

IF EXISTS (SELECT 1 FROM [IP].[Licence] WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @ClientId)
    UPDATE [IP].[Licence]
       SET ProviderClientId = @ProviderClientId, LicenceId = @LicenceId, Infos = @StreamLicence, CLSID = @CLSID, Updated = 1
     WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @ClientId;
ELSE
    INSERT INTO [IP].[Licence] (ApplicationName, DomainId, ClientId, ProviderClientId, LicenceId, Infos, CLSID, Updated)
    VALUES (@ApplicationName, @DomainId, @ClientId, @ProviderClientId, @LicenceId, @StreamLicence, @CLSID, 1);
