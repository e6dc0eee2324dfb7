-- Tables of BaseModelSqlRepository: one per model type, mapping a source id ([ExternalId]) to the
-- service's id ([Id]) for the run named by [Key].
CREATE TABLE [dbo].[Attachments] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[CustomFields] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Items] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Priorities] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Projects] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Releases] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[SecurityRoles] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Statuses] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Users] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);

CREATE TABLE [dbo].[Worklogs] (
    [Key] NVARCHAR(450) NOT NULL,
    [Id] INT NULL,
    [ExternalId] NVARCHAR(450) NULL
);
