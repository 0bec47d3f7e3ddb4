/*
 * A platform car type, made up of an Id and a name.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 平台车类型
    /// </summary>
    public class PlatformCarType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
    }
}
