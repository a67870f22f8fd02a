-- Stores the licence id of one stored licence. Parameters: @ApplicationName, @DomainId, @ClientId, @LicenceId.
UPDATE [IP].[Licence]
   SET LicenceId = @LicenceId
 WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @ClientId;
