/*
 * Keeps in-storage and out-storage orders, their material lines and the per-unit DeviceStock
 * records, and derives the StockInfo totals from those records. Orders are written through
 * WriteWithLines, which inserts or updates the order row and then rewrites its lines in the same
 * transaction. Status changes go through ChangeStatue, which checks the allowed move in InFlow or
 * OutFlow. Confirming an in-storage order adds one DeviceStock row per qualified unit, and
 * confirming an out-storage order marks the lowest-Id available rows as out. Both then rerun
 * AddMissingStock and CountStock so StockInfo.Num matches the records. Listing queries build their
 * WHERE clause with OrderFilter.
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
    public class StockService : IStockService
    {
        private const string InColumns = "DeviceVoucher, No, OrderNo, OrderName, OrderDate, FactoryName, PurchaseName, PurchasePhone, PurchaseWay, Contract, ContractNo, ApplicatUserNo, BorrowPersonId, ApplicatUserName, ApplicatDate, InPersonNo, InPersonName, DateTime, StockPersonNo, StockPersonName, TaxAmount, Amount, RebackeReason, QualityInspectorId, QualityInspectorName, QualityDate, Type";
        private const string MaterialColumns = "InStorageId, DeviceId, DeviceNo, DeviceName, ModelName, TypeId, TypeName, Num, Price, Unit, TaxAmount, Amount, Describe, QualifiedNum, BackNum, FactoryId";
        private const string PositionInColumns = "InMaterialInfoId, DeviceId, DeviceName, Num, Position, Extend, ExtendEx";
        private const string OutColumns = "DeviceVoucher, No, ContractNo, OutPersonNo, OutPersonName, DateTime, StockPersonNo, StockPersonName, ApplicatUserNo, BorrowPersonId, ApplicatUserName, ApprovalPersonNo, ApprovalPersonName, ApplicatDate, ApprovalDate, CustomerNo, CustomerName, Conclusion, FactoryName, MoveType, ReceivingAddress, ProjectNo, ProjectName, Remark, ChargerName, Contacts, ContactsWay, TotalAmount, ProductionNo, RebackeReason, Type, RebackDate";
        private const string OutMaterialColumns = "OutStorageId, DeviceId, DeviceNo, DeviceName, ModelName, TypeId, TypeName, Num, Price, Unit, Amount, Describe";
        private const string StockColumns = "InStorageId, DeviceId, InMaterialInfoId, IsOutStock, ProjectId, IsScrap, Price, DeviceCode, FactoryId";
        private const string PositionColumns = "DeviceStockId, DeviceId, DeviceName, DeviceCode, Position, Num, Extend, ExtendEx";
        private const string FileColumns = "InStorageId, FileName, FTPPath, UpTime";
        /// <summary>
        /// Appended to an INSERT so that ExecuteScalar returns the new identity. WriteWithLines
        /// recognises an insert by this suffix.
        /// </summary>
        private const string NewId = "; SELECT CAST(SCOPE_IDENTITY() AS INT)";
        /// <summary>
        /// A null IsDelete counts as not deleted.
        /// </summary>
        private const string NotDeleted = "COALESCE(IsDelete, 0) = 0";
        /// <summary>
        /// A DeviceStock row stands for one unit, and that unit is available only while it is
        /// neither out of storage nor scrapped.
        /// </summary>
        private const string InStock = "IsOutStock = 0 AND IsScrap = 0";
        /// <summary>
        /// Gives each device that has DeviceStock rows but no StockInfo row a StockInfo row with
        /// Num 0. It must run before CountStock so the new rows get counted.
        /// </summary>
        private const string AddMissingStock = "INSERT INTO StockInfo (DeviceId, Num) SELECT DISTINCT DeviceId, 0 FROM DeviceStock WHERE DeviceId NOT IN (SELECT DeviceId FROM StockInfo)";
        /// <summary>
        /// Updates every StockInfo row, and devices with no DeviceStock rows left get 0. For
        /// example, a device with 5 records, of which 2 are out and 1 is scrapped, gets Num 2.
        /// </summary>
        private const string CountStock = "UPDATE StockInfo SET Num = (SELECT COUNT(*) FROM DeviceStock WHERE DeviceStock.DeviceId = StockInfo.DeviceId AND DeviceStock.IsOutStock = 0 AND DeviceStock.IsScrap = 0)";
        private const string StockSelect = "s.*, d.No AS DeviceNo, d.Name AS DeviceName, d.Model, d.Unit, d.TypeId, t.TypeName";
        /// <summary>
        /// Left joins keep stock rows whose device or type row is missing; those rows show null
        /// device columns.
        /// </summary>
        private const string StockFrom = "StockInfo s LEFT JOIN ResDeviceInfo d ON d.Id = s.DeviceId LEFT JOIN DeviceType t ON t.Id = d.TypeId";

        /// <summary>
        /// The statuses an order may come from for each status it moves to; a target not listed
        /// may be reached from any status.
        /// </summary>
        private static readonly Dictionary<StatueType, StatueType[]> InFlow = new Dictionary<StatueType, StatueType[]>
        {
            { StatueType.Submit, new[] { StatueType.Add, StatueType.Abandonment, StatueType.Rebacke } },
            { StatueType.Abandonment, new[] { StatueType.Submit } },
            { StatueType.QualityTested, new[] { StatueType.Submit } },
            { StatueType.Sure, new[] { StatueType.Submit, StatueType.QualityTested } },
            { StatueType.Rebacke, new[] { StatueType.Submit, StatueType.QualityTested } },
        };

        /// <summary>
        /// Out-storage orders pass through Agree instead of QualityTested, and they can be
        /// confirmed (Sure) only from Agree.
        /// </summary>
        private static readonly Dictionary<StatueType, StatueType[]> OutFlow = new Dictionary<StatueType, StatueType[]>
        {
            { StatueType.Submit, new[] { StatueType.Add, StatueType.Abandonment, StatueType.Rebacke } },
            { StatueType.Abandonment, new[] { StatueType.Submit } },
            { StatueType.Agree, new[] { StatueType.Submit } },
            { StatueType.Sure, new[] { StatueType.Agree } },
            { StatueType.Rebacke, new[] { StatueType.Submit, StatueType.Agree } },
        };

        /// <summary>
        /// Checks the stock against the devices in storage: every device that has stock records
        /// gets a stock row, and each stock row's Num is set to the device's records that are
        /// neither out of storage nor scrapped.
        /// </summary>
        public void CheckedStock()
        {
            // Runs the same two statements as Recount, but each on its own rather than inside a
            // caller's transaction.
            DbHelper.Execute(AddMissingStock);
            DbHelper.Execute(CountStock);
        }

        #region 入库
        public bool IsHaveInStorage(string no)
        {
            // Deleted orders do not count, so the number of a deleted order reads as unused.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM InStorageInfo WHERE No = @No AND " + NotDeleted, new { No = no }) > 0;
        }

        public int AddInStorageInfo(InStorageInfo inStorage)
        {
            // Only QualityDate is normalised here; the other dates of the in-storage order are
            // written as given.
            inStorage.QualityDate = Day(inStorage.QualityDate);
            // IsToTovoid and IsDelete are written as 0, while CreatDate, Statue and IsInput come
            // from the row. The callback first copies the new identity into inStorage.Id, because
            // SaveMaterials links the lines through it. The method returns that id.
            return WriteWithLines(InsertSql("InStorageInfo", InColumns + ", CreatDate, Statue, IsInput", "IsToTovoid, IsDelete") + NewId, inStorage,
                (conn, transaction, id) => { inStorage.Id = id; SaveMaterials(conn, transaction, inStorage); });
        }

        /// <summary>
        /// Writes the order's fields and material lines; its status, void mark and input mark
        /// change only through their own methods.
        /// </summary>
        public bool ModyfyInStorage(InStorageInfo inStorage)
        {
            inStorage.QualityDate = Day(inStorage.QualityDate);
            // Returns true when the order row was updated. An Id that matches no row leaves the
            // lines untouched, because the callback runs only on a positive count.
            return WriteWithLines("UPDATE InStorageInfo SET " + Assignments(InColumns) + " WHERE Id = @Id", inStorage,
                (conn, transaction, count) => SaveMaterials(conn, transaction, inStorage)) > 0;
        }

        public bool DeleteInStorage(List<InStorageInfo> inStorages)
        {
            // True only when every id was newly marked (see MarkDeleted).
            return MarkDeleted("InStorageInfo", inStorages.Select(p => p.Id).ToList());
        }

        public InStorageInfo GetInStorageById(int id)
        {
            // A deleted or missing order gives null, and nothing more is loaded. Material lines
            // are queried with the order itself as the parameter object, which binds @Id to its
            // Id. Each line loads its 入库明细 rows the same way.
            var inStorage = DbHelper.QueryFirst<InStorageInfo>("SELECT * FROM InStorageInfo WHERE Id = @Id AND " + NotDeleted, new { Id = id });
            if (inStorage != null)
            {
                inStorage.Materials = DbHelper.Query<Material>("SELECT * FROM Material WHERE InStorageId = @Id ORDER BY Id", inStorage);
                foreach (var material in inStorage.Materials)
                    material.入库明细 = DbHelper.Query<PositionOfInMaterialInfo>("SELECT * FROM PositionOfInMaterialInfo WHERE InMaterialInfoId = @Id ORDER BY Id", material);
                inStorage.InStorageFileInfos = GetInStorageFilesByInstorageId(id).ToList();
            }
            return inStorage;
        }

        public IEnumerable<InStorageInfo> GetInStoragesByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, StorDateQuerType queryType, string applicatNo, out int totalCount)
        {
            // The applicant number travels in Data so that PageInStorages can match it exactly. An
            // empty number adds no filter.
            return GetInStoragesByPage(DateQuery(pageIndex, pageSize, startTime, endTime, queryType, new InStorageInfo { ApplicatUserNo = applicatNo }), out totalCount);
        }

        public IEnumerable<InStorageInfo> GetInStoragesByPage(StorageQueryParam param, out int totalCount)
        {
            return PageInStorages(param, null, out totalCount);
        }

        public IEnumerable<InStorageInfo> StorGetInStoragesByPage(StorageQueryParam param, out int totalCount)
        {
            // Unlike GetInStoragesByPage, this always filters on the data's Statue. With no Data,
            // that is the Statue of a new InStorageInfo.
            return PageInStorages(param, ((InStorageInfo)param.Data ?? new InStorageInfo()).Statue, out totalCount);
        }

        /// <summary>
        /// Moves the order to its new status: 2 when it is deleted, 3 when its stored status
        /// cannot lead there (someone changed it); confirming it (Sure) adds its qualified
        /// devices to the stock.
        /// </summary>
        public int ChangeInStorageStatue(InStorageInfo inStorage)
        {
            // In-storage orders have nothing to check before confirming, so canApply always
            // passes.
            return ChangeStatue("InStorageInfo", inStorage.Id, inStorage.Statue, InFlow, (conn, transaction) => true, (conn, transaction) =>
            {
                var materials = conn.Query<Material>("SELECT * FROM Material WHERE InStorageId = @Id", inStorage, transaction).ToList();
                foreach (var material in materials)
                {
                    // Each unit becomes its own DeviceStock row: the same object is repeated
                    // QualifiedNum times, or Num times when QualifiedNum is null, and Dapper runs
                    // the insert once per list element. For example, QualifiedNum 2 of Num 3 gives
                    // 2 rows, and a negative count gives none.
                    var stock = new DeviceStock { InStorageId = inStorage.Id, DeviceId = material.DeviceId, InMaterialInfoId = material.Id, Price = material.Price, DeviceCode = "", FactoryId = material.FactoryId };
                    conn.Execute(InsertSql("DeviceStock", StockColumns), Enumerable.Repeat(stock, Math.Max(0, material.QualifiedNum ?? material.Num)).ToList(), transaction);
                }
                // Marks all of the order's lines as having had stock records created.
                conn.Execute("UPDATE Material SET IsCreatRecord = 1 WHERE InStorageId = @Id", inStorage, transaction);
            });
        }

        public bool ChangeIsInput(InStorageInfo inStorage)
        {
            // Changes only IsInput, whatever the order's status or deletion mark.
            return DbHelper.Execute("UPDATE InStorageInfo SET IsInput = @IsInput WHERE Id = @Id", inStorage) > 0;
        }
        #endregion

        #region 出库
        public int AddOutStorageInfo(OutStorageInfo outStorage)
        {
            // Normalises all five dates of the out-storage order before writing.
            OutDays(outStorage);
            return WriteWithLines(InsertSql("OutStorageInfo", OutColumns + ", CreatDate, Statue, IsInput", "IsToTovoid, IsDelete") + NewId, outStorage,
                (conn, transaction, id) => { outStorage.Id = id; SaveOutMaterials(conn, transaction, outStorage); });
        }

        public bool ModyfyOutStorage(OutStorageInfo outStorage)
        {
            OutDays(outStorage);
            // Once the row is updated, SaveOutMaterials deletes all of the order's lines and
            // writes them again in full.
            return WriteWithLines("UPDATE OutStorageInfo SET " + Assignments(OutColumns) + " WHERE Id = @Id", outStorage,
                (conn, transaction, count) => SaveOutMaterials(conn, transaction, outStorage)) > 0;
        }

        public bool DeleteOutStorage(List<OutStorageInfo> outStorages)
        {
            return MarkDeleted("OutStorageInfo", outStorages.Select(p => p.Id).ToList());
        }

        public OutStorageInfo GetOutStorageById(int id)
        {
            return WithOutMaterials(DbHelper.QueryFirst<OutStorageInfo>("SELECT * FROM OutStorageInfo WHERE Id = @Id AND " + NotDeleted, new { Id = id }));
        }

        public OutStorageInfo GetOutStorageByNo(string no)
        {
            return WithOutMaterials(DbHelper.QueryFirst<OutStorageInfo>("SELECT * FROM OutStorageInfo WHERE No = @No AND " + NotDeleted, new { No = no }));
        }

        public IEnumerable<OutStorageInfo> GetOutStoragesByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, StorDateQuerType queryType, string applicatNo, out int totalCount)
        {
            return GetOutStoragesByPage(DateQuery(pageIndex, pageSize, startTime, endTime, queryType, new OutStorageInfo { ApplicatUserNo = applicatNo }), out totalCount);
        }

        public IEnumerable<OutStorageInfo> GetOutStoragesByPage(StorageQueryParam param, out int totalCount)
        {
            return PageOutStorages(param, null, out totalCount);
        }

        public IEnumerable<OutStorageInfo> QueryAllOutStarageByStatus(StorageQueryParam param, StatueType status, out int totalCount)
        {
            // status is applied as a filter on top of the fields set in param.Data.
            return PageOutStorages(param, (int)status, out totalCount);
        }

        /// <summary>
        /// Moves the order to its new status with the codes of ChangeInStorageStatue; issuing it
        /// (Sure) takes its devices out of the stock, or fails with 0 when the stock is short.
        /// </summary>
        public int ChangeOutStorageStatue(OutStorageInfo outStorage)
        {
            // Filled by canApply and read by apply. ChangeStatue runs apply only after canApply
            // has returned true, so the list is set by then.
            List<OutMaterialInfo> needs = null;
            return ChangeStatue("OutStorageInfo", outStorage.Id, outStorage.Statue, OutFlow, (conn, transaction) =>
            {
                // Quantities are summed per device first. Two lines of the same device, say 2 and
                // 3, therefore need 5 available units together rather than being checked one by
                // one.
                needs = conn.Query<OutMaterialInfo>("SELECT DeviceId, SUM(Num) AS Num FROM OutMaterialInfo WHERE OutStorageId = @Id GROUP BY DeviceId", outStorage, transaction).ToList();
                return needs.All(p => conn.ExecuteScalar<int>("SELECT COUNT(*) FROM DeviceStock WHERE DeviceId = @DeviceId AND " + InStock, p, transaction) >= p.Num);
            }, (conn, transaction) =>
            {
                foreach (var need in needs)
                {
                    // Takes the lowest available Ids first. With 7 available units and a need of
                    // 5, the 5 lowest are marked out and 2 stay. The counts were checked in
                    // canApply within the same transaction.
                    var ids = conn.Query<int>("SELECT Id FROM DeviceStock WHERE DeviceId = @DeviceId AND " + InStock + " ORDER BY Id", need, transaction).Take(need.Num);
                    conn.Execute("UPDATE DeviceStock SET IsOutStock = 1 WHERE Id = @Id", ids.Select(id => new { Id = id }).ToList(), transaction);
                }
            });
        }

        public bool ChangeOutIsInput(OutStorageInfo outStorage)
        {
            return DbHelper.Execute("UPDATE OutStorageInfo SET IsInput = @IsInput WHERE Id = @Id", outStorage) > 0;
        }
        #endregion

        #region 物料补充信息
        public int AddDeviceStockExtend(ResDeviceStockExtend item)
        {
            // Returns the new DeviceStock Id. The totals are recounted in the same transaction,
            // because an added unit changes StockInfo.Num.
            return WriteWithLines(InsertSql("DeviceStock", StockColumns) + NewId, item, (conn, transaction, id) => Recount(conn, transaction));
        }

        public int ModifyDeviceStockExtend(ResDeviceStockExtend item)
        {
            // Any of the StockColumns may change, including IsOutStock and IsScrap, which change
            // availability; hence the recount.
            return WriteWithLines("UPDATE DeviceStock SET " + Assignments(StockColumns) + " WHERE Id = @Id", item, (conn, transaction, count) => Recount(conn, transaction));
        }

        public IEnumerable<ResDeviceStockExtend> GetResDeviceStockExtendByInMaterialInfoId(int inMaterialInfoId)
        {
            // Left joins keep units whose factory or in-storage order row is missing.
            return DbHelper.Query<ResDeviceStockExtend>("SELECT ds.*, f.FactoryName, f.FactoryNo, i.InPersonName, i.PurchaseName, i.StockPersonName AS KuguanName FROM DeviceStock ds LEFT JOIN FactoryInfo f ON f.Id = ds.FactoryId LEFT JOIN InStorageInfo i ON i.Id = ds.InStorageId WHERE ds.InMaterialInfoId = @Id ORDER BY ds.Id",
                new { Id = inMaterialInfoId });
        }
        #endregion

        #region 库存
        public IEnumerable<StockInfo> GetStoragesByPage(int pageIndex, int pageSize, int deviceTypeId, string keyWord, out int totalCount)
        {
            // A deviceTypeId of 0 turns the type filter off. The keyword is matched against the
            // device code, name and model.
            return DbHelper.Page<StockInfo>(StockSelect, StockFrom,
                "(COALESCE(d.No, '') LIKE @Key OR COALESCE(d.Name, '') LIKE @Key OR COALESCE(d.Model, '') LIKE @Key) AND (@TypeId = 0 OR d.TypeId = @TypeId)", "s.Id",
                new { Key = DbHelper.Like(keyWord), TypeId = deviceTypeId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<StockInfo> GetStoragesByPage(int pageIndex, int pageSize, DeviceStock stock, out int totalCount)
        {
            // Only stock.DeviceId is used, and 0 lists all stock rows.
            return DbHelper.Page<StockInfo>(StockSelect, StockFrom, "(@DeviceId = 0 OR s.DeviceId = @DeviceId)", "s.Id", new { stock.DeviceId }, pageIndex, pageSize, out totalCount);
        }

        public StockInfo GetStorageById(int id)
        {
            return QueryStock("s.Id = @Id", new { Id = id }).FirstOrDefault();
        }

        public StockInfo GetStorageByDevieId(int deviceId)
        {
            return QueryStock("s.DeviceId = @DeviceId", new { DeviceId = deviceId }).FirstOrDefault();
        }

        public IEnumerable<StockInfo> GetAllStockHaveNums()
        {
            // Num is the count that CountStock last stored, not a live count of DeviceStock.
            return QueryStock("s.Num > 0", null);
        }

        public int AddPostionOfStockInfo(PositionOfDeviceStoreInfo stock)
        {
            return DbHelper.Insert(InsertSql("PositionOfDeviceStoreInfo", PositionColumns), stock);
        }

        public bool ModifyPostionOfStockInfo(PositionOfDeviceStoreInfo stock)
        {
            return DbHelper.Execute("UPDATE PositionOfDeviceStoreInfo SET " + Assignments(PositionColumns) + " WHERE Id = @Id", stock) > 0;
        }

        public bool DeletePostionOfStockInfo(PositionOfDeviceStoreInfo stock)
        {
            return DbHelper.Execute("DELETE FROM PositionOfDeviceStoreInfo WHERE Id = @Id", stock) > 0;
        }

        public PositionOfDeviceStoreInfo GetPositionOfDeviceStoreInfo(int id)
        {
            return DbHelper.QueryFirst<PositionOfDeviceStoreInfo>("SELECT * FROM PositionOfDeviceStoreInfo WHERE Id = @Id", new { Id = id });
        }

        public IEnumerable<PositionOfDeviceStoreInfo> GetPositionOfDeviceStoreInfosByDeviceId(int deviceId)
        {
            return DbHelper.Query<PositionOfDeviceStoreInfo>("SELECT * FROM PositionOfDeviceStoreInfo WHERE DeviceId = @DeviceId ORDER BY Id", new { DeviceId = deviceId });
        }
        #endregion

        #region 入库单附件
        public IEnumerable<InStorageFile> GetInStorageFilesByInstorageId(int instorageId)
        {
            return DbHelper.Query<InStorageFile>("SELECT * FROM InStorageFile WHERE InStorageId = @Id ORDER BY Id", new { Id = instorageId });
        }

        public int AddInStorageFile(InStorageFile file)
        {
            // The upload time is set here and overwrites any value already on the file.
            file.UpTime = DateTime.Now;
            return DbHelper.Insert(InsertSql("InStorageFile", FileColumns), file);
        }

        public bool DeleteInStorageFile(InStorageFile file)
        {
            return DbHelper.Execute("DELETE FROM InStorageFile WHERE Id = @Id", file) > 0;
        }
        #endregion

        #region 共用
        /// <summary>
        /// An INSERT of the columns from the row's members of the same names; zeroColumns are
        /// written as 0.
        /// </summary>
        private static string InsertSql(string table, string columns, string zeroColumns = null)
        {
            // Example: table T with columns "A, B" and zeroColumns "IsToTovoid, IsDelete" gives
            // INSERT INTO T (A, B, IsToTovoid, IsDelete) VALUES (@A, @B, 0, 0).
            string values = "@" + columns.Replace(", ", ", @");
            if (zeroColumns != null)
            {
                columns += ", " + zeroColumns;
                // Appends one ", 0" per comma-separated name, so two names add two zeros.
                values += string.Concat(zeroColumns.Split(',').Select(c => ", 0"));
            }
            return string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, columns, values);
        }

        /// <summary>
        /// Runs sql (an UPDATE, or an INSERT ending in NewId) on row and, when it wrote it, runs
        /// then in the same transaction; returns the rows changed or the new id.
        /// </summary>
        private static int WriteWithLines(string sql, object row, Action<IDbConnection, IDbTransaction, int> then)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // An INSERT ending in NewId yields the new identity; anything else yields the
                // affected row count. then runs only when that value is positive.
                int result = sql.EndsWith(NewId) ? conn.ExecuteScalar<int>(sql, row, transaction) : conn.Execute(sql, row, transaction);
                if (result > 0)
                    then(conn, transaction, result);
                return result;
            });
        }

        private static string Assignments(string columns)
        {
            // Example: "A, B" becomes "A = @A, B = @B".
            return string.Join(", ", columns.Split(new[] { ", " }, StringSplitOptions.None).Select(c => c + " = @" + c));
        }

        /// <summary>
        /// SQL Server's DATETIME starts in 1753: an unset date is stored as 1900-01-01, as the
        /// controllers do for the dates they fill.
        /// </summary>
        private static DateTime Day(DateTime date)
        {
            return date == DateTime.MinValue ? new DateTime(1900, 1, 1) : date;
        }

        private static void OutDays(OutStorageInfo outStorage)
        {
            outStorage.DateTime = Day(outStorage.DateTime);
            outStorage.ApplicatDate = Day(outStorage.ApplicatDate);
            outStorage.ApprovalDate = Day(outStorage.ApprovalDate);
            outStorage.CreatDate = Day(outStorage.CreatDate);
            outStorage.RebackDate = Day(outStorage.RebackDate);
        }

        private static void Recount(IDbConnection conn, IDbTransaction transaction)
        {
            // Same pair of statements as CheckedStock, run inside the caller's transaction so the
            // totals change together with the stock records.
            conn.Execute(AddMissingStock, null, transaction);
            conn.Execute(CountStock, null, transaction);
        }

        private static bool MarkDeleted(string table, List<int> ids)
        {
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("UPDATE " + table + " SET IsDelete = 1 WHERE Id = @Id AND " + NotDeleted, ids.Select(id => new { Id = id }).ToList(), transaction) == ids.Count);
        }

        /// <summary>
        /// The status change shared by in- and out-storage orders (see ChangeInStorageStatue):
        /// canApply checks the stock before anything is written, apply changes it when the order
        /// is confirmed (Sure).
        /// </summary>
        private static int ChangeStatue(string table, int id, int statue, Dictionary<StatueType, StatueType[]> flow,
            Func<IDbConnection, IDbTransaction, bool> canApply, Action<IDbConnection, IDbTransaction> apply)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Deleted orders are treated as missing and return 2.
                var stored = conn.Query<int>("SELECT Statue FROM " + table + " WHERE Id = @Id AND " + NotDeleted, new { Id = id }, transaction).ToList();
                if (stored.Count == 0)
                    return 2;
                StatueType[] from;
                // Example: confirming (Sure) an in-storage order still at Add returns 3, because
                // Sure is reachable only from Submit or QualityTested. A target absent from the
                // map, such as Add, passes this check from any status.
                if (flow.TryGetValue((StatueType)statue, out from) && !from.Contains((StatueType)stored[0]))
                    return 3;
                bool sure = statue == (int)StatueType.Sure;
                // The stock check runs before the status is written, so a short stock returns 0
                // with the order's status unchanged.
                if (sure && !canApply(conn, transaction))
                    return 0;
                // The UPDATE matches on the status read above. If another change moved the order
                // in between, no row matches and 3 is returned.
                if (conn.Execute("UPDATE " + table + " SET Statue = @Statue WHERE Id = @Id AND Statue = @Stored", new { Id = id, Statue = statue, Stored = stored[0] }, transaction) == 0)
                    return 3;
                if (sure)
                {
                    apply(conn, transaction);
                    // Recounts after apply so StockInfo reflects the records just added or taken
                    // out.
                    Recount(conn, transaction);
                }
                return 1;
            });
        }

        /// <summary>
        /// A query of orders by one of their dates (StorDateQuerType) and the applicant.
        /// </summary>
        private static StorageQueryParam DateQuery(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, StorDateQuerType queryType, object data)
        {
            return new StorageQueryParam { pageIndex = pageIndex, pageSize = pageSize, StartDate = startTime, EndDate = endTime, StorDateQuerType = queryType, Data = data };
        }

        private static string DateColumn(StorDateQuerType queryType, bool inStorage)
        {
            // In-storage ApprovalDate queries use DateTime, and out-storage OrderDate queries use
            // CreatDate. Any value not listed falls back to CreatDate.
            switch (queryType)
            {
                case StorDateQuerType.ApplicationDate: return "ApplicatDate";
                case StorDateQuerType.ApprovalDate: return inStorage ? "DateTime" : "ApprovalDate";
                case StorDateQuerType.InOrOutDate: return "DateTime";
                case StorDateQuerType.OrderDate: return inStorage ? "OrderDate" : "CreatDate";
                default: return "CreatDate";
            }
        }

        private static IEnumerable<InStorageInfo> PageInStorages(StorageQueryParam param, int? statue, out int totalCount)
        {
            // Null Data means no field filters, only the date range, status and deletion rules.
            var data = (InStorageInfo)param.Data ?? new InStorageInfo();
            var filter = new OrderFilter(param, DateColumn(param.StorDateQuerType, true), statue)
                .Like("No", data.No).Like("OrderNo", data.OrderNo).Like("OrderName", data.OrderName).Like("FactoryName", data.FactoryName)
                .Like("ContractNo", data.ContractNo).Equal("ApplicatUserNo", data.ApplicatUserNo).Equal("Type", data.Type);
            // Newest orders come first, by Id.
            return DbHelper.Page<InStorageInfo>("*", "InStorageInfo", filter.Where, "Id DESC", filter.Parameters, param.pageIndex, param.pageSize, out totalCount);
        }

        private static IEnumerable<OutStorageInfo> PageOutStorages(StorageQueryParam param, int? statue, out int totalCount)
        {
            var data = (OutStorageInfo)param.Data ?? new OutStorageInfo();
            var filter = new OrderFilter(param, DateColumn(param.StorDateQuerType, false), statue)
                .Like("No", data.No).Like("ContractNo", data.ContractNo).Like("ProjectName", data.ProjectName).Like("CustomerName", data.CustomerName)
                .Equal("ApplicatUserNo", data.ApplicatUserNo).Equal("Type", data.Type);
            return DbHelper.Page<OutStorageInfo>("*", "OutStorageInfo", filter.Where, "Id DESC", filter.Parameters, param.pageIndex, param.pageSize, out totalCount);
        }

        /// <summary>
        /// The WHERE clause of an order query: not deleted, in the date range where given, with
        /// the status where given and the members the client set.
        /// </summary>
        private sealed class OrderFilter
        {
            /// <summary>
            /// Starts with the deletion rule, so every query excludes deleted orders. Each Add
            /// appends " AND " plus its condition.
            /// </summary>
            public string Where = NotDeleted;
            public readonly DynamicParameters Parameters = new DynamicParameters();

            public OrderFilter(StorageQueryParam param, string dateColumn, int? statue)
            {
                // DateTime.MinValue marks an unset bound, so either end of the range can be open.
                if (param.StartDate != DateTime.MinValue) Add(dateColumn + " >= @StartDate", "StartDate", param.StartDate);
                if (param.EndDate != DateTime.MinValue) Add(dateColumn + " <= @EndDate", "EndDate", param.EndDate);
                if (statue.HasValue) Add("Statue = @Statue", "Statue", statue.Value);
            }

            public OrderFilter Like(string column, string value)
            {
                // Parameter names equal the column names. A null or empty value adds nothing.
                return string.IsNullOrEmpty(value) ? this : Add(column + " LIKE @" + column, column, DbHelper.Like(value));
            }

            public OrderFilter Equal(string column, string value)
            {
                return string.IsNullOrEmpty(value) ? this : Add(column + " = @" + column, column, value);
            }

            public OrderFilter Equal(string column, int value)
            {
                // Zero or a negative value counts as unset.
                return value <= 0 ? this : Add(column + " = @" + column, column, value);
            }

            private OrderFilter Add(string condition, string name, object value)
            {
                Where += " AND " + condition;
                Parameters.Add(name, value);
                return this;
            }
        }

        /// <summary>
        /// Writes the order's material lines: lines it no longer has go, known lines are updated,
        /// new ones added; each line's positions are written anew.
        /// </summary>
        private static void SaveMaterials(IDbConnection conn, IDbTransaction transaction, InStorageInfo inStorage)
        {
            // A null line list means the order keeps no lines, so all stored lines are deleted.
            var materials = inStorage.Materials ?? new List<Material>();
            var stored = conn.Query<int>("SELECT Id FROM Material WHERE InStorageId = @Id", inStorage, transaction).ToList();
            foreach (int id in stored.Except(materials.Select(p => p.Id)))
            {
                conn.Execute("DELETE FROM PositionOfInMaterialInfo WHERE InMaterialInfoId = @Id", new { Id = id }, transaction);
                conn.Execute("DELETE FROM Material WHERE Id = @Id", new { Id = id }, transaction);
            }
            foreach (var material in materials)
            {
                material.InStorageId = inStorage.Id;
                if (stored.Contains(material.Id))
                    conn.Execute("UPDATE Material SET " + Assignments(MaterialColumns) + " WHERE Id = @Id", material, transaction);
                else
                    material.Id = conn.ExecuteScalar<int>(InsertSql("Material", MaterialColumns, "IsCreatRecord") + NewId, material, transaction);
                // Positions are deleted and re-inserted for every line, even unchanged ones.
                conn.Execute("DELETE FROM PositionOfInMaterialInfo WHERE InMaterialInfoId = @Id", material, transaction);
                foreach (var position in material.入库明细 ?? new List<PositionOfInMaterialInfo>())
                {
                    position.InMaterialInfoId = material.Id;
                    conn.Execute(InsertSql("PositionOfInMaterialInfo", PositionInColumns), position, transaction);
                }
            }
        }

        private static void SaveOutMaterials(IDbConnection conn, IDbTransaction transaction, OutStorageInfo outStorage)
        {
            // Out-storage lines are replaced wholesale rather than matched by Id, so their Ids
            // change on every save.
            conn.Execute("DELETE FROM OutMaterialInfo WHERE OutStorageId = @Id", outStorage, transaction);
            var materials = outStorage.OutMaterials ?? new List<OutMaterialInfo>();
            foreach (var material in materials)
                material.OutStorageId = outStorage.Id;
            conn.Execute(InsertSql("OutMaterialInfo", OutMaterialColumns), materials, transaction);
        }

        private static OutStorageInfo WithOutMaterials(OutStorageInfo outStorage)
        {
            if (outStorage != null)
                outStorage.OutMaterials = DbHelper.Query<OutMaterialInfo>("SELECT * FROM OutMaterialInfo WHERE OutStorageId = @Id ORDER BY Id", outStorage);
            return outStorage;
        }

        private static List<StockInfo> QueryStock(string where, object param)
        {
            // where is concatenated into the SQL, so the callers shown pass fixed fragments and
            // keep values in param.
            return DbHelper.Query<StockInfo>("SELECT " + StockSelect + " FROM " + StockFrom + " WHERE " + where + " ORDER BY s.Id", param);
        }
        #endregion
    }
}
