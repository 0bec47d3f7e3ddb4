/*
 * A named group of YearlySpectionItemInfo entries, held in lists by YearlySpectionOfTemplateInfo.
 */
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class YearlyInspectionGroupInfo
    {
        public YearlyInspectionGroupInfo()
        {
            // Created empty so items can be added without a null check, though the setter can
            // still replace it.
            YearlySpectionItemInfos = new List<YearlySpectionItemInfo>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public int HistoryId { get; set; }
        public List<YearlySpectionItemInfo> YearlySpectionItemInfos { get; set; }
    }
}
