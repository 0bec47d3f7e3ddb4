/*
 * Stores software rows where a current row has IsHistory = 0 and IsDelete = 0, and every read of
 * current software adds that Current condition. Add writes a row that is current from the start.
 * Modify and Delete go through HistoryRows, given the table, columns and history column. The
 * history query lists the rows that point back at one software id. GetByTypeId is internal so
 * SoftWareTypeService can return the same rows.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Software. A modified software keeps its earlier version as a row with IsHistory = 1 and
    /// HistorySoftWareInfoId = the software's id; a deleted one gets IsDelete = 1.
    /// </summary>
    public class SoftWareService : ISoftWareService
    {
        /// <summary>
        /// Order matters: Add's VALUES list follows these columns one for one.
        /// </summary>
        private const string Fields = "Name, Version, TypeId, StaffId, FileSize, FileIcon, FTPPath, Describe, Maintenancer, Phone, MobilePhone, Extend, OperaString";
        private const string Select = "w.*, t.TypeName, s.Name AS StaffName";
        private const string From = "SoftWareInfo w LEFT JOIN SoftWareType t ON t.Id = w.TypeId LEFT JOIN StaffInfo s ON s.Id = w.StaffId";
        /// <summary>
        /// Names the alias w, so it only fits queries that read SoftWareInfo as w.
        /// </summary>
        private const string Current = "w.IsHistory = 0 AND w.IsDelete = 0";

        public IEnumerable<ResSoftWareInfo> GetSoftWareInfosByPage(int pageIndex, int pageSize, string keyWord, int typeId, out int recordCount)
        {
            // typeId 0 matches every type; the list is ordered by ascending Id.
            return DbHelper.Page<ResSoftWareInfo>(Select, From, Current + " AND (w.Name LIKE @Key OR w.Version LIKE @Key) AND (@TypeId = 0 OR w.TypeId = @TypeId)", "w.Id",
                new { Key = DbHelper.Like(keyWord), TypeId = typeId }, pageIndex, pageSize, out recordCount);
        }

        public ResSoftWareInfo GetSoftWareInfoById(int id)
        {
            // An id of a history or deleted row matches nothing here.
            return DbHelper.QueryFirst<ResSoftWareInfo>("SELECT " + Select + " FROM " + From + " WHERE w.Id = @Id AND " + Current, new { Id = id });
        }

        /// <summary>
        /// The current software of a type (also what SystemService and SoftWareTypeService answer).
        /// </summary>
        internal static List<ResSoftWareInfo> GetByTypeId(int typeId)
        {
            return DbHelper.Query<ResSoftWareInfo>("SELECT " + Select + " FROM " + From + " WHERE w.TypeId = @TypeId AND " + Current + " ORDER BY w.Id", new { TypeId = typeId });
        }

        public bool IsHaveSoftWareInfo(string name, string version)
        {
            // Only current rows count, so a name and version held only by history or deleted rows
            // can be added again.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM SoftWareInfo w WHERE w.Name = @Name AND w.Version = @Version AND " + Current,
                new { Name = name, Version = version }) > 0;
        }

        public bool AddSoftWareInfo(ResSoftWareInfo entity)
        {
            // The three trailing zeros mark the row current and not a copy of any other row.
            return DbHelper.Execute("INSERT INTO SoftWareInfo (" + Fields + ", IsDelete, IsHistory, HistorySoftWareInfoId) VALUES (@Name, @Version, @TypeId, @StaffId, @FileSize, @FileIcon, @FTPPath, @Describe, @Maintenancer, @Phone, @MobilePhone, @Extend, @OperaString, 0, 0, 0)", entity) > 0;
        }

        public bool ModifySoftWareInfo(ResSoftWareInfo entity)
        {
            // The SET list covers the same columns as Fields.
            return HistoryRows.Modify("SoftWareInfo", Fields, "HistorySoftWareInfoId", "Name = @Name, Version = @Version, TypeId = @TypeId, StaffId = @StaffId, FileSize = @FileSize, FileIcon = @FileIcon, FTPPath = @FTPPath,"
                + " Describe = @Describe, Maintenancer = @Maintenancer, Phone = @Phone, MobilePhone = @MobilePhone, Extend = @Extend, OperaString = @OperaString", entity);
        }

        public bool DeleteSoftWareInfo(List<ResSoftWareInfo> entities)
        {
            return HistoryRows.Delete("SoftWareInfo", entities);
        }

        public IEnumerable<ResSoftWareInfo> GetHistorySoftWareInfosBysoftId(int pageIndex, int pageSize, int id, out int recordCount)
        {
            // No Current condition here, since these are the history rows of software id; newest
            // first.
            return DbHelper.Page<ResSoftWareInfo>(Select, From, "w.HistorySoftWareInfoId = @Id", "w.Id DESC",
                new { Id = id }, pageIndex, pageSize, out recordCount);
        }
    }
}
