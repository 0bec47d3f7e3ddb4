using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A copy of a platform car's details attached to one production. It carries its own Id and the
    /// source id in PlatformCarInfId.
    /// </summary>
    public class ProductionPlatformInfo
    {
        /// <summary>  
        /// ID  
        /// </summary>  
        public int Id { get; set; }
        /// <summary>  
        /// 制作Id  
        /// </summary>  
        public int ProductionId { get; set; }
        /// <summary>  
        /// 平台Id  
        /// </summary>  
        public int PlatformCarInfId { get; set; }
        /// <summary>  
        /// 名称  
        /// </summary>  
        public string  Name { get; set; }
        /// <summary>  
        /// 缩写  
        /// </summary>  
        public string Abbreviation { get; set; }
        /// <summary>  
        ///  厂家Id  
        /// </summary>  
        public int FactoryId { get; set; }
        /// <summary>  
        /// 厂家名称  
        /// </summary>  
        public string  FactoryName { get; set; }
        /// <summary>  
        /// 型号  
        /// </summary>  
        public string Model { get; set; }
        /// <summary>  
        /// 编号  
        /// </summary>  
        public string No { get; set; }
        /// <summary>  
        /// 联系人  
        /// </summary>  
        public string  Contacts { get; set; }
        /// <summary>  
        /// 联系电话
        /// </summary>  
        public string Phone { get; set; }
        /// <summary>  
        /// 购买时间
        /// </summary>  
        public DateTime PurchaseDate { get; set; }
        /// <summary>  
        /// 下次保修时间  
        /// </summary>  
        public DateTime RepairDay { get; set; }
        /// <summary>  
        /// 手机号
        /// </summary>  
        public string MobilePhone { get; set; }

    }
}
