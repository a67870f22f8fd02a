-- Client ids of the licences of an application in a domain. Parameters: @ApplicationName, @DomainId.
SELECT ClientId
  FROM [IP].[Licence]
 WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId;
