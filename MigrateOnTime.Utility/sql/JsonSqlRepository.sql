-- Tables of JsonSqlRepository: values saved under a GUID key go to CustomerData, all others to
-- WorkflowData, each as one JSON string.
CREATE TABLE [dbo].[WorkflowData] (
    [Key] NVARCHAR(450) NOT NULL PRIMARY KEY,
    [Data] NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[CustomerData] (
    [Key] NVARCHAR(450) NOT NULL PRIMARY KEY,
    [Data] NVARCHAR(MAX) NULL
);
