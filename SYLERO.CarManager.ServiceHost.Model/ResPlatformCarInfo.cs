using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
  /// <summary>
  /// A platform car shaped for clients. Dates default to DateTime.MinValue when they are not set.
  /// </summary>
  public   class ResPlatformCarInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>  
        /// 编号
        /// </summary>  
        public string No { get; set; }

        /// <summary>  
        /// 类型  
        /// </summary>  
        public int TypeId { get; set; }

       

        /// <summary>  
        /// 名称  
        /// </summary>  
        public string Name { get; set; }

        /// <summary>  
        /// 缩写名称  
        /// </summary>  
        public string Abbreviation { get; set; }
        /// <summary>  
        /// 型号  
        /// </summary>  
        public string Model { get; set; }
        /// <summary>  
        /// 厂家  
        /// </summary>  
        public int FactoryId { get; set; }

        /// <summary>  
        /// 厂家  
        /// </summary>  
        public string FactoryName { get; set; }
        /// <summary>  
        /// 联系人  
        /// </summary>  
        public string  PlatformCarContacts { get; set; }
        /// <summary>  
        /// 联系电话
        /// </summary>  
        public string PlatContactPhone { get; set; }
        /// <summary>  
        /// 类型名称
        /// </summary>  
        public string PlatTypeName { get; set; }

        /// <summary>  
        /// 型号
        /// </summary>  
        public string PlatModel { get; set; }
        /// <summary>  
        /// 购买日期
        /// </summary>  
        public DateTime PlatPurchaseDate { get; set; }


        /// <summary>  
        /// 下次保修日期
        /// </summary>  
        public DateTime RepairDay { get; set; }

        /// <summary>  
        /// 手机号
        /// </summary>  
        public string PlatContactMobilePhone { get; set; }
    }
}
