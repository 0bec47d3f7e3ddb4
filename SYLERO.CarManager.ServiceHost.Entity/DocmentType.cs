/*
 * A document type, made up of an Id and a name.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 文档类型
    /// </summary>
    public class DocmentType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
    }
}
