-- Users' profile data, environments, the user log, and every procedure of
-- MIROLIX.Core.DataAccess.Users. The accounts are in aspnetusers.sql, roles and groups in
-- roles_groups.sql. A parameter named pUnusedN fills a slot (N) that Users always sends as NULL;
-- the procedure does not read it.
CREATE TABLE IF NOT EXISTS core_usersdata (
    IdUser VARCHAR(128) PRIMARY KEY,
    Rut VARCHAR(64),
    IdPrefix VARCHAR(128),
    Name VARCHAR(256),
    MidleName VARCHAR(256),
    LastName VARCHAR(256),
    IdCountry VARCHAR(128),
    IdRegion VARCHAR(128),
    IdProvince VARCHAR(128),
    IdDistrict VARCHAR(128),
    Address VARCHAR(512),
    MobileNumber VARCHAR(64),
    MailAddress VARCHAR(256),
    IdUserType VARCHAR(128),
    IdUserCreator VARCHAR(128),
    IsEnabled TINYINT(1) DEFAULT 1,
    UserNameOtherSystem VARCHAR(256),
    ImageProfile TEXT,
    Observation TEXT,
    TeamViewerId VARCHAR(128),
    Code VARCHAR(128)
);

CREATE TABLE IF NOT EXISTS core_environment (
    Id VARCHAR(128) PRIMARY KEY,
    IdCompany VARCHAR(128),
    Name VARCHAR(256) NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS core_userenvironment (
    IdUser VARCHAR(128) NOT NULL,
    IdEnvironment VARCHAR(128) NOT NULL,
    PRIMARY KEY (IdUser, IdEnvironment)
);

CREATE TABLE IF NOT EXISTS core_userlog (
    Id BIGINT AUTO_INCREMENT PRIMARY KEY,
    ParamsLog TEXT,
    UserLogTypeName VARCHAR(256),
    AreaName VARCHAR(256),
    ControllerName VARCHAR(256),
    ActionName VARCHAR(256),
    IdUser VARCHAR(128),
    UserName VARCHAR(256),
    KeyWords VARCHAR(1024),
    Description TEXT,
    Url VARCHAR(2048),
    AccessDate DATETIME,
    LogHash VARCHAR(256)
);

DELIMITER //

-- Users and their profiles

CREATE OR REPLACE PROCEDURE spcore_UsersData_AspNetUsers_SelectAllFormatExcel()
BEGIN
    SELECT a.UserName, a.Email, d.Name, d.MidleName, d.LastName, d.Rut, a.PhoneNumber,
        d.MobileNumber, d.Address, d.IsEnabled
    FROM AspNetUsers a LEFT JOIN core_usersdata d ON d.IdUser = a.Id ORDER BY a.UserName, a.Id;
END //

CREATE OR REPLACE PROCEDURE spcore_UsersData_AspNetUsers_SelectAll()
BEGIN
    SELECT a.Id, a.UserName, a.Email, a.PhoneNumber, d.Name, d.MidleName, d.LastName, d.Rut,
        d.IdUserType, d.IsEnabled
    FROM AspNetUsers a LEFT JOIN core_usersdata d ON d.IdUser = a.Id ORDER BY a.UserName, a.Id;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usersdata_aspnetusers_selallActive(IN pUnused1 VARCHAR(128))
BEGIN
    SELECT a.Id, a.UserName, a.Email, a.PhoneNumber, d.Name, d.MidleName, d.LastName, d.Rut,
        d.IdUserType, d.IsEnabled
    FROM AspNetUsers a JOIN core_usersdata d ON d.IdUser = a.Id
    WHERE d.IsEnabled = 1 ORDER BY a.UserName, a.Id;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usersdata_aspnetusers_selByUserType(IN pIdUserType VARCHAR(128))
BEGIN
    SELECT a.Id, a.UserName, a.Email, a.PhoneNumber, d.Name, d.MidleName, d.LastName, d.Rut,
        d.IdUserType, d.IsEnabled
    FROM AspNetUsers a JOIN core_usersdata d ON d.IdUser = a.Id
    WHERE d.IdUserType = pIdUserType ORDER BY a.UserName, a.Id;
END //

-- Columns named as the properties of CoreUsersData (Users.SelectOneEntity maps them).
CREATE OR REPLACE PROCEDURE spcore_UsersData_SelectOne(IN pIdUser VARCHAR(128))
BEGIN
    SELECT d.IdUser, d.MailAddress, a.PhoneNumber, d.Rut, d.IdPrefix, d.Name, d.MidleName,
        d.LastName, d.IdCountry, d.IdRegion, d.IdProvince, d.IdDistrict, d.Address,
        d.MobileNumber, d.IdUserType, d.IdUserCreator, d.IsEnabled, d.UserNameOtherSystem,
        d.ImageProfile
    FROM core_usersdata d LEFT JOIN AspNetUsers a ON a.Id = d.IdUser WHERE d.IdUser = pIdUser;
END //

CREATE OR REPLACE PROCEDURE spcore_UsersData_SelectByUser(IN pIdUser VARCHAR(128))
BEGIN
    SELECT d.IdUser, a.UserName, a.Email, d.MailAddress, a.PhoneNumber, d.Rut, d.IdPrefix,
        d.Name, d.MidleName, d.LastName, d.IdCountry, d.IdRegion, d.IdProvince, d.IdDistrict,
        d.Address, d.MobileNumber, d.IdUserType, d.IdUserCreator, d.IsEnabled,
        d.UserNameOtherSystem, d.ImageProfile, d.Observation, d.TeamViewerId, d.Code
    FROM core_usersdata d LEFT JOIN AspNetUsers a ON a.Id = d.IdUser WHERE d.IdUser = pIdUser;
END //

CREATE OR REPLACE PROCEDURE spcore_CoreUsersData_SelectByUserIdToCreateDocument(IN pIdUser VARCHAR(128))
BEGIN
    SELECT d.IdUser, d.Rut, d.Name, d.MidleName, d.LastName, d.Address, d.IdCountry, d.IdRegion,
        d.IdProvince, d.IdDistrict, d.MailAddress, a.PhoneNumber, d.MobileNumber
    FROM core_usersdata d LEFT JOIN AspNetUsers a ON a.Id = d.IdUser WHERE d.IdUser = pIdUser;
END //

-- The account and its profile; a NULL Id gets a new one.
CREATE OR REPLACE PROCEDURE spcore_AspNetUsers_InsertOne(INOUT Id VARCHAR(128), IN pEmail VARCHAR(256),
    IN pEmailConfirmed TINYINT(1), IN pPasswordHash VARCHAR(256), IN pSecurityStamp VARCHAR(256),
    IN pPhoneNumber VARCHAR(64), IN pPhoneNumberConfirmed TINYINT(1), IN pTwoFactorEnabled TINYINT(1),
    IN pLockoutEndDateUtc DATETIME, IN pLockoutEnabled TINYINT(1), IN pAccessFailedCount INT,
    IN pUserName VARCHAR(256), IN pRut VARCHAR(64), IN pIdPrefix VARCHAR(128), IN pName VARCHAR(256),
    IN pMidleName VARCHAR(256), IN pLastName VARCHAR(256), IN pIdCountry VARCHAR(128),
    IN pIdRegion VARCHAR(128), IN pIdProvince VARCHAR(128), IN pIdDistrict VARCHAR(128),
    IN pAddress VARCHAR(512), IN pMobileNumber VARCHAR(64), IN pMailAddress VARCHAR(256),
    IN pIdUserType VARCHAR(128), IN pIdUserCreator VARCHAR(128), IN pIsEnabled TINYINT(1),
    IN pUserNameOtherSystem VARCHAR(256), IN pImageProfile TEXT)
BEGIN
    IF Id IS NULL THEN SET Id = UUID(); END IF;
    INSERT INTO AspNetUsers (Id, Email, EmailConfirmed, PasswordHash, SecurityStamp, PhoneNumber,
        PhoneNumberConfirmed, TwoFactorEnabled, LockoutEndDateUtc, LockoutEnabled, AccessFailedCount, UserName)
    VALUES (Id, pEmail, pEmailConfirmed, pPasswordHash, pSecurityStamp, pPhoneNumber,
        pPhoneNumberConfirmed, pTwoFactorEnabled, pLockoutEndDateUtc, pLockoutEnabled, pAccessFailedCount, pUserName);
    INSERT INTO core_usersdata (IdUser, Rut, IdPrefix, Name, MidleName, LastName, IdCountry, IdRegion,
        IdProvince, IdDistrict, Address, MobileNumber, MailAddress, IdUserType, IdUserCreator, IsEnabled,
        UserNameOtherSystem, ImageProfile)
    VALUES (Id, pRut, pIdPrefix, pName, pMidleName, pLastName, pIdCountry, pIdRegion,
        pIdProvince, pIdDistrict, pAddress, pMobileNumber, pMailAddress, pIdUserType, pIdUserCreator, pIsEnabled,
        pUserNameOtherSystem, pImageProfile);
END //

-- The password is not among the values: it stays as it was. The confirmation, stamp and lockout
-- slots always come as fixed values from the profile form and are ignored, so an edit keeps them.
CREATE OR REPLACE PROCEDURE spcore_AspNetUsers_UpdateOne(IN pId VARCHAR(128), IN pEmail VARCHAR(256),
    IN pEmailConfirmed TINYINT(1), IN pSecurityStamp VARCHAR(256),
    IN pPhoneNumber VARCHAR(64), IN pPhoneNumberConfirmed TINYINT(1), IN pTwoFactorEnabled TINYINT(1),
    IN pLockoutEndDateUtc DATETIME, IN pLockoutEnabled TINYINT(1), IN pAccessFailedCount INT,
    IN pUserName VARCHAR(256), IN pRut VARCHAR(64), IN pIdPrefix VARCHAR(128), IN pName VARCHAR(256),
    IN pMidleName VARCHAR(256), IN pLastName VARCHAR(256), IN pIdCountry VARCHAR(128),
    IN pIdRegion VARCHAR(128), IN pIdProvince VARCHAR(128), IN pIdDistrict VARCHAR(128),
    IN pAddress VARCHAR(512), IN pMobileNumber VARCHAR(64), IN pMailAddress VARCHAR(256),
    IN pIdUserType VARCHAR(128), IN pIdUserCreator VARCHAR(128), IN pIsEnabled TINYINT(1),
    IN pUserNameOtherSystem VARCHAR(256), IN pImageProfile TEXT)
BEGIN
    UPDATE AspNetUsers SET Email = pEmail, PhoneNumber = pPhoneNumber, UserName = pUserName
    WHERE Id = pId;
    UPDATE core_usersdata SET Rut = pRut, IdPrefix = pIdPrefix, Name = pName, MidleName = pMidleName,
        LastName = pLastName, IdCountry = pIdCountry, IdRegion = pIdRegion, IdProvince = pIdProvince,
        IdDistrict = pIdDistrict, Address = pAddress, MobileNumber = pMobileNumber,
        MailAddress = pMailAddress, IdUserType = pIdUserType, IdUserCreator = pIdUserCreator,
        IsEnabled = pIsEnabled, UserNameOtherSystem = pUserNameOtherSystem, ImageProfile = pImageProfile
    WHERE IdUser = pId;
END //

CREATE OR REPLACE PROCEDURE spcore_UsersData_ChangeStatus(INOUT Id VARCHAR(128), IN pIsEnabled TINYINT(1))
BEGIN
    UPDATE core_usersdata SET IsEnabled = pIsEnabled WHERE IdUser = Id;
END //

CREATE OR REPLACE PROCEDURE sp_ui_AspNetUsers_delete(IN pIdUser VARCHAR(128), IN pUnused2 VARCHAR(128))
BEGIN
    DELETE FROM core_usersdata WHERE IdUser = pIdUser;
    DELETE FROM AspNetUsers WHERE Id = pIdUser;
END //

-- Accounts (Users.update_UserAccount, Insert_UserAccount2, EditAccount, passwordRecovery)

CREATE OR REPLACE PROCEDURE sp_ui_UserAccount_insert2(INOUT Id VARCHAR(128), IN pEmail VARCHAR(256),
    IN pEmailConfirmed TINYINT(1), IN pPasswordHash VARCHAR(256), IN pSecurityStamp VARCHAR(256),
    IN pPhoneNumber VARCHAR(64), IN pPhoneNumberConfirmed TINYINT(1), IN pTwoFactorEnabled TINYINT(1),
    IN pLockoutEndDateUtc DATETIME, IN pLockoutEnabled TINYINT(1), IN pAccessFailedCount INT,
    IN pUserName VARCHAR(256), IN pName VARCHAR(256), IN pObservation TEXT, IN pUnused15 VARCHAR(128),
    IN pCode VARCHAR(128))
BEGIN
    IF Id IS NULL THEN SET Id = UUID(); END IF;
    INSERT INTO AspNetUsers (Id, Email, EmailConfirmed, PasswordHash, SecurityStamp, PhoneNumber,
        PhoneNumberConfirmed, TwoFactorEnabled, LockoutEndDateUtc, LockoutEnabled, AccessFailedCount, UserName)
    VALUES (Id, pEmail, pEmailConfirmed, pPasswordHash, pSecurityStamp, pPhoneNumber,
        pPhoneNumberConfirmed, pTwoFactorEnabled, pLockoutEndDateUtc, pLockoutEnabled, pAccessFailedCount, pUserName);
    INSERT INTO core_usersdata (IdUser, Name, MailAddress, Observation, Code)
    VALUES (Id, pName, pEmail, pObservation, pCode);
END //

-- The same account without a code.
CREATE OR REPLACE PROCEDURE sp_ui_UserAccount_insert(INOUT Id VARCHAR(128), IN pEmail VARCHAR(256),
    IN pEmailConfirmed TINYINT(1), IN pPasswordHash VARCHAR(256), IN pSecurityStamp VARCHAR(256),
    IN pPhoneNumber VARCHAR(64), IN pPhoneNumberConfirmed TINYINT(1), IN pTwoFactorEnabled TINYINT(1),
    IN pLockoutEndDateUtc DATETIME, IN pLockoutEnabled TINYINT(1), IN pAccessFailedCount INT,
    IN pUserName VARCHAR(256), IN pName VARCHAR(256), IN pObservation TEXT, IN pUnused15 VARCHAR(128))
BEGIN
    CALL sp_ui_UserAccount_insert2(Id, pEmail, pEmailConfirmed, pPasswordHash, pSecurityStamp,
        pPhoneNumber, pPhoneNumberConfirmed, pTwoFactorEnabled, pLockoutEndDateUtc, pLockoutEnabled,
        pAccessFailedCount, pUserName, pName, pObservation, pUnused15, NULL);
END //

-- pConfirmPassword is not read: the password is stored as the caller hands it over.
CREATE OR REPLACE PROCEDURE sp_ui_UserAccount_Update(IN pMail VARCHAR(256), IN pPassword VARCHAR(256),
    IN pConfirmPassword VARCHAR(256), IN pName VARCHAR(256), IN pPhone VARCHAR(64), IN pObservation TEXT,
    IN pIdUser VARCHAR(128), IN pTeamViewerId VARCHAR(128), IN pUnused9 VARCHAR(128))
BEGIN
    UPDATE AspNetUsers SET Email = pMail, PasswordHash = pPassword, PhoneNumber = pPhone WHERE Id = pIdUser;
    UPDATE core_usersdata SET Name = pName, MailAddress = pMail, Observation = pObservation,
        TeamViewerId = pTeamViewerId
    WHERE IdUser = pIdUser;
END //

CREATE OR REPLACE PROCEDURE sp_ui_UserAccount_Update2(IN pMail VARCHAR(256), IN pPassword VARCHAR(256),
    IN pConfirmPassword VARCHAR(256), IN pName VARCHAR(256), IN pPhone VARCHAR(64), IN pObservation TEXT,
    IN pIdUser VARCHAR(128), IN pTeamViewerId VARCHAR(128), IN pUnused9 VARCHAR(128), IN pRut VARCHAR(64))
BEGIN
    CALL sp_ui_UserAccount_Update(pMail, pPassword, pConfirmPassword, pName, pPhone, pObservation,
        pIdUser, pTeamViewerId, pUnused9);
    UPDATE core_usersdata SET Rut = pRut WHERE IdUser = pIdUser;
END //

-- Id is the account with this mail, NULL when there is none.
CREATE OR REPLACE PROCEDURE spx_AspNetUsers_UpdatePass(IN pMail VARCHAR(256), IN pPass VARCHAR(256),
    INOUT Id VARCHAR(128))
BEGIN
    SET Id = (SELECT a.Id FROM AspNetUsers a WHERE a.Email = pMail ORDER BY a.Id LIMIT 1);
    UPDATE AspNetUsers a SET a.PasswordHash = pPass WHERE a.Id = Id;
END //

-- Account lookups

CREATE OR REPLACE PROCEDURE spcore_AspNetUsers_SelectByEmail(IN pEmail VARCHAR(256))
BEGIN
    SELECT Id, Email, EmailConfirmed, PasswordHash, SecurityStamp, PhoneNumber, PhoneNumberConfirmed,
        TwoFactorEnabled, LockoutEndDateUtc, LockoutEnabled, AccessFailedCount, UserName
    FROM AspNetUsers WHERE Email = pEmail ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE sp_ui_AspNetUsers_select_byUserName(IN pUserName VARCHAR(256), IN pUnused2 VARCHAR(128))
BEGIN
    SELECT Id, Email, EmailConfirmed, PasswordHash, SecurityStamp, PhoneNumber, PhoneNumberConfirmed,
        TwoFactorEnabled, LockoutEndDateUtc, LockoutEnabled, AccessFailedCount, UserName
    FROM AspNetUsers WHERE UserName = pUserName ORDER BY Id;
END //

-- Columns named as the properties of AspNetUsers (Users.SelectByCompany maps them).
CREATE OR REPLACE PROCEDURE spcore_AspNetUsers_SelectByCompany(IN pIdCompany VARCHAR(128))
BEGIN
    SELECT a.Id, a.UserName, a.Email
    FROM core_company_user cu JOIN AspNetUsers a ON a.Id = cu.IdUser
    WHERE cu.IdCompany = pIdCompany ORDER BY a.UserName, a.Id;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetUsers_SelectUserByCompany(IN pIdCompany VARCHAR(128))
BEGIN
    SELECT a.Id, a.UserName, a.Email, a.PhoneNumber, d.Name, d.MidleName, d.LastName, d.IdUserType,
        d.IsEnabled, cu.IdCompany
    FROM core_company_user cu JOIN AspNetUsers a ON a.Id = cu.IdUser
        LEFT JOIN core_usersdata d ON d.IdUser = a.Id
    WHERE cu.IdCompany = pIdCompany ORDER BY a.UserName, a.Id;
END //

-- Roles granted to users (AspNetUserRoles)

CREATE OR REPLACE PROCEDURE spcore_PermissionByUser(IN pUserId VARCHAR(128))
BEGIN
    SELECT ur.UserId, ur.RoleId, r.Name AS RoleName, ur.IdGroup, ur.IdCompany
    FROM AspNetUserRoles ur LEFT JOIN AspNetRoles r ON r.Id = ur.RoleId
    WHERE ur.UserId = pUserId ORDER BY r.Name, ur.RoleId;
END //

CREATE OR REPLACE PROCEDURE spcore_PermissionByUserName(IN pUserName VARCHAR(256))
BEGIN
    SELECT ur.UserId, ur.RoleId, r.Name AS RoleName, ur.IdGroup, ur.IdCompany
    FROM AspNetUsers a JOIN AspNetUserRoles ur ON ur.UserId = a.Id
        LEFT JOIN AspNetRoles r ON r.Id = ur.RoleId
    WHERE a.UserName = pUserName ORDER BY r.Name, ur.RoleId;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetUserRoles_InsertOne(IN pUserId VARCHAR(128), IN pRoleId VARCHAR(128),
    IN pIdGroup VARCHAR(128), IN pIdCompany VARCHAR(128))
BEGIN
    INSERT INTO AspNetUserRoles (UserId, RoleId, IdGroup, IdCompany) VALUES (pUserId, pRoleId, pIdGroup, pIdCompany);
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetUserRoles_DeleteOne(IN pUserId VARCHAR(128), IN pRoleId VARCHAR(128),
    IN pIdCompany VARCHAR(128))
BEGIN
    DELETE FROM AspNetUserRoles WHERE UserId = pUserId AND RoleId = pRoleId AND IdCompany = pIdCompany;
END //

CREATE OR REPLACE PROCEDURE spcore_AspNetUserRoles_DeleteAllPermisionGroupByUser(IN pUserId VARCHAR(128),
    IN pIdGroup VARCHAR(128), IN pIdCompany VARCHAR(128))
BEGIN
    DELETE FROM AspNetUserRoles WHERE UserId = pUserId AND IdGroup = pIdGroup AND IdCompany = pIdCompany;
END //

CREATE OR REPLACE PROCEDURE sp_ui_AspNetUserRoles_deleteAll(IN pUserId VARCHAR(128))
BEGIN
    DELETE FROM AspNetUserRoles WHERE UserId = pUserId;
END //

-- Users in groups (core_usersgroup) and the roles of a group (core_rolesgroup)

CREATE OR REPLACE PROCEDURE spcore_UsersGroup_InsertOne(IN pIdUser VARCHAR(128), IN pIdGroup VARCHAR(128),
    IN pIdCompany VARCHAR(128), IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    INSERT INTO core_usersgroup (IdUser, IdGroup, IdCompany, CreatedAt, UpdatedAt)
    VALUES (pIdUser, pIdGroup, pIdCompany, pCreatedAt, pUpdatedAt);
END //

CREATE OR REPLACE PROCEDURE spcore_UsersGroup_DeleteByUserAndGroup(IN pIdUser VARCHAR(128),
    IN pIdGroup VARCHAR(128), IN pIdCompany VARCHAR(128))
BEGIN
    DELETE FROM core_usersgroup WHERE IdUser = pIdUser AND IdGroup = pIdGroup AND IdCompany = pIdCompany;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usersgroup_deleteAll(IN pIdUser VARCHAR(128))
BEGIN
    DELETE FROM core_usersgroup WHERE IdUser = pIdUser;
END //

CREATE OR REPLACE PROCEDURE spcore_UsersGroup_SearchByUser(IN pIdUser VARCHAR(128))
BEGIN
    SELECT ug.IdUser, ug.IdGroup, g.Name AS GroupName, ug.IdCompany, ug.CreatedAt, ug.UpdatedAt
    FROM core_usersgroup ug LEFT JOIN core_group g ON g.Id = ug.IdGroup
    WHERE ug.IdUser = pIdUser ORDER BY g.Name, ug.IdGroup;
END //

-- A NULL filter is ignored; the dates match by their day.
CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usersgroup_search(IN pIdUser VARCHAR(128), IN pIdGroup VARCHAR(128),
    IN pIdCompany VARCHAR(128), IN pCreatedAt DATETIME, IN pUpdatedAt DATETIME)
BEGIN
    SELECT ug.IdUser, ug.IdGroup, g.Name AS GroupName, ug.IdCompany, ug.CreatedAt, ug.UpdatedAt
    FROM core_usersgroup ug LEFT JOIN core_group g ON g.Id = ug.IdGroup
    WHERE (pIdUser IS NULL OR ug.IdUser = pIdUser)
      AND (pIdGroup IS NULL OR ug.IdGroup = pIdGroup)
      AND (pIdCompany IS NULL OR ug.IdCompany = pIdCompany)
      AND (pCreatedAt IS NULL OR DATE(ug.CreatedAt) = DATE(pCreatedAt))
      AND (pUpdatedAt IS NULL OR DATE(ug.UpdatedAt) = DATE(pUpdatedAt))
    ORDER BY ug.IdUser, g.Name, ug.IdGroup;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_usersdata_aspnetusers_select_by_group(IN pGroupName VARCHAR(256))
BEGIN
    SELECT a.Id, a.UserName, a.Email, d.Name, d.LastName, ug.IdGroup, g.Name AS GroupName, ug.IdCompany
    FROM core_group g JOIN core_usersgroup ug ON ug.IdGroup = g.Id
        JOIN AspNetUsers a ON a.Id = ug.IdUser LEFT JOIN core_usersdata d ON d.IdUser = a.Id
    WHERE g.Name = pGroupName ORDER BY a.UserName, a.Id;
END //

CREATE OR REPLACE PROCEDURE spcore_RolesGroup_byGroup(IN pIdGroup VARCHAR(128))
BEGIN
    SELECT rg.IdRole, r.Name AS RoleName, rg.IdGroup, rg.CreatedAt, rg.UpdatedAt
    FROM core_rolesgroup rg LEFT JOIN AspNetRoles r ON r.Id = rg.IdRole
    WHERE rg.IdGroup = pIdGroup ORDER BY r.Name, rg.IdRole;
END //

-- Environments of a company (core_environment) and of a user (core_userenvironment)

CREATE OR REPLACE PROCEDURE spb_sgt_EnvironmentCompany_SelectAllActive()
BEGIN
    SELECT Id, IdCompany, Name FROM core_environment WHERE IsActive = 1 ORDER BY IdCompany, Name, Id;
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_userenvironment_sel(IN pIdUser VARCHAR(128))
BEGIN
    SELECT ue.IdUser, ue.IdEnvironment, e.Name, e.IdCompany, e.IsActive
    FROM core_userenvironment ue LEFT JOIN core_environment e ON e.Id = ue.IdEnvironment
    WHERE ue.IdUser = pIdUser ORDER BY e.Name, ue.IdEnvironment;
END //

CREATE OR REPLACE PROCEDURE spb_sgt_UserEnvironment_InsertOne(IN pIdUser VARCHAR(128), IN pIdEnvironment VARCHAR(128))
BEGIN
    INSERT INTO core_userenvironment (IdUser, IdEnvironment) VALUES (pIdUser, pIdEnvironment);
END //

CREATE OR REPLACE PROCEDURE spb_sgt_UserEnvironment_DeleteOne(IN pIdUser VARCHAR(128), IN pIdEnvironment VARCHAR(128))
BEGIN
    DELETE FROM core_userenvironment WHERE IdUser = pIdUser AND IdEnvironment = pIdEnvironment;
END //

-- The user log (core_userlog)

CREATE OR REPLACE PROCEDURE spcore_UserLog_InsertOne(IN pParamsLog TEXT, INOUT Id BIGINT, IN pUnused3 VARCHAR(128),
    IN pUserLogTypeName VARCHAR(256), IN pAreaName VARCHAR(256), IN pControllerName VARCHAR(256),
    IN pActionName VARCHAR(256), IN pIdUser VARCHAR(128), IN pUserName VARCHAR(256), IN pKeyWords VARCHAR(1024),
    IN pDescription TEXT, IN pUrl VARCHAR(2048), IN pAccessDate DATETIME, IN pLogHash VARCHAR(256),
    IN pUnused15 VARCHAR(128), IN pUnused16 VARCHAR(128))
BEGIN
    INSERT INTO core_userlog (ParamsLog, UserLogTypeName, AreaName, ControllerName, ActionName, IdUser,
        UserName, KeyWords, Description, Url, AccessDate, LogHash)
    VALUES (pParamsLog, pUserLogTypeName, pAreaName, pControllerName, pActionName, pIdUser,
        pUserName, pKeyWords, pDescription, pUrl, pAccessDate, pLogHash);
    SET Id = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE sp_ui_tb_core_userlog_selall(IN pUnused1 VARCHAR(128))
BEGIN
    SELECT Id, AccessDate, UserLogTypeName, UserName, AreaName, ControllerName, ActionName, Url, KeyWords,
        Description, ParamsLog, IdUser, LogHash
    FROM core_userlog ORDER BY Id;
END //

CREATE OR REPLACE PROCEDURE spcore_UserLog_SelectOne(IN pId BIGINT)
BEGIN
    SELECT Id, AccessDate, UserLogTypeName, UserName, AreaName, ControllerName, ActionName, Url, KeyWords,
        Description, ParamsLog, IdUser, LogHash
    FROM core_userlog WHERE Id = pId;
END //

-- One page (pStart, pLength) of the lines whose text holds pSearch (NULL: all), ordered by the
-- column at the 0-based index pOrderColumn of the select list, pOrderDir 'desc' or else ascending.
CREATE OR REPLACE PROCEDURE spcore_UserLog_SelectAllPaginate(IN pDraw INT, IN pStart INT, IN pLength INT,
    IN pOrderDir VARCHAR(8), IN pOrderColumn INT, IN pSearch VARCHAR(256), IN pUnused7 VARCHAR(128))
BEGIN
    SET @userlog_page = CONCAT('SELECT Id, AccessDate, UserLogTypeName, UserName, AreaName, ControllerName, ',
        'ActionName, Url, KeyWords, Description, ParamsLog, IdUser, LogHash FROM core_userlog ',
        'WHERE ? IS NULL OR CONCAT_WS('' '', UserLogTypeName, UserName, AreaName, ControllerName, ActionName, ',
        'Url, KeyWords, Description) LIKE CONCAT(''%'', ?, ''%'') ORDER BY ', pOrderColumn + 1,
        IF(LOWER(pOrderDir) = 'desc', ' DESC', ' ASC'), ', Id LIMIT ?, ?');
    PREPARE userlog_page FROM @userlog_page;
    EXECUTE userlog_page USING pSearch, pSearch, pStart, pLength;
    DEALLOCATE PREPARE userlog_page;
END //

DELIMITER ;
