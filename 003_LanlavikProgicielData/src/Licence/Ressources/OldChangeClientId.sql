-- Replaces the old client ids of a stored licence with those of the new licence.
-- Parameters: @ApplicationName, @DomainId, @NewClientId, @NewProviderClientId, @OldClientId, @OldProviderClientId.
IF OBJECT_ID(N'[IP].[Licence]', N'U') IS NOT NULL
    UPDATE [IP].[Licence]
       SET ClientId = @NewClientId, ProviderClientId = @NewProviderClientId
     WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @OldClientId
       AND (ProviderClientId = @OldProviderClientId OR (ProviderClientId IS NULL AND @OldProviderClientId IS NULL));
