/*
 * Stores documents and document types. Document edits and deletes go through HistoryRows, and
 * reads of current documents filter out history and deleted rows with Current. The type methods
 * only delegate to TypeTable<DocmentType>.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Documents and their types. A modified document keeps its earlier version as a row with
    /// IsHistory = 1 and HistoryDocmentInfoId = the document's id; a deleted one gets IsDelete = 1.
    /// </summary>
    public class DocmentService : IDocmentService
    {
        /// <summary>
        /// Columns that HistoryRows.Modify copies into a history row and that AddDocmentInfo's
        /// insert lists; IsDelete, IsHistory and the link column are handled separately from them.
        /// </summary>
        private const string Fields = "Name, TypeId, StaffId, FileSize, FileIcon, FTPPath, Remark, UpTime, Extend";
        private const string Select = "d.*, t.TypeName, s.Name AS StaffName";
        private const string From = "DocmentInfo d LEFT JOIN DocmentType t ON t.Id = d.TypeId LEFT JOIN StaffInfo s ON s.Id = d.StaffId";
        /// <summary>
        /// Used by every read except the history list, which wants exactly the rows this excludes.
        /// </summary>
        private const string Current = "d.IsHistory = 0 AND d.IsDelete = 0";

        public bool AddDocmentInfo(DocmentInfo info)
        {
            // A new document is current and unlinked: IsDelete, IsHistory and HistoryDocmentInfoId
            // all start at 0, and UpTime takes the database clock.
            return DbHelper.Execute("INSERT INTO DocmentInfo (" + Fields + ", IsDelete, IsHistory, HistoryDocmentInfoId) VALUES (@Name, @TypeId, @StaffId, @FileSize, @FileIcon, @FTPPath, @Remark, GETDATE(), @Extend, 0, 0, 0)", info) > 0;
        }

        public bool ModifyDocmentInfo(DocmentInfo info)
        {
            // False when the id is not a current document; the update also resets UpTime to the
            // database clock.
            return HistoryRows.Modify("DocmentInfo", Fields, "HistoryDocmentInfoId", "Name = @Name, TypeId = @TypeId, StaffId = @StaffId, FileSize = @FileSize, FileIcon = @FileIcon, FTPPath = @FTPPath, Remark = @Remark, UpTime = GETDATE(), Extend = @Extend", info);
        }

        public bool DeleteDocmentInfos(List<DocmentInfo> infos)
        {
            // Soft delete: the rows stay, marked IsDelete = 1, and Current drops them from later
            // reads.
            return HistoryRows.Delete("DocmentInfo", infos);
        }

        public IEnumerable<ResDocmentInfo> GetDocmentInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // The keyword is matched against the name or the remark.
            return DbHelper.Page<ResDocmentInfo>(Select, From, Current + " AND (d.Name LIKE @Key OR d.Remark LIKE @Key)", "d.Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResDocmentInfo> GetDocmentInfosByPage(int pageIndex, int pageSize, DocmentInfo docmentInfo, out int totalCount)
        {
            // A TypeId or StaffId of 0 switches that filter off; the name is always matched with
            // LIKE.
            return DbHelper.Page<ResDocmentInfo>(Select, From, Current + " AND d.Name LIKE @Key AND (@TypeId = 0 OR d.TypeId = @TypeId) AND (@StaffId = 0 OR d.StaffId = @StaffId)", "d.Id",
                new { Key = DbHelper.Like(docmentInfo.Name), docmentInfo.TypeId, docmentInfo.StaffId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<DocmentInfo> GetAllDocmentInfos()
        {
            return DbHelper.Query<DocmentInfo>("SELECT " + Select + " FROM " + From + " WHERE " + Current + " ORDER BY d.Id");
        }

        public ResDocmentInfo GetDocmentInfosById(int id)
        {
            // A history or deleted row is not returned, even when its id is asked for.
            return DbHelper.QueryFirst<ResDocmentInfo>("SELECT " + Select + " FROM " + From + " WHERE d.Id = @Id AND " + Current, new { Id = id });
        }

        public IEnumerable<ResDocmentInfo> GetHistoryDocmentsByDocId(int pageIndex, int pageSize, int id, out int totalCount)
        {
            // Lists the versions saved for document id, newest first; Current is not applied here.
            return DbHelper.Page<ResDocmentInfo>(Select, From, "d.HistoryDocmentInfoId = @Id", "d.Id DESC",
                new { Id = id }, pageIndex, pageSize, out totalCount);
        }

        public int AddDocmentType(DocmentType info)
        {
            return TypeTable<DocmentType>.Add(info);
        }

        public bool ModifyDocmentType(DocmentType info)
        {
            return TypeTable<DocmentType>.Modify(info);
        }

        public bool DeleteDocmentTypes(List<DocmentType> infos)
        {
            return TypeTable<DocmentType>.Delete(infos);
        }

        public IEnumerable<DocmentType> GetAllDocmentTypes()
        {
            return TypeTable<DocmentType>.GetAll();
        }
    }
}
