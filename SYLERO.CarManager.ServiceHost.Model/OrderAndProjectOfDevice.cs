using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Row counting a device's quantity for one project and contract number.
    /// </summary>
    public class OrderAndProjectOfDevice
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Num { get; set; }

    }
}
