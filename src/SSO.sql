-- SSO 数据库
CREATE TABLE "User" (
    UserId UNIQUEIDENTIFIER PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER,
    UserName TEXT UNIQUE,
    UserPwd TEXT,
    NickName TEXT,
    HeadPortrait TEXT,
    MobilePhone TEXT,
    Email TEXT,
    UserType UNIQUEIDENTIFIER,
    Status UNIQUEIDENTIFIER,
    Sex BIT,
    IsDisabled BIT,
    Validate BIT,
    RegisterTime DATETIME
);
CREATE TABLE Tenant (TenantId UNIQUEIDENTIFIER PRIMARY KEY, TenantName TEXT);
CREATE TABLE ApplicationSystem_User (
    ApplicationSystemId UNIQUEIDENTIFIER,
    UserId UNIQUEIDENTIFIER,
    UserName TEXT,
    Password TEXT,
    IsEnabled BIT,
    PRIMARY KEY (ApplicationSystemId, UserId)
);
CREATE TABLE User_Role (UserId UNIQUEIDENTIFIER, RoleId UNIQUEIDENTIFIER, PRIMARY KEY (UserId, RoleId));
CREATE TABLE ThirdAccount (
    ThirdAccountId UNIQUEIDENTIFIER PRIMARY KEY,
    UserId UNIQUEIDENTIFIER,
    ThirdAccountName TEXT,
    ThirdAccountType UNIQUEIDENTIFIER,
    BindingDate DATETIME,
    Remark TEXT
);
CREATE TABLE FunctionPrivilege (FunctionPrivilegeId UNIQUEIDENTIFIER PRIMARY KEY, ApplicationSystemId UNIQUEIDENTIFIER);
CREATE TABLE Role_FunctionPrivilege (RoleId UNIQUEIDENTIFIER, FunctionPrivilegeId UNIQUEIDENTIFIER, PRIMARY KEY (RoleId, FunctionPrivilegeId));
