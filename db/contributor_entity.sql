-- Contributors and entities (organisations): the tables and the procedures of
-- MIROLIX.Core.DataAccess.Contributor and MIROLIX.Core.DataAccess.Entity.
CREATE TABLE IF NOT EXISTS core_contributor (
    IdContributor INT AUTO_INCREMENT PRIMARY KEY,
    ContributorCode VARCHAR(50) NOT NULL,
    Name VARCHAR(200) NOT NULL,
    Email VARCHAR(256),
    Url VARCHAR(500),
    ResolutionNumber VARCHAR(50),
    ResolutionDate DATETIME,
    CreatedAt DATETIME NOT NULL,
    CreatedAtUtc DATETIME NOT NULL,
    UpdatedAt DATETIME,
    UpdatedAtUtc DATETIME
);

CREATE TABLE IF NOT EXISTS core_entity (
    IdEntity VARCHAR(128) PRIMARY KEY,
    IdBranchOffice VARCHAR(128),
    BranchOfficeName VARCHAR(200),
    RutBranchOffice VARCHAR(20),
    FictionalRut VARCHAR(20),
    EffectiveDateStart DATETIME NOT NULL,
    EffectiveDateEnd DATETIME,
    IdEntityType VARCHAR(128),
    BusinessName VARCHAR(200) NOT NULL,
    Alias VARCHAR(200),
    PhoneNumber VARCHAR(50),
    CommercialBusiness VARCHAR(200),
    Address VARCHAR(300),
    SecondAddress VARCHAR(300),
    PostalCode VARCHAR(20),
    IdCoreCountry VARCHAR(128),
    IdCoreRegion VARCHAR(128),
    IdCoreProvince VARCHAR(128),
    IdCoreDistrict VARCHAR(128),
    FaxNumber VARCHAR(50),
    Personality VARCHAR(50),
    Nacionality VARCHAR(100),
    IdUserCreator VARCHAR(128)
);

DELIMITER //

CREATE OR REPLACE PROCEDURE spcore_Contributor_SelectAll()
BEGIN
    SELECT IdContributor, ContributorCode, Name, Email, Url, ResolutionNumber, ResolutionDate,
        CreatedAt, CreatedAtUtc, UpdatedAt, UpdatedAtUtc
    FROM core_contributor ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Contributor_SelectOne(IN pId INT)
BEGIN
    SELECT IdContributor, ContributorCode, Name, Email, Url, ResolutionNumber, ResolutionDate,
        CreatedAt, CreatedAtUtc, UpdatedAt, UpdatedAtUtc
    FROM core_contributor WHERE IdContributor = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_Contributor_SelectByContributorCode(IN pContributorCode VARCHAR(50))
BEGIN
    SELECT IdContributor, ContributorCode, Name, Email, Url, ResolutionNumber, ResolutionDate,
        CreatedAt, CreatedAtUtc, UpdatedAt, UpdatedAtUtc
    FROM core_contributor WHERE ContributorCode = pContributorCode;
END //

-- Select2 list (id, text): the text matches a part of the code or of the name; an empty or null
-- text lists every contributor.
CREATE OR REPLACE PROCEDURE spcore_Contributor_FindSelect2(IN pContaint VARCHAR(200))
BEGIN
    SELECT IdContributor AS id, Name AS text
    FROM core_contributor
    WHERE ContributorCode LIKE CONCAT('%', IFNULL(pContaint, ''), '%')
        OR Name LIKE CONCAT('%', IFNULL(pContaint, ''), '%')
    ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Contributor_InsertOne(INOUT IdContributor INT,
    IN pContributorCode VARCHAR(50), IN pName VARCHAR(200), IN pEmail VARCHAR(256),
    IN pUrl VARCHAR(500), IN pResolutionNumber VARCHAR(50), IN pResolutionDate DATETIME,
    IN pCreatedAt DATETIME, IN pCreatedAtUtc DATETIME, IN pUpdatedAt DATETIME, IN pUpdatedAtUtc DATETIME)
BEGIN
    INSERT INTO core_contributor (ContributorCode, Name, Email, Url, ResolutionNumber,
        ResolutionDate, CreatedAt, CreatedAtUtc, UpdatedAt, UpdatedAtUtc)
    VALUES (pContributorCode, pName, pEmail, pUrl, pResolutionNumber, pResolutionDate, pCreatedAt,
        pCreatedAtUtc, pUpdatedAt, pUpdatedAtUtc);
    SET IdContributor = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE spcore_Contributor_UpdateOne(IN pIdContributor INT,
    IN pContributorCode VARCHAR(50), IN pName VARCHAR(200), IN pEmail VARCHAR(256),
    IN pUrl VARCHAR(500), IN pResolutionNumber VARCHAR(50), IN pResolutionDate DATETIME,
    IN pCreatedAt DATETIME, IN pCreatedAtUtc DATETIME, IN pUpdatedAt DATETIME, IN pUpdatedAtUtc DATETIME)
BEGIN
    UPDATE core_contributor SET ContributorCode = pContributorCode, Name = pName, Email = pEmail,
        Url = pUrl, ResolutionNumber = pResolutionNumber, ResolutionDate = pResolutionDate,
        CreatedAt = pCreatedAt, CreatedAtUtc = pCreatedAtUtc, UpdatedAt = pUpdatedAt,
        UpdatedAtUtc = pUpdatedAtUtc
    WHERE IdContributor = pIdContributor;
END //

CREATE OR REPLACE PROCEDURE spcore_Contributor_DeleteOne(IN pId INT)
BEGIN
    DELETE FROM core_contributor WHERE IdContributor = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_Entity_SelectAll()
BEGIN
    SELECT IdEntity, IdBranchOffice, BranchOfficeName, RutBranchOffice, FictionalRut,
        EffectiveDateStart, EffectiveDateEnd, IdEntityType, BusinessName, Alias, PhoneNumber,
        CommercialBusiness, Address, SecondAddress, PostalCode, IdCoreCountry, IdCoreRegion,
        IdCoreProvince, IdCoreDistrict, FaxNumber, Personality, Nacionality, IdUserCreator
    FROM core_entity ORDER BY BusinessName;
END //

CREATE OR REPLACE PROCEDURE spcore_Entity_SelectOne(IN pId VARCHAR(128))
BEGIN
    SELECT IdEntity, IdBranchOffice, BranchOfficeName, RutBranchOffice, FictionalRut,
        EffectiveDateStart, EffectiveDateEnd, IdEntityType, BusinessName, Alias, PhoneNumber,
        CommercialBusiness, Address, SecondAddress, PostalCode, IdCoreCountry, IdCoreRegion,
        IdCoreProvince, IdCoreDistrict, FaxNumber, Personality, Nacionality, IdUserCreator
    FROM core_entity WHERE IdEntity = pId;
END //

-- Select2 list (id, text): the term matches a part of the business name, the alias or the RUT;
-- an empty or null term lists every entity.
CREATE OR REPLACE PROCEDURE spcore_Entity_GetSelect2(IN pTerm VARCHAR(200))
BEGIN
    SELECT IdEntity AS id, BusinessName AS text
    FROM core_entity
    WHERE BusinessName LIKE CONCAT('%', IFNULL(pTerm, ''), '%')
        OR Alias LIKE CONCAT('%', IFNULL(pTerm, ''), '%')
        OR RutBranchOffice LIKE CONCAT('%', IFNULL(pTerm, ''), '%')
    ORDER BY BusinessName;
END //

-- A null IdEntity gets a new id, which goes back to the caller.
CREATE OR REPLACE PROCEDURE spcore_Entity_InsertOne(INOUT IdEntity VARCHAR(128),
    IN pIdBranchOffice VARCHAR(128), IN pBranchOfficeName VARCHAR(200), IN pRutBranchOffice VARCHAR(20),
    IN pFictionalRut VARCHAR(20), IN pEffectiveDateStart DATETIME, IN pEffectiveDateEnd DATETIME,
    IN pIdEntityType VARCHAR(128), IN pBusinessName VARCHAR(200), IN pAlias VARCHAR(200),
    IN pPhoneNumber VARCHAR(50), IN pCommercialBusiness VARCHAR(200), IN pAddress VARCHAR(300),
    IN pSecondAddress VARCHAR(300), IN pPostalCode VARCHAR(20), IN pIdCoreCountry VARCHAR(128),
    IN pIdCoreRegion VARCHAR(128), IN pIdCoreProvince VARCHAR(128), IN pIdCoreDistrict VARCHAR(128),
    IN pFaxNumber VARCHAR(50), IN pPersonality VARCHAR(50), IN pNacionality VARCHAR(100),
    IN pIdUserCreator VARCHAR(128))
BEGIN
    IF IdEntity IS NULL THEN
        SET IdEntity = UUID();
    END IF;
    INSERT INTO core_entity (IdEntity, IdBranchOffice, BranchOfficeName, RutBranchOffice,
        FictionalRut, EffectiveDateStart, EffectiveDateEnd, IdEntityType, BusinessName, Alias,
        PhoneNumber, CommercialBusiness, Address, SecondAddress, PostalCode, IdCoreCountry,
        IdCoreRegion, IdCoreProvince, IdCoreDistrict, FaxNumber, Personality, Nacionality,
        IdUserCreator)
    VALUES (IdEntity, pIdBranchOffice, pBranchOfficeName, pRutBranchOffice, pFictionalRut,
        pEffectiveDateStart, pEffectiveDateEnd, pIdEntityType, pBusinessName, pAlias, pPhoneNumber,
        pCommercialBusiness, pAddress, pSecondAddress, pPostalCode, pIdCoreCountry, pIdCoreRegion,
        pIdCoreProvince, pIdCoreDistrict, pFaxNumber, pPersonality, pNacionality, pIdUserCreator);
END //

CREATE OR REPLACE PROCEDURE spcore_Entity_UpdateOne(IN pIdEntity VARCHAR(128),
    IN pIdBranchOffice VARCHAR(128), IN pBranchOfficeName VARCHAR(200), IN pRutBranchOffice VARCHAR(20),
    IN pFictionalRut VARCHAR(20), IN pEffectiveDateStart DATETIME, IN pEffectiveDateEnd DATETIME,
    IN pIdEntityType VARCHAR(128), IN pBusinessName VARCHAR(200), IN pAlias VARCHAR(200),
    IN pPhoneNumber VARCHAR(50), IN pCommercialBusiness VARCHAR(200), IN pAddress VARCHAR(300),
    IN pSecondAddress VARCHAR(300), IN pPostalCode VARCHAR(20), IN pIdCoreCountry VARCHAR(128),
    IN pIdCoreRegion VARCHAR(128), IN pIdCoreProvince VARCHAR(128), IN pIdCoreDistrict VARCHAR(128),
    IN pFaxNumber VARCHAR(50), IN pPersonality VARCHAR(50), IN pNacionality VARCHAR(100),
    IN pIdUserCreator VARCHAR(128))
BEGIN
    UPDATE core_entity SET IdBranchOffice = pIdBranchOffice, BranchOfficeName = pBranchOfficeName,
        RutBranchOffice = pRutBranchOffice, FictionalRut = pFictionalRut,
        EffectiveDateStart = pEffectiveDateStart, EffectiveDateEnd = pEffectiveDateEnd,
        IdEntityType = pIdEntityType, BusinessName = pBusinessName, Alias = pAlias,
        PhoneNumber = pPhoneNumber, CommercialBusiness = pCommercialBusiness, Address = pAddress,
        SecondAddress = pSecondAddress, PostalCode = pPostalCode, IdCoreCountry = pIdCoreCountry,
        IdCoreRegion = pIdCoreRegion, IdCoreProvince = pIdCoreProvince,
        IdCoreDistrict = pIdCoreDistrict, FaxNumber = pFaxNumber, Personality = pPersonality,
        Nacionality = pNacionality, IdUserCreator = pIdUserCreator
    WHERE IdEntity = pIdEntity;
END //

CREATE OR REPLACE PROCEDURE spcore_Entity_DeleteOne(IN pId VARCHAR(128))
BEGIN
    DELETE FROM core_entity WHERE IdEntity = pId;
END //

DELIMITER ;
