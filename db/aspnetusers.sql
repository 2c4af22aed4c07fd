-- User accounts and the link of users to companies, shared by Users and Company.
-- The account columns after Email take the values Users sends before UserName, in their order.
CREATE TABLE IF NOT EXISTS AspNetUsers (
    Id VARCHAR(128) PRIMARY KEY,
    Email VARCHAR(256),
    EmailConfirmed TINYINT(1),
    PasswordHash VARCHAR(256),
    SecurityStamp VARCHAR(256),
    PhoneNumber VARCHAR(64),
    PhoneNumberConfirmed TINYINT(1),
    TwoFactorEnabled TINYINT(1),
    LockoutEndDateUtc DATETIME,
    LockoutEnabled TINYINT(1),
    AccessFailedCount INT,
    UserName VARCHAR(256) NOT NULL
);

CREATE TABLE IF NOT EXISTS core_company_user (
    IdCompany VARCHAR(128) NOT NULL,
    IdUser VARCHAR(128) NOT NULL,
    PRIMARY KEY (IdCompany, IdUser)
);
