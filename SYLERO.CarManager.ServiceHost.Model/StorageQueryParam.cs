using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
   /// <summary>
   /// Search filter for storage records. StorDateQuerType picks which stored date the StartDate to
   /// EndDate range applies to. Data is an untyped object, so its shape is up to the caller.
   /// </summary>
   public class StorageQueryParam
    {
        /// <summary>
        /// 当前页数
        /// </summary>
        public int pageIndex { get; set; }
        /// <summary>
        /// 页面数据总数
        /// </summary>
        public int pageSize { get; set; }
        /// <summary>
        /// 账户凭据
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 根据日期查询数据
        /// </summary>
        public StorDateQuerType StorDateQuerType { get; set; }
        /// <summary>
        /// 日期开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 日期截止时间
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 查询数据
        /// </summary>
        public Object Data { get; set; }
    }
}
