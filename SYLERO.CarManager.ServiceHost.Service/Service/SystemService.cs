/*
 * Reads and writes system definitions in SystemInfo, with the type, factory and staff tables
 * joined in for display names. Only the three history methods read the copies that
 * ModifySystemInfo makes. Every other query, and the status change, works only on current rows.
 * Deleting a system removes its copies as well.
 */
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// System definitions. A current system has SystemId = 0; a modification keeps the earlier
    /// version as a row whose SystemId is the system's id.
    /// </summary>
    public class SystemService : ISystemService
    {
        /// <summary>
        /// Columns copied into a history row. Id and SystemId are left out, so the copy gets a new
        /// Id and the source Id goes into SystemId.
        /// </summary>
        private const string Fields = "No, Name, Model, TypeId, FactoryId, DefinePersonId, AplicateDate, ApproverId, ApproveDate, RebackeReson, ReviseRemark, IsEnable, Status";
        private const string Select = "y.*, t.TypeName, f.FactoryName, d.Name AS DefinePersonName, a.Name AS AppriverName";
        /// <summary>
        /// The LEFT JOINs keep a system whose type, factory or staff row is missing; its display
        /// names come back null.
        /// </summary>
        private const string From = "SystemInfo y LEFT JOIN SystemType t ON t.Id = y.TypeId LEFT JOIN FactoryInfo f ON f.Id = y.FactoryId"
            + " LEFT JOIN StaffInfo d ON d.Id = y.DefinePersonId LEFT JOIN StaffInfo a ON a.Id = y.ApproverId";
        /// <summary>
        /// A TypeId of 0 turns off the type test.
        /// </summary>
        private const string Search = "(y.No LIKE @Key OR y.Name LIKE @Key OR y.Model LIKE @Key) AND (@TypeId = 0 OR y.TypeId = @TypeId)";

        public IEnumerable<ReSystemInfo> GetSystemInfosByPage(int pageIndex, int pageSize, string keyWord, int typeId, int staffId, out int totalCount)
        {
            return DbHelper.Page<ReSystemInfo>(Select, From, "y.SystemId = 0 AND " + Search + " AND (@StaffId = 0 OR y.DefinePersonId = @StaffId)", "y.Id",
                new { Key = DbHelper.Like(keyWord), TypeId = typeId, StaffId = staffId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ReSystemInfo> GetSystemInfosByPageOfManager(int pageIndex, int pageSize, string keyWord, int typeId, int staffId, out int totalCount)
        {
            // Rows still in the Add status are shown only to the staff member who defined them;
            // every other status passes.
            return DbHelper.Page<ReSystemInfo>(Select, From, "y.SystemId = 0 AND " + Search + " AND (y.Status <> @Add OR y.DefinePersonId = @StaffId)", "y.Id",
                new { Key = DbHelper.Like(keyWord), TypeId = typeId, StaffId = staffId, Add = ProjectStatusEnum.Add }, pageIndex, pageSize, out totalCount);
        }

        public ReSystemInfo GetSystemInfoById(int id)
        {
            return DbHelper.QueryFirst<ReSystemInfo>("SELECT " + Select + " FROM " + From + " WHERE y.Id = @Id AND y.SystemId = 0", new { Id = id });
        }

        public bool IsHaveSystemInfoNo(string no)
        {
            // Only current rows count, so a number held only by a history copy counts as free.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM SystemInfo WHERE No = @No AND SystemId = 0", new { No = no }) > 0;
        }

        public int AddSystemInfo(ReSystemInfo systemInfo)
        {
            return DbHelper.Insert("INSERT INTO SystemInfo (No, Name, Model, TypeId, FactoryId, DefinePersonId, AplicateDate, ApproverId, ReviseRemark, IsEnable, Status, SystemId)"
                + " VALUES (@No, @Name, @Model, @TypeId, @FactoryId, @DefinePersonId, GETDATE(), @ApproverId, @ReviseRemark, @IsEnable, @Status, 0)", systemInfo);
        }

        public bool ModifySystemInfo(ReSystemInfo systemInfo)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Runs before the UPDATE, so the copy holds the old values. For example, editing
                // system 12 adds a row with SystemId 12 that holds its previous fields.
                conn.Execute("INSERT INTO SystemInfo (" + Fields + ", SystemId) SELECT " + Fields + ", Id FROM SystemInfo WHERE Id = @Id AND SystemId = 0", systemInfo, transaction);
                // Status, approver and dates stay as they were. The result is false when no
                // current row has this Id.
                return conn.Execute("UPDATE SystemInfo SET No = @No, Name = @Name, Model = @Model, TypeId = @TypeId, FactoryId = @FactoryId, DefinePersonId = @DefinePersonId,"
                    + " ReviseRemark = @ReviseRemark, IsEnable = @IsEnable WHERE Id = @Id AND SystemId = 0", systemInfo, transaction) > 0;
            });
        }

        public bool DeletSystemInfo(List<ReSystemInfo> systems)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Dapper runs each statement once per list element; the history copies of each Id
                // are removed first.
                conn.Execute("DELETE FROM SystemInfo WHERE SystemId = @Id", systems, transaction);
                // True only if every listed Id removed a current row; an empty list gives 0 == 0,
                // which is true.
                return conn.Execute("DELETE FROM SystemInfo WHERE Id = @Id AND SystemId = 0", systems, transaction) == systems.Count;
            });
        }

        /// <summary>
        /// A submission stamps the application date; any other status the approver, the approval
        /// date and the reason given.
        /// </summary>
        public bool ChangSystemStatus(ReSystemInfo system)
        {
            string set = system.Status == ProjectStatusEnum.Submit
                ? "AplicateDate = GETDATE()"
                : "ApproverId = @ApproverId, ApproveDate = GETDATE(), RebackeReson = @RebackeReson";
            // History copies are left unchanged. The result is false when the Id is not a current
            // system.
            return DbHelper.Execute("UPDATE SystemInfo SET Status = @Status, " + set + " WHERE Id = @Id AND SystemId = 0", system) > 0;
        }

        public IEnumerable<ReSystemInfo> GetHistorySystemInfoBySystemId(int pageIndex, int pageSize, string key, int systemId, out int totalCount)
        {
            // Newest first; the key also matches the revision remark.
            return DbHelper.Page<ReSystemInfo>(Select, From, "y.SystemId = @SystemId AND (y.No LIKE @Key OR y.Name LIKE @Key OR y.ReviseRemark LIKE @Key)", "y.Id DESC",
                new { Key = DbHelper.Like(key), SystemId = systemId }, pageIndex, pageSize, out totalCount);
        }

        public ReSystemInfo GetNearHistorySystemInfo(int systemId)
        {
            // The largest Id among the copies is the last one made, which is the version just
            // before the current one.
            return DbHelper.QueryFirst<ReSystemInfo>("SELECT " + Select + " FROM " + From + " WHERE y.SystemId = @SystemId ORDER BY y.Id DESC", new { SystemId = systemId });
        }

        public ReSystemInfo GetHistorySystemInfoById(int id)
        {
            // SystemId > 0 limits the lookup to history copies, so a current system's Id finds
            // nothing.
            return DbHelper.QueryFirst<ReSystemInfo>("SELECT " + Select + " FROM " + From + " WHERE y.Id = @Id AND y.SystemId > 0", new { Id = id });
        }

        public IEnumerable<ResSoftWareInfo> GetSoftWareInfosByTypeId(int typeId)
        {
            return SoftWareService.GetByTypeId(typeId);
        }
    }
}
