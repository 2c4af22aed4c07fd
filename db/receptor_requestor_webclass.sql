-- Receptors and requestors of a company (read only from the code) and web classes: the tables
-- and the procedures of MIROLIX.Core.DataAccess.Receptor, .Requestor and .WebClass.
CREATE TABLE IF NOT EXISTS core_receptor (
    Id VARCHAR(128) PRIMARY KEY,
    IdCompany VARCHAR(128) NOT NULL,
    Rut VARCHAR(20),
    Name VARCHAR(200) NOT NULL,
    Email VARCHAR(256)
);

CREATE TABLE IF NOT EXISTS core_requestor (
    Id VARCHAR(128) PRIMARY KEY,
    IdCompany VARCHAR(128) NOT NULL,
    Rut VARCHAR(20),
    Name VARCHAR(200) NOT NULL,
    Email VARCHAR(256)
);

CREATE TABLE IF NOT EXISTS core_webclass (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    WebClass VARCHAR(100),
    Name VARCHAR(200),
    CreatedRecord DATETIME,
    UserRecord VARCHAR(128),
    UpdatedRecord DATETIME,
    LastUserRecord VARCHAR(128)
);

DELIMITER //

-- The receptors of a company whose name or RUT holds the text q (an empty or null q: all of them).
CREATE OR REPLACE PROCEDURE spcore_Receptor_Select_Filtered(IN pQ VARCHAR(200), IN pCompany VARCHAR(128))
BEGIN
    SELECT Id, IdCompany, Rut, Name, Email
    FROM core_receptor
    WHERE IdCompany = pCompany
        AND (Name LIKE CONCAT('%', IFNULL(pQ, ''), '%') OR Rut LIKE CONCAT('%', IFNULL(pQ, ''), '%'))
    ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Receptor_Select_One(IN pId VARCHAR(128))
BEGIN
    SELECT Id, IdCompany, Rut, Name, Email FROM core_receptor WHERE Id = pId;
END //

-- The requestors of a company whose name or RUT holds the text q (an empty or null q: all of them).
CREATE OR REPLACE PROCEDURE spcore_Requestor_Select_Filtered(IN pQ VARCHAR(200), IN pCompany VARCHAR(128))
BEGIN
    SELECT Id, IdCompany, Rut, Name, Email
    FROM core_requestor
    WHERE IdCompany = pCompany
        AND (Name LIKE CONCAT('%', IFNULL(pQ, ''), '%') OR Rut LIKE CONCAT('%', IFNULL(pQ, ''), '%'))
    ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Requestor_Select_One(IN pId VARCHAR(128))
BEGIN
    SELECT Id, IdCompany, Rut, Name, Email FROM core_requestor WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_WebClass_SelectAll()
BEGIN
    SELECT Id, WebClass, Name, CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord
    FROM core_webclass ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE spcore_WebClass_SelectOne(IN pId INT)
BEGIN
    SELECT Id, WebClass, Name, CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord
    FROM core_webclass WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_WebClass_InsertOne(INOUT Id INT, IN pWebClass VARCHAR(100),
    IN pName VARCHAR(200), IN pCreatedRecord DATETIME, IN pUserRecord VARCHAR(128),
    IN pUpdatedRecord DATETIME, IN pLastUserRecord VARCHAR(128))
BEGIN
    INSERT INTO core_webclass (WebClass, Name, CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord)
    VALUES (pWebClass, pName, pCreatedRecord, pUserRecord, pUpdatedRecord, pLastUserRecord);
    SET Id = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE spcore_WebClass_UpdateOne(IN pId INT, IN pWebClass VARCHAR(100),
    IN pName VARCHAR(200), IN pCreatedRecord DATETIME, IN pUserRecord VARCHAR(128),
    IN pUpdatedRecord DATETIME, IN pLastUserRecord VARCHAR(128))
BEGIN
    UPDATE core_webclass SET WebClass = pWebClass, Name = pName, CreatedRecord = pCreatedRecord,
        UserRecord = pUserRecord, UpdatedRecord = pUpdatedRecord, LastUserRecord = pLastUserRecord
    WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_WebClass_DeleteOne(IN pId INT)
BEGIN
    DELETE FROM core_webclass WHERE Id = pId;
END //

DELIMITER ;
