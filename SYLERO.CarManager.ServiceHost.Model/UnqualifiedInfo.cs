using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
   /// <summary>
   /// Records a device that failed inspection. Which of InStorerageId, MaterialId and PlatformId is
   /// filled depends on Source and on the kind of device. The others keep their default of 0.
   /// </summary>
   public class UnqualifiedInfo
    {
        /// <summary>
        /// 记录系统Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 检验设备Id
        /// </summary>
        public int DeviceId { get; set; }
        /// <summary>
        /// 检验设备名
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 设备型号
        /// </summary>
        public string DeviceModel { get; set; }
        /// <summary>
        /// 设备序号
        /// </summary>
        public string DeviceNo { get; set; }
        /// <summary>
        /// 设备所属工厂系统Id
        /// 这里所说的工厂是指企业内部包含的工厂于工段
        /// </summary>
        public int FactoryId { get; set; }
        /// <summary>
        /// 设备所属工厂名称
        /// </summary>
        public string FactoryName { get; set; }
        /// <summary>
        /// 来源
        /// 表示不合格设备的来源
        /// 如果是<see cref="UnqualifiedSource.InStorage"/>则表明设备来自采购入库
        /// 如果是<see cref="UnqualifiedSource.Repair"/>则表明该设备来自维修工单
        /// </summary>
        public UnqualifiedSource Source { get; set; }
        /// <summary>
        /// 质检员系统Id
        /// </summary>
        public int QualityInspectorId { get; set; }
        /// <summary>
        /// 质检员的员工姓名
        /// </summary>
        public string QualityInspectorName { get; set; }
        /// <summary>
        /// 设备检测状态
        /// 表明该设备是否合格
        /// 当值小于0时表明该设备不合格
        /// 当值大于0时表明还要继续对设备进行检验
        /// 0 表示初始状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 不合格内容说明
        /// </summary>
        public string QulityContent { get; set; }
        /// <summary>
        /// 不合格处理结果
        /// </summary>
        public string DelContent { get; set; }
        /// <summary>
        /// 发起请购的Id
        /// </summary>
        public int PurechaseId { get; set; }
        /// <summary>
        /// 发起请购的人名
        /// </summary>
        public string PurechaseName { get; set; }
        /// <summary>
        /// 如果该设备来自入库单，则该值表示入库单系统Id
        /// </summary>
        public int InStorerageId { get; set; }
        /// <summary>
        /// 如果设备是材料那么这里待出材料系统ID
        /// </summary>
        public int MaterialId { get; set; }
        /// <summary>
        /// 如果设备试平车
        /// 那么这个值待出 平车系统Id
        /// </summary>
        public int PlatformId { get; set; }
        /// <summary>
        /// 平车序号
        /// </summary>
        public string PlatformNo { get; set; }
        /// <summary>
        /// 平车名称
        /// </summary>
        public string PlatformName { get; set; }
        /// <summary>
        /// 不合格设备进入检验的时间
        /// </summary>
        public DateTime CreateDateTime { get; set; }
        /// <summary>
        /// 检验时间
        /// </summary>
        public DateTime QualityDateTime { get; set; }
        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTime DealDateTime { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Num { get; set; }
    }
}
