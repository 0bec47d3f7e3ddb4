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
CREATE TABLE Production (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100),
    ProjectId INT,
    CustomerId INT,
    ChargerId INT,
    CreateTime DATETIME,
    ApplicatId INT,
    ApprovalPersonId INT,
    ApplicatDate DATETIME,
    ApprovalDate DATETIME,
    Status INT,
    CurentStatus INT,
    RebackReason NVARCHAR(500),
    ModifyContent NVARCHAR(MAX),
    LastProductDate DATETIME,
    DelayLastProdutDate DATETIME,
    LastCheckDate DATETIME,
    DelayLastCheckDate DATETIME,
    PlanManufactureDate DATETIME,
    ProductionKnotTime DATETIME,
    RealManuFactureDate DATETIME,
    IsHistory BIT,
    RealKnotTime DATETIME,
    ProductionId INT,
    Extend INT,
    ExtendEx NVARCHAR(MAX)
);

CREATE TABLE ProductionPlatformInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProductionId INT,
    PlatformCarInfId INT,
    Name NVARCHAR(100),
    Abbreviation NVARCHAR(50),
    FactoryId INT,
    FactoryName NVARCHAR(100),
    Model NVARCHAR(100),
    No NVARCHAR(50),
    Contacts NVARCHAR(50),
    Phone NVARCHAR(50),
    PurchaseDate DATETIME,
    RepairDay DATETIME,
    MobilePhone NVARCHAR(50)
);

CREATE TABLE ProductionSystemInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    RecodId INT,
    SystemId INT,
    SystemNo NVARCHAR(50),
    SystemName NVARCHAR(100),
    ProductionId INT,
    ProductChargerId INT,
    AssembleChargerId INT,
    TypeId INT,
    TypeName NVARCHAR(100),
    FactoryId INT,
    DefinePersonId INT,
    ProductStatus INT,
    Extend INT,
    Number INT
);

CREATE TABLE ProductionSystemRecode (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProductionSystemId INT,
    No NVARCHAR(50),
    IsScrap INT,
    ProductionSystemRecodeId INT,
    IsUsed BIT
);

CREATE TABLE ProductionSystemInerTypeInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    TypeName NVARCHAR(100),
    ProductionId INT,
    ProductionSystemId INT,
    Extend INT,
    ExtendEx NVARCHAR(MAX),
    IsMixed BIT,
    Type INT
);

CREATE TABLE ProductionDeviceInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    ProductSystemId INT,
    DeviceId INT,
    DeviceNo NVARCHAR(50),
    DeviceModel NVARCHAR(100),
    DeviceName NVARCHAR(100),
    Brand NVARCHAR(100),
    Unit NVARCHAR(20),
    Num INT,
    Status INT,
    StaffId INT,
    InnerTypeId INT,
    StartTime DATETIME,
    EndTime DATETIME,
    IsOutStore BIT,
    Extend INT,
    ExtendEx NVARCHAR(MAX)
);

CREATE TABLE ProductionSoftWareInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    SoftWareNo NVARCHAR(50),
    SoftWareId INT,
    InerTypeId INT,
    Extend INT
);

CREATE TABLE ProductionDocmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    ProductionId INT,
    DocmentId INT,
    InerTypeId INT,
    Extend INT,
    ExtendEx NVARCHAR(MAX)
);

CREATE TABLE ProductionKnotInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProductionId INT,
    AplicationId INT,
    AplicationDate DATETIME,
    ApproveId INT,
    ApproveDate DATETIME,
    Status INT,
    Remark NVARCHAR(500),
    RebackReason NVARCHAR(500)
);

CREATE TABLE ProjectTeamInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProjectId INT,
    ProductionId INT,
    SystemId INT,
    Type INT,
    GroupName NVARCHAR(100),
    CreatTime DATETIME,
    Status INT,
    Extend INT,
    ExtendEx NVARCHAR(MAX),
    StartDate DATETIME,
    EndDate DATETIME
);

CREATE TABLE ProjectMenber (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProjectTeamId INT,
    StaffId INT,
    IsCharger BIT,
    Extend INT,
    ExtendEx NVARCHAR(MAX)
);

CREATE TABLE ProductionTask (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Name NVARCHAR(100),
    ProductionId INT,
    ProductionSystemId INT,
    InerTypeId INT,
    ChargerId INT,
    PlanStartTime DATETIME,
    PlanEndTime DATETIME,
    StartTime DATETIME,
    EndTime DATETIME,
    ProductStatus INT,
    Remark NVARCHAR(500)
);

CREATE TABLE ProductionTaskImage (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProductionTaskId INT,
    Name NVARCHAR(200),
    FTPPath NVARCHAR(500),
    UpPersonId INT,
    UpTime DATETIME
);

CREATE TABLE DispatchInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Title NVARCHAR(200),
    productionTaskId INT,
    ProductionId INT,
    ProductionSystemId INT,
    ProjectId INT,
    PlatformconfigId INT,
    StaffId INT,
    Difficult NVARCHAR(MAX),
    Grade INT,
    Status INT,
    RepairProblemStatus INT,
    SolverId INT,
    SolveOpinion NVARCHAR(MAX),
    SubmintDate DATETIME,
    SolveDate DATETIME,
    Type INT
);


-- Plans, plan tasks, plan teams and purchase plans


-- Platform configuration, repair orders, dispatch and returned devices


-- Yearly inspection, checks, deliveries, certificates and unqualified records

