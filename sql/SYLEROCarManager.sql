-- SYLEROCarManager: one table per entity, columns named as the entity's properties.

-- Staff, customers, factories, projects (start-up caches)
CREATE TABLE StaffInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(50),
    Sex NVARCHAR(10),
    Phone NVARCHAR(50),
    Department NVARCHAR(100),
    Position NVARCHAR(100),
    Remark NVARCHAR(500)
);

CREATE TABLE CustomerInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100),
    Contact NVARCHAR(50),
    Phone NVARCHAR(50),
    Address NVARCHAR(200),
    Remark NVARCHAR(500)
);

CREATE TABLE FactoryInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    FactoryNo NVARCHAR(50),
    FactoryName NVARCHAR(100),
    Contact NVARCHAR(50),
    Phone NVARCHAR(50),
    Address NVARCHAR(200),
    Remark NVARCHAR(500)
);

CREATE TABLE ProjectManagement (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProjectNo NVARCHAR(50),
    ProjectName NVARCHAR(100),
    CustomerId INT,
    PersonInChargeId NVARCHAR(50),
    StartDate DATETIME,
    Remark NVARCHAR(500),
    Concludingdate DATETIME
);

-- Devices and stock
CREATE TABLE DeviceType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TypeName NVARCHAR(50)
);

CREATE TABLE StockInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeviceId INT,
    Num INT
);

CREATE TABLE DeviceStock (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InStorageId INT,
    DeviceId INT,
    InMaterialInfoId INT,
    IsOutStock BIT,
    ProjectId INT,
    IsScrap BIT,
    Price DECIMAL(18,2),
    DeviceCode NVARCHAR(100),
    FactoryId INT
);

-- Users and system settings
CREATE TABLE UserInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    UserName NVARCHAR(50),
    PassWord NVARCHAR(100),
    StaffId INT,
    ProductRight NVARCHAR(MAX),
    RepairRight NVARCHAR(MAX),
    Extend INT,
    ExtendEx NVARCHAR(100)
);

CREATE TABLE FTPHostInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Host NVARCHAR(100),
    Port INT,
    UserName NVARCHAR(50),
    PassWord NVARCHAR(100)
);

CREATE TABLE VersionInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Type INT,
    Version NVARCHAR(50),
    FTPPath NVARCHAR(500),
    UpTime DATETIME
);

-- Contracts and memorandums
CREATE TABLE ContractInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100),
    ProjectId INT,
    CustomerId INT,
    Amount DECIMAL(18,2),
    SigningDate DATETIME,
    Remark NVARCHAR(500),
    Concludingdate DATETIME
);

CREATE TABLE MemorandumInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProductionId INT,
    PublisherId INT,
    Content NVARCHAR(MAX),
    PublishTime DATETIME
);


-- Devices, stock, statistics and void orders


-- Documents, software, platforms and systems


-- Production, production knots, project teams and manufacture


-- Plans, plan tasks, plan teams and purchase plans


-- Platform configuration, repair orders, dispatch and returned devices


-- Yearly inspection, checks, deliveries, certificates and unqualified records

