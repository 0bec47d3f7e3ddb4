using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 备忘录 Model
    /// </summary>
    public class Memorandum : MemorandumInfo
    {

        /// <summary>
        /// 发布者
        /// </summary>
        public string PublisherName { get; set; }
    }
}
