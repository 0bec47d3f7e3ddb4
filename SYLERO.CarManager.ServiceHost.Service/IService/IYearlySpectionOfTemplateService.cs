using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    /// <summary>
    /// Templates with their groups and items. A history row is a copy of a template made before
    /// a modification: HistoryId holds the template's Id (0 on the templates themselves).
    /// </summary>
    public interface IYearlySpectionOfTemplateService
    {
        /// <summary>
        /// The template (not a history row) with its groups and items, or null.
        /// </summary>
        YearlySpectionOfTemplateInfo GetYearlySpectionOfTemplateInfoById(int id);
        /// <summary>
        /// The history row of this id with its groups and items, or null.
        /// </summary>
        YearlySpectionOfTemplateInfo getHistoyYearlySpectionOfTemplateInfo(int id);
        /// <summary>
        /// The latest history row of the template with its groups and items, or null.
        /// </summary>
        YearlySpectionOfTemplateInfo GetNearestHistoyYearlySpectionOfTemplateInfo(int yearlySpectionOfTemplateId);
        /// <summary>
        /// systemId, staffId 0: any; staffId matches the applicant or the approver.
        /// </summary>
        IEnumerable<YearlySpectionOfTemplateInfo> GetYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, int systemId, int staffId, string key, out int totalNum);
        /// <summary>
        /// Filters on the texts the info holds (contained), the ids above 0 (LoginStaffId as
        /// applicant or approver) and Status when above Add.
        /// </summary>
        IEnumerable<YearlySpectionOfTemplateInfo> GetYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, YearlySpectionOfTemplateInfo info, out int totalNum);
        /// <summary>
        /// yearlySpectionOfTemplateId 0: the history rows of every template.
        /// </summary>
        IEnumerable<YearlySpectionOfTemplateInfo> GetHistoryYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, int yearlySpectionOfTemplateId, string key, out int totalNum);
        /// <summary>
        /// As the template filter, over the history rows of the template info.HistoryId (0: all).
        /// </summary>
        IEnumerable<YearlySpectionOfTemplateInfo> GetHistoryYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, YearlySpectionOfTemplateInfo info, out int totalNum);
        /// <summary>
        /// Adds the template with its groups and items; returns its Id.
        /// </summary>
        int AddYearlySpectionOfTemplateInfo(YearlySpectionOfTemplateInfo info);
        /// <summary>
        /// Stores the template as it was as a history row, then writes the new data and groups;
        /// returns its Id, or -1 when no template has it.
        /// </summary>
        int ModifyYearlySpectionOfTemplateInfo(YearlySpectionOfTemplateInfo info);
        /// <summary>
        /// Deletes the template with its history rows, groups and items.
        /// </summary>
        bool DeleteYearlySpectionOfTemplateInfo(YearlySpectionOfTemplateInfo info);
        /// <summary>
        /// Writes Status; with Submit the applicant and AppliactionDate, else the approver,
        /// ApproveDate and RebackReasson.
        /// </summary>
        bool ChangeStatues(YearlySpectionOfTemplateInfo info);
        bool IsHaveYearlySpectionOfTemplateOfProductionSystemId(int systemId);
    }
}
