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
    Type INT,
    IsShield BIT
);


-- Plans, plan tasks, plan teams and purchase plans
CREATE TABLE PlanInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    ProjectId INT,
    ProjectName NVARCHAR(100),
    No NVARCHAR(50),
    Name NVARCHAR(100),
    PlatformCarConfigId INT,
    CarNo NVARCHAR(50),
    AplicationId INT,
    AplicationName NVARCHAR(50),
    ApplicationDate DATETIME,
    PlanStartTime DATETIME,
    PlanEndTime DATETIME,
    EndTime DATETIME,
    ApproveId INT,
    ApproveName NVARCHAR(50),
    ApproveDate DATETIME,
    Type INT,
    EstimateWorkload INT,
    Status INT,
    IsHistory BIT,
    HistoryPlanId INT,
    RebackReason NVARCHAR(500),
    ApplyKnotRemark NVARCHAR(500),
    KnotRebackReason NVARCHAR(500),
    CreatDate DATETIME,
    KnotTime DATETIME,
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PlanSystemInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanId INT,
    No NVARCHAR(50),
    SystemId INT,
    SystemNo NVARCHAR(50),
    SystemName NVARCHAR(100),
    ProductionSystemId INT,
    PlatformCarConfigId INT,
    TypeId INT,
    TypeName NVARCHAR(50),
    FactoryId INT,
    FactoryName NVARCHAR(100),
    InstallPersonId INT,
    InstallPersonName NVARCHAR(50),
    InstallDate DATETIME,
    Number INT,
    Extend INT
);

CREATE TABLE PlanSystemInerTypeInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformSystemInfoId INT,
    Name NVARCHAR(100),
    TypeName NVARCHAR(50),
    Type INT,
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PlanSystemDeviceInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InnerTypeId INT,
    PlatformSystemId INT,
    ProductionDeviceId INT,
    No NVARCHAR(50),
    DeviceId INT,
    DeviceNo NVARCHAR(50),
    DeviceModel NVARCHAR(100),
    DeviceName NVARCHAR(100),
    Brand NVARCHAR(100),
    Unit NVARCHAR(20),
    Num INT,
    StaffId INT,
    StaffName NVARCHAR(50)
);

CREATE TABLE PlanSystemDocmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InerTypeId INT,
    DocmmentId INT,
    ProductionDocmentId INT,
    Name NVARCHAR(200),
    TypeId INT,
    TypeName NVARCHAR(50),
    FileSize INT,
    FTPPath NVARCHAR(500),
    Remark NVARCHAR(500)
);

CREATE TABLE PlanSystemSoftWareInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InerTypeId INT,
    SoftWareId INT,
    ProductionSoftWareId INT,
    Name NVARCHAR(200),
    Version NVARCHAR(50),
    TypeId INT,
    FileSize INT,
    FTPPath NVARCHAR(500),
    Describe NVARCHAR(500)
);

CREATE TABLE PlanGroupInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanId INT,
    PlatformCarConfigId INT,
    Type INT,
    Name NVARCHAR(100),
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PlanEquipmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGorupId INT,
    DeviceId INT,
    Name NVARCHAR(100),
    No NVARCHAR(50),
    Model NVARCHAR(100),
    SerialNumber NVARCHAR(100),
    ServiceTime DATETIME,
    MainParameter NVARCHAR(500),
    Postion NVARCHAR(100),
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PlanParameterInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGroupId INT,
    ProductionSystemNo NVARCHAR(50),
    ProductionSystemName NVARCHAR(100),
    EquipmentName NVARCHAR(100),
    EquipmentNo NVARCHAR(50),
    ItemName NVARCHAR(100),
    ItemValue NVARCHAR(500),
    DefineStaffId INT,
    SetDate DATETIME,
    Remark NVARCHAR(500),
    FileName NVARCHAR(200),
    FilePath NVARCHAR(500),
    FileSize FLOAT
);

CREATE TABLE PlanDocmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGorupId INT,
    DocmentId INT,
    Name NVARCHAR(200),
    TypeId INT,
    TypeName NVARCHAR(50),
    StaffId INT,
    StaffName NVARCHAR(50),
    FileSize INT,
    FTPPath NVARCHAR(500),
    Remark NVARCHAR(500),
    UpTime DATETIME
);

CREATE TABLE PlanSoftWareInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGorupId INT,
    SoftWareId INT,
    Name NVARCHAR(200),
    Version NVARCHAR(50),
    TypeId INT,
    TypeName NVARCHAR(50),
    StaffId INT,
    StaffName NVARCHAR(50),
    FileSize INT,
    FTPPath NVARCHAR(500),
    Describe NVARCHAR(500)
);

CREATE TABLE PlanYearlySpectionItemInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    GroupId INT,
    ItemName NVARCHAR(100),
    Content NVARCHAR(MAX),
    Remark NVARCHAR(500)
);

CREATE TABLE PlanTaskInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanId INT,
    Name NVARCHAR(100),
    Describe NVARCHAR(MAX),
    FileName NVARCHAR(200),
    FilePath NVARCHAR(500),
    FileSize FLOAT,
    AssignPersonId INT,
    AssignPersonName NVARCHAR(50),
    AssignDate DATETIME,
    ChargerId INT,
    ChargerName NVARCHAR(50),
    PlanStartDate DATETIME,
    PlanEndDate DATETIME,
    StartData DATETIME,
    EndDate DATETIME,
    Status INT,
    RejectReason NVARCHAR(500),
    IsDelete BIT,
    IsChangeTask BIT,
    HistoryId INT,
    Address NVARCHAR(200),
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PlanTaskFileInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanTaskId INT,
    UpPersonId INT,
    UpPersonName NVARCHAR(50),
    FileName NVARCHAR(200),
    FileSize FLOAT,
    Type INT,
    FilePath NVARCHAR(500),
    IsDelete INT,
    HistoryId INT
);

CREATE TABLE PlanChangeEquipMentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanTaskId INT,
    GroupId INT,
    OldeName NVARCHAR(100),
    NewName NVARCHAR(100),
    OldeNo NVARCHAR(50),
    NewNo NVARCHAR(50),
    OldModel NVARCHAR(100),
    NewModel NVARCHAR(100),
    ObjId INT,
    NewObjId INT,
    OldBrand NVARCHAR(100),
    NewBrand NVARCHAR(100),
    FK_Id INT,
    PlatSystemId INT,
    InerTypeId INT,
    Operation INT,
    Type INT,
    OldSerialNumber NVARCHAR(100),
    NewSerialNumber NVARCHAR(100),
    MainParameter NVARCHAR(500),
    StaffId INT
);

CREATE TABLE PlanTeamInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanId INT,
    Name NVARCHAR(100),
    CreatTime DATETIME,
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PlanTeamMenber (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlanTeamId INT,
    StaffId INT,
    StaffName NVARCHAR(50),
    IsCharger BIT,
    Extend INT,
    ExtendEx NVARCHAR(500)
);

CREATE TABLE PurchasePlanInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    No NVARCHAR(50),
    Name NVARCHAR(100),
    Department NVARCHAR(100),
    ApplicationId INT,
    ApplicationName NVARCHAR(50),
    CreatDate DATETIME,
    ApplicationDate DATETIME,
    ApproveId INT,
    ApproveName NVARCHAR(50),
    ApproveDate DATETIME,
    Status INT,
    RebackeResion NVARCHAR(500),
    PurchaseType NVARCHAR(50)
);

CREATE TABLE PurchasePlanDeviceInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PurchasePlanId INT,
    DeviceTypeId INT,
    DeviceType NVARCHAR(50),
    DeviceNo NVARCHAR(50),
    DeviceName NVARCHAR(100),
    Brand NVARCHAR(100),
    FactoryId INT,
    FactoryName NVARCHAR(100),
    Model NVARCHAR(100),
    TechnicalConditions NVARCHAR(MAX),
    Unit NVARCHAR(20),
    Price DECIMAL(18,2),
    Num INT,
    TotalPrice DECIMAL(18,2),
    ArrivalAddress NVARCHAR(200),
    DateOfArrival DATETIME,
    ProjectId INT,
    ProjecetName NVARCHAR(100),
    ProjectNo NVARCHAR(50),
    ApplictionId INT,
    ApplictionName NVARCHAR(50),
    ReMark NVARCHAR(500),
    PotentialSuppliersId INT,
    PotentialSuppliers NVARCHAR(100),
    PotentialSuppliersContact NVARCHAR(50),
    PotentialSuppliersPhone NVARCHAR(50),
    Status INT,
    ContractNo NVARCHAR(50),
    OrderNo NVARCHAR(50),
    RealArrivalDate DATETIME
);


-- Platform configuration, repair orders, dispatch and returned devices
CREATE TABLE PlatformCarConfigInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformCarInfoId INT,
    CarNo NVARCHAR(50),
    LastYearlyInspectionDate DATETIME,
    DateOfProduction DATETIME,
    Bogie NVARCHAR(100),
    TectonicSpeed FLOAT,
    MaximumSpeed FLOAT,
    Status INT,
    AplicationId INT,
    AplictionDate DATETIME,
    ApproveId INT,
    ApproveDate DATETIME,
    CustomerInfoId INT,
    RebackReason NVARCHAR(500),
    IsHistory BIT,
    HistoryPlatformCarConfigInfoId INT
);

CREATE TABLE PlatformSystemInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformCarConfigId INT,
    ProductionSystemId INT,
    No NVARCHAR(50),
    SystemId INT,
    SystemNo NVARCHAR(50),
    SystemName NVARCHAR(100),
    TypeId INT,
    TypeName NVARCHAR(100),
    FactoryId INT,
    InstallPersonId INT,
    InstallDate DATETIME,
    Number INT,
    Extend INT,
    IsHistory BIT,
    HistoryPlatformSystemInfoId INT
);

CREATE TABLE PlatformSystemInerTypeInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformSystemInfoId INT,
    Name NVARCHAR(100),
    TypeName NVARCHAR(100),
    Type INT,
    Extend INT,
    ExtendEx NVARCHAR(MAX),
    IsHistory BIT,
    HistoryPlatformSystemInerTypeInfoId INT
);

CREATE TABLE PlatformSystemDeviceInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InnerTypeId INT,
    PlatformSystemId INT,
    ProductionDeviceId INT,
    No NVARCHAR(50),
    DeviceId INT,
    DeviceNo NVARCHAR(100),
    DeviceModel NVARCHAR(100),
    DeviceName NVARCHAR(100),
    Brand NVARCHAR(100),
    Unit NVARCHAR(20),
    Num INT,
    Status INT,
    StaffId INT,
    Extend INT,
    ExtendEx NVARCHAR(MAX),
    IsHistory BIT,
    HistoryPlatformSystemDeviceInfoId INT
);

CREATE TABLE PlatformSystemDocmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InerTypeId INT,
    DocmmentId INT,
    ProductionDocmentId INT,
    Name NVARCHAR(200),
    TypeId INT,
    StaffId INT,
    FileSize INT,
    FTPPath NVARCHAR(500),
    Remark NVARCHAR(500),
    UpTime DATETIME,
    IsHistory BIT,
    HistoryPlatformSystemDocmentInfoId INT
);

CREATE TABLE PlatformSystemSoftWareInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    InerTypeId INT,
    SoftWareId INT,
    ProductionSoftWareId INT,
    Name NVARCHAR(200),
    Version NVARCHAR(50),
    TypeId INT,
    StaffId INT,
    FileSize INT,
    FTPPath NVARCHAR(500),
    Describe NVARCHAR(500),
    IsHistory BIT,
    HistoryPlatformSystemSoftWareInfoId INT
);

CREATE TABLE PlatformConfigGroupInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformCarConfigId INT,
    Type INT,
    Name NVARCHAR(100),
    Extend INT,
    ExtendEx NVARCHAR(MAX),
    IsHistory BIT,
    HistoryPlatformConfigGroupInfoId INT
);

CREATE TABLE PlatformDocmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGorupId INT,
    DocmentId INT,
    Name NVARCHAR(200),
    TypeId INT,
    StaffId INT,
    FileSize INT,
    FileIcon NVARCHAR(MAX),
    FTPPath NVARCHAR(500),
    Remark NVARCHAR(500),
    UpTime DATETIME,
    IsHistory BIT,
    HistoryPlatformDocmentInfoId INT
);

CREATE TABLE PlatformSoftWareInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGorupId INT,
    SoftWareId INT,
    Name NVARCHAR(200),
    Version NVARCHAR(50),
    TypeId INT,
    StaffId INT,
    FileSize INT,
    FileIcon NVARCHAR(MAX),
    FTPPath NVARCHAR(500),
    Describe NVARCHAR(500),
    Maintenancer NVARCHAR(50),
    Phone NVARCHAR(50),
    MobilePhone NVARCHAR(50),
    IsHistory BIT,
    HistoryPlatformSoftWareInfoId INT
);

CREATE TABLE PlatformParameterInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGroupId INT,
    ProductionSystemNo NVARCHAR(50),
    ProductionSystemName NVARCHAR(100),
    EquipmentName NVARCHAR(100),
    EquipmentNo NVARCHAR(100),
    ItemName NVARCHAR(100),
    ItemValue NVARCHAR(500),
    DefineStaffId INT,
    SetDate DATETIME,
    Remark NVARCHAR(500),
    FileName NVARCHAR(200),
    FilePath NVARCHAR(500),
    FileSize FLOAT,
    IsHistory BIT,
    HistoryPlatformParameterInfoId INT
);

CREATE TABLE PlatformEquipmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    PlatformConfigGorupId INT,
    DeviceId INT,
    Name NVARCHAR(100),
    No NVARCHAR(100),
    Model NVARCHAR(100),
    SerialNumber NVARCHAR(100),
    ServiceTime DATETIME,
    MainParameter NVARCHAR(500),
    Postion NVARCHAR(100),
    Extend INT,
    ExtendEx NVARCHAR(MAX),
    IsHistory BIT,
    HistoryPlatformEquipmentInfoId INT
);

CREATE TABLE RepairOrderInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DispatchInfoId INT,
    No NVARCHAR(50),
    Name NVARCHAR(200),
    PlatformSystemId INT,
    CustomerInfoId INT,
    PlatCarConfigId INT,
    Contacts NVARCHAR(50),
    ContactWayOne NVARCHAR(50),
    ContactWayTwo NVARCHAR(50),
    Status INT,
    Description NVARCHAR(MAX),
    Remake NVARCHAR(500),
    SubmitStaffId INT,
    SubmitDate DATETIME,
    AssignorId INT,
    AssignorDate DATETIME,
    DealStaffId INT,
    PlanDealStartDate DATETIME,
    PlanDealEndDate DATETIME,
    ActualStartDate DATETIME,
    ActualEndDate DATETIME,
    DealRemrk NVARCHAR(MAX)
);

CREATE TABLE RepairOrderFileInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    RepairOrderId INT,
    FileName NVARCHAR(200),
    FilePath NVARCHAR(500),
    FileSize FLOAT,
    Type INT
);

CREATE TABLE RepairOrderDealRecodeInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    RepairOrderId INT,
    DealPersonId INT,
    DealDate DATETIME,
    Status INT,
    Remake NVARCHAR(500),
    Reason NVARCHAR(500),
    Extend INT,
    ExtendEx NVARCHAR(MAX)
);

CREATE TABLE RepairEquipmentInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    RepairOrderId INT,
    PlanTaskId INT,
    OldeName NVARCHAR(100),
    NewName NVARCHAR(100),
    OldeNo NVARCHAR(100),
    NewNo NVARCHAR(100),
    OldModel NVARCHAR(100),
    NewModel NVARCHAR(100),
    ObjId INT,
    NewObjId INT,
    OldBrand NVARCHAR(100),
    NewBrand NVARCHAR(100),
    FK_Id INT,
    PlatSystemId INT,
    InerTypeId INT,
    GroupId INT,
    Operation INT,
    Type INT,
    OldSerialNumber NVARCHAR(100),
    NewSerialNumber NVARCHAR(100),
    MainParameter NVARCHAR(500),
    StaffId INT
);

CREATE TABLE RepairPlatformCarInfoConfigInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    RepairOrderOrTaskId INT,
    Type INT,
    PlatformCarInfoConfigId INT,
    HistoryPlatformCarConfigId INT,
    Status INT,
    RepairStaffId INT,
    RepairDate DATETIME,
    RepairApproveStaffId INT,
    RepairApproveDate DATETIME
);

CREATE TABLE DispatchImage (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DispatchInfoId INT,
    FileName NVARCHAR(200),
    FilePath NVARCHAR(500),
    UpPersonId INT,
    UpTime DATETIME
);

CREATE TABLE DispatchOpinionInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    DispatchInfoId INT,
    InitiatorId INT,
    ReplyId INT,
    ParentId INT,
    OpinionContent NVARCHAR(MAX),
    SubmitTime DATETIME
);

CREATE TABLE RebackDeviceInfo (
    Id INT IDENTITY(1,1) PRIMARY KEY,
    Type INT,
    F_KId INT,
    PlatformConfigId INT,
    DeviceId INT,
    DeviceName NVARCHAR(100),
    DeviceModel NVARCHAR(100),
    DeviceNo NVARCHAR(100),
    XulieNo NVARCHAR(100),
    Describe NVARCHAR(500),
    Unit NVARCHAR(20),
    Num INT,
    ManufacturerId INT,
    ManufacturerName NVARCHAR(100),
    FactoryInfoId INT,
    FactoryInfoName NVARCHAR(100),
    IsBackToPurchase BIT
);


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
