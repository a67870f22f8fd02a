-- Framework schema IP of a domain database, created on a fresh database: the domains table that DomainSqlHelper
-- reads (GetDomainsOfBase) and writes (AddDomainToApplicationDataBase). [IP].[Licence] is created where licences are
-- installed (InstallLicence.sql).
IF SCHEMA_ID(N'IP') IS NULL
    EXEC (N'CREATE SCHEMA [IP]');
GO
IF OBJECT_ID(N'[IP].[Domain]', N'U') IS NULL
    CREATE TABLE [IP].[Domain] (
        [Id] int NOT NULL PRIMARY KEY,
        [IsActivated] bit NOT NULL,
        [Name] nvarchar(256) NOT NULL);
GO
