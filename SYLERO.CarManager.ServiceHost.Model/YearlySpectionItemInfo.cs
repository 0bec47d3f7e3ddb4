/*
 * One named item with content and remark, listed under a YearlyInspectionGroupInfo; GroupId and
 * HistoryId are plain ints.
 */
namespace SYLERO.CarManager.ServiceHost.Model
{
   public class YearlySpectionItemInfo
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public string ItemName { get; set; }
        public string Content { get; set; }
        public string Remark { get; set; }
        public int HistoryId { get; set; }
    }
}
