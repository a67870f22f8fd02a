-- The table of ParametersService: one row per property (Name, Value) of a set of ApplicationParameters, stored under
-- its id with its concept (ConceptProperty) and the concept's value; created in the default connection's database
-- where it is missing.
IF OBJECT_ID(N'[dbo].[ApplicationParameters]', N'U') IS NULL
CREATE TABLE [dbo].[ApplicationParameters] (
    [Id] uniqueidentifier NOT NULL,
    [Concept] nvarchar(200) NOT NULL,
    [ConceptValue] nvarchar(max) NULL,
    [Name] nvarchar(200) NOT NULL,
    [Value] nvarchar(max) NULL,
    PRIMARY KEY ([Id], [Concept], [Name])
);
