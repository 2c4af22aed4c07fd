-- Countries, regions, provinces and districts: the tables and the procedures of
-- MIROLIX.Core.DataAccess.Country, Region, Province and District.
CREATE TABLE IF NOT EXISTS core_country (
    IdCountry VARCHAR(128) PRIMARY KEY,
    Code VARCHAR(20),
    Description VARCHAR(200),
    IsEnabled TINYINT(1) NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS core_region (
    IdRegion VARCHAR(128) PRIMARY KEY,
    IdCountry VARCHAR(128),
    Code VARCHAR(20),
    Description VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS core_province (
    IdProvince VARCHAR(128) PRIMARY KEY,
    IdCountry VARCHAR(128),
    IdRegion VARCHAR(128),
    Code VARCHAR(20),
    Description VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS core_district (
    IdDistrict VARCHAR(128) PRIMARY KEY,
    IdProvince VARCHAR(128),
    IdRegion VARCHAR(128),
    IdCountry VARCHAR(128),
    Code VARCHAR(20),
    Description VARCHAR(200)
);

DELIMITER //

-- Country
CREATE OR REPLACE PROCEDURE spcore_Country_SelectAllFormatExcel()
BEGIN
    SELECT Code, Description, IsEnabled FROM core_country ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Country_SelectAll()
BEGIN
    SELECT IdCountry, Code, Description, IsEnabled FROM core_country ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Country_SelectAllEnabled()
BEGIN
    SELECT IdCountry, Code, Description, IsEnabled FROM core_country
    WHERE IsEnabled = 1 ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Country_SelectOne(IN pIdCountry VARCHAR(128))
BEGIN
    SELECT IdCountry, Code, Description, IsEnabled FROM core_country WHERE IdCountry = pIdCountry;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_country_SelectByCode(IN pCode VARCHAR(20))
BEGIN
    SELECT IdCountry, Code, Description, IsEnabled FROM core_country WHERE Code = pCode;
END //

CREATE OR REPLACE PROCEDURE spcore_Country_InsertOne(INOUT IdCountry VARCHAR(128),
    IN pCode VARCHAR(20), IN pDescription VARCHAR(200), IN pIsEnabled TINYINT(1))
BEGIN
    IF IdCountry IS NULL THEN SET IdCountry = UUID(); END IF;
    INSERT INTO core_country (IdCountry, Code, Description, IsEnabled)
    VALUES (IdCountry, pCode, pDescription, pIsEnabled);
END //

CREATE OR REPLACE PROCEDURE spcore_Country_UpdateOne(IN pIdCountry VARCHAR(128),
    IN pCode VARCHAR(20), IN pDescription VARCHAR(200), IN pIsEnabled TINYINT(1))
BEGIN
    UPDATE core_country SET Code = pCode, Description = pDescription, IsEnabled = pIsEnabled
    WHERE IdCountry = pIdCountry;
END //

CREATE OR REPLACE PROCEDURE spcore_Country_ChangeIsDisabled(IN pIdCountry VARCHAR(128),
    IN pIsEnabled TINYINT(1))
BEGIN
    UPDATE core_country SET IsEnabled = pIsEnabled WHERE IdCountry = pIdCountry;
END //

CREATE OR REPLACE PROCEDURE spcore_Country_DeleteOne(IN pIdCountry VARCHAR(128))
BEGIN
    DELETE FROM core_country WHERE IdCountry = pIdCountry;
END //

-- Region
CREATE OR REPLACE PROCEDURE spcore_Region_SelectAllFormatExcel()
BEGIN
    SELECT c.Description AS Country, r.Code, r.Description
    FROM core_region r LEFT JOIN core_country c ON c.IdCountry = r.IdCountry
    ORDER BY c.Description, r.Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Region_SelectAll()
BEGIN
    SELECT IdRegion, IdCountry, Code, Description FROM core_region ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Region_SelectByCountry(IN pIdCountry VARCHAR(128))
BEGIN
    SELECT IdRegion, IdCountry, Code, Description FROM core_region
    WHERE IdCountry = pIdCountry ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Region_SelectOne(IN pIdRegion VARCHAR(128))
BEGIN
    SELECT IdRegion, IdCountry, Code, Description FROM core_region WHERE IdRegion = pIdRegion;
END //

CREATE OR REPLACE PROCEDURE spcore_Region_SelectByCode(IN pCode VARCHAR(20))
BEGIN
    SELECT IdRegion, IdCountry, Code, Description FROM core_region WHERE Code = pCode;
END //

CREATE OR REPLACE PROCEDURE spcore_Region_InsertOne(INOUT IdRegion VARCHAR(128),
    IN pIdCountry VARCHAR(128), IN pCode VARCHAR(20), IN pDescription VARCHAR(200))
BEGIN
    IF IdRegion IS NULL THEN SET IdRegion = UUID(); END IF;
    INSERT INTO core_region (IdRegion, IdCountry, Code, Description)
    VALUES (IdRegion, pIdCountry, pCode, pDescription);
END //

CREATE OR REPLACE PROCEDURE spcore_Region_UpdateOne(IN pIdRegion VARCHAR(128),
    IN pIdCountry VARCHAR(128), IN pCode VARCHAR(20), IN pDescription VARCHAR(200))
BEGIN
    UPDATE core_region SET IdCountry = pIdCountry, Code = pCode, Description = pDescription
    WHERE IdRegion = pIdRegion;
END //

CREATE OR REPLACE PROCEDURE spcore_Region_DeleteOne(IN pIdRegion VARCHAR(128))
BEGIN
    DELETE FROM core_region WHERE IdRegion = pIdRegion;
END //

-- Province
CREATE OR REPLACE PROCEDURE spcore_Province_SelectAllFormatExcel()
BEGIN
    SELECT r.Description AS Region, p.Code, p.Description
    FROM core_province p LEFT JOIN core_region r ON r.IdRegion = p.IdRegion
    ORDER BY r.Description, p.Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Province_SelectAll()
BEGIN
    SELECT IdProvince, IdCountry, IdRegion, Code, Description FROM core_province ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Province_SelectByRegion(IN pIdRegion VARCHAR(128))
BEGIN
    SELECT IdProvince, IdCountry, IdRegion, Code, Description FROM core_province
    WHERE IdRegion = pIdRegion ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_Province_SelectOne(IN pIdProvince VARCHAR(128))
BEGIN
    SELECT IdProvince, IdCountry, IdRegion, Code, Description FROM core_province
    WHERE IdProvince = pIdProvince;
END //

CREATE OR REPLACE PROCEDURE spcore_Province_InsertOne(INOUT IdProvince VARCHAR(128),
    IN pIdCountry VARCHAR(128), IN pIdRegion VARCHAR(128), IN pCode VARCHAR(20),
    IN pDescription VARCHAR(200))
BEGIN
    IF IdProvince IS NULL THEN SET IdProvince = UUID(); END IF;
    INSERT INTO core_province (IdProvince, IdCountry, IdRegion, Code, Description)
    VALUES (IdProvince, pIdCountry, pIdRegion, pCode, pDescription);
END //

CREATE OR REPLACE PROCEDURE spcore_Province_UpdateOne(IN pIdProvince VARCHAR(128),
    IN pIdCountry VARCHAR(128), IN pIdRegion VARCHAR(128), IN pCode VARCHAR(20),
    IN pDescription VARCHAR(200))
BEGIN
    UPDATE core_province SET IdCountry = pIdCountry, IdRegion = pIdRegion, Code = pCode,
        Description = pDescription
    WHERE IdProvince = pIdProvince;
END //

CREATE OR REPLACE PROCEDURE spcore_Province_DeleteOne(IN pIdProvince VARCHAR(128))
BEGIN
    DELETE FROM core_province WHERE IdProvince = pIdProvince;
END //

-- District (District.cs names the first one ...SelectAllformatExcel: routine names ignore case)
CREATE OR REPLACE PROCEDURE spcore_District_SelectAllFormatExcel()
BEGIN
    SELECT p.Description AS Province, d.Code, d.Description
    FROM core_district d LEFT JOIN core_province p ON p.IdProvince = d.IdProvince
    ORDER BY p.Description, d.Description;
END //

CREATE OR REPLACE PROCEDURE spcore_District_SelectAll()
BEGIN
    SELECT IdDistrict, IdProvince, IdRegion, IdCountry, Code, Description FROM core_district
    ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_District_SelectByRegion(IN pIdRegion VARCHAR(128))
BEGIN
    SELECT IdDistrict, IdProvince, IdRegion, IdCountry, Code, Description FROM core_district
    WHERE IdRegion = pIdRegion ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_District_SelectByProvince(IN pIdProvince VARCHAR(128))
BEGIN
    SELECT IdDistrict, IdProvince, IdRegion, IdCountry, Code, Description FROM core_district
    WHERE IdProvince = pIdProvince ORDER BY Description;
END //

CREATE OR REPLACE PROCEDURE spcore_District_SelectOne(IN pIdDistrict VARCHAR(128))
BEGIN
    SELECT IdDistrict, IdProvince, IdRegion, IdCountry, Code, Description FROM core_district
    WHERE IdDistrict = pIdDistrict;
END //

CREATE OR REPLACE PROCEDURE spcore_District_InsertOne(INOUT IdDistrict VARCHAR(128),
    IN pIdProvince VARCHAR(128), IN pIdRegion VARCHAR(128), IN pIdCountry VARCHAR(128),
    IN pCode VARCHAR(20), IN pDescription VARCHAR(200))
BEGIN
    IF IdDistrict IS NULL THEN SET IdDistrict = UUID(); END IF;
    INSERT INTO core_district (IdDistrict, IdProvince, IdRegion, IdCountry, Code, Description)
    VALUES (IdDistrict, pIdProvince, pIdRegion, pIdCountry, pCode, pDescription);
END //

CREATE OR REPLACE PROCEDURE spcore_District_UpdateOne(IN pIdDistrict VARCHAR(128),
    IN pIdProvince VARCHAR(128), IN pIdRegion VARCHAR(128), IN pIdCountry VARCHAR(128),
    IN pCode VARCHAR(20), IN pDescription VARCHAR(200))
BEGIN
    UPDATE core_district SET IdProvince = pIdProvince, IdRegion = pIdRegion,
        IdCountry = pIdCountry, Code = pCode, Description = pDescription
    WHERE IdDistrict = pIdDistrict;
END //

CREATE OR REPLACE PROCEDURE spcore_District_DeleteOne(IN pIdDistrict VARCHAR(128))
BEGIN
    DELETE FROM core_district WHERE IdDistrict = pIdDistrict;
END //

DELIMITER ;
