/*
 * Declares the staff operations: listing all staff, paged searches, lookups by Id, number or name,
 * a check on a staff number, and add, modify and batch delete.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IStaffService
    {
        IEnumerable<StaffInfo> GetAllStaffInfos();
        /// <summary>
        /// Two paged overloads: one filters by a key word, the other by a StaffInfo whose fields
        /// act as the filter; both report a count through totalCount.
        /// </summary>
        IEnumerable<StaffInfo> GetStaffInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        IEnumerable<StaffInfo> GetStaffInfosByPage(int pageIndex, int pageSize, StaffInfo staffInfo, out int totalCount);
        StaffInfo GetStaffInfoById(int id);
        StaffInfo GetStaffInfoByNo(string no);
        StaffInfo GetStaffInfoByName(string name);
        bool IsHaveStaff(string no);
        bool AddStaffInfo(StaffInfo staffInfo);
        bool ModyfyStaffInfo(StaffInfo staffInfo);
        bool DeleteStaffInfo(List<StaffInfo> staffInfos);
    }
}
