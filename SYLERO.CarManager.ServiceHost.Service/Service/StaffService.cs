/*
 * Reads and writes StaffInfo rows with plain SQL through DbHelper, with no transaction except for
 * the batch delete. Two paged searches exist: one keyword over No and Name, and one per-field
 * search built from a StaffInfo. Lookups by Id, No or Name return the first matching row;
 * IsHaveStaff reuses the lookup by No.
 */
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class StaffService : IStaffService
    {
        /// <summary>
        /// COALESCE compares a NULL column as an empty string, so such a row still matches a
        /// pattern like '%'.
        /// </summary>
        private const string Filter = "COALESCE(No, '') LIKE @No AND COALESCE(Name, '') LIKE @Name AND COALESCE(Sex, '') LIKE @Sex"
            + " AND COALESCE(Phone, '') LIKE @Phone AND COALESCE(Department, '') LIKE @Department AND COALESCE(Position, '') LIKE @Position";

        public IEnumerable<StaffInfo> GetAllStaffInfos()
        {
            return DbHelper.Query<StaffInfo>("SELECT * FROM StaffInfo");
        }

        public IEnumerable<StaffInfo> GetStaffInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // The keyword is matched against No or Name.
            return DbHelper.Page<StaffInfo>("*", "StaffInfo", "No LIKE @Key OR Name LIKE @Key", "Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<StaffInfo> GetStaffInfosByPage(int pageIndex, int pageSize, StaffInfo staffInfo, out int totalCount)
        {
            return DbHelper.Page<StaffInfo>("*", "StaffInfo", Filter, "Id", new
            {
                No = DbHelper.Like(staffInfo.No),
                Name = DbHelper.Like(staffInfo.Name),
                Sex = DbHelper.Like(staffInfo.Sex),
                Phone = DbHelper.Like(staffInfo.Phone),
                Department = DbHelper.Like(staffInfo.Department),
                Position = DbHelper.Like(staffInfo.Position)
            }, pageIndex, pageSize, out totalCount);
        }

        public StaffInfo GetStaffInfoById(int id)
        {
            return DbHelper.QueryFirst<StaffInfo>("SELECT * FROM StaffInfo WHERE Id = @Id", new { Id = id });
        }

        public StaffInfo GetStaffInfoByNo(string no)
        {
            // When several staff share the No, the first row returned is used.
            return DbHelper.QueryFirst<StaffInfo>("SELECT * FROM StaffInfo WHERE No = @No", new { No = no });
        }

        public StaffInfo GetStaffInfoByName(string name)
        {
            // Names need not be unique, so this returns the first match.
            return DbHelper.QueryFirst<StaffInfo>("SELECT * FROM StaffInfo WHERE Name = @Name", new { Name = name });
        }

        public bool IsHaveStaff(string no)
        {
            return GetStaffInfoByNo(no) != null;
        }

        public bool AddStaffInfo(StaffInfo staffInfo)
        {
            return DbHelper.Execute("INSERT INTO StaffInfo (No, Name, Sex, Phone, Department, Position, Remark) VALUES (@No, @Name, @Sex, @Phone, @Department, @Position, @Remark)", staffInfo) > 0;
        }

        public bool ModyfyStaffInfo(StaffInfo staffInfo)
        {
            // Matched by Id; false when no row has it.
            return DbHelper.Execute("UPDATE StaffInfo SET No = @No, Name = @Name, Sex = @Sex, Phone = @Phone, Department = @Department, Position = @Position, Remark = @Remark WHERE Id = @Id", staffInfo) > 0;
        }

        public bool DeleteStaffInfo(List<StaffInfo> staffInfos)
        {
            // Dapper runs the delete once per element and sums the rows affected. Ids 4, 4 give 1
            // + 0 = 1, not 2, so the result is false; an empty list gives 0 == 0, which is true.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM StaffInfo WHERE Id = @Id", staffInfos, transaction) == staffInfos.Count);
        }
    }
}
