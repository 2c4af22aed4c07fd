-- User accounts and the link of users to companies, shared by Users and Company.
CREATE TABLE IF NOT EXISTS AspNetUsers (
    Id VARCHAR(128) PRIMARY KEY,
    Email VARCHAR(256),
    UserName VARCHAR(256) NOT NULL
);

CREATE TABLE IF NOT EXISTS core_company_user (
    IdCompany VARCHAR(128) NOT NULL,
    IdUser VARCHAR(128) NOT NULL,
    PRIMARY KEY (IdCompany, IdUser)
);
