/*
 * Adds the uploader's display name to the inherited DispatchImage fields.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class DispatchImageInfo : DispatchImage
    {
        /// <summary>
        /// 上传人姓名
        /// </summary>
        public string UpPersonName { get; set; }
       
    }
}
