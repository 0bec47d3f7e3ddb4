/*
 * Reads and writes production trees (production, platform, documents, systems, recodes, inner
 * types and their devices, software, documents and tasks) with SQL assembled from the constant
 * fragments below. Reads go through Fill, LoadSystems and LoadInerTypes: each level runs one query
 * per child table for all parents at once, then groups the rows in memory by parent Id. Writes go
 * through InsertTree, SaveChildren and Save on the connection and transaction that
 * DbHelper.InTransaction hands in. Deletes reuse the DeleteTreeSql templates, which SaveChildren
 * also turns into SELECTs to find stale rows. List methods combine Current or a history condition
 * with the AND-prefixed filters and page through DbHelper.Page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Productions (Bom tables) with their platform, documents and systems; a system holds inner
    /// types, and these hold devices, software, documents and tasks. A modification keeps the
    /// earlier version as a history row (IsHistory = 1, ProductionId = the production's Id) with a
    /// copy of its tree.
    /// </summary>
    public class ProductionService : IProductionService
    {
        /// <summary>
        /// HistoryCount is a correlated subquery that counts the history copies whose ProductionId
        /// points at each listed row.
        /// </summary>
        private const string Select = "p.*, pm.ProjectName, c.Name AS CustomerName, ch.Name AS ChargerName, ap.Name AS ApplicatName, av.Name AS ApprovalPersonName, (SELECT COUNT(*) FROM Production h WHERE h.IsHistory = 1 AND h.ProductionId = p.Id) AS HistoryCount";
        /// <summary>
        /// LEFT JOINs keep a production whose project, customer or staff row is missing; only the
        /// joined name is null then.
        /// </summary>
        private const string From = "Production p LEFT JOIN ProjectManagement pm ON pm.Id = p.ProjectId LEFT JOIN CustomerInfo c ON c.Id = p.CustomerId LEFT JOIN StaffInfo ch ON ch.Id = p.ChargerId LEFT JOIN StaffInfo ap ON ap.Id = p.ApplicatId LEFT JOIN StaffInfo av ON av.Id = p.ApprovalPersonId";
        /// <summary>
        /// Every fragment below begins with " AND ", so it has to be appended after this or another
        /// base condition.
        /// </summary>
        private const string Current = "p.IsHistory = 0";
        /// <summary>
        /// COALESCE lets a null No or Name compare as an empty string, so those rows can still
        /// match a pattern such as one made from an empty keyword.
        /// </summary>
        private const string KeyWhere = " AND (COALESCE(p.No, '') LIKE @Key OR COALESCE(p.Name, '') LIKE @Key)";
        // Statuses (ProjectStatusEnum): approved = past Add, Submit and Rebacke; in manufacture =
        // Agree, Assign, prodct; finished = Completed and after.
        private const string Approved = " AND p.Status NOT IN (0, 1, 5)";
        private const string InManufacture = " AND p.Status IN (2, 3, 4)";
        /// <summary>
        /// Inclusive range, so 6 and 11 both count as finished.
        /// </summary>
        private const string Finished = " AND p.Status >= 6 AND p.Status <= 11";
        private const string OfProductor = " AND p.Id IN (SELECT i.ProductionId FROM ProductionDeviceInfo d JOIN ProductionSystemInerTypeInfo i ON i.Id = d.InnerTypeId WHERE d.StaffId = @StaffId)";

        /// <summary>
        /// Used for every Production insert, live or history copy; IsHistory and ProductionId are
        /// included so a copy is written already linked to its live production.
        /// </summary>
        private const string ProductionColumns = "No, Name, ProjectId, CustomerId, ChargerId, CreateTime, ApplicatId, ApprovalPersonId, ApplicatDate, ApprovalDate, Status, CurentStatus, RebackReason, ModifyContent, LastProductDate, DelayLastProdutDate, LastCheckDate, DelayLastCheckDate, PlanManufactureDate, ProductionKnotTime, RealManuFactureDate, IsHistory, RealKnotTime, ProductionId, Extend, ExtendEx";
        /// <summary>
        /// The modify update leaves out Status, CreateTime, the applicant and approval fields,
        /// IsHistory and ProductionId, so a modification never changes workflow state or history
        /// linkage.
        /// </summary>
        private const string ModifyColumns = "No, Name, ProjectId, CustomerId, ChargerId, CurentStatus, ModifyContent, LastProductDate, DelayLastProdutDate, LastCheckDate, DelayLastCheckDate, PlanManufactureDate, ProductionKnotTime, RealManuFactureDate, RealKnotTime, Extend, ExtendEx";
        /// <summary>
        /// The child column lists include their parent keys; SaveChildren supplies those keys
        /// separately, through Save's links argument.
        /// </summary>
        private const string PlatformColumns = "ProductionId, PlatformCarInfId, Name, Abbreviation, FactoryId, FactoryName, Model, No, Contacts, Phone, PurchaseDate, RepairDay, MobilePhone";
        private const string SystemColumns = "No, RecodId, SystemId, SystemNo, SystemName, ProductionId, ProductChargerId, AssembleChargerId, TypeId, TypeName, FactoryId, DefinePersonId, ProductStatus, Extend, Number";
        private const string RecodeColumns = "ProductionSystemId, No, IsScrap, ProductionSystemRecodeId";
        private const string InerTypeColumns = "TypeName, ProductionId, ProductionSystemId, Extend, ExtendEx, IsMixed, Type";
        private const string DeviceColumns = "No, ProductSystemId, DeviceId, DeviceNo, DeviceModel, DeviceName, Brand, Unit, Num, Status, StaffId, InnerTypeId, StartTime, EndTime, IsOutStore, Extend, ExtendEx";
        private const string SoftWareColumns = "SoftWareNo, SoftWareId, InerTypeId, Extend";
        private const string DocmentColumns = "No, ProductionId, DocmentId, InerTypeId, Extend, ExtendEx";
        internal const string TaskColumns = "Name, ProductionId, ProductionSystemId, InerTypeId, ChargerId, PlanStartTime, PlanEndTime, StartTime, EndTime, ProductStatus, Remark";

        private const string SystemSelect = "s.*, pc.Name AS ProductChargerName, ac.Name AS AssembleChargerName, dp.Name AS DefinePersonName, f.FactoryName";
        private const string SystemFrom = "ProductionSystemInfo s LEFT JOIN StaffInfo pc ON pc.Id = s.ProductChargerId LEFT JOIN StaffInfo ac ON ac.Id = s.AssembleChargerId LEFT JOIN StaffInfo dp ON dp.Id = s.DefinePersonId LEFT JOIN FactoryInfo f ON f.Id = s.FactoryId";
        private const string SystemKey = "(COALESCE(s.No, '') LIKE @Key OR COALESCE(s.SystemNo, '') LIKE @Key OR COALESCE(s.SystemName, '') LIKE @Key)";
        /// <summary>
        /// A zero ProductionId, SystemId or TypeId switches that criterion off, while Name and No
        /// always go through LIKE.
        /// </summary>
        private const string SystemFilter = "COALESCE(s.SystemName, '') LIKE @Name AND COALESCE(s.No, '') LIKE @No AND (@ProductionId = 0 OR s.ProductionId = @ProductionId) AND (@SystemId = 0 OR s.SystemId = @SystemId) AND (@TypeId = 0 OR s.TypeId = @TypeId)";
        // ProductStatusEnum: COMPLETE / FINISH, and Delivered (handed over to be installed).
        private const string SystemsCompleted = "s.ProductStatus IN (2, 4) AND " + SystemOfCurrent;
        private const string SystemsBeingInstall = "s.ProductStatus = 6 AND " + SystemOfCurrent;
        private const string SystemOfCurrent = "s.ProductionId IN (SELECT Id FROM Production WHERE IsHistory = 0)";
        private const string OfInerTypes = " JOIN ProductionSystemInerTypeInfo i ON i.Id = x.{0} WHERE ";
        internal const string TaskSelect = "SELECT x.*, st.Name AS ChargerName FROM ProductionTask x LEFT JOIN StaffInfo st ON st.Id = x.ChargerId";

        // The rows below a production, for the productions in {0} (a parenthesised list or subquery).
        private static readonly string[] DeleteTreeSql =
        {
            "DELETE FROM ProductionDeviceInfo WHERE InnerTypeId IN (SELECT Id FROM ProductionSystemInerTypeInfo WHERE ProductionId IN {0})",
            "DELETE FROM ProductionSoftWareInfo WHERE InerTypeId IN (SELECT Id FROM ProductionSystemInerTypeInfo WHERE ProductionId IN {0})",
            "DELETE FROM ProductionTask WHERE InerTypeId IN (SELECT Id FROM ProductionSystemInerTypeInfo WHERE ProductionId IN {0})",
            "DELETE FROM ProductionDocmentInfo WHERE ProductionId IN {0}",
            "DELETE FROM ProductionSystemRecode WHERE ProductionSystemId IN (SELECT Id FROM ProductionSystemInfo WHERE ProductionId IN {0})",
            "DELETE FROM ProductionSystemInerTypeInfo WHERE ProductionId IN {0}",
            "DELETE FROM ProductionSystemInfo WHERE ProductionId IN {0}",
            "DELETE FROM ProductionPlatformInfo WHERE ProductionId IN {0}"
        };

        /// <summary>
        /// Returns the new Production Id from InsertTree. IsHistory and ProductionId are reset so a
        /// caller's object can never be added as a history copy.
        /// </summary>
        public int AddProduction(Production production)
        {
            production.CreateTime = DateTime.Now;
            production.IsHistory = false;
            production.ProductionId = 0;
            return DbHelper.InTransaction((conn, tx) => InsertTree(conn, tx, production));
        }

        /// <summary>
        /// Loads the current tree first and saves it as a history copy pointing at this Id. It then
        /// updates the live row in place and reconciles its children, all within one InTransaction
        /// call.
        /// </summary>
        public bool ModifyProduction(Production production)
        {
            var old = GetProductionById(production.Id);
            // Missing ids and history rows are refused; only a live production can be modified.
            if (old == null || old.IsHistory)
                return false;
            old.IsHistory = true;
            old.ProductionId = production.Id;
            return DbHelper.InTransaction((conn, tx) =>
            {
                // With update off, Save inserts every child of the copy as a new row, even those
                // still carrying Ids. The live rows therefore stay with the live production, and
                // the copy leaves its tasks out because IsHistory is true.
                InsertTree(conn, tx, old);
                // An update that finds no row returns false before any children are saved.
                if (conn.Execute("UPDATE Production SET " + DbHelper.SetSql(ModifyColumns) + " WHERE Id = @Id", DbHelper.Params(production), tx) == 0)
                    return false;
                SaveChildren(conn, tx, production, production.Id, true);
                return true;
            });
        }

        public bool ChangeStatus(Production production)
        {
            // The CASE expressions move the applicant fields only when the new status is 1, and
            // the approval fields only for 2 or 5. For example, Status = 5 sets RebackReason,
            // ApprovalPersonId and ApprovalDate but keeps ApplicatDate. RebackReason is always
            // overwritten with whatever is passed, null included.
            const string sql = "UPDATE Production SET Status = @Status, RebackReason = @RebackReason, "
                + "ApplicatId = CASE WHEN @Status = 1 THEN @ApplicatId ELSE ApplicatId END, ApplicatDate = CASE WHEN @Status = 1 THEN @Now ELSE ApplicatDate END, "
                + "ApprovalPersonId = CASE WHEN @Status IN (2, 5) THEN @ApprovalPersonId ELSE ApprovalPersonId END, ApprovalDate = CASE WHEN @Status IN (2, 5) THEN @Now ELSE ApprovalDate END "
                + "WHERE Id = @Id AND IsHistory = 0";
            // Status is cast to int so the CASE comparisons against 1, 2 and 5 see a number; Now
            // is read once for both date columns.
            return DbHelper.Execute(sql, new { Status = (int)production.Status, production.RebackReason, production.ApplicatId, production.ApprovalPersonId, Now = DateTime.Now, production.Id }) > 0;
        }

        /// <summary>
        /// For each Id it deletes, in order, the children of the production and of all its history
        /// copies, then the copies, then the production. The children go first because the subquery
        /// finds the copies through their rows; once the copies are gone, their children could no
        /// longer be reached.
        /// </summary>
        public bool DeleteProduction(List<Production> productions)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                DeleteTree(conn, tx, "(SELECT Id FROM Production WHERE Id = @Id OR (IsHistory = 1 AND ProductionId = @Id))", productions);
                conn.Execute("DELETE FROM Production WHERE IsHistory = 1 AND ProductionId = @Id", productions, tx);
                // True only when every listed Id deleted exactly one production row.
                return conn.Execute("DELETE FROM Production WHERE Id = @Id", productions, tx) == productions.Count;
            });
        }

        /// <summary>
        /// Only history rows are affected. A live Id matches nothing in either statement, so its
        /// tree stays intact, but the count falls short and the result is false.
        /// </summary>
        public bool DeleteHistoryProduction(List<Production> productions)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                DeleteTree(conn, tx, "(SELECT Id FROM Production WHERE Id = @Id AND IsHistory = 1)", productions);
                return conn.Execute("DELETE FROM Production WHERE Id = @Id AND IsHistory = 1", productions, tx) == productions.Count;
            });
        }

        public Production GetProductionById(int id)
        {
            // Returns a live or a history row with its full tree, or null when the Id does not
            // exist.
            return Fill(DbHelper.QueryFirst<Production>("SELECT " + Select + " FROM " + From + " WHERE p.Id = @Id", new { Id = id }));
        }

        public Production GetHistoryProductionById(int id)
        {
            return Fill(DbHelper.QueryFirst<Production>("SELECT " + Select + " FROM " + From + " WHERE p.Id = @Id AND p.IsHistory = 1", new { Id = id }));
        }

        public Production GetNearestHistoryProduction(int productionId)
        {
            // Sorting by Id descending makes QueryFirst return the copy with the highest Id; the
            // result is null when the production has no history.
            return Fill(DbHelper.QueryFirst<Production>("SELECT " + Select + " FROM " + From + " WHERE p.IsHistory = 1 AND p.ProductionId = @Id ORDER BY p.Id DESC", new { Id = productionId }));
        }

        public bool IsHaveProductionById(int id)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM Production WHERE Id = @Id AND IsHistory = 0", new { Id = id }) > 0;
        }

        public bool IsHaveProductionByNoAndName(string no, string name)
        {
            // Only live productions count, so a history copy never blocks reusing its No and Name.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM Production WHERE No = @No AND Name = @Name AND IsHistory = 0", new { No = no, Name = name }) > 0;
        }

        public string GetProductionNo()
        {
            // MAX compares No as text among today's live productions, and gives null when none
            // were created today. Today and Tomorrow bound a half-open range on the local date.
            return DbHelper.Scalar<string>("SELECT MAX(No) FROM Production WHERE IsHistory = 0 AND CreateTime >= @Today AND CreateTime < @Tomorrow",
                new { Today = DateTime.Today, Tomorrow = DateTime.Today.AddDays(1) });
        }

        public IEnumerable<Production> GetProductionsByPage(int pageIndex, int pageSize, string keyWord, ProjectStatusEnum status, int staffId, out int allCount)
        {
            // StatusWhere picks the status fragment; the argument object carries both StaffId and
            // Status because different fragments use different ones.
            return Page(Current + KeyWhere + StatusWhere(status), new { Key = DbHelper.Like(keyWord), StaffId = staffId, Status = (int)status }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<Production> GetProductionsByPage(int pageIndex, int pageSize, Production production, ProjectStatusEnum status, out int allCount)
        {
            // The production object serves as a filter: zero ids switch their criterion off, and
            // its ApplicatId becomes @StaffId for StatusWhere.
            const string filter = " AND COALESCE(p.No, '') LIKE @No AND COALESCE(p.Name, '') LIKE @Name AND (@ProjectId = 0 OR p.ProjectId = @ProjectId) AND (@CustomerId = 0 OR p.CustomerId = @CustomerId) AND (@ChargerId = 0 OR p.ChargerId = @ChargerId)";
            return Page(Current + filter + StatusWhere(status), new
            {
                No = DbHelper.Like(production.No), Name = DbHelper.Like(production.Name), production.ProjectId, production.CustomerId, production.ChargerId,
                StaffId = production.ApplicatId, Status = (int)status
            }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<Production> GetproductionsByManager(int pageIndex, int pageSize, int staffId, string keyWord, out int allCount)
        {
            // The staff id is passed as its string form to be compared with the project's
            // PersonInChargeId.
            return Page(Current + KeyWhere + " AND pm.PersonInChargeId = @Manager", new { Key = DbHelper.Like(keyWord), Manager = staffId.ToString() }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<Production> GetproductionsOfApproved(int pageIndex, int pageSize, string keyWord, out int allCount)
        {
            return Page(Current + KeyWhere + Approved, new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<Production> GetHistoryProductionsByPage(int pageIndex, int pageSize, Production production, out int allCount)
        {
            return Page("p.IsHistory = 1 AND (@Pid = 0 OR p.ProductionId = @Pid) AND COALESCE(p.No, '') LIKE @No AND COALESCE(p.Name, '') LIKE @Name", new
            {
                Pid = production.ProductionId > 0 ? production.ProductionId : production.Id, No = DbHelper.Like(production.No), Name = DbHelper.Like(production.Name)
            }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<Production> GetProductionsByProjectId(int projectId)
        {
            return Where(Current + " AND p.ProjectId = @Id", new { Id = projectId });
        }

        public IEnumerable<Production> GetProductionsOfManufactureByCharger(int staffId, int flag)
        {
            // Lists the charger's live productions whose status is 2, 3 or 4, unpaged.
            return Where(Current + " AND p.ChargerId = @StaffId" + InManufacture, new { StaffId = staffId });
        }

        public IEnumerable<Production> GetHistoryProductionsOfManufactureByCharger(int pageIndex, int pageSize, int staffId, int flag, out int allCount)
        {
            // Lists the charger's live productions whose status is in the finished range 6 to 11,
            // paged.
            return Page(Current + " AND p.ChargerId = @StaffId" + Finished, new { StaffId = staffId }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<Production> GetProductionDevicesOfProductor(int staffId)
        {
            // Lists live, in-manufacture productions where the staff member has at least one
            // device assigned.
            return Where(Current + InManufacture + OfProductor, new { StaffId = staffId });
        }

        public IEnumerable<Production> GetHistoryProductionDevicesOfProductor(int pageIndex, int pageSize, int staffId, out int allCount)
        {
            return Page(Current + Finished + OfProductor, new { StaffId = staffId }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<ProductionPlatformInfo> GetProductionPlatformInfosByProductionId(int productionId)
        {
            return DbHelper.Query<ProductionPlatformInfo>("SELECT * FROM ProductionPlatformInfo WHERE ProductionId = @Id", new { Id = productionId });
        }

        public IEnumerable<ProductionSoftWareInfo> GetProductionSoftWareInfosByProductionId(int productionId)
        {
            // The where clause on alias i selects the software of every inner type of the
            // production.
            return SoftWares("i.ProductionId = @Id", new { Id = productionId });
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosByProductionId(int productionId)
        {
            return LoadSystems("s.ProductionId = @Id", new { Id = productionId });
        }

        public ProductionSystemInfo GetProductionSystemInfoById(int systemId)
        {
            // LoadSystems still loads the system's full subtree; FirstOrDefault gives null when
            // the Id does not exist.
            return LoadSystems("s.Id = @Id", new { Id = systemId }).FirstOrDefault();
        }

        public IEnumerable<ProductionSystemInerTypeInfo> GetProductSystemInerType(int systemId)
        {
            return LoadInerTypes("i.ProductionSystemId = @Id", new { Id = systemId });
        }

        public IEnumerable<ProductionDeviceInfo> GetDevicesBySystemId(int systemId)
        {
            return Devices("x.ProductSystemId = @Id", new { Id = systemId });
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize, string keyWord, out int allCount)
        {
            return DbHelper.Page<ProductionSystemInfo>(SystemSelect, SystemFrom, SystemsCompleted + " AND " + SystemKey, "s.Id", new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize, ProductionSystemInfo systemInfo, out int allCount)
        {
            return DbHelper.Page<ProductionSystemInfo>(SystemSelect, SystemFrom, SystemsCompleted + " AND " + SystemFilter, "s.Id", SystemFilterArgs(systemInfo), pageIndex, pageSize, out allCount);
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize, string keyWord, out int allCount)
        {
            return DbHelper.Page<ProductionSystemInfo>(SystemSelect, SystemFrom, SystemsBeingInstall + " AND " + SystemKey, "s.Id", new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out allCount);
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize, ProductionSystemInfo systemInfo, out int allCount)
        {
            return DbHelper.Page<ProductionSystemInfo>(SystemSelect, SystemFrom, SystemsBeingInstall + " AND " + SystemFilter, "s.Id", SystemFilterArgs(systemInfo), pageIndex, pageSize, out allCount);
        }

        public bool IsproductionSystemComplete(int systemId)
        {
            // ProductStatusEnum COMPLETE (2) and FINISH (4) count as done.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM ProductionTask WHERE ProductionSystemId = @Id AND COALESCE(ProductStatus, 0) NOT IN (2, 4)", new { Id = systemId }) == 0;
        }

        public bool ChangeProductionsystemRecodeUsed(string no, bool isUsed)
        {
            // Every recode row with this No is updated; the result is true when at least one
            // exists.
            return DbHelper.Execute("UPDATE ProductionSystemRecode SET IsUsed = @IsUsed WHERE No = @No", new { No = no, IsUsed = isUsed }) > 0;
        }

        /// <summary>
        /// Three members select special fragments and every other status filters on an exact match.
        /// With 商务, a StaffId of 0 or less lists everyone's productions, while a positive one
        /// limits the list to that applicant. With 制造, the list holds approved productions plus the
        /// applicant's own unapproved ones.
        /// </summary>
        private static string StatusWhere(ProjectStatusEnum status)
        {
            switch (status)
            {
                case ProjectStatusEnum.商务:
                    return " AND (@StaffId <= 0 OR p.ApplicatId = @StaffId)";
                case ProjectStatusEnum.审批:
                    return " AND p.Status <> 0";
                case ProjectStatusEnum.制造:
                    return " AND (p.Status NOT IN (0, 1, 5) OR p.ApplicatId = @StaffId)";
                default:
                    return " AND p.Status = @Status";
            }
        }

        private static List<Production> Page(string where, object param, int pageIndex, int pageSize, out int allCount)
        {
            // Paging is ordered by p.Id, so pages stay stable as long as no rows are inserted
            // between calls.
            return DbHelper.Page<Production>(Select, From, where, "p.Id", param, pageIndex, pageSize, out allCount);
        }

        private static List<Production> Where(string where, object param)
        {
            return DbHelper.Query<Production>("SELECT " + Select + " FROM " + From + " WHERE " + where + " ORDER BY p.Id", param);
        }

        private static object SystemFilterArgs(ProductionSystemInfo s)
        {
            // Name and No go through DbHelper.Like; the three ids pass through unchanged so that 0
            // switches them off in SystemFilter.
            return new { Name = DbHelper.Like(s.SystemName), No = DbHelper.Like(s.No), s.ProductionId, s.SystemId, s.TypeId };
        }

        private static int InsertTree(IDbConnection conn, IDbTransaction tx, Production production)
        {
            // The parent row is inserted first because its new Id is the link that every child row
            // needs.
            int id = DbHelper.Insert(conn, tx, "Production", ProductionColumns, DbHelper.Params(production));
            // With update off, every child is inserted as a new row and no cleanup runs.
            SaveChildren(conn, tx, production, id, false);
            return id;
        }

        /// <summary>
        /// Writes the rows below a production. With update, a row that has an Id keeps it (so tasks,
        /// teams and problems stay linked) and the production's rows left out of the tree go.
        /// </summary>
        private static void SaveChildren(IDbConnection conn, IDbTransaction tx, Production production, int id, bool update)
        {
            // Holds, per table name, the Ids written during this call; the update cleanup deletes
            // every other row of the production.
            var kept = new Dictionary<string, HashSet<int>>();
            // Binds the shared connection, transaction, kept map and mode, so each call below
            // passes only the row-specific values.
            Func<string, string, object, int, object, int> save = (table, columns, row, rowId, links) => Save(conn, tx, kept, update, table, columns, row, rowId, links);
            if (production.PlatformCarInfo != null)
                save("ProductionPlatformInfo", PlatformColumns, production.PlatformCarInfo, production.PlatformCarInfo.Id, new { ProductionId = id });
            // Production-level documents are rebuilt from DocmentInfos with rowId 0, so they are
            // always inserted. In update mode, the earlier rows are then missing from kept and get
            // deleted as stale. InerTypeId stays unset, which is how Fill tells these rows apart
            // from inner-type documents.
            foreach (var docment in production.DocmentInfos ?? new List<DocmentInfo>())
                save("ProductionDocmentInfo", DocmentColumns, new ProductionDocmentInfo { DocmentId = docment.Id }, 0, new { ProductionId = id });
            foreach (var system in production.ProductionSystemInfos ?? new List<ProductionSystemInfo>())
            {
                // The Id that is kept or newly inserted becomes the parent link for this system's
                // recodes and inner types.
                int systemId = save("ProductionSystemInfo", SystemColumns, system, system.Id, new { ProductionId = id });
                foreach (var recode in system.ProductionSystemRecodes ?? new List<ResProductionSystemRecode>())
                    save("ProductionSystemRecode", RecodeColumns, recode, recode.Id, new { ProductionSystemId = systemId });
                foreach (var type in system.ProductionSystemInerTypeInfos ?? new List<ProductionSystemInerTypeInfo>())
                {
                    // Inner types are linked both to the production and to the system just saved.
                    int typeId = save("ProductionSystemInerTypeInfo", InerTypeColumns, type, type.Id, new { ProductionId = id, ProductionSystemId = systemId });
                    foreach (var device in type.ProductionDeviceInfos ?? new List<ProductionDeviceInfo>())
                        save("ProductionDeviceInfo", DeviceColumns, device, device.Id, new { ProductSystemId = systemId, InnerTypeId = typeId });
                    foreach (var softWare in type.ProductionSoftWareInfos ?? new List<ProductionSoftWareInfo>())
                        save("ProductionSoftWareInfo", SoftWareColumns, softWare, softWare.Id, new { InerTypeId = typeId });
                    foreach (var docment in type.ProductionDocments ?? new List<ProductionDocmentInfo>())
                        save("ProductionDocmentInfo", DocmentColumns, docment, docment.Id, new { ProductionId = id, InerTypeId = typeId });
                    // Tasks are the work of the production itself; a history copy leaves them out.
                    foreach (var task in production.IsHistory ? new List<ProductionTask>() : type.ProductionTasks ?? new List<ProductionTask>())
                        save("ProductionTask", TaskColumns, task, task.Id, new { ProductionId = id, ProductionSystemId = systemId, InerTypeId = typeId });
                }
            }
            if (!update)
                return;
            // Each delete template, filled with (@Id) and rewritten as SELECT Id, lists the rows
            // of that table under this production.
            foreach (var sql in DeleteTreeSql)
            {
                // The third word of each template is its table name, for example ProductionTask in
                // "DELETE FROM ProductionTask WHERE ..."; it must match the table names passed to
                // save for kept to line up.
                string table = sql.Split(' ')[2];
                // Stale rows are those not recorded in kept for that table; if no row of the table
                // was saved at all, every row under the production is stale.
                var stale = conn.Query<int>(string.Format(sql, "(@Id)").Replace("DELETE FROM", "SELECT Id FROM"), new { Id = id }, tx)
                    .Where(rowId => !kept.ContainsKey(table) || !kept[table].Contains(rowId)).Select(rowId => new { Id = rowId }).ToList();
                // Dapper runs the delete once per stale Id; an empty list deletes nothing.
                conn.Execute("DELETE FROM " + table + " WHERE Id = @Id", stale, tx);
            }
        }

        private static int Save(IDbConnection conn, IDbTransaction tx, Dictionary<string, HashSet<int>> kept, bool update, string table, string columns, object row, int rowId, object links)
        {
            var args = DbHelper.Params(row, links);
            // The short-circuit makes the UPDATE run only in update mode with a positive rowId. If
            // it touches no row, for example because the Id was deleted meanwhile, a new row is
            // inserted instead and its Id is returned.
            if (!update || rowId <= 0 || conn.Execute("UPDATE " + table + " SET " + DbHelper.SetSql(columns) + " WHERE Id = @Id", args, tx) == 0)
                rowId = DbHelper.Insert(conn, tx, table, columns, args);
            // Inserted and updated Ids are both recorded, so neither is removed by the stale-row
            // cleanup.
            if (!kept.ContainsKey(table))
                kept[table] = new HashSet<int>();
            kept[table].Add(rowId);
            return rowId;
        }

        private static void DeleteTree(IDbConnection conn, IDbTransaction tx, string productions, object param)
        {
            foreach (var sql in DeleteTreeSql)
                conn.Execute(string.Format(sql, productions), param, tx);
        }

        private static Production Fill(Production production)
        {
            // A missing row passes through as null, so callers can test the result directly.
            if (production == null)
                return null;
            production.PlatformCarInfo = GetPlatformInfo(production.Id);
            production.ProductionSystemInfos = LoadSystems("s.ProductionId = @Id", new { production.Id });
            // InerTypeId = 0 keeps only the production-level documents; inner-type documents are
            // loaded under their inner types.
            var docmentIds = DbHelper.Query<int>("SELECT DocmentId FROM ProductionDocmentInfo WHERE ProductionId = @Id AND InerTypeId = 0", new { production.Id });
            // Skips the IN query when the production has no documents.
            production.DocmentInfos = docmentIds.Count == 0 ? new List<DocmentInfo>()
                : DbHelper.Query<DocmentInfo>("SELECT * FROM DocmentInfo WHERE Id IN @Ids", new { Ids = docmentIds });
            return production;
        }

        private static ProductionPlatformInfo GetPlatformInfo(int productionId)
        {
            // A production is read as having at most one platform; QueryFirst returns the first
            // row found.
            return DbHelper.QueryFirst<ProductionPlatformInfo>("SELECT * FROM ProductionPlatformInfo WHERE ProductionId = @Id", new { Id = productionId });
        }

        /// <summary>
        /// The where clause uses alias s. Its text is reused inside a subquery for the inner types
        /// and in the recode join, so three queries cover any number of systems.
        /// </summary>
        private static List<ProductionSystemInfo> LoadSystems(string where, object param)
        {
            var systems = DbHelper.Query<ProductionSystemInfo>("SELECT " + SystemSelect + " FROM " + SystemFrom + " WHERE " + where + " ORDER BY s.Id", param);
            // Wrapping the system filter in a subquery turns it into a condition on alias i, the
            // form LoadInerTypes expects.
            var types = LoadInerTypes("i.ProductionSystemId IN (SELECT s.Id FROM ProductionSystemInfo s WHERE " + where + ")", param);
            var recodes = DbHelper.Query<ResProductionSystemRecode>("SELECT r.*, s.SystemName AS ProductionsystemName, s.No AS ProductionSystemNo FROM ProductionSystemRecode r JOIN ProductionSystemInfo s ON s.Id = r.ProductionSystemId WHERE " + where, param);
            foreach (var system in systems)
            {
                // Rows are grouped in memory by system Id; a system with no rows gets an empty
                // list rather than null.
                system.ProductionSystemInerTypeInfos = types.Where(t => t.ProductionSystemId == system.Id).ToList();
                system.ProductionSystemRecodes = recodes.Where(r => r.ProductionSystemId == system.Id).ToList();
            }
            return systems;
        }

        private static List<ProductionSystemInerTypeInfo> LoadInerTypes(string where, object param)
        {
            // The same where clause on alias i is passed on to each child query, which joins i
            // through OfInerTypes.
            var types = DbHelper.Query<ProductionSystemInerTypeInfo>("SELECT i.* FROM ProductionSystemInerTypeInfo i WHERE " + where + " ORDER BY i.Id", param);
            var devices = Devices(where, param);
            var softWares = SoftWares(where, param);
            var docments = Docments(where, param);
            var tasks = DbHelper.Query<ProductionTask>(TaskSelect + string.Format(OfInerTypes, "InerTypeId") + where, param);
            foreach (var type in types)
            {
                // Children are matched to their inner type by Id in memory, and an inner type
                // without children gets an empty list.
                type.ProductionDeviceInfos = devices.Where(d => d.InnerTypeId == type.Id).ToList();
                type.ProductionSoftWareInfos = softWares.Where(s => s.InerTypeId == type.Id).ToList();
                type.ProductionDocments = docments.Where(d => d.InerTypeId == type.Id).ToList();
                type.ProductionTasks = tasks.Where(t => t.InerTypeId == type.Id).ToList();
            }
            return types;
        }

        /// <summary>
        /// Devices of the inner types (alias i) or systems that where selects.
        /// </summary>
        private static List<ProductionDeviceInfo> Devices(string where, object param)
        {
            // The inner join leaves out devices whose inner type row no longer exists; StaffName
            // stays null when no staff row matches.
            return DbHelper.Query<ProductionDeviceInfo>("SELECT x.*, st.Name AS StaffName FROM ProductionDeviceInfo x LEFT JOIN StaffInfo st ON st.Id = x.StaffId"
                + string.Format(OfInerTypes, "InnerTypeId") + where + " ORDER BY x.Id", param);
        }

        private static List<ProductionSoftWareInfo> SoftWares(string where, object param)
        {
            var softWares = DbHelper.Query<ProductionSoftWareInfo>("SELECT x.* FROM ProductionSoftWareInfo x" + string.Format(OfInerTypes, "InerTypeId") + where + " ORDER BY x.Id", param);
            if (softWares.Count > 0)
            {
                // One lookup for all distinct SoftWareIds. A software row whose SoftWareInfo is
                // missing keeps a null SoftWareInfo.
                var infos = DbHelper.Query<SoftWareInfo>("SELECT * FROM SoftWareInfo WHERE Id IN @Ids", new { Ids = softWares.Select(s => s.SoftWareId).Distinct().ToList() });
                softWares.ForEach(s => s.SoftWareInfo = infos.FirstOrDefault(i => i.Id == s.SoftWareId));
            }
            return softWares;
        }

        private static List<ProductionDocmentInfo> Docments(string where, object param)
        {
            var docments = DbHelper.Query<ProductionDocmentInfo>("SELECT x.* FROM ProductionDocmentInfo x" + string.Format(OfInerTypes, "InerTypeId") + where + " ORDER BY x.Id", param);
            if (docments.Count > 0)
            {
                // One lookup for all distinct DocmentIds; a row whose DocmentInfo is missing keeps
                // a null DocmentInfo.
                var infos = DbHelper.Query<DocmentInfo>("SELECT * FROM DocmentInfo WHERE Id IN @Ids", new { Ids = docments.Select(d => d.DocmentId).Distinct().ToList() });
                docments.ForEach(d => d.DocmentInfo = infos.FirstOrDefault(i => i.Id == d.DocmentId));
            }
            return docments;
        }
    }
}
