using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
   /// <summary>
   /// One stocked device with the names the client needs for display; Price is decimal so amounts
   /// keep exact cents.
   /// </summary>
   public class ResDeviceStockExtend
    {
        /// <summary>
        /// Id is this row's key; InStorageId and InMaterialInfoId point to the stock-in record and
        /// its item line.
        /// </summary>
        public int Id { get; set; }

        /// <summary>  
        /// 入库  
        /// </summary>  
        public int InStorageId { get; set; }

        /// <summary>  
        /// 设备ID  
        /// </summary>  
        public int DeviceId { get; set; }

        /// <summary>
        /// Id of the in-storage Material line this device came in on.
        /// </summary>
        public int InMaterialInfoId { get; set; }

        /// <summary>  
        /// 是否出库  
        /// </summary>  
        public bool IsOutStock { get; set; }
        /// <summary>  
        /// 项目
        /// </summary>  
        public int ProjectId { get; set; }


        /// <summary>  
        /// 是否报废  
        /// </summary>  
        public bool IsScrap { get; set; }

        /// <summary>  
        /// 物品价格  
        /// </summary>  
        public decimal Price { get; set; }

        /// <summary>  
        /// 设备序列号  
        /// </summary>  
        public string DeviceCode { get; set; }
        /// <summary>  
        /// 供应商
        /// </summary>  
        public int FactoryId { get; set; }
        /// <summary>
        /// Display names resolved for the client; they are not linked to the ids they stand beside.
        /// </summary>
        public String FactoryName { get; set; }

        public String FactoryNo { get; set; }
        public String InPersonName { get; set; }

        public String PurchaseName { get; set; }
        public String KuguanName { get; set; }
    }
}
