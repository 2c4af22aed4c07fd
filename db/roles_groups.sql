-- Roles, groups, the roles of a group, users in groups and the roles granted to users.
CREATE TABLE IF NOT EXISTS AspNetRoles (
    Id VARCHAR(128) PRIMARY KEY,
    Name VARCHAR(256) NOT NULL
);

CREATE TABLE IF NOT EXISTS AspNetUserRoles (
    UserId VARCHAR(128) NOT NULL,
    RoleId VARCHAR(128) NOT NULL,
    IdGroup VARCHAR(128),
    IdCompany VARCHAR(128)
);

CREATE TABLE IF NOT EXISTS core_group (
    Id VARCHAR(128) PRIMARY KEY,
    Name VARCHAR(256) NOT NULL,
    CreatedAt DATETIME NOT NULL,
    UpdatedAt DATETIME
);

CREATE TABLE IF NOT EXISTS core_rolesgroup (
    IdRole VARCHAR(128) NOT NULL,
    IdGroup VARCHAR(128) NOT NULL,
    CreatedAt DATETIME NOT NULL,
    UpdatedAt DATETIME,
    PRIMARY KEY (IdRole, IdGroup)
);

CREATE TABLE IF NOT EXISTS core_usersgroup (
    IdUser VARCHAR(128) NOT NULL,
    IdGroup VARCHAR(128) NOT NULL,
    IdCompany VARCHAR(128),
    CreatedAt DATETIME NOT NULL,
    UpdatedAt DATETIME
);
