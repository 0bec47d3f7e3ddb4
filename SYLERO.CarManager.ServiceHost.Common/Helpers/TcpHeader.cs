using System.Threading.Tasks;

namespace SYLERO.CarManager.ServiceHost.Common.Helpers
{
    /// <summary>
    /// Each code is "FF" plus a two-digit hex sequence number running from 01 to 2B without gaps.
    /// Values must stay unique, or a client cannot tell two messages apart. They are const, so the
    /// compiler copies each value into every assembly that uses it, and changing one means
    /// rebuilding those assemblies too.
    /// </summary>
    public static class TcpHeader
    {
       public const string  ConnectionState="FF01"; //首次连接验证及实时通讯验证防止服务端因网络等产生断线情况
       public const string  OtherLogin="FF02"; //同一账号其他地方登陆则断开其他连接  

        //基础数据
       public const string  StaffInfoChanged="FF03";  //员工信息变化 
       public const string UserInfoChanged="FF04"; //账号信息变化
       public const string FactoryInfoChanged="FF05";   //生产合作厂商信息变化
       public const string  CustomerInfoChanged="FF06";   //客户信息变化
       public const string ProjectInfoChanged="FF07";  //项目信息变化
       public const string ContractInfoChanged="FF08"; //合同信息变化
       public const string DeviceInfoChanged="FF09";   //设备信息变化
       /// <summary>
       /// The suffix is hexadecimal, so "FF09" is followed by "FF0A", and "FF0F" is followed by
       /// "FF10".
       /// </summary>
       public const string StockInfoChanged="FF0A";   //库存信息变化

        //入库流程
       public const string InStockStatus="FF0B";   //入库单据状态变化

       //出库流程
       public const string OutStockStatus="FF0C";   //出库单据状态变化


       // 软件信息
      public const string SoftwareTypeChange="FF0D";   //软件类型数据变化 
      public const string SoftwareInfoChange="FF0E";   //软件验收数据变化



      /// 文档信息
      public const string DocmentTypeChange="FF0F";  //文档类型变化
      public const string DocmentInfoChange="FF10";  //文档单据修改变化



       /// 平台信息
      public const string PlatformTypeChange="FF11";  //平台类型变化
      public const string PlatformInfoChange="FF12";  //平台验收数据变化

      // 系统配单维护
     public const string SystemTypeChange="FF13";  //系统类型变化
     public const string SystemInfoStatus="FF14";  //系统配单信息变化
 


      // 系统配单确认
     public const string SystemInfoSure="FF15";  //系统配单信息确认
     public const string SystemInfoSured="FF16";  //系统配单信息已确认


      // 生产安装
     public const string ProductionStatus="FF17"; //生产安装状态正常变化
     public const string ProductionInstall="FF18"; //生产安装安排  
     public const string PlanApproved="FF19";  //生产安装安排已确认

 
      //生产安装安排
     public const string TeamInfoChange="FF1A";  //施工单位变化 
     public const string TaskAssigned="FF1B";  //生产安装任务已下达 

     //生产安装订单
     public const string TaskInfoChange="FF1C";   //生产安装订单数据变化
     public const string  TaskStatus="FF1D"; //老订单状态变化
     public const string  TaskFilesChanged="FF1E"; //新订单数据信息变化

     public const string ProblemReported="FF1F";//投诉反馈上报
     public const string ProblemDealed="FF20";//投诉反馈解决
      // 平台配置管理
     public const string PlatformConfigApprove="FF21";  //平台配置审核意见信息变化
     public const string PlatformConfigStatus="FF22";  //平台配置单信息变化


      // 年检管理

      public const string  YearlySpectionApprove="FF23";  //年检管理审核意见信息变化
      public const string YearlySpectionApproved="FF24";  //年检数据已确认

      // 维修单管理

      public const string  Repaired="FF25"; //维修信息变化


      //维修单处理信息，前端谁负责任务成功，处理下一步接收任务。
      public const string RepairOrderDeal ="FF26";//维修单处理信息

      //系统消息
      public const string SystemNotice = "FF27";

      //竣工验收关联信息发生变化
      public const string ConcludingProject = "FF28";
      public const string ConcludingContract = "FF29";

      public const string DeviceTypeChange = "FF2A"; //设备类型变化通知

      /// <summary>
      /// The last named code. "FF2C", the next one, is sent by ContractController for a concluded contract.
      /// </summary>
      public const string RepairPlatCarconfig = "FF2B";
    }
}
