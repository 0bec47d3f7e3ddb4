/*
 * A software type, made up of an Id and a name.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 软件类型
    /// </summary>
    public class SoftWareType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
    }
}
