-- Companies and the user-company link: the table and the procedures of
-- MIROLIX.Core.DataAccess.Company. The link table core_company_user and AspNetUsers are in
-- aspnetusers.sql.
CREATE TABLE IF NOT EXISTS core_company (
    IdCompany VARCHAR(128) PRIMARY KEY,
    Rut VARCHAR(20) NOT NULL,
    Name VARCHAR(200) NOT NULL,
    Sucursal VARCHAR(200),
    Address VARCHAR(300),
    IdDistrict VARCHAR(128),
    IdProvince VARCHAR(128),
    IdRegion VARCHAR(128),
    IdCountry VARCHAR(128),
    Phone VARCHAR(50),
    NameContact VARCHAR(200),
    PhoneContact VARCHAR(50),
    CelContact VARCHAR(50),
    Acteco VARCHAR(200),
    Logo TEXT,
    CreatedAt DATETIME NOT NULL,
    CreatedAtUtc DATETIME NOT NULL,
    UpdatedAt DATETIME,
    UpdatedAtUtc DATETIME
);

DELIMITER //

CREATE OR REPLACE PROCEDURE spcore_Company_SelectAll()
BEGIN
    SELECT IdCompany, Rut, Name, Sucursal, Address, IdDistrict, IdProvince, IdRegion, IdCountry,
        Phone, NameContact, PhoneContact, CelContact, Acteco, Logo, CreatedAt, CreatedAtUtc,
        UpdatedAt, UpdatedAtUtc
    FROM core_company ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Company_SelectAllFormatExcel()
BEGIN
    SELECT Rut, Name, Sucursal, Address, Phone, NameContact, PhoneContact, CelContact, Acteco,
        CreatedAt
    FROM core_company ORDER BY Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Company_SelectOne(IN pId VARCHAR(128))
BEGIN
    SELECT IdCompany, Rut, Name, Sucursal, Address, IdDistrict, IdProvince, IdRegion, IdCountry,
        Phone, NameContact, PhoneContact, CelContact, Acteco, Logo, CreatedAt, CreatedAtUtc,
        UpdatedAt, UpdatedAtUtc
    FROM core_company WHERE IdCompany = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_Company_SelectdtOne(IN pIdTenant VARCHAR(128))
BEGIN
    CALL spcore_Company_SelectOne(pIdTenant);
END //

CREATE OR REPLACE PROCEDURE spcore_Company_SelectByUser(IN pIdUser VARCHAR(128))
BEGIN
    SELECT c.IdCompany, c.Rut, c.Name, c.Sucursal, c.Address, c.IdDistrict, c.IdProvince,
        c.IdRegion, c.IdCountry, c.Phone, c.NameContact, c.PhoneContact, c.CelContact, c.Acteco,
        c.Logo, c.CreatedAt, c.CreatedAtUtc, c.UpdatedAt, c.UpdatedAtUtc
    FROM core_company c JOIN core_company_user cu ON cu.IdCompany = c.IdCompany
    WHERE cu.IdUser = pIdUser ORDER BY c.Name;
END //

CREATE OR REPLACE PROCEDURE spcore_Company_SelectByUserName(IN pUserName VARCHAR(256))
BEGIN
    SELECT c.IdCompany, c.Rut, c.Name, c.Sucursal, c.Address, c.IdDistrict, c.IdProvince,
        c.IdRegion, c.IdCountry, c.Phone, c.NameContact, c.PhoneContact, c.CelContact, c.Acteco,
        c.Logo, c.CreatedAt, c.CreatedAtUtc, c.UpdatedAt, c.UpdatedAtUtc
    FROM core_company c JOIN core_company_user cu ON cu.IdCompany = c.IdCompany
        JOIN AspNetUsers u ON u.Id = cu.IdUser
    WHERE u.UserName = pUserName ORDER BY c.Name;
END //

-- The text matches a part of the name or of the RUT.
CREATE OR REPLACE PROCEDURE spcore_Company_SelectByNameOrRut(IN pNameRut VARCHAR(200))
BEGIN
    SELECT IdCompany, Rut, Name, Sucursal, Address, IdDistrict, IdProvince, IdRegion, IdCountry,
        Phone, NameContact, PhoneContact, CelContact, Acteco, Logo, CreatedAt, CreatedAtUtc,
        UpdatedAt, UpdatedAtUtc
    FROM core_company
    WHERE Name LIKE CONCAT('%', pNameRut, '%') OR Rut LIKE CONCAT('%', pNameRut, '%')
    ORDER BY Name;
END //

-- Select2 list (id, text); an empty or null term lists every company.
CREATE OR REPLACE PROCEDURE spcore_Company_GetSelect2(IN pTerm VARCHAR(200))
BEGIN
    SELECT IdCompany AS id, Name AS text
    FROM core_company
    WHERE Name LIKE CONCAT('%', IFNULL(pTerm, ''), '%') OR Rut LIKE CONCAT('%', IFNULL(pTerm, ''), '%')
    ORDER BY Name;
END //

-- A null IdCompany gets a new id, which goes back to the caller.
CREATE OR REPLACE PROCEDURE spcore_Company_InsertOne(INOUT IdCompany VARCHAR(128), IN pRut VARCHAR(20),
    IN pName VARCHAR(200), IN pSucursal VARCHAR(200), IN pAddress VARCHAR(300),
    IN pIdDistrict VARCHAR(128), IN pIdProvince VARCHAR(128), IN pIdRegion VARCHAR(128),
    IN pIdCountry VARCHAR(128), IN pPhone VARCHAR(50), IN pNameContact VARCHAR(200),
    IN pPhoneContact VARCHAR(50), IN pCelContact VARCHAR(50), IN pActeco VARCHAR(200), IN pLogo TEXT,
    IN pCreatedAt DATETIME, IN pCreatedAtUtc DATETIME, IN pUpdatedAt DATETIME, IN pUpdatedAtUtc DATETIME)
BEGIN
    IF IdCompany IS NULL THEN
        SET IdCompany = UUID();
    END IF;
    INSERT INTO core_company (IdCompany, Rut, Name, Sucursal, Address, IdDistrict, IdProvince,
        IdRegion, IdCountry, Phone, NameContact, PhoneContact, CelContact, Acteco, Logo, CreatedAt,
        CreatedAtUtc, UpdatedAt, UpdatedAtUtc)
    VALUES (IdCompany, pRut, pName, pSucursal, pAddress, pIdDistrict, pIdProvince, pIdRegion,
        pIdCountry, pPhone, pNameContact, pPhoneContact, pCelContact, pActeco, pLogo, pCreatedAt,
        pCreatedAtUtc, pUpdatedAt, pUpdatedAtUtc);
END //

CREATE OR REPLACE PROCEDURE spcore_Company_UpdateOne(IN pIdCompany VARCHAR(128), IN pRut VARCHAR(20),
    IN pName VARCHAR(200), IN pSucursal VARCHAR(200), IN pAddress VARCHAR(300),
    IN pIdDistrict VARCHAR(128), IN pIdProvince VARCHAR(128), IN pIdRegion VARCHAR(128),
    IN pIdCountry VARCHAR(128), IN pPhone VARCHAR(50), IN pNameContact VARCHAR(200),
    IN pPhoneContact VARCHAR(50), IN pCelContact VARCHAR(50), IN pActeco VARCHAR(200), IN pLogo TEXT,
    IN pCreatedAt DATETIME, IN pCreatedAtUtc DATETIME, IN pUpdatedAt DATETIME, IN pUpdatedAtUtc DATETIME)
BEGIN
    UPDATE core_company SET Rut = pRut, Name = pName, Sucursal = pSucursal, Address = pAddress,
        IdDistrict = pIdDistrict, IdProvince = pIdProvince, IdRegion = pIdRegion,
        IdCountry = pIdCountry, Phone = pPhone, NameContact = pNameContact,
        PhoneContact = pPhoneContact, CelContact = pCelContact, Acteco = pActeco, Logo = pLogo,
        CreatedAt = pCreatedAt, CreatedAtUtc = pCreatedAtUtc, UpdatedAt = pUpdatedAt,
        UpdatedAtUtc = pUpdatedAtUtc
    WHERE IdCompany = pIdCompany;
END //

CREATE OR REPLACE PROCEDURE spcore_Company_DeleteOne(IN pId VARCHAR(128))
BEGIN
    DELETE FROM core_company WHERE IdCompany = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_UserCompany_InsertOne(IN pIdCompany VARCHAR(128), IN pIdUser VARCHAR(128))
BEGIN
    INSERT INTO core_company_user (IdCompany, IdUser) VALUES (pIdCompany, pIdUser);
END //

CREATE OR REPLACE PROCEDURE spcore_UserCompany_DeleteOne(IN pIdCompany VARCHAR(128), IN pIdUser VARCHAR(128))
BEGIN
    DELETE FROM core_company_user WHERE IdCompany = pIdCompany AND IdUser = pIdUser;
END //

CREATE OR REPLACE PROCEDURE spcore_UserCompany_DeleteByCompany(IN pIdCompany VARCHAR(128))
BEGIN
    DELETE FROM core_company_user WHERE IdCompany = pIdCompany;
END //

DELIMITER ;
