-- 会员管理系统数据库（Microsoft SQL Server）：表、视图、参考数据
-- 在空数据库上运行一次；批之间以 GO 分隔

-- 门店（分店）
CREATE TABLE Organization (
    OrganizationID int identity(1,1) PRIMARY KEY,
    OrganizationName nvarchar(100) NOT NULL,
    Address nvarchar(200),
    Telephone varchar(50)
)
GO

-- 客户（会员）资料，state=1 为有效
CREATE TABLE Member (
    MemberID int identity(1,1) PRIMARY KEY,
    FirstName nvarchar(50) NOT NULL,
    LastName nvarchar(50) NOT NULL DEFAULT(''),
    NickName nvarchar(50),
    Sex nvarchar(10),
    BirthDate datetime,
    IDCard varchar(50),
    CustomerType nvarchar(50),
    Mobile varchar(50),
    Mobile2 varchar(50),
    WorkTel varchar(50),
    HomeTel varchar(50),
    LinkManTel varchar(50),
    LinkManMobile varchar(50),
    DrivingLicenseAnnualDate datetime,
    Fax varchar(50),
    Email varchar(100),
    QQ varchar(50),
    Province nvarchar(50),
    City nvarchar(50),
    Address nvarchar(200),
    PostCode varchar(20),
    Photo nvarchar(200),
    CarVinNo varchar(50),
    Password varchar(100),
    Remark nvarchar(500),
    OID int NOT NULL,
    state int NOT NULL DEFAULT(1),
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate())
)
GO

-- 客户车辆
CREATE TABLE CarInfo (
    CarID uniqueidentifier NOT NULL PRIMARY KEY DEFAULT(newid()),
    MemberID int NOT NULL,
    CarNo nvarchar(20),
    CarVinNo varchar(50),
    InsureType nvarchar(200),
    CarTakeDate datetime,
    LastCourse decimal(18,2),
    LastMaintenanceDate1 datetime,
    LastMaintenance1 decimal(18,2),
    LastMaintenanceDate2 datetime,
    LastMaintenance2 decimal(18,2),
    LastMaintenanceDate3 datetime,
    LastMaintenance3 decimal(18,2),
    NextMaintenanceDate datetime,
    NextMaintenance decimal(18,2),
    CarInsureOverdue datetime,
    AnnualDate datetime,
    Warranty datetime,
    WarrantyCourse decimal(18,2)
)
GO

-- 保养记录
CREATE TABLE MaintenanceRecord (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    MemberID int NOT NULL,
    MaintenanceDate datetime,
    Maintenance decimal(18,2),
    LastMaintenanceDate1 datetime,
    LastMaintenance1 decimal(18,2),
    LastMaintenanceDate2 datetime,
    LastMaintenance2 decimal(18,2),
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 民族组（按车龄分组的日均里程）
CREATE TABLE EthnicGroup (
    ID int identity(1,1) PRIMARY KEY,
    EthnicGroupName nvarchar(50),
    MinMonth int NOT NULL,
    MaxMonth int NOT NULL,
    Average decimal(18,2) NOT NULL
)
GO

-- 会员卡类型（卡类型名称、卡级别、有效期、年费、升级条件）
CREATE TABLE CardType (
    TypeCode int identity(1,1) PRIMARY KEY,
    CardTypeName nvarchar(50) NOT NULL,
    CardLevel nvarchar(50),
    PeriodOfValidity int,
    POVUnit nvarchar(10),
    YearFee money NOT NULL DEFAULT(0),
    DiscountYearFee int NOT NULL DEFAULT(0),
    UpBalanceIntegral decimal(18,2) NOT NULL DEFAULT(0),
    UpTotalConsume money NOT NULL DEFAULT(0),
    UpSumIntegral decimal(18,2) NOT NULL DEFAULT(0),
    UpOnceConsume money NOT NULL DEFAULT(0),
    UpDeductIntegral decimal(18,2) NOT NULL DEFAULT(0),
    Remark nvarchar(200)
)
GO

-- 会员卡（余额、赠送金、积分、状态）
CREATE TABLE CardInfo (
    CardNo varchar(50) NOT NULL PRIMARY KEY,
    MemberID int NOT NULL,
    CardTypeCode int NOT NULL,
    OID int NOT NULL,
    SaleMan nvarchar(50),
    IniIntegral decimal(18,2) NOT NULL DEFAULT(0),
    SumIntegral decimal(18,2) NOT NULL DEFAULT(0),
    BalanceIntegral decimal(18,2) NOT NULL DEFAULT(0),
    SumInMoney money NOT NULL DEFAULT(0),
    BalanceMoney money NOT NULL DEFAULT(0),
    SumGiven money NOT NULL DEFAULT(0),
    BalanceGiven money NOT NULL DEFAULT(0),
    TotalConsume money NOT NULL DEFAULT(0),
    ConsumeTimes int NOT NULL DEFAULT(0),
    IsLoss bit NOT NULL DEFAULT(0),
    IsPause bit NOT NULL DEFAULT(0),
    IsUntread bit NOT NULL DEFAULT(0),
    IssueDate datetime NOT NULL DEFAULT(getdate()),
    EndDate datetime,
    DateOfPayment datetime,
    Remark nvarchar(500) NOT NULL DEFAULT(''),
    Creator varchar(50),
    KeepLevelDate datetime
)
GO

-- 主卡与附属卡
CREATE TABLE CardInfoJoin (
    MainCard varchar(50) NOT NULL,
    JoinCard varchar(50) NOT NULL,
    IsLoss bit NOT NULL DEFAULT(0),
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 卡号库（预制卡号与加密卡号）
CREATE TABLE CardNoList (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    DecryptionCardNo varchar(50),
    ICCardID varchar(50),
    IsPublish bit NOT NULL DEFAULT(0),
    IsLock bit DEFAULT(0)
)
GO

-- 介绍人记录
CREATE TABLE CardIntro (
    ID int identity(1,1) PRIMARY KEY,
    IntroName nvarchar(50),
    IntroCard varchar(50),
    ReIntroCard varchar(50) NOT NULL,
    IsAdd bit NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 充值记录
CREATE TABLE CardInMoney (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    InType nvarchar(20),
    InMoney money NOT NULL DEFAULT(0),
    Given money NOT NULL DEFAULT(0),
    ProposalID int,
    IsUndo bit NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 会员卡使用的预存赠送方案
CREATE TABLE CardProposal (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    ProposalID int NOT NULL,
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 积分调整记录（ID 由 fn_GetMaxNum6 或程序给出）
CREATE TABLE CardIntegralAdjust (
    ID int NOT NULL PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    AdjustType nvarchar(20),
    Reason nvarchar(500),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    CreatorId varchar(50),
    Remark nvarchar(500),
    OID int
)
GO

-- 积分明细
CREATE TABLE New_PointsDetail (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    ItemName nvarchar(100),
    CreateTime datetime NOT NULL DEFAULT(getdate()),
    Points decimal(18,2) NOT NULL DEFAULT(0),
    Operator nvarchar(50),
    OID int,
    PointsType int,
    TotalScore decimal(18,2)
)
GO

-- 积分抵现记录
CREATE TABLE IntegralToMoney (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    IntegralToMoney varchar(50),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    Money money NOT NULL DEFAULT(0),
    BalanceIntegral decimal(18,2),
    BalanceMoney money,
    IsCancel bit NOT NULL DEFAULT(0),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 会员卡升降级记录
CREATE TABLE CardUpgrade (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    CustomerName nvarchar(50),
    OldLevel nvarchar(50),
    NewLevel nvarchar(50),
    OldTypeCode int,
    NewTypeCode int,
    CardInMoneyID int,
    UpgradeType nvarchar(20),
    IsUpgrade bit NOT NULL DEFAULT(1),
    Reason nvarchar(200),
    Remark nvarchar(500),
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate())
)
GO

-- 会员卡延期记录
CREATE TABLE ExtandDays (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    Days int NOT NULL DEFAULT(0),
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 服务项目
CREATE TABLE ServiceItem (
    ID int identity(1,1) PRIMARY KEY,
    ItemCode varchar(50) NOT NULL,
    ItemName nvarchar(100) NOT NULL,
    ItemType nvarchar(50),
    ItemPrice money NOT NULL DEFAULT(0),
    VIPPrice money NOT NULL DEFAULT(0),
    Unit nvarchar(20),
    Remark nvarchar(200)
)
GO

-- 服务项目按卡类型的折扣（10 为不打折）
CREATE TABLE ServiceItemDiscount (
    ItemCode varchar(50) NOT NULL,
    CardTypeCode int NOT NULL,
    Discount decimal(18,2) NOT NULL DEFAULT(10)
)
GO

-- 开卡赠送的服务项目（按卡类型）
CREATE TABLE CardPresentItem (
    ID int identity(1,1) PRIMARY KEY,
    CardTypeCode int NOT NULL,
    ItemName nvarchar(100) NOT NULL,
    ItemType nvarchar(50),
    Times int NOT NULL DEFAULT(0)
)
GO

-- 套餐卡类型包含的服务项目（ServiceItem 为 ServiceItem.ID）
CREATE TABLE CardServiceItem (
    TypeCode int NOT NULL,
    ServiceItem int NOT NULL,
    Times int NOT NULL DEFAULT(0),
    Overdue datetime
)
GO

-- 会员卡的服务次数
CREATE TABLE CardServiceTimes (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    ServiceItemId int NOT NULL,
    InitServiceTimes int NOT NULL DEFAULT(0),
    ServiceTimes int NOT NULL DEFAULT(0),
    Overdue datetime,
    ServiceType nvarchar(20),
    TypeCode int
)
GO

-- 服务套餐
CREATE TABLE Combo (
    ID varchar(50) NOT NULL PRIMARY KEY,
    ComboName nvarchar(100) NOT NULL,
    Price money NOT NULL DEFAULT(0),
    Remark nvarchar(200)
)
GO

-- 卡类型可购买的套餐
CREATE TABLE CardTypeCombo (
    CardTypeCode int NOT NULL,
    ComboID varchar(50) NOT NULL,
    Price money NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    Usefulllife int,
    UsefullLifeUnit nvarchar(10),
    Operator nvarchar(50),
    OperateTime datetime DEFAULT(getdate())
)
GO

-- 套餐销售记录
CREATE TABLE RecordSalesPackage (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50),
    CardNo varchar(50) NOT NULL,
    ComboID varchar(50),
    SalesMoney money NOT NULL DEFAULT(0),
    TotalMoney money NOT NULL DEFAULT(0),
    CreateDate datetime DEFAULT(getdate()),
    EndDate datetime,
    Creator varchar(50),
    OID int
)
GO

-- 套餐销售记录（结算前的临时单）
CREATE TABLE RecordSalesPackageTemporary (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    CardNo varchar(50),
    ComboID varchar(50),
    ChooseDate nvarchar(50),
    CycleTime int,
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 会员卡套餐的服务项目与剩余次数（SalesPackageID 为 RecordSalesPackage.ID）
CREATE TABLE CardComboService (
    ID int identity(1,1) PRIMARY KEY,
    SalesPackageID int NOT NULL,
    CardNo varchar(50) NOT NULL,
    ItemName nvarchar(100) NOT NULL,
    ItemType nvarchar(50),
    Times int NOT NULL DEFAULT(0),
    SumTimes int NOT NULL DEFAULT(0),
    BeginDate datetime,
    EndDate datetime,
    ChooseDate nvarchar(50),
    CycleTime int
)
GO

-- 消费单
CREATE TABLE CardConsume (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    CardNo varchar(50) NOT NULL,
    OID int,
    CardTypeCode int,
    IsIntegral bit NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    SumFee money NOT NULL DEFAULT(0),
    DiscountFee money NOT NULL DEFAULT(0),
    DiscountPrice money NOT NULL DEFAULT(0),
    PayType nvarchar(20),
    GivenPart money NOT NULL DEFAULT(0),
    IniGivenPart money,
    Returnmoney money NOT NULL DEFAULT(0),
    BeforeBalanceMoney money,
    BalanceMoney money,
    BalanceIntegral decimal(18,2),
    PointsDeductionMoney money NOT NULL DEFAULT(0),
    PointsDeductionIntegral decimal(18,2) NOT NULL DEFAULT(0),
    IntegralRemain decimal(18,2),
    integralPeriod datetime,
    ServiceType nvarchar(50),
    CurrentCourse decimal(18,2),
    SaleMan nvarchar(50),
    MaintenanceBillNo varchar(50),
    SourceDB varchar(50),
    NoduleNumber int,
    CardConsumeTemporaryID varchar(50),
    CarID uniqueidentifier,
    IsUndo bit NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50),
    GenerateTime datetime DEFAULT(getdate()),
    state int DEFAULT(0)
)
GO

-- 消费明细（ID 取自 TableRunningNumber，可重复）
CREATE TABLE CardConsumeItem (
    ID int,
    BillNo varchar(50) NOT NULL,
    ServiceItem nvarchar(100),
    Number decimal(18,2) NOT NULL DEFAULT(0),
    Sumfee money NOT NULL DEFAULT(0),
    FactSumfee money NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    ParentID int,
    PointsDeductionMoney money NOT NULL DEFAULT(0),
    PointsDeductionIntegral decimal(18,2) NOT NULL DEFAULT(0),
    VIPPrice money NOT NULL DEFAULT(0)
)
GO

-- 消费时扣除的套餐项目（RecordID 由 fn_GetMaxNumInt 给出）
CREATE TABLE CardPresentedItem (
    RecordID int NOT NULL,
    CardNo varchar(50) NOT NULL,
    ItemName nvarchar(100),
    Operator nvarchar(50),
    ConsumeBillNo varchar(50),
    OID int,
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 开卡赠品（PresentAmount 赠送数量，BalanceAmount 剩余数量）
CREATE TABLE PresntService (
    PresentID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    PresentType nvarchar(50),
    PresentProject nvarchar(100),
    PresentAmount int NOT NULL DEFAULT(0),
    BalanceAmount int NOT NULL DEFAULT(0),
    ValidityDate datetime,
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 赠品使用记录（ID 为门店编号加 fn_GetMaxNum）
CREATE TABLE PresntServiceRecord (
    ID varchar(50) NOT NULL,
    PresntServiceID int,
    PresentType nvarchar(50),
    PresentProject nvarchar(100),
    CardNo varchar(50),
    UsedTime int NOT NULL DEFAULT(0),
    PresentAmount int,
    BalanceAmount int,
    BillNo varchar(50),
    Creator varchar(50),
    OID int,
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 接车（前台）单据临时消费单
CREATE TABLE CardConsumeTemporary (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    CardNo varchar(50) NOT NULL,
    OID int,
    IsIntegral bit NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    SumFee money NOT NULL DEFAULT(0),
    DiscountFee money NOT NULL DEFAULT(0),
    DiscountPrice money NOT NULL DEFAULT(0),
    IniGivenPart money,
    PointsDeductionMoney money NOT NULL DEFAULT(0),
    PointsDeductionIntegral decimal(18,2) NOT NULL DEFAULT(0),
    ServiceType nvarchar(50),
    CurrentCourse decimal(18,2),
    SA nvarchar(50),
    ReceptionBillNo varchar(50),
    MaintenanceBillNo varchar(50),
    SourceDB varchar(50),
    CarID uniqueidentifier,
    IsAccount bit NOT NULL DEFAULT(0),
    IsUndo bit NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50),
    GenerateTime datetime DEFAULT(getdate()),
    SynchronousTime datetime,
    state int DEFAULT(0)
)
GO

-- 临时消费单明细
CREATE TABLE CardConsumeItemTemporary (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    ItemCode varchar(50),
    ServiceItem nvarchar(100),
    Number decimal(18,2) NOT NULL DEFAULT(0),
    Sumfee money NOT NULL DEFAULT(0),
    FactSumfee money NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    Discount decimal(18,2) NOT NULL DEFAULT(10),
    ParentID int,
    PointsDeductionMoney money NOT NULL DEFAULT(0),
    PointsDeductionIntegral decimal(18,2) NOT NULL DEFAULT(0),
    GivenPartPerecent decimal(18,2) NOT NULL DEFAULT(0),
    VIPPrice money NOT NULL DEFAULT(0)
)
GO

-- 临时消费单扣除的套餐项目
CREATE TABLE CardPresentedItemTemporary (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    ItemName nvarchar(100),
    Operator nvarchar(50),
    SABillNo varchar(50),
    OID int,
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 临时消费单的赠品使用
CREATE TABLE PresntServiceRecordTemporary (
    ID int identity(1,1) PRIMARY KEY,
    PresntServiceID int,
    PresentType nvarchar(50),
    PresentProject nvarchar(100),
    CardNo varchar(50),
    UsedTime int NOT NULL DEFAULT(0),
    PresentAmount int,
    BalanceAmount int,
    BillNo varchar(50),
    Creator varchar(50),
    OID int,
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 临时消费单的耗材卡扣减
CREATE TABLE NickInsuranceUsedTemporary (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    ConsumeBillNo varchar(50) NOT NULL,
    SumFee money NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    BalanceNickInsurance money,
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 接车单（ConsumeID 为结算后的消费单号）
CREATE TABLE Reception (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    CardNo varchar(50) NOT NULL,
    CarID uniqueidentifier,
    ServiceType nvarchar(50),
    CurrentCourse decimal(18,2),
    SA nvarchar(50),
    IsReserve bit NOT NULL DEFAULT(0),
    IsHandOver bit NOT NULL DEFAULT(0),
    ConsumeID varchar(50),
    Remark nvarchar(500),
    MachineName varchar(50),
    OID int,
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate())
)
GO

-- 维修结算单（来自维修系统）
CREATE TABLE ServiceBill (
    BillNo varchar(50) NOT NULL,
    VinNO varchar(50),
    CarNo nvarchar(20),
    CustomerName nvarchar(50),
    ServiceType nvarchar(50),
    ReceiveDate datetime,
    SumFee money,
    SourceDB varchar(50)
)
GO

-- 维修工时项目
CREATE TABLE ServiceList (
    id int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    ServiceNumber varchar(50),
    ServiceName nvarchar(100),
    ServiceType nvarchar(50),
    WorkSort nvarchar(50),
    ServiceFee money,
    TimeLong decimal(18,2),
    RepairStation nvarchar(50),
    SourceDB varchar(50),
    Checked bit NOT NULL DEFAULT(0)
)
GO

-- 维修配件
CREATE TABLE ServicePart (
    ID int identity(1,1) PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    PartNumber varchar(50),
    PartName nvarchar(100),
    BO nvarchar(50),
    Number decimal(18,2),
    Unit nvarchar(20),
    Price money,
    ServiceType nvarchar(50),
    Deport nvarchar(50),
    SourceDB varchar(50),
    Checked bit NOT NULL DEFAULT(0)
)
GO

-- 消费项目积分规则（按卡类型；Integral 为“积分/金额”）
CREATE TABLE ConsumeItem (
    CardType int NOT NULL,
    ConsumeItem nvarchar(50) NOT NULL,
    Discount decimal(18,2) NOT NULL DEFAULT(10),
    Integral varchar(50)
)
GO

-- 结算界面的消费项目
CREATE TABLE UIForeGround (
    ID int identity(1,1) PRIMARY KEY,
    ItemName nvarchar(50) NOT NULL,
    ShowName nvarchar(50),
    ColumnIndex int,
    UpperLimit decimal(18,2)
)
GO

-- 开卡赠送金的使用方式（UseType1 为“抵用/每满”，UseType2 为百分比）
CREATE TABLE IniPresentUseType (
    ID int identity(1,1) PRIMARY KEY,
    IniPresent varchar(50) NOT NULL,
    ConsumeItem nvarchar(50),
    UseType1 varchar(50),
    UseType2 decimal(18,2)
)
GO

-- 积分规则：RuleType 3 时间、2 星期时段、4 生日、5 会员日
CREATE TABLE IntegralRules (
    ID int identity(1,1) PRIMARY KEY,
    RuleType int NOT NULL,
    BeginDate datetime,
    EndDate datetime,
    BeginWeek int,
    EndWeek int,
    BeginTime varchar(10),
    EndTime varchar(10),
    BirthdayTime nvarchar(10),
    MemberCycleTime int,
    MemberTime varchar(500),
    IntegralPerMoney varchar(50)
)
GO

-- 积分规则使用顺序（RuleType -1 为未设置）
CREATE TABLE IntegralRuleOrder (
    [Order] int NOT NULL PRIMARY KEY,
    RuleType int NOT NULL DEFAULT(-1)
)
GO

-- 系统设置
CREATE TABLE SysSeting (
    KeyWord varchar(50) NOT NULL PRIMARY KEY,
    Value nvarchar(500)
)
GO

-- 数据字典
CREATE TABLE SysDictionary (
    ID int identity(1,1) PRIMARY KEY,
    ItemName nvarchar(50) NOT NULL,
    Items nvarchar(100) NOT NULL
)
GO

-- 系统日志
CREATE TABLE SysLog (
    ID int identity(1,1) PRIMARY KEY,
    Infomation nvarchar(max),
    OperateModule nvarchar(50),
    OperateMan nvarchar(100),
    LogTime datetime NOT NULL DEFAULT(getdate())
)
GO

-- 各表的流水号（RunningNumber 为下一个可用号）
CREATE TABLE TableRunningNumber (
    TableName varchar(50) NOT NULL,
    OID int NOT NULL,
    RunningNumber int NOT NULL DEFAULT(1)
)
GO

-- 抽奖活动（ID 为门店编号加 fn_GetMaxNum；PeriodOfValidity 为领奖天数，-1 不限）
CREATE TABLE LuckyDraw (
    ID varchar(50) NOT NULL PRIMARY KEY,
    LuckyDrawName nvarchar(100) NOT NULL,
    Remark nvarchar(500),
    Blacklist nvarchar(max),
    Redlist nvarchar(max),
    PeriodOfValidity int,
    IsUsed bit NOT NULL DEFAULT(0),
    OID int
)
GO

-- 抽奖奖项（Numbers 为中奖号码列表）
CREATE TABLE LuckyAwards (
    ID varchar(50) NOT NULL,
    LuckyDrawID varchar(50) NOT NULL,
    Ranking nvarchar(50),
    Awards nvarchar(100),
    Probability decimal(18,2),
    Numbers varchar(max),
    Amount int,
    OID int
)
GO

-- 参与抽奖的卡类型
CREATE TABLE LuckyDrawCardType (
    ID varchar(50) NOT NULL,
    LuckyDrawID varchar(50) NOT NULL,
    CardTypeID int NOT NULL,
    OID int
)
GO

-- 中奖记录（PeriodOfValidity 为领奖截止日期）
CREATE TABLE WinningRecord (
    ID varchar(50) NOT NULL PRIMARY KEY,
    LuckyDrawID varchar(50) NOT NULL,
    CardNo varchar(50) NOT NULL,
    Numbers varchar(max),
    Number int,
    Ranking nvarchar(50),
    Awards nvarchar(100),
    Amount int,
    OID int,
    PeriodOfValidity datetime,
    IsTake bit NOT NULL DEFAULT(0),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 会员分组（SqlString 为筛选条件）
CREATE TABLE MemberGroup (
    GroupID int identity(1,1) PRIMARY KEY,
    GroupName nvarchar(50) NOT NULL,
    SqlString nvarchar(max),
    Txtstring nvarchar(max),
    Remark nvarchar(200)
)
GO

-- 会员活动的邀请名单
CREATE TABLE ActivityList (
    ActivityID int NOT NULL,
    MemberID int NOT NULL,
    CardNo varchar(50),
    MemberName nvarchar(50),
    Selected bit NOT NULL DEFAULT(0),
    IsParticipate bit NOT NULL DEFAULT(0),
    IsCall bit NOT NULL DEFAULT(0),
    CallDate datetime,
    CallMan nvarchar(50),
    IsSms bit NOT NULL DEFAULT(0),
    SmsDate datetime,
    SmsMan nvarchar(50)
)
GO

-- 会员活动邀请名单的临时表（六列与 MemberActivity 一致）
CREATE TABLE ActivityListTemporary (
    ActivityID int,
    CardNo varchar(50),
    MemberName nvarchar(50),
    Selected bit,
    IsParticipate bit,
    MemberID int
)
GO

-- 会员预约（ReserviceState 0 未处理、1 按预约积分、2 不积分）
CREATE TABLE MemberReserve (
    ReserveID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    ReserveTime datetime NOT NULL,
    ReserveItem nvarchar(100),
    IsFinished bit NOT NULL DEFAULT(0),
    ReserviceState int NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    OID int,
    Creator varchar(50),
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 会员意见
CREATE TABLE MemberOpinion (
    OpinionID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    OpinionType nvarchar(50),
    Opinion nvarchar(max),
    OpinionDate datetime DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 电话回访记录
CREATE TABLE CallRecord (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    CardNo varchar(50),
    CallDate datetime DEFAULT(getdate()),
    Content nvarchar(max),
    Creator varchar(50),
    OID int
)
GO

-- 礼品发放记录
CREATE TABLE GiftSendRecord (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    CardNo varchar(50),
    GiftName nvarchar(100),
    Amount int NOT NULL DEFAULT(1),
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 已提醒记录（Model 为提醒类型）
CREATE TABLE RemindedRecord (
    ID int identity(1,1) PRIMARY KEY,
    Model nvarchar(50) NOT NULL,
    MemberID int NOT NULL,
    CarID uniqueidentifier,
    Code varchar(50),
    IsAutomatic bit NOT NULL DEFAULT(0),
    ActualDate datetime,
    IsCall bit NOT NULL DEFAULT(0),
    IsSms bit NOT NULL DEFAULT(0),
    CallDate datetime,
    CallDate2 datetime,
    CallDate3 datetime,
    SmsDate datetime,
    Creator varchar(50),
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 客户投诉
CREATE TABLE CustomerComplain (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int,
    Content nvarchar(max),
    CreateDate datetime DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 送积分（赠送）条件
CREATE TABLE ConditionOfGiven (
    ID int identity(1,1) PRIMARY KEY,
    ConditionType nvarchar(50),
    ConditionalSentence nvarchar(max),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    IfInvocation bit NOT NULL DEFAULT(0),
    Remark nvarchar(200)
)
GO

-- 存酒
CREATE TABLE StoreWine (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    StorageCapacity decimal(18,2) NOT NULL DEFAULT(0),
    EndDate datetime
)
GO

-- 存取酒记录
CREATE TABLE StoreWineRecord (
    ID int identity(1,1) PRIMARY KEY,
    StoreWineID int NOT NULL,
    StoreType nvarchar(10),
    Amount decimal(18,2) NOT NULL DEFAULT(0),
    StoreDateTime datetime NOT NULL DEFAULT(getdate()),
    Remark nvarchar(200),
    Creator varchar(50),
    OID int
)
GO

-- 会员卡信息视图（会员、卡、卡类型、分店、首辆车）
CREATE VIEW View_MemberCardInfo AS
SELECT CAST(0 AS bit) AS 选择, M.Photo AS 头像, M.FirstName AS 会员姓名, M.LastName AS 姓,
    C.CardNo AS 会员卡号, C.IsLoss AS 是否挂失, M.NickName AS 昵称, M.IDCard AS 身份证,
    M.Sex AS 性别, M.BirthDate AS 生日, M.CustomerType AS 客户类型,
    M.WorkTel AS 联系电话, M.Mobile AS 手机号码, M.Mobile2 AS 手机号码2,
    M.LinkManTel AS 驾驶员联系电话, M.LinkManMobile AS 驾驶员手机号码,
    M.Address AS 地址, M.City AS [市/县], M.Province AS 省份, M.PostCode AS 邮编,
    M.Email AS 电子邮件, M.Fax AS 传真机号, M.QQ AS QQ,
    T.CardTypeName AS 卡类型, T.CardLevel AS 卡类别,
    C.SumIntegral AS 累计积分, C.BalanceIntegral AS 剩余积分,
    C.SumInMoney AS 累计充值, C.BalanceMoney AS 余额,
    C.SumGiven AS 累计充值赠送, C.BalanceGiven AS 剩余充值赠送,
    C.TotalConsume AS 累计消费, C.ConsumeTimes AS 消费次数,
    C.EndDate AS 有效期, C.SaleMan AS 销售人员, O.OrganizationName AS 所属分店,
    (SELECT TOP 1 CarNo FROM CarInfo WHERE CarInfo.MemberID = M.MemberID) AS 车牌号码,
    (SELECT TOP 1 CarVinNo FROM CarInfo WHERE CarInfo.MemberID = M.MemberID) AS 车架号,
    M.MemberID AS MemberID, C.CardNo AS CardNo, M.OID AS OID
FROM CardInfo C
INNER JOIN Member M ON C.MemberID = M.MemberID
LEFT JOIN CardType T ON C.CardTypeCode = T.TypeCode
LEFT JOIN Organization O ON M.OID = O.OrganizationID
GO

-- 会员卡服务次数视图
CREATE VIEW View_CardServiceTimes AS
SELECT S.ID, S.CardNo, S.ServiceItemId, I.ItemName, I.ItemType, S.InitServiceTimes, S.ServiceTimes,
    S.Overdue, S.ServiceType, S.TypeCode
FROM CardServiceTimes S
LEFT JOIN ServiceItem I ON S.ServiceItemId = I.ID
GO

-- 消费明细视图
CREATE VIEW View_CardConsumeItem AS
SELECT I.ID, I.BillNo, C.CardNo, C.ServiceType, I.ServiceItem, I.Number, I.Sumfee, I.FactSumfee,
    I.Integral, I.VIPPrice, I.PointsDeductionMoney, I.PointsDeductionIntegral, C.CreateDate, C.OID
FROM CardConsumeItem I
LEFT JOIN CardConsume C ON I.BillNo = C.BillNo
GO

-- 会员卡升降级视图
CREATE VIEW VIEW_CardUpgrade AS
SELECT U.ID, U.CardNo, U.CustomerName, U.OldLevel, U.NewLevel, U.UpgradeType, U.IsUpgrade,
    U.Reason, U.Remark, U.Creator, U.CreateDate
FROM CardUpgrade U
GO

-- 预存赠送条件可用的会员卡数据
CREATE VIEW View_RestoreGiven AS
SELECT C.CardNo, C.MemberID, M.FirstName AS MemberName, M.Sex, M.BirthDate, C.CardTypeCode,
    T.CardTypeName, T.CardLevel, C.SumInMoney, C.BalanceMoney, C.SumGiven, C.BalanceGiven,
    C.SumIntegral, C.BalanceIntegral, C.TotalConsume, C.ConsumeTimes, C.IssueDate, C.OID
FROM CardInfo C
INNER JOIN Member M ON C.MemberID = M.MemberID
LEFT JOIN CardType T ON C.CardTypeCode = T.TypeCode
GO

-- 会员分组条件可筛选的列
CREATE VIEW View_SysColumns AS
SELECT 'View_MemberCardInfo' AS ViewName, N'会员姓名' AS ColumnName, 'nvarchar' AS TypeName
UNION ALL SELECT 'View_MemberCardInfo', N'会员卡号', 'varchar'
UNION ALL SELECT 'View_MemberCardInfo', N'是否挂失', 'bit'
UNION ALL SELECT 'View_MemberCardInfo', N'昵称', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'身份证', 'varchar'
UNION ALL SELECT 'View_MemberCardInfo', N'性别', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'生日', 'datetime'
UNION ALL SELECT 'View_MemberCardInfo', N'客户类型', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'联系电话', 'varchar'
UNION ALL SELECT 'View_MemberCardInfo', N'手机号码', 'varchar'
UNION ALL SELECT 'View_MemberCardInfo', N'地址', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'市/县', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'省份', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'卡类型', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'卡类别', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'累计积分', 'decimal'
UNION ALL SELECT 'View_MemberCardInfo', N'剩余积分', 'decimal'
UNION ALL SELECT 'View_MemberCardInfo', N'累计充值', 'money'
UNION ALL SELECT 'View_MemberCardInfo', N'余额', 'money'
UNION ALL SELECT 'View_MemberCardInfo', N'累计充值赠送', 'money'
UNION ALL SELECT 'View_MemberCardInfo', N'剩余充值赠送', 'money'
UNION ALL SELECT 'View_MemberCardInfo', N'累计消费', 'money'
UNION ALL SELECT 'View_MemberCardInfo', N'消费次数', 'int'
UNION ALL SELECT 'View_MemberCardInfo', N'有效期', 'datetime'
UNION ALL SELECT 'View_MemberCardInfo', N'销售人员', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'所属分店', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'车牌号码', 'nvarchar'
UNION ALL SELECT 'View_MemberCardInfo', N'车架号', 'varchar'
GO

-- 参考数据：系统设置
INSERT INTO SysSeting (KeyWord, Value) VALUES
('UseRuleType', '1'),
('AccordingToReserve', '0'),
('ReserveIntegral', '0'),
('PrintVoucherInMApplication', '0'),
('TimeDifference', '00:30:00'),
('MaintainMileage', '5000'),
('FirstMaintainMileage', '5000'),
('FirstMaintenancePeriod', N'6月'),
('MustApplicationForm', '0'),
('CardUp', '1'),
('CardUpMethod', N'不启用'),
('CardUpMethod2', N'不启用'),
('CardUpMethod3', N'启用累计积分规则'),
('CardUpMethod4', N'不启用'),
('AfterSaleServiceDepartment', '0'),
('MarketingDepartment', '0'),
('AdministratingOffice', '0'),
('FinanceDepartment', '0')
GO

-- 参考数据：数据字典（抽奖奖项、保险险种）
INSERT INTO SysDictionary (ItemName, Items) VALUES
(N'奖项', N'特等奖'),
(N'奖项', N'一等奖'),
(N'奖项', N'二等奖'),
(N'奖项', N'三等奖'),
(N'奖项', N'纪念奖'),
(N'保险险种', N'交强险'),
(N'保险险种', N'车辆损失险'),
(N'保险险种', N'第三者责任险'),
(N'保险险种', N'全车盗抢险'),
(N'保险险种', N'车上人员责任险'),
(N'保险险种', N'玻璃单独破碎险'),
(N'保险险种', N'不计免赔险')
GO

-- 参考数据：流水号（门店 1）
INSERT INTO TableRunningNumber (TableName, OID, RunningNumber) VALUES
('CardConsumeItem', 1, 1),
('CardPresentedItem', 1, 1),
('PresntServiceRecord', 1, 1),
('CardIntegralAdjust', 1, 1),
('LuckyDraw', 1, 1),
('LuckyAwards', 1, 1),
('LuckyDrawCardType', 1, 1),
('WinningRecord', 1, 1)
GO

-- 参考数据：总店（门店 1）
INSERT INTO Organization (OrganizationName) VALUES (N'总店')
GO

-- 参考数据：民族组（车龄按天比较，-1 为不限）与结算界面的结款项目
INSERT INTO EthnicGroup (EthnicGroupName, MinMonth, MaxMonth, Average) VALUES
(N'新车', -1, 365, 50),
(N'老车', 365, -1, 30)
INSERT INTO UIForeGround (ItemName) VALUES
(N'维修结款'),
(N'保养结款')
GO

-- 参考数据：积分规则使用顺序（未设置）
INSERT INTO IntegralRuleOrder ([Order], RuleType) VALUES
(1, -1),
(2, -1),
(3, -1)
GO

-- 下一个编号：取该表本门店已用的最大编号加 1，6 位，前补 0（调用方在前面加门店编号）
CREATE FUNCTION fn_GetMaxNum(@TableName varchar(50), @OID int)
RETURNS varchar(20)
AS
BEGIN
    DECLARE @Max int, @Start int
    SET @Start = len(cast(@OID as varchar(10))) + 1
    IF @TableName = 'PresntServiceRecord'
        SELECT @Max = max(cast(substring(ID, @Start, 20) as int)) FROM PresntServiceRecord WHERE OID = @OID
    ELSE IF @TableName = 'LuckyDraw'
        SELECT @Max = max(cast(substring(ID, @Start, 20) as int)) FROM LuckyDraw WHERE OID = @OID
    ELSE IF @TableName = 'LuckyAwards'
        SELECT @Max = max(cast(substring(ID, @Start, 20) as int)) FROM LuckyAwards WHERE OID = @OID
    ELSE IF @TableName = 'LuckyDrawCardType'
        SELECT @Max = max(cast(substring(ID, @Start, 20) as int)) FROM LuckyDrawCardType WHERE OID = @OID
    ELSE IF @TableName = 'WinningRecord'
        SELECT @Max = max(cast(substring(ID, @Start, 20) as int)) FROM WinningRecord WHERE OID = @OID
    RETURN right('000000' + cast(isnull(@Max, 0) + 1 as varchar(10)), 6)
END
GO

-- 下一个整数编号：取该表已用的最大编号加 1
CREATE FUNCTION fn_GetMaxNumInt(@TableName varchar(50), @OID int)
RETURNS int
AS
BEGIN
    DECLARE @Max int
    IF @TableName = 'CardPresentedItem'
        SELECT @Max = max(RecordID) FROM CardPresentedItem
    RETURN isnull(@Max, 0) + 1
END
GO

-- 下一个积分调整编号：取已用的最大编号加 1
CREATE FUNCTION fn_GetMaxNum6(@TableName varchar(50), @OID int)
RETURNS int
AS
BEGIN
    DECLARE @Max int
    IF @TableName = 'CardIntegralAdjust'
        SELECT @Max = max(ID) FROM CardIntegralAdjust
    RETURN isnull(@Max, 0) + 1
END
GO

-- 车辆违章记录（按车牌与车辆、会员卡关联），发过短信的记下短信备注
CREATE TABLE BreakTheRules (
    ID int identity(1,1) PRIMARY KEY,
    CarNo nvarchar(50) NOT NULL,
    IllegalDate datetime,
    Place nvarchar(200),
    Content nvarchar(500),
    Fine money DEFAULT(0),
    Points int DEFAULT(0),
    SendMessageRemark nvarchar(500),
    CreateDate datetime DEFAULT(getdate()),
    OID int
)
GO

-- ==== 员工 ====
-- 员工，工作状态如 空闲/工作中
CREATE TABLE EmployeeInfo (
    EmployeeID varchar(50) NOT NULL,
    OID int NOT NULL,
    EmployeeName nvarchar(50) NOT NULL,
    Sex nvarchar(10),
    Mobile varchar(50),
    Post nvarchar(50),
    WorkState nvarchar(20),
    PRIMARY KEY (EmployeeID, OID)
)
GO

-- 续卡方式等系统设置
CREATE PROCEDURE SysSeting_GetList
AS
    SELECT KeyWord, Value FROM SysSeting
GO

-- ==== 会员、车辆、分组、兴趣、试驾、意见、导入 ====
-- 会员车辆保险
CREATE TABLE MemberInsurance (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    CarNo nvarchar(20),
    InsureType nvarchar(200),
    InsureCompany nvarchar(100),
    InsureMoney money NOT NULL DEFAULT(0),
    BeginDate datetime,
    EndDate datetime,
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate())
)
GO

-- 兴趣类型
CREATE TABLE InterestType (
    ID int identity(1,1) PRIMARY KEY,
    Name nvarchar(50) NOT NULL,
    Remark nvarchar(200)
)
GO

-- 兴趣（TypeID 为 InterestType.ID）
CREATE TABLE Interest (
    ID int identity(1,1) PRIMARY KEY,
    TypeID int NOT NULL,
    Name nvarchar(50) NOT NULL,
    Remark nvarchar(200)
)
GO

-- 会员组成员
CREATE TABLE GroupAddMember (
    ID int identity(1,1) PRIMARY KEY,
    GroupID int NOT NULL,
    MemberID int NOT NULL
)
GO

-- 拒访会员（拒访期间不回访、不发短信）
CREATE TABLE NotDisturbMember (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    BeginDate datetime,
    EndDate datetime,
    Remark nvarchar(200)
)
GO

-- 试驾（CardNo 为试驾卡号）
CREATE TABLE TestDrive (
    CardNo varchar(50) NOT NULL PRIMARY KEY,
    MemberID int NOT NULL,
    CarModel nvarchar(50),
    DriveDate datetime,
    SaleMan nvarchar(50),
    Remark nvarchar(500)
)
GO

-- 会员意见视图（意见时间 OpinionTime，会员姓名、卡号）
CREATE VIEW View_MemberOpinion AS
SELECT O.OpinionID, O.MemberID, M.FirstName AS MemberName,
    (SELECT TOP 1 CardNo FROM CardInfo WHERE CardInfo.MemberID = O.MemberID) AS CardNo,
    O.OpinionType, O.Opinion, O.OpinionDate AS OpinionTime, O.Creator, O.OID
FROM MemberOpinion O
LEFT JOIN Member M ON O.MemberID = M.MemberID
GO

-- 查询会员信息：@Operate 1 姓名（模糊）、2 手机号码、4 会员卡号、6 会员编号，其余为全部
CREATE PROCEDURE MemberInfo_Sel
    @Operate int,
    @Parameter nvarchar(50)
AS
    SELECT * FROM View_MemberCardInfo
    WHERE (@Operate = 1 AND 会员姓名 LIKE '%' + @Parameter + '%') OR (@Operate = 2 AND 手机号码 = @Parameter)
        OR (@Operate = 4 AND CardNo = @Parameter) OR (@Operate = 6 AND CAST(MemberID AS varchar(20)) = @Parameter)
        OR @Operate NOT IN (1, 2, 4, 6)
GO

-- 参考数据：数据字典（意见类别）
INSERT INTO SysDictionary (ItemName, Items) VALUES
(N'意见类别', N'建议'),
(N'意见类别', N'表扬'),
(N'意见类别', N'投诉')
GO

-- ==== 会员卡 ====
-- 会员卡工本费（NickInsurance 应收，PaidMoney 已收；未收足为欠费）
CREATE TABLE NickInsurance (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    NickInsurance money NOT NULL DEFAULT(0),
    PaidMoney money NOT NULL DEFAULT(0),
    Remark nvarchar(200),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 保级：各卡类型（等级）的保级积分与升级积分
CREATE TABLE KeepLevelPoints (
    CardTypeCode int NOT NULL PRIMARY KEY,
    KeepPoints decimal(18,2) NOT NULL DEFAULT(0),
    UpPoints decimal(18,2) NOT NULL DEFAULT(0)
)
GO

-- 保级升降级记录（KeepLevel_flag 为批次标识，Flag 为建行卡管理中的处理标识）
CREATE TABLE RecordKeepLevel (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    OldLevel nvarchar(50),
    NewLevel nvarchar(50),
    Points decimal(18,2) NOT NULL DEFAULT(0),
    KeepPoints decimal(18,2) NOT NULL DEFAULT(0),
    BeginDate datetime,
    EndDate datetime,
    KeepLevel_flag varchar(50),
    Flag int NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate())
)
GO

-- 保级：每张卡的处理标识
CREATE TABLE KeepLevelFlag (
    CardNo varchar(50) NOT NULL PRIMARY KEY,
    Flag int NOT NULL DEFAULT(0),
    UpdateDate datetime NOT NULL DEFAULT(getdate())
)
GO

-- 参考数据：介绍会员赠送积分、保级周期（月）、升降级时是否重设等级生效时间
INSERT INTO SysSeting (KeyWord, Value) VALUES
('IntroIntegral', '0'),
('KeepLevel_Months', '12'),
('KeepLevel_ResetDate', '1')
GO

-- 介绍人积分：@IsAdd=1 记下介绍关系并给介绍人卡加 IntroIntegral 积分；2 去除该关系并扣回所加积分
-- @Points 为介绍人卡的当前剩余积分（积分明细累计积分的基数）
CREATE PROCEDURE IntroAddIntegral
    @IntroCard varchar(50),
    @ReIntroCard varchar(50),
    @Creator varchar(50),
    @IntroName nvarchar(50),
    @IsAdd int,
    @OID int,
    @Points decimal(18,2)
AS
BEGIN
    DECLARE @Integral decimal(18,2)
    SET @Integral = 0
    IF @IsAdd = 1
    BEGIN
        SELECT @Integral = cast(Value as decimal(18,2)) FROM SysSeting WHERE KeyWord = 'IntroIntegral'
        INSERT INTO CardIntro (IntroName, IntroCard, ReIntroCard, IsAdd, Integral, Creator, OID)
        VALUES (@IntroName, @IntroCard, @ReIntroCard, 1, @Integral, @Creator, @OID)
    END
    ELSE
    BEGIN
        SELECT @IntroCard = IntroCard, @Integral = -Integral FROM CardIntro WHERE ReIntroCard = @ReIntroCard
        DELETE FROM CardIntro WHERE ReIntroCard = @ReIntroCard
    END
    IF @Integral <> 0
    BEGIN
        UPDATE CardInfo SET SumIntegral = SumIntegral + @Integral, BalanceIntegral = BalanceIntegral + @Integral WHERE CardNo = @IntroCard
        INSERT INTO New_PointsDetail (CardNo, ItemName, CreateTime, Points, Operator, OID, PointsType, TotalScore)
        VALUES (@IntroCard, N'介绍会员', getdate(), @Integral, @Creator, @OID, 6, @Points + @Integral)
    END
END
GO

-- ==== 卡类型、服务项目、套餐 ====
-- 套餐包含的服务项目及次数
CREATE TABLE ComboService (
    ComboID varchar(50) NOT NULL,
    ItemCode varchar(50) NOT NULL,
    Times int NOT NULL DEFAULT(0)
)
GO

-- 全部会员卡类型及其对某服务项目的折扣（未设为 10，不打折）
CREATE PROCEDURE CardTypeServiceItem_zhongxy @ItemCode varchar(50)
AS
SELECT T.TypeCode, T.CardTypeName, T.CardLevel, Discount = isnull(D.Discount, 10)
FROM CardType T LEFT JOIN ServiceItemDiscount D ON D.CardTypeCode = T.TypeCode AND D.ItemCode = @ItemCode
ORDER BY T.TypeCode
GO

-- 购买套餐：经 UP_CardConsume_ADD 写入一条消费单，消费前余额取自会员卡
CREATE PROCEDURE UP_CardConsume_ADD_BY_PACKAGE
    @CardNo varchar(50), @BillNo varchar(50), @IsIntegral bit, @Integral decimal(18,2), @SumFee money, @DiscountFee money,
    @Remark nvarchar(500), @Creator varchar(50), @OID int, @SaleMan nvarchar(50), @PayType nvarchar(20), @GivenPart money,
    @IsUndo bit, @ServiceType nvarchar(50), @CurrentCourse decimal(18,2), @BalanceMoney money, @BalanceIntegral decimal(18,2),
    @MaintenanceBillNo varchar(50), @SourceDB varchar(50), @CardTypeCode int, @DiscountPrice money, @NoduleNumber int,
    @CardConsumeTemporaryID varchar(50), @IniGivenPart money, @CarID varchar(50), @PointsDeductionMoney money,
    @PointsDeductionIntegral decimal(18,2), @Returnmoney money = 0
AS
BEGIN
    DECLARE @BeforeBalanceMoney money
    SELECT @BeforeBalanceMoney = BalanceMoney FROM CardInfo WHERE CardNo = @CardNo
    EXEC UP_CardConsume_ADD @CardNo, @BillNo, @IsIntegral, @Integral, @SumFee, @DiscountFee, @Remark, @Creator, @OID, @SaleMan, @PayType,
        @GivenPart, @IsUndo, @ServiceType, @CurrentCourse, @BalanceMoney, @BalanceIntegral, @MaintenanceBillNo, @SourceDB, @CardTypeCode,
        @DiscountPrice, @NoduleNumber, @CardConsumeTemporaryID, @IniGivenPart, @CarID, @PointsDeductionMoney, @PointsDeductionIntegral,
        @Returnmoney, @BeforeBalanceMoney
END
GO

-- 会员卡购买套餐：按卡类型的套餐价记一条销售记录（有效期按卡类型为套餐设的期限，空或 0 为不限），
-- 套餐的服务项目及次数记入会员卡套餐服务，并记日志；不返回结果集
CREATE PROCEDURE USP_RecordSalesPackage_Add_zhongxy
    @BillNo varchar(50), @CardNo varchar(50), @ComboID varchar(50), @Creator varchar(50), @Machine varchar(50),
    @OID int, @ChooseDate nvarchar(50), @CycleTime int
AS
BEGIN
    DECLARE @Price money, @Total money, @Life int, @Unit nvarchar(10), @EndDate datetime, @ID int
    SELECT @Price = Price, @Total = Price FROM Combo WHERE ID = @ComboID
    SELECT @Price = T.Price, @Life = T.Usefulllife, @Unit = T.UsefullLifeUnit FROM CardTypeCombo T
        INNER JOIN CardInfo C ON T.CardTypeCode = C.CardTypeCode WHERE C.CardNo = @CardNo AND T.ComboID = @ComboID
    SET @EndDate = CASE WHEN isnull(@Life, 0) = 0 THEN NULL WHEN @Unit = N'年' THEN dateadd(yy, @Life, getdate())
        WHEN @Unit = N'月' THEN dateadd(mm, @Life, getdate()) ELSE dateadd(dd, @Life, getdate()) END
    INSERT INTO RecordSalesPackage (BillNo, CardNo, ComboID, SalesMoney, TotalMoney, EndDate, Creator, OID)
    VALUES (@BillNo, @CardNo, @ComboID, isnull(@Price, 0), isnull(@Total, 0), @EndDate, @Creator, @OID)
    SET @ID = SCOPE_IDENTITY()
    INSERT INTO CardComboService (SalesPackageID, CardNo, ItemName, ItemType, Times, SumTimes, BeginDate, EndDate, ChooseDate, CycleTime)
    SELECT @ID, @CardNo, I.ItemName, I.ItemType, S.Times, S.Times, getdate(), @EndDate, @ChooseDate, @CycleTime
    FROM ComboService S INNER JOIN ServiceItem I ON S.ItemCode = I.ItemCode WHERE S.ComboID = @ComboID
    INSERT INTO SysLog (Infomation, OperateModule, OperateMan)
    VALUES (N'购买套餐,卡号:' + @CardNo + N',套餐:' + @ComboID + N',单号:' + @BillNo, N'会员管理', @Machine + ':' + @Creator)
END
GO

-- ==== 消费结算 ====
-- 结算：写入一条消费单（CarID 为空串时存 NULL），所得积分记为本单剩余积分，按 IntegralPeriod_Months 设置给出到期日；
-- 用开卡赠送金支付的部分从该卡的开卡赠送金余额中扣除
CREATE PROCEDURE UP_CardConsume_ADD
    @CardNo varchar(50), @BillNo varchar(50), @IsIntegral bit, @Integral decimal(18,2), @SumFee money, @DiscountFee money,
    @Remark nvarchar(500), @Creator varchar(50), @OID int, @SaleMan nvarchar(50), @PayType nvarchar(20), @GivenPart money,
    @IsUndo bit, @ServiceType nvarchar(50), @CurrentCourse decimal(18,2), @BalanceMoney money, @BalanceIntegral decimal(18,2),
    @MaintenanceBillNo varchar(50), @SourceDB varchar(50), @CardTypeCode int, @DiscountPrice money, @NoduleNumber int,
    @CardConsumeTemporaryID varchar(50), @IniGivenPart money, @CarID varchar(50), @PointsDeductionMoney money,
    @PointsDeductionIntegral decimal(18,2), @Returnmoney money = 0, @BeforeBalanceMoney money = NULL
AS
DECLARE @Months int
SELECT @Months = cast(Value as int) FROM SysSeting WHERE KeyWord = 'IntegralPeriod_Months'
INSERT INTO CardConsume (BillNo, CardNo, OID, CardTypeCode, IsIntegral, Integral, SumFee, DiscountFee, DiscountPrice, PayType,
    GivenPart, IniGivenPart, Returnmoney, BeforeBalanceMoney, BalanceMoney, BalanceIntegral, PointsDeductionMoney,
    PointsDeductionIntegral, ServiceType, CurrentCourse, SaleMan, MaintenanceBillNo, SourceDB, NoduleNumber,
    CardConsumeTemporaryID, CarID, IsUndo, Remark, Creator, IntegralRemain, integralPeriod)
VALUES (@BillNo, @CardNo, @OID, @CardTypeCode, @IsIntegral, @Integral, @SumFee, @DiscountFee, @DiscountPrice, @PayType,
    @GivenPart, @IniGivenPart, isnull(@Returnmoney, 0), @BeforeBalanceMoney, @BalanceMoney, @BalanceIntegral, @PointsDeductionMoney,
    @PointsDeductionIntegral, @ServiceType, @CurrentCourse, @SaleMan, @MaintenanceBillNo, @SourceDB, @NoduleNumber,
    @CardConsumeTemporaryID, nullif(@CarID, ''), @IsUndo, @Remark, @Creator,
    CASE WHEN @Integral > 0 THEN @Integral END, CASE WHEN @Integral > 0 THEN dateadd(mm, @Months, getdate()) END)
UPDATE IniPresent SET BalanceGivenMoney = BalanceGivenMoney - @IniGivenPart
WHERE ID = (SELECT min(ID) FROM IniPresent WHERE CardNo = @CardNo) AND @IniGivenPart > 0
GO

-- 挂单：写入一条未结算的临时消费单（CarID 为空串时存 NULL）
CREATE PROCEDURE UP_CardConsumeTemporary_ADD
    @CardNo varchar(50), @BillNo varchar(50), @IsIntegral bit, @Integral decimal(18,2), @SumFee money, @DiscountFee money,
    @Remark nvarchar(500), @Creator varchar(50), @OID int, @SA nvarchar(50), @IsUndo bit, @ServiceType nvarchar(50),
    @CurrentCourse decimal(18,2), @DiscountPrice money, @IniGivenPart money, @CarID varchar(50), @PointsDeductionMoney money,
    @PointsDeductionIntegral decimal(18,2)
AS
INSERT INTO CardConsumeTemporary (BillNo, CardNo, OID, IsIntegral, Integral, SumFee, DiscountFee, DiscountPrice, IniGivenPart,
    PointsDeductionMoney, PointsDeductionIntegral, ServiceType, CurrentCourse, SA, CarID, IsUndo, Remark, Creator)
VALUES (@BillNo, @CardNo, @OID, @IsIntegral, @Integral, @SumFee, @DiscountFee, @DiscountPrice, @IniGivenPart,
    @PointsDeductionMoney, @PointsDeductionIntegral, @ServiceType, @CurrentCourse, @SA, nullif(@CarID, ''), @IsUndo, @Remark, @Creator)
GO

-- 结算后把消费单金额计入会员卡的累计消费，消费次数加 1；本单用的赠品各减去一次
CREATE PROCEDURE AlterConsumingCapacity @BillNo varchar(50)
AS
UPDATE CardInfo SET TotalConsume = TotalConsume + (SELECT sum(DiscountPrice) FROM CardConsume WHERE BillNo = @BillNo),
    ConsumeTimes = ConsumeTimes + 1
WHERE CardNo IN (SELECT CardNo FROM CardConsume WHERE BillNo = @BillNo)
UPDATE PresntService SET BalanceAmount = BalanceAmount - 1 WHERE PresentID IN (SELECT PresntServiceID FROM PresntServiceRecord WHERE BillNo = @BillNo)
GO

-- 统计会员卡不宜升卡的情形（挂失、暂停、退卡）：0 为可按升级规则升卡
CREATE PROCEDURE CardUpStatics @CardNo varchar(50)
AS
SELECT count(*) FROM CardInfo WHERE CardNo = @CardNo AND (IsLoss = 1 OR IsPause = 1 OR IsUntread = 1)
GO

-- 结算时默认积分抵现：扣积分、加余额，记一条积分抵现记录
CREATE PROCEDURE P_DefaultIntegralToMoney_jdoe
    @CardNo varchar(50), @IntegralToMoney varchar(50), @Integral decimal(18,2), @Money money,
    @Creator varchar(50), @OID int, @Machine varchar(50)
AS
BEGIN
    UPDATE CardInfo SET BalanceIntegral = BalanceIntegral - @Integral, BalanceMoney = BalanceMoney + @Money WHERE CardNo = @CardNo
    INSERT INTO IntegralToMoney (CardNo, IntegralToMoney, Integral, Money, BalanceIntegral, BalanceMoney, Creator, OID)
    SELECT CardNo, @IntegralToMoney, @Integral, @Money, BalanceIntegral, BalanceMoney, @Creator, @OID FROM CardInfo WHERE CardNo = @CardNo
END
GO

-- 结算时购买套餐：同 USP_RecordSalesPackage_Add_zhongxy 记下套餐销售与卡上的套餐服务次数，返回销售记录编号
CREATE PROCEDURE USP_RecordSalesPackage_Add_jdoe
    @BillNo varchar(50), @CardNo varchar(50), @ComboID varchar(50), @Creator varchar(50), @Machine varchar(50),
    @OID int, @ChooseDate nvarchar(50), @CycleTime int
AS
BEGIN
    EXEC USP_RecordSalesPackage_Add_zhongxy @BillNo, @CardNo, @ComboID, @Creator, @Machine, @OID, @ChooseDate, @CycleTime
    SELECT max(ID) FROM RecordSalesPackage WHERE BillNo = @BillNo AND CardNo = @CardNo AND ComboID = @ComboID
END
GO

-- 充值申请（State 0 待审批、1 已审批、2 已取消；CardInMoneyID 为审批时生成的充值记录）
CREATE TABLE CardInMoneyTemporary (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    InType nvarchar(20),
    InMoney money NOT NULL DEFAULT(0),
    Given money NOT NULL DEFAULT(0),
    ProposalID int,
    Remark nvarchar(500),
    State int NOT NULL DEFAULT(0),
    CardInMoneyID int,
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Approver varchar(50),
    ApprovalDate datetime,
    OID int
)
GO

-- 预存赠送申请（某会员卡预存 Prestore 可得赠送 Given）
CREATE TABLE PrestoreGivenProposal (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    Prestore money NOT NULL DEFAULT(0),
    Given money NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    OID int
)
GO

-- 预存赠送申请的使用记录（充值时用了申请）
CREATE TABLE PrestoreGivenDetail (
    ID int identity(1,1) PRIMARY KEY,
    ProposalID int NOT NULL,
    CardNo varchar(50) NOT NULL,
    CardInMoneyID int,
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50)
)
GO

-- 充值：记一条充值记录，余额与赠送金记入会员卡，用了预存赠送申请的记下使用；@ID 返回充值编号
CREATE PROCEDURE UP_CardInMoney_ADD
    @CardNo varchar(50), @InType nvarchar(20), @InMoney money, @Given money, @ProposalID int,
    @Remark nvarchar(500), @Creator varchar(50), @OID int, @ID int OUTPUT
AS
BEGIN
    INSERT INTO CardInMoney (CardNo, InType, InMoney, Given, ProposalID, Remark, Creator, OID)
    VALUES (@CardNo, @InType, @InMoney, @Given, @ProposalID, @Remark, @Creator, @OID)
    SET @ID = SCOPE_IDENTITY()
    UPDATE CardInfo SET SumInMoney = SumInMoney + @InMoney, BalanceMoney = BalanceMoney + @InMoney,
        SumGiven = SumGiven + @Given, BalanceGiven = BalanceGiven + @Given WHERE CardNo = @CardNo
    IF @ProposalID IS NOT NULL
        INSERT INTO PrestoreGivenDetail (ProposalID, CardNo, CardInMoneyID, Creator) VALUES (@ProposalID, @CardNo, @ID, @Creator)
END
GO

-- 作废一条充值（假删）：退回会员卡的余额与赠送金，删去其预存赠送使用记录
CREATE PROCEDURE UP_CardInMoney_Undo @ID int
AS
BEGIN
    DECLARE @CardNo varchar(50), @InMoney money, @Given money
    SELECT @CardNo = CardNo, @InMoney = InMoney, @Given = Given FROM CardInMoney WHERE ID = @ID AND IsUndo = 0
    IF @CardNo IS NOT NULL
    BEGIN
        UPDATE CardInMoney SET IsUndo = 1 WHERE ID = @ID
        UPDATE CardInfo SET SumInMoney = SumInMoney - @InMoney, BalanceMoney = BalanceMoney - @InMoney,
            SumGiven = SumGiven - @Given, BalanceGiven = BalanceGiven - @Given WHERE CardNo = @CardNo
        DELETE FROM PrestoreGivenDetail WHERE CardInMoneyID = @ID
    END
END
GO

-- 参考数据：赠送金额占本金的比例、消费所得积分的有效月数
INSERT INTO SysSeting (KeyWord, Value) VALUES ('GivenPrincipal', '0'), ('IntegralPeriod_Months', '12')
GO

-- ==== 充值、赠送、接车、前台、交班、寄存 ====
-- 开卡赠送（赠送金及其余额、介绍人卡号、各部门签字与审批状态）
CREATE TABLE IniPresent (
    ID int identity(1,1) PRIMARY KEY,
    MemberID int NOT NULL,
    CardNo varchar(50),
    CardTypeCode int,
    IntroCardNo varchar(50),
    GivenMoney money NOT NULL DEFAULT(0),
    BalanceGivenMoney money NOT NULL DEFAULT(0),
    PresentContent nvarchar(500),
    Remark nvarchar(500),
    AfterSaleServiceDepartment nvarchar(50),
    MarketingDepartment nvarchar(50),
    AdministratingOffice nvarchar(50),
    FinanceDepartment nvarchar(50),
    Status nvarchar(20),
    Operator varchar(50),
    OperateTime datetime NOT NULL DEFAULT(getdate()),
    OID int
)
GO

-- 批量赠送（GivenType：积分、赠送金，其它为赠品，GivenValue 为积分、金额或次数）
CREATE TABLE BatchPresent (
    ID int identity(1,1) PRIMARY KEY,
    GivenType nvarchar(20) NOT NULL,
    GivenValue decimal(18,2) NOT NULL DEFAULT(0),
    PresentProject nvarchar(100),
    ValidityDate datetime,
    CardCount int NOT NULL DEFAULT(0),
    Remark nvarchar(500),
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    OID int
)
GO

-- 批量赠送的会员卡
CREATE TABLE BatchPresentDetail (
    BatchPresentID int NOT NULL,
    CardNo varchar(50) NOT NULL
)
GO

-- 物品寄存（EndTime 为取回时间）
CREATE TABLE GoodsStorage (
    ID int identity(1,1) PRIMARY KEY,
    CardNo varchar(50),
    CertificateNo varchar(50) NOT NULL,
    GoodsName nvarchar(100),
    Amount int NOT NULL DEFAULT(1),
    BeginTime datetime NOT NULL DEFAULT(getdate()),
    EndTime datetime,
    Remark nvarchar(500),
    Creator varchar(50),
    OID int
)
GO

-- 交接班记录
CREATE TABLE HandOver (
    ID int identity(1,1) PRIMARY KEY,
    Cashier nvarchar(50) NOT NULL,
    WorkTimeFrom datetime,
    WorkTimeTo datetime,
    TotalConsumeCash money NOT NULL DEFAULT(0),
    TotalConsumeCredit money NOT NULL DEFAULT(0),
    TotalConsumeCheck money NOT NULL DEFAULT(0),
    TotalConsumeCard money NOT NULL DEFAULT(0),
    TotalInMoneyCash money NOT NULL DEFAULT(0),
    TotalInMoneyCredit money NOT NULL DEFAULT(0),
    TotalInMoneyCheck money NOT NULL DEFAULT(0),
    Creator varchar(50),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    OID int
)
GO

-- 接车：单号为 JC+日期+当日 4 位流水
CREATE PROCEDURE P_Reception_Add @CardNo varchar(50), @ServiceType nvarchar(50), @CurrentCourse decimal(18,2), @Creator varchar(50),
    @Remark nvarchar(500), @OID int, @IsReserve bit, @SA nvarchar(50), @MachineName varchar(50), @CarID uniqueidentifier
AS
    DECLARE @Prefix varchar(20), @BillNo varchar(50)
    SET @Prefix = 'JC' + convert(varchar(8), getdate(), 112)
    SELECT @BillNo = @Prefix + right('0000' + cast(isnull(max(cast(right(BillNo, 4) as int)), 0) + 1 as varchar(10)), 4)
    FROM Reception WHERE BillNo LIKE @Prefix + '%' OR BillNo LIKE '-' + @Prefix + '%'
    INSERT INTO Reception (BillNo, CardNo, CarID, ServiceType, CurrentCourse, SA, IsReserve, Remark, OID, Creator, MachineName)
    VALUES (@BillNo, @CardNo, @CarID, @ServiceType, @CurrentCourse, @SA, @IsReserve, @Remark, @OID, @Creator, @MachineName)
GO

-- 前台：会员资料（@Type 4 按卡号，6 按会员编号）
CREATE PROCEDURE Member_Sel @Type int, @Value varchar(50)
AS
    SELECT * FROM Member WHERE (@Type = 4 AND MemberID IN (SELECT MemberID FROM CardInfo WHERE CardNo = @Value)) OR (@Type = 6 AND MemberID = @Value)
GO

-- 前台：会员卡（含卡类型）
CREATE PROCEDURE CardInfo_Sel @CardNo varchar(50)
AS
    SELECT A.*, B.CardTypeName, B.CardLevel FROM CardInfo A LEFT JOIN CardType B ON A.CardTypeCode = B.TypeCode WHERE A.CardNo = @CardNo
GO

-- 前台：会员的全部会员卡
CREATE PROCEDURE CardInfo_Sel2 @MemberID int
AS
    SELECT A.*, B.CardTypeName, B.CardLevel FROM CardInfo A LEFT JOIN CardType B ON A.CardTypeCode = B.TypeCode WHERE A.MemberID = @MemberID
GO

-- 前台：会员意见（@Type 1、3）或投诉（2、4）；1、2 时 @Value 为卡号，3、4 时为会员编号
CREATE PROCEDURE MemberOpinion_SelByCardNo @Value varchar(50), @Type int
AS
    DECLARE @MemberID int
    IF @Type < 3
        SELECT @MemberID = MemberID FROM CardInfo WHERE CardNo = @Value
    ELSE
        SET @MemberID = @Value
    IF @Type IN (1, 3)
        SELECT * FROM MemberOpinion WHERE MemberID = @MemberID ORDER BY OpinionDate DESC
    ELSE
        SELECT * FROM CustomerComplain WHERE MemberID = @MemberID ORDER BY CreateDate DESC
GO

-- 前台：会员预约（按卡号）
CREATE PROCEDURE MemberReserve_SelByCardNo @CardNo varchar(50)
AS
    SELECT * FROM MemberReserve WHERE MemberID IN (SELECT MemberID FROM CardInfo WHERE CardNo = @CardNo) ORDER BY ReserveTime DESC
GO

-- 前台：会员预约（按会员）
CREATE PROCEDURE MemberReserve_SelByMemberID @MemberID int
AS
    SELECT * FROM MemberReserve WHERE MemberID = @MemberID ORDER BY ReserveTime DESC
GO

-- 前台：消费记录（按卡号）
CREATE PROCEDURE CardConsume_Sel @CardNo varchar(50)
AS
    SELECT * FROM CardConsume WHERE CardNo = @CardNo ORDER BY CreateDate DESC
GO

-- 前台：消费记录（会员的全部卡）
CREATE PROCEDURE CardConsume_Sel2 @MemberID int
AS
    SELECT * FROM CardConsume WHERE CardNo IN (SELECT CardNo FROM CardInfo WHERE MemberID = @MemberID) ORDER BY CreateDate DESC
GO

-- 前台：积分调整记录（按卡号）
CREATE PROCEDURE CardIntegralAdjust_SelByCardNo @CardNo varchar(50)
AS
    SELECT * FROM CardIntegralAdjust WHERE CardNo = @CardNo ORDER BY CreateDate DESC
GO

-- 前台：积分调整记录（会员的全部卡）
CREATE PROCEDURE CardIntegralAdjust_SelByMemberID @MemberID int
AS
    SELECT * FROM CardIntegralAdjust WHERE CardNo IN (SELECT CardNo FROM CardInfo WHERE MemberID = @MemberID) ORDER BY CreateDate DESC
GO

-- 前台：充值记录（按卡号）
CREATE PROCEDURE CardInMoney_SelByCardNo @CardNo varchar(50)
AS
    SELECT * FROM CardInMoney WHERE CardNo = @CardNo ORDER BY CreateDate DESC
GO

-- 前台：充值记录（会员的全部卡）
CREATE PROCEDURE CardInMoney_SelByMemberID @MemberID int
AS
    SELECT * FROM CardInMoney WHERE CardNo IN (SELECT CardNo FROM CardInfo WHERE MemberID = @MemberID) ORDER BY CreateDate DESC
GO

-- 前台：参加的活动（按卡号）
CREATE PROCEDURE MemberActivity_SelByCardNo @CardNo varchar(50)
AS
    SELECT B.ActivityName, B.ActivityDate, B.Place, A.* FROM ActivityList A LEFT JOIN MemberActivity B ON A.ActivityID = B.ActivityID WHERE A.CardNo = @CardNo
GO

-- 前台：参加的活动（按会员）
CREATE PROCEDURE MemberActivity_SelByMemberID @MemberID int
AS
    SELECT B.ActivityName, B.ActivityDate, B.Place, A.* FROM ActivityList A LEFT JOIN MemberActivity B ON A.ActivityID = B.ActivityID WHERE A.MemberID = @MemberID
GO

-- 前台：礼品发放记录（按卡号）
CREATE PROCEDURE GiftSendRecord_SelByCardNo @CardNo varchar(50)
AS
    SELECT * FROM GiftSendRecord WHERE CardNo = @CardNo ORDER BY CreateDate DESC
GO

-- 前台：礼品发放记录（按会员）
CREATE PROCEDURE GiftSendRecord_SelByMemberID @MemberID int
AS
    SELECT * FROM GiftSendRecord WHERE MemberID = @MemberID ORDER BY CreateDate DESC
GO

-- 前台：电话回访记录（按卡号）
CREATE PROCEDURE CallRecord_SelByCardNo @CardNo varchar(50)
AS
    SELECT * FROM CallRecord WHERE CardNo = @CardNo ORDER BY CallDate DESC
GO

-- 前台：电话回访记录（按会员）
CREATE PROCEDURE CallRecord_SelByMemberID @MemberID int
AS
    SELECT * FROM CallRecord WHERE MemberID = @MemberID ORDER BY CallDate DESC
GO

-- 前台：会员的提醒消息（按卡号）
CREATE PROCEDURE Message_Sel @CardNo varchar(50)
AS
    SELECT * FROM RemindedRecord WHERE MemberID IN (SELECT MemberID FROM CardInfo WHERE CardNo = @CardNo) ORDER BY CreateDate DESC
GO

-- 前台：会员的提醒消息（按会员）
CREATE PROCEDURE Message_Sel2 @MemberID int
AS
    SELECT * FROM RemindedRecord WHERE MemberID = @MemberID ORDER BY CreateDate DESC
GO

-- 违章记录列表：A 违章，B 车辆，C 会员卡，M 会员；@strWhere 为筛选条件；每条违章一行（车主有多张卡时取符合条件的卡号最小的一张）
CREATE PROCEDURE USP_BreakTheRules_GetList @strWhere nvarchar(max) = ''
AS
    DECLARE @sql nvarchar(max)
    SET @sql = 'SELECT A.ID, B.CarVinNo, C.CardNo, M.MemberID, M.FirstName + M.LastName AS MemberName, M.Mobile,'
        + ' ROW_NUMBER() OVER (PARTITION BY A.ID ORDER BY C.CardNo) AS RowNo FROM BreakTheRules A'
        + ' LEFT JOIN CarInfo B ON A.CarNo = B.CarNo LEFT JOIN CardInfo C ON B.MemberID = C.MemberID LEFT JOIN Member M ON B.MemberID = M.MemberID'
    IF @strWhere <> ''
        SET @sql = @sql + ' WHERE ' + @strWhere
    EXEC('SELECT A.*, X.CarVinNo, X.CardNo, X.MemberID, X.MemberName, X.Mobile FROM BreakTheRules A INNER JOIN (' + @sql
        + ') X ON A.ID = X.ID AND X.RowNo = 1 ORDER BY A.IllegalDate DESC')
GO

-- 前台：会员卡所属会员的车辆
CREATE PROCEDURE USP_CarInfo_GetByCardNo @CardNo varchar(50)
AS
    SELECT * FROM CarInfo WHERE MemberID IN (SELECT MemberID FROM CardInfo WHERE CardNo = @CardNo)
GO

-- 前台：会员的车辆
CREATE PROCEDURE USP_CarInfo_GetByMemberID @MemberID int
AS
    SELECT * FROM CarInfo WHERE MemberID = @MemberID
GO

-- ==== 积分与抽奖 ====
-- 积分调整类型
CREATE TABLE IntegralAdjustType (
    ID int identity(1,1) PRIMARY KEY,
    AdjustTypeName nvarchar(20) NOT NULL
)
GO

-- 积分清零记录（EndDate 为清零截止日期，IsRollback 为已回滚）
CREATE TABLE IntegralClearedRecord (
    ID varchar(50) NOT NULL PRIMARY KEY,
    EndDate datetime NOT NULL,
    CardCount int NOT NULL DEFAULT(0),
    Integral decimal(18,2) NOT NULL DEFAULT(0),
    IsRollback bit NOT NULL DEFAULT(0),
    CreateDate datetime NOT NULL DEFAULT(getdate()),
    Creator varchar(50),
    OID int
)
GO

-- 积分清零备份：每张卡清零前的剩余积分与清掉的积分
CREATE TABLE IntegralClearedBackup (
    ID int identity(1,1) PRIMARY KEY,
    IntegralClearedRecordID varchar(50) NOT NULL,
    CardNo varchar(50) NOT NULL,
    BalanceIntegral decimal(18,2) NOT NULL,
    ClearedIntegral decimal(18,2) NOT NULL
)
GO

-- 抽奖活动参与的卡类型名称，以逗号分隔
CREATE FUNCTION fn_GetCardTypes(@LuckyDrawID varchar(50))
RETURNS nvarchar(1000)
AS
BEGIN
    DECLARE @Result nvarchar(1000), @TypeCode int
    SET @Result = ''
    SELECT @TypeCode = min(CardTypeID) FROM LuckyDrawCardType WHERE LuckyDrawID = @LuckyDrawID
    WHILE @TypeCode IS NOT NULL
    BEGIN
        SET @Result = @Result + (CASE WHEN @Result = '' THEN '' ELSE ',' END) + isnull((SELECT CardTypeName FROM CardType WHERE TypeCode = @TypeCode), '')
        SELECT @TypeCode = min(CardTypeID) FROM LuckyDrawCardType WHERE LuckyDrawID = @LuckyDrawID AND CardTypeID > @TypeCode
    END
    RETURN @Result
END
GO

-- 积分兑换现金：扣卡的剩余积分、加卡的余额，记下兑换记录与日志；返回“成功”或出错信息
CREATE PROCEDURE P_IntegralToMoney_zhongxy
    @CardNo varchar(50), @IntegralToMoney varchar(50), @Integral decimal(18,2), @Money money,
    @Creator varchar(50), @OID int, @MachineName varchar(50)
AS
BEGIN
    BEGIN TRANSACTION
    BEGIN TRY
        UPDATE CardInfo SET BalanceIntegral = BalanceIntegral - @Integral, BalanceMoney = BalanceMoney + @Money WHERE CardNo = @CardNo
        INSERT INTO IntegralToMoney (CardNo, IntegralToMoney, Integral, Money, BalanceIntegral, BalanceMoney, Creator, OID)
        SELECT CardNo, @IntegralToMoney, @Integral, @Money, BalanceIntegral, BalanceMoney, @Creator, @OID FROM CardInfo WHERE CardNo = @CardNo
        INSERT INTO SysLog (Infomation, OperateModule, OperateMan)
        VALUES ('积分兑换现金,卡号:' + @CardNo + ',积分:' + cast(@Integral as varchar(20)) + ',金额:' + cast(@Money as varchar(20)), '积分管理', @MachineName + ':' + @Creator)
        COMMIT TRANSACTION
        SELECT '成功'
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION
        SELECT ERROR_MESSAGE()
    END CATCH
END
GO

-- 撤销积分兑换现金：退回卡的积分、扣回余额，标记撤销并记日志；返回“成功”或出错信息
CREATE PROCEDURE USP_CancelIntegralToMoney_IntegralToMoney
    @ID int, @Creator varchar(50), @OID int, @MachineName varchar(50)
AS
BEGIN
    DECLARE @CardNo varchar(50), @Integral decimal(18,2), @Money money
    SELECT @CardNo = CardNo, @Integral = Integral, @Money = Money FROM IntegralToMoney WHERE ID = @ID
    BEGIN TRANSACTION
    BEGIN TRY
        UPDATE CardInfo SET BalanceIntegral = BalanceIntegral + @Integral, BalanceMoney = BalanceMoney - @Money WHERE CardNo = @CardNo
        UPDATE IntegralToMoney SET IsCancel = 1 WHERE ID = @ID
        INSERT INTO SysLog (Infomation, OperateModule, OperateMan)
        VALUES ('撤销积分兑换现金,编号:' + cast(@ID as varchar(20)) + ',卡号:' + @CardNo + ',门店编号:' + cast(@OID as varchar(10)), '积分管理', @MachineName + ':' + @Creator)
        COMMIT TRANSACTION
        SELECT '成功'
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION
        SELECT ERROR_MESSAGE()
    END CATCH
END
GO

-- 积分调整：记下调整记录（编号为 0 时取 fn_GetMaxNum6），并把积分加到卡上（正数同时计入累计积分）
CREATE PROCEDURE UP_CardIntegralAdjust_ADD
    @ID int, @CardNo varchar(50), @Integral decimal(18,2), @AdjustType nvarchar(20), @Reason nvarchar(500),
    @CreateDate datetime, @CreatorId varchar(50), @Remark nvarchar(500), @OID int
AS
BEGIN
    IF @ID = 0 SET @ID = dbo.fn_GetMaxNum6('CardIntegralAdjust', @OID)
    INSERT INTO CardIntegralAdjust (ID, CardNo, Integral, AdjustType, Reason, CreateDate, CreatorId, Remark, OID)
    VALUES (@ID, @CardNo, @Integral, @AdjustType, @Reason, @CreateDate, @CreatorId, @Remark, @OID)
    UPDATE CardInfo SET BalanceIntegral = BalanceIntegral + @Integral,
        SumIntegral = SumIntegral + (CASE WHEN @Integral > 0 THEN @Integral ELSE 0 END)
    WHERE CardNo = @CardNo
END
GO

-- ==== 提醒、预约、活动、违章、备份 ====
-- 各提醒的提前天数（售后回访、销售回访、考勤为事后天数）
CREATE TABLE RemindSet (
    Model nvarchar(50) NOT NULL PRIMARY KEY,
    Days int NOT NULL
)
GO

INSERT INTO RemindSet (Model, Days) VALUES
(N'生日提醒', 7), (N'预约提醒', 1), (N'赠送到期提醒', 30), (N'保单到期提醒', 30), (N'保修到期提醒', 30),
(N'考勤提醒', 7), (N'保养提醒', 7), (N'年检提醒', 30), (N'会员卡套餐到期提醒', 30), (N'首保提醒', 7),
(N'售后回访提醒', 3), (N'销售回访提醒', 3), (N'回访日期提醒', 1), (N'驾驶证年审提醒', 30), (N'积分到期提醒', 30)
GO

-- 短信模版（SmsID 为模版名）
CREATE TABLE SmsTemplate (
    SmsID nvarchar(50) NOT NULL PRIMARY KEY,
    Content nvarchar(500) NOT NULL
)
GO

INSERT INTO SmsTemplate (SmsID, Content) VALUES
(N'违章提醒', N'尊敬的[会员姓名]：您的爱车[车牌号码]于[违章时间]在[违章地点]有违章记录，罚款[罚款]元，扣[扣分]分。')
GO

-- 提醒时登记的会员预约（ReserveID）或意见（OpinionID）
CREATE TABLE RemindRegister (
    Model nvarchar(50) NOT NULL,
    MemberID int NOT NULL,
    ActualDate datetime,
    ReserveID int,
    OpinionID int,
    Creator varchar(50),
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 会员活动（TeachingMaterialFee 为报名费）
CREATE TABLE MemberActivity (
    ActivityID int identity(1,1) PRIMARY KEY,
    ActivityName nvarchar(100) NOT NULL,
    ActivityDate datetime,
    Place nvarchar(200),
    Content nvarchar(max),
    TeachingMaterialFee money NOT NULL DEFAULT(0),
    OID int,
    Creator varchar(50),
    CreateDate datetime DEFAULT(getdate())
)
GO

-- 添加模块提醒的意见
CREATE PROCEDURE AddRemindOpinion
    @Model nvarchar(50), @MemberID int, @ActualDate datetime, @Creator varchar(50), @OpinionID int
AS
    INSERT INTO RemindRegister (Model, MemberID, ActualDate, OpinionID, Creator)
    VALUES (@Model, @MemberID, @ActualDate, @OpinionID, @Creator)
GO

-- 修正下次保养日期，并记下该提醒已处理
CREATE PROCEDURE ReviseNextMaintenanceDate
    @Model nvarchar(50), @MemberID int, @ActualDate datetime, @Creator varchar(50), @NextMaintenanceDate datetime
AS
BEGIN
    UPDATE CarInfo SET NextMaintenanceDate = @NextMaintenanceDate WHERE MemberID = @MemberID
    INSERT INTO RemindedRecord (Model, MemberID, ActualDate, Creator) VALUES (@Model, @MemberID, @ActualDate, @Creator)
END
GO
