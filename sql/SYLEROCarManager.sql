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


-- Production, production knots, project teams and manufacture


-- Plans, plan tasks, plan teams and purchase plans


-- Platform configuration, repair orders, dispatch and returned devices


-- Yearly inspection, checks, deliveries, certificates and unqualified records

CREATE TABLE YearlySpectionOfTemplateInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100),
    SystemId INT,
    ProductionSystemNo NVARCHAR(50),
    ProductionSystemName NVARCHAR(100),
    ProductionSystemModel NVARCHAR(100),
    ProductionSystemTypeId INT,
    ProductionSystemTypeName NVARCHAR(100),
    DefineId INT,
    DefineName NVARCHAR(100),
    FactoryId INT,
    FactoryName NVARCHAR(100),
    Status INT,
    ApplicationId INT,
    ApplicationName NVARCHAR(50),
    AppliactionDate DATETIME,
    ApproveId INT,
    ApproveName NVARCHAR(50),
    ApproveDate DATETIME,
    HistoryId INT,
    RebackReasson NVARCHAR(500)
);

CREATE TABLE YearlyInspectionGroupInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TemplateId INT,
    Name NVARCHAR(100),
    HistoryId INT
);

CREATE TABLE YearlySpectionItemInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    GroupId INT,
    ItemName NVARCHAR(100),
    Content NVARCHAR(MAX),
    Remark NVARCHAR(500),
    HistoryId INT
);

CREATE TABLE CertificateInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    ProductionId INT,
    SystemId INT,
    StaffId INT,
    IssueDate DATETIME,
    Content NVARCHAR(MAX),
    Remark NVARCHAR(500)
);

CREATE TABLE CheckInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    CertificateId INT,
    ProductionId INT,
    SystemId INT,
    StaffId INT,
    ChargerId INT,
    CheckDate DATETIME,
    Result NVARCHAR(MAX),
    Remark NVARCHAR(500),
    IsSure BIT,
    SureDate DATETIME
);

CREATE TABLE CheckFileInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    CheckId INT,
    FileName NVARCHAR(200),
    FTPPath NVARCHAR(500),
    FileSize INT,
    UpTime DATETIME
);

CREATE TABLE DeliverInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    ProductionId INT,
    SystemId INT,
    CertificateId INT,
    CustomerId INT,
    StaffId INT,
    DeliverDate DATETIME,
    Address NVARCHAR(200),
    Remark NVARCHAR(500),
    IsSure BIT,
    SureDate DATETIME
);

CREATE TABLE DeliverFileInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeliverId INT,
    Type INT,
    FileName NVARCHAR(200),
    FTPPath NVARCHAR(500),
    FileSize INT,
    UpTime DATETIME
);

CREATE TABLE UnqualifiedInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeviceId INT,
    DeviceName NVARCHAR(100),
    DeviceModel NVARCHAR(100),
    DeviceNo NVARCHAR(100),
    FactoryId INT,
    FactoryName NVARCHAR(100),
    Source INT,
    QualityInspectorId INT,
    QualityInspectorName NVARCHAR(50),
    Status INT,
    QulityContent NVARCHAR(MAX),
    DelContent NVARCHAR(MAX),
    PurechaseId INT,
    PurechaseName NVARCHAR(50),
    InStorerageId INT,
    MaterialId INT,
    PlatformId INT,
    PlatformNo NVARCHAR(50),
    PlatformName NVARCHAR(100),
    CreateDateTime DATETIME,
    QualityDateTime DATETIME,
    DealDateTime DATETIME,
    Num INT
);
