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
    TypeName NVARCHAR(50),
    ParentId INT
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
    Concludingdate DATETIME
);


-- Devices, stock, statistics and void orders
CREATE TABLE DeviceModel (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ModelName NVARCHAR(100)
);

CREATE TABLE ResDeviceInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    TypeId INT,
    Brand NVARCHAR(100),
    Model NVARCHAR(100),
    Name NVARCHAR(100),
    Unit NVARCHAR(20),
    Describe NVARCHAR(500),
    ExtendEx NVARCHAR(500),
    IsAssembly BIT,
    AssemblyId INT,
    FactoryId INT,
    ManufacturerId INT,
    MainParameter NVARCHAR(500),
    SellName NVARCHAR(100),
    SellModel NVARCHAR(100)
);

CREATE TABLE ResDeviceFactoryInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeviceId INT,
    FactoryId INT
);

CREATE TABLE InStorageInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeviceVoucher NVARCHAR(50),
    No NVARCHAR(50),
    OrderNo NVARCHAR(50),
    OrderName NVARCHAR(100),
    OrderDate DATETIME,
    FactoryName NVARCHAR(100),
    PurchaseName NVARCHAR(50),
    PurchasePhone NVARCHAR(50),
    PurchaseWay NVARCHAR(50),
    Contract NVARCHAR(10),
    ContractNo NVARCHAR(50),
    CreatDate DATETIME,
    ApplicatUserNo NVARCHAR(50),
    BorrowPersonId INT,
    ApplicatUserName NVARCHAR(50),
    ApplicatDate DATETIME,
    InPersonNo NVARCHAR(50),
    InPersonName NVARCHAR(50),
    DateTime DATETIME,
    StockPersonNo NVARCHAR(50),
    StockPersonName NVARCHAR(50),
    Statue INT,
    TaxAmount DECIMAL(18,2),
    Amount DECIMAL(18,2),
    RebackeReason NVARCHAR(500),
    IsToTovoid INT,
    QualityInspectorId INT,
    QualityInspectorName NVARCHAR(50),
    QualityDate DATETIME,
    Type INT,
    IsInput BIT,
    IsDelete BIT
);

CREATE TABLE Material (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InStorageId INT,
    DeviceId INT,
    DeviceNo NVARCHAR(50),
    DeviceName NVARCHAR(100),
    ModelName NVARCHAR(100),
    TypeId INT,
    TypeName NVARCHAR(50),
    Num INT,
    Price DECIMAL(18,2),
    Unit NVARCHAR(20),
    TaxAmount DECIMAL(18,2),
    Amount DECIMAL(18,2),
    Describe NVARCHAR(500),
    IsCreatRecord BIT,
    QualifiedNum INT,
    BackNum INT,
    FactoryId INT
);

CREATE TABLE PositionOfInMaterialInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InMaterialInfoId INT,
    DeviceId INT,
    DeviceName NVARCHAR(100),
    Num INT,
    Position NVARCHAR(100),
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE InStorageFile (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InStorageId INT,
    FileName NVARCHAR(200),
    FTPPath NVARCHAR(500),
    UpTime DATETIME
);

CREATE TABLE OutStorageInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeviceVoucher NVARCHAR(50),
    No NVARCHAR(50),
    ContractNo NVARCHAR(50),
    OutPersonNo NVARCHAR(50),
    OutPersonName NVARCHAR(50),
    DateTime DATETIME,
    StockPersonNo NVARCHAR(50),
    StockPersonName NVARCHAR(50),
    ApplicatUserNo NVARCHAR(50),
    BorrowPersonId INT,
    ApplicatUserName NVARCHAR(50),
    ApprovalPersonNo NVARCHAR(50),
    ApprovalPersonName NVARCHAR(50),
    ApplicatDate DATETIME,
    ApprovalDate DATETIME,
    CustomerNo NVARCHAR(50),
    CustomerName NVARCHAR(100),
    Statue INT,
    Conclusion INT,
    FactoryName NVARCHAR(100),
    MoveType NVARCHAR(50),
    ReceivingAddress NVARCHAR(200),
    ProjectNo NVARCHAR(50),
    ProjectName NVARCHAR(100),
    Remark NVARCHAR(500),
    ChargerName NVARCHAR(50),
    CreatDate DATETIME,
    Contacts NVARCHAR(50),
    ContactsWay NVARCHAR(50),
    TotalAmount DECIMAL(18,2),
    ProductionNo NVARCHAR(50),
    RebackeReason NVARCHAR(500),
    IsToTovoid INT,
    Type INT,
    IsInput BIT,
    RebackDate DATETIME,
    IsDelete BIT
);

CREATE TABLE OutMaterialInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    OutStorageId INT,
    DeviceId INT,
    DeviceNo NVARCHAR(50),
    DeviceName NVARCHAR(100),
    ModelName NVARCHAR(100),
    TypeId INT,
    TypeName NVARCHAR(50),
    Num INT,
    Price DECIMAL(18,2),
    Unit NVARCHAR(20),
    Amount DECIMAL(18,2),
    Describe NVARCHAR(500)
);

CREATE TABLE PositionOfDeviceStoreInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DeviceStockId INT,
    DeviceId INT,
    DeviceName NVARCHAR(100),
    DeviceCode NVARCHAR(100),
    Position NVARCHAR(100),
    Num INT,
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE TovoidOrder (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Type INT,
    Status INT,
    Reason NVARCHAR(500),
    RebackeReson NVARCHAR(500),
    AplicationNo NVARCHAR(50),
    AplicationDate DATETIME,
    ApprovalPersonNo NVARCHAR(50),
    ApprovalDate DATETIME
);


-- Documents, software, platforms and systems


-- Production, production knots, project teams and manufacture


-- Plans, plan tasks, plan teams and purchase plans


-- Platform configuration, repair orders, dispatch and returned devices


-- Yearly inspection, checks, deliveries, certificates and unqualified records

