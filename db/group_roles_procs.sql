-- Procedures of MIROLIX.Core.DataAccess.AspNetRoles and MIROLIX.Core.DataAccess.Group.
-- The tables are in roles_groups.sql.
DELIMITER //

-- Roles (AspNetRoles)

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_SelectAllFormatExcel()
BEGIN
    CALL spcore_AspNetRoles_SelectAll();
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_SelectAll()
BEGIN
    SELECT Id, Name FROM AspNetRoles ORDER BY Name, Id;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_SelectById(IN pId VARCHAR(128))
BEGIN
    SELECT Id, Name FROM AspNetRoles WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_SelectByName(IN pName VARCHAR(256))
BEGIN
    SELECT Id, Name FROM AspNetRoles WHERE Name = pName;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_InsertOne(INOUT Id VARCHAR(128), IN pName VARCHAR(256))
BEGIN
    DECLARE vId VARCHAR(128) DEFAULT UUID();
    INSERT INTO AspNetRoles (Id, Name) VALUES (vId, pName);
    SET Id = vId;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_UpdateOne(IN pId VARCHAR(128), IN pName VARCHAR(256))
BEGIN
    UPDATE AspNetRoles SET Name = pName WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetRoles_DeleteOne(IN pId VARCHAR(128))
BEGIN
    DELETE FROM AspNetRoles WHERE Id = pId;
END //

-- Groups (core_group)

CREATE OR REPLACE PROCEDURE spcore_Group_SelectAllFormatExcel()
BEGIN
    CALL spcore_Group_SelectAll();
END //

CREATE OR REPLACE PROCEDURE spcore_Group_SelectAll()
BEGIN
    SELECT Id, Name, CreatedAt, UpdatedAt FROM core_group ORDER BY Name, Id;
END //

CREATE OR REPLACE PROCEDURE spcore_Group_SelectOne(IN pId VARCHAR(128))
BEGIN
    SELECT Id, Name, CreatedAt, UpdatedAt FROM core_group WHERE Id = pId;
END //

-- A NULL filter is ignored; the name matches in part, the dates by their day.
CREATE OR REPLACE PROCEDURE spcore_Group_Search(IN pId VARCHAR(128), IN pName VARCHAR(256),
    IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    SELECT Id, Name, CreatedAt, UpdatedAt FROM core_group
    WHERE (pId IS NULL OR Id = pId)
      AND (pName IS NULL OR Name LIKE CONCAT('%', pName, '%'))
      AND (pCreatedAt IS NULL OR DATE(CreatedAt) = DATE(pCreatedAt))
      AND (pUpdatedAt IS NULL OR DATE(UpdatedAt) = DATE(pUpdatedAt))
    ORDER BY Name, Id;
END //

CREATE OR REPLACE PROCEDURE spcore_Group_InsertOne(INOUT Id VARCHAR(128), IN pName VARCHAR(256),
    IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    DECLARE vId VARCHAR(128) DEFAULT UUID();
    INSERT INTO core_group (Id, Name, CreatedAt, UpdatedAt) VALUES (vId, pName, pCreatedAt, pUpdatedAt);
    SET Id = vId;
END //

CREATE OR REPLACE PROCEDURE spcore_Group_UpdateOne(IN pId VARCHAR(128), IN pName VARCHAR(256),
    IN pUpdatedAt DATETIME)
BEGIN
    UPDATE core_group SET Name = pName, UpdatedAt = pUpdatedAt WHERE Id = pId;
END //

-- The group's role links stay (Group.DessasociatePermissionForGroup removes them).
CREATE OR REPLACE PROCEDURE spcore_Group_DeleteOne(IN pId VARCHAR(128))
BEGIN
    DELETE FROM core_group WHERE Id = pId;
END //

-- Roles of a group (core_rolesgroup)

CREATE OR REPLACE PROCEDURE spcore_RolesGroup_InsertOne(IN pIdRole VARCHAR(128), IN pIdGroup VARCHAR(128),
    IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    INSERT INTO core_rolesgroup (IdRole, IdGroup, CreatedAt, UpdatedAt)
    VALUES (pIdRole, pIdGroup, pCreatedAt, pUpdatedAt);
END //

CREATE OR REPLACE PROCEDURE spcore_RolesGroup_DeleteOne(IN pIdRole VARCHAR(128), IN pIdGroup VARCHAR(128))
BEGIN
    DELETE FROM core_rolesgroup WHERE IdRole = pIdRole AND IdGroup = pIdGroup;
END //

CREATE OR REPLACE PROCEDURE spcore_RolesGroup_DeleteByGroup(IN pIdGroup VARCHAR(128))
BEGIN
    DELETE FROM core_rolesgroup WHERE IdGroup = pIdGroup;
END //

DELIMITER ;
