-- Stores the encrypted used-volumes record of a licence. Parameters: @ApplicationName, @DomainId, @ClientId, @ExtendedInfos.
UPDATE [IP].[Licence]
   SET ExtendedInfos = @ExtendedInfos
 WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND ClientId = @ClientId;
