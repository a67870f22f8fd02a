-- The Maintenance table of MaintenanceService (one row per MaintenancePlanning; State and Type hold the enums' values),
-- created in the default connection's database where it is missing.
IF OBJECT_ID(N'[dbo].[Maintenance]', N'U') IS NULL
CREATE TABLE [dbo].[Maintenance] (
    [Id] uniqueidentifier NOT NULL PRIMARY KEY,
    [State] int NOT NULL,
    [PlannedBegin] datetime NOT NULL,
    [PlannedEnd] datetime NOT NULL,
    [PlannedDuration] int NOT NULL,
    [Type] int NOT NULL
);
