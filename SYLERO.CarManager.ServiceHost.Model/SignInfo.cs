using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A staff signature. Id is a string, unlike the int keys used elsewhere.
    /// </summary>
    public class SignInfo
    {
        /// <summary>
        /// No format is set here for Id; a new instance holds null.
        /// </summary>
        public String Id { get; set; }
        /// <summary>  
        /// 被签署人ID
        /// </summary>  
        public int StaffId { get; set; }
        /// <summary>  
        /// 被签署人No
        /// </summary>  
        public string StaffNo { get; set; }
        /// <summary>  
        /// 被签署人姓名
        /// </summary>  
        public string StaffName { get; set; }
        /// <summary>  
        /// 签名地址
        /// </summary>  
        public string SignPath { get; set; }
        /// <summary>  
        /// 签名图片
        /// </summary>  
        public Byte[] SignImage { get; set; }
    }
}
