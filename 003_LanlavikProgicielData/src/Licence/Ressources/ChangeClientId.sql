-- Gives the client ids of a new licence to the stored licence that has the same licence id.
-- Parameters: @ApplicationName, @DomainId, @NewClientId, @NewProviderClientId, @LicenceId.
IF OBJECT_ID(N'[IP].[Licence]', N'U') IS NOT NULL
    UPDATE [IP].[Licence]
       SET ClientId = @NewClientId, ProviderClientId = @NewProviderClientId
     WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND LicenceId = @LicenceId
       AND ClientId <> @NewClientId;
