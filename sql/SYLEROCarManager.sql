-- SYLEROCarManager: one table per entity, columns named as the entity's properties.

-- Staff, customers, factories, projects (start-up caches)
CREATE TABLE StaffInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(50)
);

CREATE TABLE CustomerInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100)
);

CREATE TABLE FactoryInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    FactoryNo NVARCHAR(50),
    FactoryName NVARCHAR(100)
);

CREATE TABLE ProjectManagement (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProjectNo NVARCHAR(50),
    ProjectName NVARCHAR(100),
    PersonInChargeId NVARCHAR(50),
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


-- Devices, stock, statistics and void orders


-- Documents, software, platforms and systems
CREATE TABLE DocmentType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TypeName NVARCHAR(100)
);

CREATE TABLE DocmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(200),
    TypeId INT,
    StaffId INT,
    FileSize INT,
    FileIcon NVARCHAR(200),
    FTPPath NVARCHAR(500),
    Remark NVARCHAR(MAX),
    UpTime DATETIME,
    IsDelete INT,
    Extend INT,
    IsHistory BIT,
    HistoryDocmentInfoId INT
);

CREATE TABLE SoftWareType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TypeName NVARCHAR(100)
);

CREATE TABLE SoftWareInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(200),
    Version NVARCHAR(50),
    TypeId INT,
    StaffId INT,
    FileSize INT,
    FileIcon NVARCHAR(200),
    FTPPath NVARCHAR(500),
    Describe NVARCHAR(MAX),
    Maintenancer NVARCHAR(50),
    Phone NVARCHAR(50),
    MobilePhone NVARCHAR(50),
    IsDelete INT,
    Extend INT,
    IsHistory BIT,
    OperaString NVARCHAR(MAX),
    HistorySoftWareInfoId INT
);

CREATE TABLE PlatformCarType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TypeName NVARCHAR(100)
);

CREATE TABLE PlatformCarInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    TypeId INT,
    Name NVARCHAR(100),
    Abbreviation NVARCHAR(50),
    Model NVARCHAR(100),
    FactoryId INT,
    PlatformCarContacts NVARCHAR(50),
    PlatContactPhone NVARCHAR(50),
    PlatContactMobilePhone NVARCHAR(50),
    PlatModel NVARCHAR(100),
    PlatPurchaseDate DATETIME,
    RepairDay DATETIME
);

CREATE TABLE SystemType (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TypeName NVARCHAR(100)
);

CREATE TABLE SystemInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100),
    Model NVARCHAR(100),
    TypeId INT,
    FactoryId INT,
    DefinePersonId INT,
    AplicateDate DATETIME,
    ApproverId INT,
    ApproveDate DATETIME,
    RebackeReson NVARCHAR(MAX),
    ReviseRemark NVARCHAR(MAX),
    IsEnable BIT,
    Status INT,
    SystemId INT
);


-- Production, production knots, project teams and manufacture


-- Plans, plan tasks, plan teams and purchase plans


-- Platform configuration, repair orders, dispatch and returned devices


-- Yearly inspection, checks, deliveries, certificates and unqualified records

