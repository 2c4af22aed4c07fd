-- Web icons: the table and the procedures of MIROLIX.Core.DataAccess.WebIcon.
CREATE TABLE IF NOT EXISTS core_webicon (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    WebIcon VARCHAR(100),
    Name VARCHAR(200),
    CreatedRecord DATETIME,
    UserRecord VARCHAR(128),
    UpdatedRecord DATETIME,
    LastUserRecord VARCHAR(128)
);

DELIMITER //

CREATE OR REPLACE PROCEDURE spcore_WebIcon_SelectAll()
BEGIN
    SELECT Id, WebIcon, Name, CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord
    FROM core_webicon ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE spcore_WebIcon_SelectOne(IN pId INT)
BEGIN
    SELECT Id, WebIcon, Name, CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord
    FROM core_webicon WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_WebIcon_InsertOne(INOUT Id INT, IN pWebIcon VARCHAR(100),
    IN pName VARCHAR(200), IN pCreatedRecord DATETIME, IN pUserRecord VARCHAR(128),
    IN pUpdatedRecord DATETIME, IN pLastUserRecord VARCHAR(128))
BEGIN
    INSERT INTO core_webicon (WebIcon, Name, CreatedRecord, UserRecord, UpdatedRecord, LastUserRecord)
    VALUES (pWebIcon, pName, pCreatedRecord, pUserRecord, pUpdatedRecord, pLastUserRecord);
    SET Id = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE spcore_WebIcon_UpdateOne(IN pId INT, IN pWebIcon VARCHAR(100),
    IN pName VARCHAR(200), IN pCreatedRecord DATETIME, IN pUserRecord VARCHAR(128),
    IN pUpdatedRecord DATETIME, IN pLastUserRecord VARCHAR(128))
BEGIN
    UPDATE core_webicon SET WebIcon = pWebIcon, Name = pName, CreatedRecord = pCreatedRecord,
        UserRecord = pUserRecord, UpdatedRecord = pUpdatedRecord, LastUserRecord = pLastUserRecord
    WHERE Id = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_WebIcon_DeleteOne(IN pId INT)
BEGIN
    DELETE FROM core_webicon WHERE Id = pId;
END //

DELIMITER ;
