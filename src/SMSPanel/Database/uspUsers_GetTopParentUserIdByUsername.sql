-- The part of the panel's database that SendService reads: each user's top parent account picks
-- the upstream gateway.
CREATE TABLE dbo.Users
(
    Id INT NOT NULL PRIMARY KEY,
    UserName NVARCHAR(100) NOT NULL UNIQUE,
    ParentId INT NULL REFERENCES dbo.Users (Id)
);
GO

-- One row with the Id of the user's top parent (the user itself when it has no parent); no row
-- for an unknown user name.
CREATE PROCEDURE dbo.uspUsers_GetTopParentUserIdByUsername
    @userName NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;

    WITH Ancestors AS
    (
        SELECT Id, ParentId FROM dbo.Users WHERE UserName = @userName
        UNION ALL
        SELECT u.Id, u.ParentId FROM dbo.Users u JOIN Ancestors a ON u.Id = a.ParentId
    )
    SELECT Id FROM Ancestors WHERE ParentId IS NULL;
END
GO
