-- Stored licences of the application in the domain that have no licence id yet (licence in column 4).
-- Column 5 is 0 when the table has no LicenceId column, so the ids can't be stored.
-- Parameters: @ApplicationName, @DomainId.
IF OBJECT_ID(N'[IP].[Licence]', N'U') IS NOT NULL
BEGIN
    IF COL_LENGTH(N'IP.Licence', N'LicenceId') IS NULL
        SELECT ApplicationName, ClientId, ProviderClientId, Infos, 0 AS LicenceIdColumn
          FROM [IP].[Licence]
         WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId;
    ELSE
        EXEC sp_executesql
            N'SELECT ApplicationName, ClientId, ProviderClientId, Infos, 1 AS LicenceIdColumn
                FROM [IP].[Licence]
               WHERE ApplicationName = @ApplicationName AND DomainId = @DomainId AND LicenceId IS NULL',
            N'@ApplicationName nvarchar(128), @DomainId int',
            @ApplicationName, @DomainId;
END
