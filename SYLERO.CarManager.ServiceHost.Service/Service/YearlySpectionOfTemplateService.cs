/*
 * Stores yearly inspection templates, their groups and the groups' items; a current template has
 * HistoryId = 0. An edit copies the template into a new row whose HistoryId is the template's Id
 * and hands the existing groups and items to that copy. It then inserts the passed groups under
 * the template again, so each copy keeps the groups it had. Single-template reads attach groups
 * and items through WithGroups. A delete removes the copies and all their groups and items.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class YearlySpectionOfTemplateService : IYearlySpectionOfTemplateService
    {
        private const string Table = "YearlySpectionOfTemplateInfo";
        /// <summary>
        /// The template content columns; State holds the approval columns. A history copy takes
        /// both, while an edit rewrites only these.
        /// </summary>
        private const string Data = "No, Name, SystemId, ProductionSystemNo, ProductionSystemName, ProductionSystemModel, ProductionSystemTypeId, ProductionSystemTypeName, DefineId, DefineName, FactoryId, FactoryName";
        private const string State = "Status, ApplicationId, ApplicationName, AppliactionDate, ApproveId, ApproveName, ApproveDate, RebackReasson";
        /// <summary>
        /// When DbHelper.Like gives '%%', the whole key test passes at once.
        /// </summary>
        private const string KeyFilter = " AND (@Key = '%%' OR No LIKE @Key OR Name LIKE @Key OR ProductionSystemName LIKE @Key)";
        /// <summary>
        /// COALESCE lets rows with null text columns meet a pattern that matches empty text. Id
        /// tests given 0 are switched off. LoginStaffId limits rows to those the staff member
        /// applied for or approves.
        /// </summary>
        private const string InfoFilter = " AND COALESCE(No, '') LIKE @No AND COALESCE(Name, '') LIKE @Name AND COALESCE(ProductionSystemNo, '') LIKE @ProductionSystemNo"
            + " AND COALESCE(ProductionSystemName, '') LIKE @ProductionSystemName AND (@SystemId = 0 OR SystemId = @SystemId) AND (@FactoryId = 0 OR FactoryId = @FactoryId)"
            + " AND (@DefineId = 0 OR DefineId = @DefineId) AND (@Status = 0 OR Status = @Status) AND (@LoginStaffId = 0 OR ApplicationId = @LoginStaffId OR ApproveId = @LoginStaffId)";
        private const string Current = "HistoryId = 0";
        private const string History = "HistoryId > 0 AND (@TemplateId = 0 OR HistoryId = @TemplateId)";
        private static readonly string DataParams = string.Join(", ", Data.Split(',').Select(c => "@" + c.Trim()));
        private static readonly string SetData = string.Join(", ", Data.Split(',').Select(c => c.Trim() + " = @" + c.Trim()));
        /// <summary>
        /// Groups of the template itself and of each of its history copies.
        /// </summary>
        private const string GroupsOfTemplate = "TemplateId = @Id OR TemplateId IN (SELECT Id FROM " + Table + " WHERE HistoryId = @Id)";

        public YearlySpectionOfTemplateInfo GetYearlySpectionOfTemplateInfoById(int id)
        {
            return WithGroups(DbHelper.QueryFirst<YearlySpectionOfTemplateInfo>("SELECT * FROM " + Table + " WHERE Id = @Id AND HistoryId = 0", new { Id = id }));
        }

        public YearlySpectionOfTemplateInfo getHistoyYearlySpectionOfTemplateInfo(int id)
        {
            return WithGroups(DbHelper.QueryFirst<YearlySpectionOfTemplateInfo>("SELECT * FROM " + Table + " WHERE Id = @Id AND HistoryId > 0", new { Id = id }));
        }

        public YearlySpectionOfTemplateInfo GetNearestHistoyYearlySpectionOfTemplateInfo(int yearlySpectionOfTemplateId)
        {
            // The largest Id among the copies belongs to the most recent edit, which is the
            // version just before the current one.
            return WithGroups(DbHelper.QueryFirst<YearlySpectionOfTemplateInfo>("SELECT * FROM " + Table + " WHERE HistoryId = @Id ORDER BY Id DESC", new { Id = yearlySpectionOfTemplateId }));
        }

        public IEnumerable<YearlySpectionOfTemplateInfo> GetYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, int systemId, int staffId, string key, out int totalNum)
        {
            return DbHelper.Page<YearlySpectionOfTemplateInfo>("*", Table, Current + " AND (@SystemId = 0 OR SystemId = @SystemId) AND (@StaffId = 0 OR ApplicationId = @StaffId OR ApproveId = @StaffId)" + KeyFilter, "Id",
                new { SystemId = systemId, StaffId = staffId, Key = DbHelper.Like(key) }, pageIndex, pageSize, out totalNum);
        }

        public IEnumerable<YearlySpectionOfTemplateInfo> GetYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, YearlySpectionOfTemplateInfo info, out int totalNum)
        {
            return DbHelper.Page<YearlySpectionOfTemplateInfo>("*", Table, Current + InfoFilter, "Id", InfoParam(info), pageIndex, pageSize, out totalNum);
        }

        public IEnumerable<YearlySpectionOfTemplateInfo> GetHistoryYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, int yearlySpectionOfTemplateId, string key, out int totalNum)
        {
            return DbHelper.Page<YearlySpectionOfTemplateInfo>("*", Table, History + KeyFilter, "Id",
                new { TemplateId = yearlySpectionOfTemplateId, Key = DbHelper.Like(key) }, pageIndex, pageSize, out totalNum);
        }

        public IEnumerable<YearlySpectionOfTemplateInfo> GetHistoryYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, YearlySpectionOfTemplateInfo info, out int totalNum)
        {
            return DbHelper.Page<YearlySpectionOfTemplateInfo>("*", Table, History + InfoFilter, "Id", InfoParam(info), pageIndex, pageSize, out totalNum);
        }

        public int AddYearlySpectionOfTemplateInfo(YearlySpectionOfTemplateInfo info)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // SCOPE_IDENTITY returns the Id just inserted in this batch. It is stored in info
                // before AddGroups, which uses it as TemplateId.
                info.Id = conn.ExecuteScalar<int>("INSERT INTO " + Table + " (" + Data + ", Status, ApplicationId, ApplicationName, AppliactionDate, HistoryId) VALUES ("
                    + DataParams + ", @Status, @ApplicationId, @ApplicationName, GETDATE(), 0); SELECT CAST(SCOPE_IDENTITY() AS INT)", info, transaction);
                AddGroups(conn, transaction, info);
                return info.Id;
            });
        }

        public int ModifyYearlySpectionOfTemplateInfo(YearlySpectionOfTemplateInfo info)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Only a current template can be edited; -1 tells the caller that the Id is not
                // one.
                if (conn.ExecuteScalar<int>("SELECT COUNT(*) FROM " + Table + " WHERE Id = @Id AND HistoryId = 0", info, transaction) == 0)
                    return -1;
                // The copy keeps the old content and approval state and gets the source Id as its
                // HistoryId. For example, editing template 7 may create row 20 with HistoryId 7.
                int historyId = conn.ExecuteScalar<int>("INSERT INTO " + Table + " (" + Data + ", " + State + ", HistoryId) SELECT " + Data + ", " + State
                    + ", Id FROM " + Table + " WHERE Id = @Id; SELECT CAST(SCOPE_IDENTITY() AS INT)", info, transaction);
                var moved = new { Id = info.Id, HistoryId = historyId };
                // Moves the old groups to copy 20, and gives them HistoryId 20 as well.
                conn.Execute("UPDATE YearlyInspectionGroupInfo SET TemplateId = @HistoryId, HistoryId = @HistoryId WHERE TemplateId = @Id", moved, transaction);
                // Must follow the group move, because it finds the items through groups already
                // pointing at the copy. The items keep their GroupId.
                conn.Execute("UPDATE YearlySpectionItemInfo SET HistoryId = @HistoryId WHERE GroupId IN (SELECT Id FROM YearlyInspectionGroupInfo WHERE TemplateId = @HistoryId)", moved, transaction);
                // Only the Data columns change, so the status and approval fields stay as they
                // were.
                conn.Execute("UPDATE " + Table + " SET " + SetData + " WHERE Id = @Id", info, transaction);
                // The passed groups are inserted anew under the current Id and get new group Ids.
                AddGroups(conn, transaction, info);
                return info.Id;
            });
        }

        public bool DeleteYearlySpectionOfTemplateInfo(YearlySpectionOfTemplateInfo info)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Removing the current row first decides the result. A missing Id or a history Id
                // returns false and changes nothing.
                if (conn.Execute("DELETE FROM " + Table + " WHERE Id = @Id AND HistoryId = 0", info, transaction) == 0)
                    return false;
                // Items go before groups because they are found through the groups. Both go before
                // the copies, because GroupsOfTemplate finds the copies' Ids by their HistoryId.
                conn.Execute("DELETE FROM YearlySpectionItemInfo WHERE GroupId IN (SELECT Id FROM YearlyInspectionGroupInfo WHERE " + GroupsOfTemplate + ")", info, transaction);
                conn.Execute("DELETE FROM YearlyInspectionGroupInfo WHERE " + GroupsOfTemplate, info, transaction);
                conn.Execute("DELETE FROM " + Table + " WHERE HistoryId = @Id", info, transaction);
                return true;
            });
        }

        public bool ChangeStatues(YearlySpectionOfTemplateInfo info)
        {
            string set = info.Status == ProjectStatusEnum.Submit
                ? "ApplicationId = @ApplicationId, ApplicationName = @ApplicationName, AppliactionDate = GETDATE()"
                : "ApproveId = @ApproveId, ApproveName = @ApproveName, ApproveDate = GETDATE(), RebackReasson = @RebackReasson";
            // History copies are not touched here. The result is false when the Id is not a
            // current template.
            return DbHelper.Execute("UPDATE " + Table + " SET Status = @Status, " + set + " WHERE Id = @Id AND HistoryId = 0", info) > 0;
        }

        public bool IsHaveYearlySpectionOfTemplateOfProductionSystemId(int systemId)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM " + Table + " WHERE SystemId = @SystemId AND HistoryId = 0", new { SystemId = systemId }) > 0;
        }

        private static object InfoParam(YearlySpectionOfTemplateInfo info)
        {
            // A Status at or below Add becomes 0, which InfoFilter reads as any status. HistoryId
            // is passed as @TemplateId, which only the history filter uses.
            return new
            {
                No = DbHelper.Like(info.No),
                Name = DbHelper.Like(info.Name),
                ProductionSystemNo = DbHelper.Like(info.ProductionSystemNo),
                ProductionSystemName = DbHelper.Like(info.ProductionSystemName),
                info.SystemId,
                info.FactoryId,
                info.DefineId,
                Status = info.Status > ProjectStatusEnum.Add ? (int)info.Status : 0,
                info.LoginStaffId,
                TemplateId = info.HistoryId
            };
        }

        private static void AddGroups(IDbConnection conn, IDbTransaction transaction, YearlySpectionOfTemplateInfo info)
        {
            // Expects a non-null group list, and a non-null item list on each group. The objects'
            // Id, GroupId and HistoryId values are overwritten with what is stored.
            foreach (var group in info.YearlyInspectionGroupInfos)
            {
                group.HistoryId = 0;
                // Each group is inserted under the template's Id, and its new Id is read back.
                group.Id = conn.ExecuteScalar<int>("INSERT INTO YearlyInspectionGroupInfo (TemplateId, Name, HistoryId) VALUES (@TemplateId, @Name, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                    new { TemplateId = info.Id, group.Name }, transaction);
                group.YearlySpectionItemInfos.ForEach(i => { i.GroupId = group.Id; i.HistoryId = 0; });
                conn.Execute("INSERT INTO YearlySpectionItemInfo (GroupId, ItemName, Content, Remark, HistoryId) VALUES (@GroupId, @ItemName, @Content, @Remark, 0)", group.YearlySpectionItemInfos, transaction);
            }
        }

        private static YearlySpectionOfTemplateInfo WithGroups(YearlySpectionOfTemplateInfo info)
        {
            // A missing template passes through as null.
            if (info == null)
                return null;
            // Dapper reads @Id from info, so this also loads a history copy's own groups.
            info.YearlyInspectionGroupInfos = DbHelper.Query<YearlyInspectionGroupInfo>("SELECT * FROM YearlyInspectionGroupInfo WHERE TemplateId = @Id ORDER BY Id", info);
            // All items of the template come back in one query and are split by GroupId below,
            // rather than one query per group.
            var items = DbHelper.Query<YearlySpectionItemInfo>("SELECT i.* FROM YearlySpectionItemInfo i JOIN YearlyInspectionGroupInfo g ON g.Id = i.GroupId WHERE g.TemplateId = @Id ORDER BY i.Id", info);
            info.YearlyInspectionGroupInfos.ForEach(g => g.YearlySpectionItemInfos = items.Where(i => i.GroupId == g.Id).ToList());
            return info;
        }
    }
}
