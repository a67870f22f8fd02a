-- Licences of the application in the domain. When a row already holds the new client id, that row alone is
-- returned with [found] set; otherwise the other rows are returned with [found] NULL, the licence in column 5.
-- Parameters: @ApplicationName, @DomainId, @NewClientId.
IF OBJECT_ID(N'[IP].[Licence]', N'U') IS NOT NULL
BEGIN
    IF EXISTS (SELECT 1 FROM [IP].[Licence] WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @NewClientId)
        SELECT ApplicationName, ClientId, ProviderClientId, LicenceId, Infos, 1 AS found
          FROM [IP].[Licence]
         WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @NewClientId;
    ELSE
        SELECT ApplicationName, ClientId, ProviderClientId, LicenceId, Infos, CAST(NULL AS int) AS found
          FROM [IP].[Licence]
         WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId;
END
