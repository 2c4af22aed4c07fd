-- Prefixes, user types and entity (organisation) types: the tables and the procedures of
-- MIROLIX.Core.DataAccess.Prefix, UserType and EntityType.
CREATE TABLE IF NOT EXISTS core_prefix (
    IdPrefix VARCHAR(128) PRIMARY KEY,
    Name VARCHAR(100),
    IdUserCreator VARCHAR(128),
    IdUserEditor VARCHAR(128),
    IsDisabled TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS core_usertype (
    IdUserType VARCHAR(128) PRIMARY KEY,
    Name VARCHAR(100),
    IsEnabled TINYINT(1) NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS core_entitytype (
    IdEntityType VARCHAR(128) PRIMARY KEY,
    Description VARCHAR(200)
);

DELIMITER //

-- Prefix
CREATE OR REPLACE PROCEDURE spcore_Prefix_SelectAll()
BEGIN
    SELECT IdPrefix, Name, IdUserCreator, IdUserEditor, IsDisabled FROM core_prefix ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Prefix_SelectOne(IN pIdPrefix VARCHAR(128))
BEGIN
    SELECT IdPrefix, Name, IdUserCreator, IdUserEditor, IsDisabled FROM core_prefix
    WHERE IdPrefix = pIdPrefix;
END //

CREATE OR REPLACE PROCEDURE spcore_Prefix_InsertOne(INOUT IdPrefix VARCHAR(128),
    IN pName VARCHAR(100), IN pIdUserCreator VARCHAR(128), IN pIsDisabled TINYINT(1))
BEGIN
    IF IdPrefix IS NULL THEN SET IdPrefix = UUID(); END IF;
    INSERT INTO core_prefix (IdPrefix, Name, IdUserCreator, IsDisabled)
    VALUES (IdPrefix, pName, pIdUserCreator, pIsDisabled);
END //

CREATE OR REPLACE PROCEDURE spcore_Prefix_UpdateOne(IN pIdPrefix VARCHAR(128),
    IN pName VARCHAR(100), IN pIdUserEditor VARCHAR(128), IN pIsDisabled TINYINT(1))
BEGIN
    UPDATE core_prefix SET Name = pName, IdUserEditor = pIdUserEditor, IsDisabled = pIsDisabled
    WHERE IdPrefix = pIdPrefix;
END //

CREATE OR REPLACE PROCEDURE spcore_Prefix_ChangeIsDisabled(IN pIdPrefix VARCHAR(128),
    IN pIdUserEditor VARCHAR(128), IN pIsDisabled TINYINT(1))
BEGIN
    UPDATE core_prefix SET IdUserEditor = pIdUserEditor, IsDisabled = pIsDisabled
    WHERE IdPrefix = pIdPrefix;
END //

CREATE OR REPLACE PROCEDURE spcore_Prefix_DeleteOne(IN pIdPrefix VARCHAR(128))
BEGIN
    DELETE FROM core_prefix WHERE IdPrefix = pIdPrefix;
END //

-- UserType
CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_SelectAllFormatExcel()
BEGIN
    SELECT Name, IsEnabled FROM core_usertype ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_SelectAll()
BEGIN
    SELECT IdUserType, Name, IsEnabled FROM core_usertype ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_SelectAllEnabled()
BEGIN
    SELECT IdUserType, Name, IsEnabled FROM core_usertype WHERE IsEnabled = 1 ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_SelectOne(IN pIdUserType VARCHAR(128))
BEGIN
    SELECT IdUserType, Name, IsEnabled FROM core_usertype WHERE IdUserType = pIdUserType;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_InsertOne(INOUT IdUserType VARCHAR(128),
    IN pName VARCHAR(100), IN pIsEnabled TINYINT(1))
BEGIN
    IF IdUserType IS NULL THEN SET IdUserType = UUID(); END IF;
    INSERT INTO core_usertype (IdUserType, Name, IsEnabled) VALUES (IdUserType, pName, pIsEnabled);
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_UpdateOne(IN pIdUserType VARCHAR(128),
    IN pName VARCHAR(100), IN pIsEnabled TINYINT(1))
BEGIN
    UPDATE core_usertype SET Name = pName, IsEnabled = pIsEnabled WHERE IdUserType = pIdUserType;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_ChangeIsDisabled(IN pIdUserType VARCHAR(128),
    IN pIsEnabled TINYINT(1))
BEGIN
    UPDATE core_usertype SET IsEnabled = pIsEnabled WHERE IdUserType = pIdUserType;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usertype_DeleteOne(IN pIdUserType VARCHAR(128))
BEGIN
    DELETE FROM core_usertype WHERE IdUserType = pIdUserType;
END //

-- EntityType
CREATE OR REPLACE PROCEDURE spcore_EntityType_SelectAll()
BEGIN
    SELECT IdEntityType, Description FROM core_entitytype ORDER BY Description;
END //

DELIMITER ;
