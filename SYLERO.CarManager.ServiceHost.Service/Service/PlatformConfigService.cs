/*
 * Stores car configurations as a tree: a configuration row, its systems, each system's inner types
 * with their devices, documents and software, and its groups with documents, software, parameters
 * and equipment. Static RowTable fields describe each level and the levels under it, and SaveTree,
 * SaveSystem and LoadTree walk that shape one level at a time. Writes run inside
 * DbHelper.InTransaction and pass the connection and transaction down every level; reads open a
 * connection through Read and pass a null transaction. Live, agreed and history rows are told
 * apart by the Live, Agreed and History filter prefixes.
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
    /// <summary>
    /// Car configurations: the configuration row, its systems (with their inner types and the
    /// devices, documents and software of each) and its groups (documents, software, parameters,
    /// equipment). A history version is a copy of the whole tree with IsHistory set, each row
    /// pointing at the row it copies (the configuration at the live configuration).
    /// </summary>
    public class PlatformConfigService : IPlatformConfigService
    {
        /// <summary>
        /// Devices sit under an inner type and also carry PlatformSystemId, which SaveSystem fills
        /// with the owning system's id.
        /// </summary>
        internal static readonly RowTable SystemDevices = new RowTable("PlatformSystemDeviceInfo", "InnerTypeId", "HistoryPlatformSystemDeviceInfoId",
            "PlatformSystemId, ProductionDeviceId, No, DeviceId, DeviceNo, DeviceModel, DeviceName, Brand, Unit, Num, Status, StaffId, Extend, ExtendEx");
        private static readonly RowTable SystemDocments = new RowTable("PlatformSystemDocmentInfo", "InerTypeId", "HistoryPlatformSystemDocmentInfoId",
            "DocmmentId, ProductionDocmentId, Name, TypeId, StaffId, FileSize, FTPPath, Remark, UpTime");
        private static readonly RowTable SystemSoftWares = new RowTable("PlatformSystemSoftWareInfo", "InerTypeId", "HistoryPlatformSystemSoftWareInfoId",
            "SoftWareId, ProductionSoftWareId, Name, Version, TypeId, StaffId, FileSize, FTPPath, Describe");
        /// <summary>
        /// Inner types are children of a system; the trailing RowTables are the levels below each
        /// inner type.
        /// </summary>
        private static readonly RowTable InerTypes = new RowTable("PlatformSystemInerTypeInfo", "PlatformSystemInfoId", "HistoryPlatformSystemInerTypeInfoId",
            "Name, TypeName, Type, Extend, ExtendEx", null, SystemDevices, SystemDocments, SystemSoftWares);
        /// <summary>
        /// Systems use their own select so each row also gets InstallPersonName from StaffInfo.
        /// </summary>
        private static readonly RowTable Systems = new RowTable("PlatformSystemInfo", "PlatformCarConfigId", "HistoryPlatformSystemInfoId",
            "ProductionSystemId, No, SystemId, SystemNo, SystemName, TypeId, TypeName, FactoryId, InstallPersonId, InstallDate, Number, Extend",
            "SELECT x.*, s.Name AS InstallPersonName FROM PlatformSystemInfo x LEFT JOIN StaffInfo s ON s.Id = x.InstallPersonId", InerTypes);
        private static readonly RowTable GroupDocments = new RowTable("PlatformDocmentInfo", "PlatformConfigGorupId", "HistoryPlatformDocmentInfoId",
            "DocmentId, Name, TypeId, StaffId, FileSize, FileIcon, FTPPath, Remark, UpTime");
        private static readonly RowTable GroupSoftWares = new RowTable("PlatformSoftWareInfo", "PlatformConfigGorupId", "HistoryPlatformSoftWareInfoId",
            "SoftWareId, Name, Version, TypeId, StaffId, FileSize, FileIcon, FTPPath, Describe, Maintenancer, Phone, MobilePhone");
        private static readonly RowTable Parameters = new RowTable("PlatformParameterInfo", "PlatformConfigGroupId", "HistoryPlatformParameterInfoId",
            "ProductionSystemNo, ProductionSystemName, EquipmentName, EquipmentNo, ItemName, ItemValue, DefineStaffId, SetDate, Remark, FileName, FilePath, FileSize");
        internal static readonly RowTable Equipments = new RowTable("PlatformEquipmentInfo", "PlatformConfigGorupId", "HistoryPlatformEquipmentInfoId",
            "DeviceId, Name, No, Model, SerialNumber, ServiceTime, MainParameter, Postion, Extend, ExtendEx");
        private static readonly RowTable Groups = new RowTable("PlatformConfigGroupInfo", "PlatformCarConfigId", "HistoryPlatformConfigGroupInfoId",
            "Type, Name, Extend, ExtendEx", null, GroupDocments, GroupSoftWares, Parameters, Equipments);
        /// <summary>
        /// The root level: a null parent column, with systems and groups as its two child levels.
        /// </summary>
        internal static readonly RowTable Configs = new RowTable("PlatformCarConfigInfo", null, "HistoryPlatformCarConfigInfoId",
            "PlatformCarInfoId, CarNo, LastYearlyInspectionDate, DateOfProduction, Bogie, TectonicSpeed, MaximumSpeed, Status, AplicationId, AplictionDate, ApproveId, ApproveDate, CustomerInfoId, RebackReason",
            null, Systems, Groups);

        /// <summary>
        /// CurrentStatus is read as a copy of Status so a caller can send it back as the expected
        /// status in ChangePlatformCarConfigInfoStatus.
        /// </summary>
        private const string Select = "c.*, c.Status AS CurrentStatus, a.Name AS AplicationName, p.Name AS ApproveName, u.Name AS CustomerName";
        private const string From = "PlatformCarConfigInfo c LEFT JOIN StaffInfo a ON a.Id = c.AplicationId LEFT JOIN StaffInfo p ON p.Id = c.ApproveId LEFT JOIN CustomerInfo u ON u.Id = c.CustomerInfoId";
        /// <summary>
        /// The keyword is tested against the car number or customer name; CarId 0 means any car,
        /// and StaffId matches either the applicant or the approver, with 0 meaning anyone.
        /// </summary>
        private const string KeyFilter = "(c.CarNo LIKE @Key OR u.Name LIKE @Key) AND (@CarId = 0 OR c.PlatformCarInfoId = @CarId) AND (@StaffId = 0 OR c.AplicationId = @StaffId OR c.ApproveId = @StaffId)";
        /// <summary>
        /// Each id of 0 switches its own condition off, so a data object with only CarNo set
        /// filters on the car number alone.
        /// </summary>
        private const string DataFilter = "c.CarNo LIKE @Key AND (@PlatformCarInfoId = 0 OR c.PlatformCarInfoId = @PlatformCarInfoId) AND (@CustomerInfoId = 0 OR c.CustomerInfoId = @CustomerInfoId) AND (@AplicationId = 0 OR c.AplicationId = @AplicationId) AND (@ApproveId = 0 OR c.ApproveId = @ApproveId) AND (@HistoryPlatformCarConfigInfoId = 0 OR c.HistoryPlatformCarConfigInfoId = @HistoryPlatformCarConfigInfoId)";
        /// <summary>
        /// These prefixes end in AND so they go straight in front of a filter; Agreed adds a status
        /// test that needs an Agree parameter.
        /// </summary>
        private const string Live = "c.IsHistory = 0 AND ";
        private const string Agreed = "c.IsHistory = 0 AND c.Status = @Agree AND ";
        private const string History = "c.IsHistory = 1 AND ";

        public int AddPlatformConfig(PlatformCarConfigInfo info)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // The new configuration's id becomes the parent of all the systems and groups
                // written next.
                int id = Configs.Insert(conn, transaction, info);
                SaveTree(conn, transaction, info, id, false);
                return id;
            });
        }

        public bool AddProductionSystem(PlatformSystemInfo info, int extend)
        {
            info.Extend = extend;
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // A system is added only under a live configuration; a history version or a
                // missing id gives false.
                if (LoadConfig(conn, transaction, Live + "c.Id = @Id", info.PlatformCarConfigId) == null)
                    return false;
                // Systems.Insert stores the row under the configuration, and the id it returns is
                // the parent for the inner types and everything below them.
                SaveSystem(conn, transaction, info, Systems.Insert(conn, transaction, info, info.PlatformCarConfigId), false);
                return true;
            });
        }

        public bool ModifyPlatformConfig(PlatformCarConfigInfo info, bool saveHistory)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // The stored tree is loaded inside the transaction before anything is overwritten.
                var stored = LoadLive(conn, transaction, info.Id);
                if (stored == null)
                    return false;
                // Copies the configuration as it was read, pointing at stored.Id, when saveHistory
                // is set and also whenever the stored status is Agree, so editing an agreed
                // configuration through this method keeps its previous version.
                if (saveHistory || stored.Status == ProjectStatusEnum.Agree)
                    SaveHistory(conn, transaction, stored, stored.Id);
                Configs.Update(conn, transaction, info);
                // The tree sent in info is written as live rows under the same id.
                SaveTree(conn, transaction, info, info.Id, false);
                return true;
            });
        }

        public bool ChangePlatformCarConfigInfoStatus(PlatformCarConfigInfo info)
        {
            // Submit records the applicant, Agree and Rebacke record the approver and reason, and
            // any other status only sets Status.
            string set = "Status = @Status";
            if (info.Status == ProjectStatusEnum.Submit)
                set += ", AplicationId = @LoginStaffId, AplictionDate = GETDATE()";
            else if (info.Status == ProjectStatusEnum.Agree || info.Status == ProjectStatusEnum.Rebacke)
                set += ", ApproveId = @LoginStaffId, ApproveDate = GETDATE(), RebackReason = @RebackReason";
            // The Status = @CurrentStatus test ties the change to the status the caller last saw:
            // moving from Submit to Agree with CurrentStatus Submit succeeds once, and a second
            // call with the same values finds Status already Agree and returns false.
            return DbHelper.Execute("UPDATE PlatformCarConfigInfo SET " + set + " WHERE Id = @Id AND IsHistory = 0 AND Status = @CurrentStatus",
                new { info.Id, info.Status, info.CurrentStatus, info.LoginStaffId, info.RebackReason }) > 0;
        }

        /// <summary>
        /// Deletes the configurations with their history versions and the repair records of them.
        /// </summary>
        public bool DeletePlatformConfig(List<PlatformCarConfigInfo> infos)
        {
            var ids = infos.Select(i => i.Id).ToList();
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // History versions of these configurations are found by the live id they point at
                // and deleted first.
                Configs.Delete(conn, transaction, conn.Query<int>("SELECT Id FROM PlatformCarConfigInfo WHERE IsHistory = 1 AND HistoryPlatformCarConfigInfoId IN @Ids", new { Ids = ids }, transaction));
                // Repair records that refer to the configurations are removed before the
                // configurations themselves.
                conn.Execute("DELETE FROM RepairPlatformCarInfoConfigInfo WHERE PlatformCarInfoConfigId IN @Ids", new { Ids = ids }, transaction);
                // The count is compared with the distinct ids, so an id listed twice is expected
                // once.
                return Configs.Delete(conn, transaction, ids) == ids.Distinct().Count();
            });
        }

        public PlatformCarConfigInfo GetPlatformConfigById(int id)
        {
            // Only the configuration row is read, without systems or groups, unlike
            // GetHistoryPlatformCarConfigInfoById, which loads the tree.
            return Read(conn => LoadConfig(conn, null, Live + "c.Id = @Id", id));
        }

        public PlatformCarConfigInfo GetPlatformConfigByCarNo(string carNo)
        {
            // Returns the live configuration row for the car number, without its tree.
            return DbHelper.QueryFirst<PlatformCarConfigInfo>("SELECT " + Select + " FROM " + From + " WHERE " + Live + "c.CarNo = @CarNo", new { CarNo = carNo });
        }

        public bool IsHavePlatformConfig(string carNo)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM PlatformCarConfigInfo WHERE IsHistory = 0 AND CarNo = @CarNo", new { CarNo = carNo }) > 0;
        }

        public PlatformCarConfigInfo GetHistoryPlatformCarConfigInfoById(int historyId)
        {
            // Only rows with IsHistory = 1 match, so a live id gives null.
            return Read(conn => LoadTree(conn, null, LoadConfig(conn, null, History + "c.Id = @Id", historyId)));
        }

        public PlatformCarConfigInfo GetNearestHistoryPlatformCarConfigInfo(int platformConfigId)
        {
            // Picks the history version with the highest Id among those pointing at
            // platformConfigId; for versions 12, 30 and 41 of configuration 5 it loads 41. No
            // version gives null.
            return Read(conn => LoadTree(conn, null, LoadConfig(conn, null,
                History + "c.Id = (SELECT MAX(Id) FROM PlatformCarConfigInfo WHERE IsHistory = 1 AND HistoryPlatformCarConfigInfoId = @Id)", platformConfigId)));
        }

        public IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsByPage(int pageIndex, int pageSize, string keyWord, int carId, int staffId, out int totalCount)
        {
            return Page(Live + KeyFilter, KeyParam(keyWord, carId, staffId), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsByPage(int pageIndex, int pageSize, PlatformCarConfigInfo data, out int totalCount)
        {
            return Page(Live + DataFilter, DataParam(data), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsOfAgreedByPage(int pageIndex, int pageSize, string keyWord, int carId, int staffId, out int totalCount)
        {
            // Same filters as the live search, restricted to status Agree through the Agree value
            // KeyParam supplies.
            return Page(Agreed + KeyFilter, KeyParam(keyWord, carId, staffId), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsOfAgreedByPage(int pageIndex, int pageSize, PlatformCarConfigInfo data, out int totalCount)
        {
            return Page(Agreed + DataFilter, DataParam(data), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PlatformCarConfigInfo> GetHistoryPlatformConfigsByPage(int pageIndex, int pageSize, string keyWord, int platformConfigId, out int totalCount)
        {
            // A platformConfigId of 0 lists the history versions of every configuration.
            return Page(History + "c.CarNo LIKE @Key AND (@Id = 0 OR c.HistoryPlatformCarConfigInfoId = @Id)", new { Key = DbHelper.Like(keyWord), Id = platformConfigId },
                pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PlatformCarConfigInfo> GetHistoryPlatformConfigsByPage(int pageIndex, int pageSize, PlatformCarConfigInfo data, out int totalCount)
        {
            return Page(History + DataFilter, DataParam(data), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<PlatformSystemInfo> GetPlatformProductionSystemInfo(int platformConfigId)
        {
            // Each of these readers returns one level only, for the parent id given; the child
            // lists of the rows it returns are not filled.
            return Read(conn => Systems.Rows<PlatformSystemInfo>(conn, null, platformConfigId));
        }

        public IEnumerable<PlatformSystemInerTypeInfo> GetPlatformSystemInerTypeInfo(int platformSystemId)
        {
            return Read(conn => InerTypes.Rows<PlatformSystemInerTypeInfo>(conn, null, platformSystemId));
        }

        public IEnumerable<PlatformSystemDeviceInfo> GetPlatformSystemDevices(int inerTypeId)
        {
            return Read(conn => SystemDevices.Rows<PlatformSystemDeviceInfo>(conn, null, inerTypeId));
        }

        public IEnumerable<PlatformSystemDocmentInfo> GetPlatformSystemDocments(int inerTypeId)
        {
            return Read(conn => SystemDocments.Rows<PlatformSystemDocmentInfo>(conn, null, inerTypeId));
        }

        public IEnumerable<PlatformSystemSoftWareInfo> GetPlatformSystemSoftWareInfos(int inerTypeId)
        {
            return Read(conn => SystemSoftWares.Rows<PlatformSystemSoftWareInfo>(conn, null, inerTypeId));
        }

        public IEnumerable<PlatformConfigGroupInfo> GetPlatformConfigGroupInfos(int platformConfigId)
        {
            return Read(conn => Groups.Rows<PlatformConfigGroupInfo>(conn, null, platformConfigId));
        }

        public IEnumerable<PlatformDocmentInfo> GetPlatformDocmentInfos(int groupId)
        {
            return Read(conn => GroupDocments.Rows<PlatformDocmentInfo>(conn, null, groupId));
        }

        public IEnumerable<PlatformSoftWareInfo> GetPlatformSoftWareInfos(int groupId)
        {
            return Read(conn => GroupSoftWares.Rows<PlatformSoftWareInfo>(conn, null, groupId));
        }

        public IEnumerable<PlatformParameterInfo> GetPlatformParameterInfos(int groupId)
        {
            return Read(conn => Parameters.Rows<PlatformParameterInfo>(conn, null, groupId));
        }

        public IEnumerable<PlatformEquipmentInfo> GetPlatformEquipmentInfos(int groupId)
        {
            return Read(conn => Equipments.Rows<PlatformEquipmentInfo>(conn, null, groupId));
        }

        /// <summary>
        /// Stores info with its tree as a history version of the live configuration liveId;
        /// returns the version's id.
        /// </summary>
        internal static int SaveHistory(IDbConnection conn, IDbTransaction transaction, PlatformCarConfigInfo info, int liveId)
        {
            int id = Configs.Insert(conn, transaction, info, 0, true, liveId);
            // The copy is built from info's own lists, so info must already hold its loaded tree,
            // as LoadLive gives it.
            SaveTree(conn, transaction, info, id, true);
            return id;
        }

        /// <summary>
        /// The live configuration id with its tree, or null.
        /// </summary>
        internal static PlatformCarConfigInfo LoadLive(IDbConnection conn, IDbTransaction transaction, int id)
        {
            // Returns null when no live configuration has this id.
            return LoadTree(conn, transaction, LoadConfig(conn, transaction, Live + "c.Id = @Id", id));
        }

        /// <summary>
        /// Fills info's systems and groups with everything below them, read from configuration
        /// configId.
        /// </summary>
        internal static T LoadTree<T>(IDbConnection conn, IDbTransaction transaction, T info, int configId) where T : PlatformCarConfigInfo
        {
            // One query per level per parent: a configuration with 2 systems of 3 inner types each
            // costs 1 + 2 + 18 queries for this half, then 1 plus 4 per group below.
            info.PlatformSystemInfos = Systems.Rows<PlatformSystemInfo>(conn, transaction, configId);
            foreach (var system in info.PlatformSystemInfos)
            {
                system.PlatformSystemInerTypeInfos = InerTypes.Rows<PlatformSystemInerTypeInfo>(conn, transaction, system.Id);
                foreach (var type in system.PlatformSystemInerTypeInfos)
                {
                    type.PlatformSystemDeviceInfos = SystemDevices.Rows<PlatformSystemDeviceInfo>(conn, transaction, type.Id);
                    type.PlatformSystemDocmentInfos = SystemDocments.Rows<PlatformSystemDocmentInfo>(conn, transaction, type.Id);
                    type.PlatformSystemSoftWareInfos = SystemSoftWares.Rows<PlatformSystemSoftWareInfo>(conn, transaction, type.Id);
                }
            }
            info.PlatformConfigGorupInfos = Groups.Rows<PlatformConfigGroupInfo>(conn, transaction, configId);
            foreach (var group in info.PlatformConfigGorupInfos)
            {
                group.DocmentInfos = GroupDocments.Rows<PlatformDocmentInfo>(conn, transaction, group.Id);
                group.SoftWareInfos = GroupSoftWares.Rows<PlatformSoftWareInfo>(conn, transaction, group.Id);
                group.PlatformParameterInfos = Parameters.Rows<PlatformParameterInfo>(conn, transaction, group.Id);
                group.PlatformEquipmentInfos = Equipments.Rows<PlatformEquipmentInfo>(conn, transaction, group.Id);
            }
            return info;
        }

        /// <summary>
        /// Writes info's systems and groups with everything below them under configuration id.
        /// </summary>
        internal static void SaveTree(IDbConnection conn, IDbTransaction transaction, PlatformCarConfigInfo info, int id, bool isHistory)
        {
            // The callback receives the id Systems.Save gives each system, so SaveSystem writes
            // its inner types under it.
            Systems.Save(conn, transaction, info.PlatformSystemInfos, id, isHistory, (s, systemId) => SaveSystem(conn, transaction, s, systemId, isHistory));
            // Each group's four child lists are written under the id Groups.Save passes in, in the
            // same order LoadTree reads them.
            Groups.Save(conn, transaction, info.PlatformConfigGorupInfos, id, isHistory, (g, groupId) =>
            {
                GroupDocments.Save(conn, transaction, g.DocmentInfos, groupId, isHistory);
                GroupSoftWares.Save(conn, transaction, g.SoftWareInfos, groupId, isHistory);
                Parameters.Save(conn, transaction, g.PlatformParameterInfos, groupId, isHistory);
                Equipments.Save(conn, transaction, g.PlatformEquipmentInfos, groupId, isHistory);
            });
        }

        private static void SaveSystem(IDbConnection conn, IDbTransaction transaction, PlatformSystemInfo system, int systemId, bool isHistory)
        {
            InerTypes.Save(conn, transaction, system.PlatformSystemInerTypeInfos, systemId, isHistory, (t, typeId) =>
            {
                // Each device is given its system's id before saving; every inner type must carry
                // a non-null device list for this call.
                t.PlatformSystemDeviceInfos.ForEach(d => d.PlatformSystemId = systemId);
                SystemDevices.Save(conn, transaction, t.PlatformSystemDeviceInfos, typeId, isHistory);
                SystemDocments.Save(conn, transaction, t.PlatformSystemDocmentInfos, typeId, isHistory);
                SystemSoftWares.Save(conn, transaction, t.PlatformSystemSoftWareInfos, typeId, isHistory);
            });
        }

        private static PlatformCarConfigInfo LoadConfig(IDbConnection conn, IDbTransaction transaction, string where, int id)
        {
            // The where text follows WHERE and may use only @Id; FirstOrDefault gives null when
            // nothing matches, and the joins add applicant, approver and customer names.
            return conn.Query<PlatformCarConfigInfo>("SELECT " + Select + " FROM " + From + " WHERE " + where, new { Id = id }, transaction).FirstOrDefault();
        }

        private static PlatformCarConfigInfo LoadTree(IDbConnection conn, IDbTransaction transaction, PlatformCarConfigInfo info)
        {
            // A null configuration passes straight through, so callers can feed LoadConfig's
            // result in directly.
            return info == null ? null : LoadTree(conn, transaction, info, info.Id);
        }

        private static T Read<T>(System.Func<IDbConnection, T> read)
        {
            // No transaction is used for reads, and the connection is disposed as soon as read
            // returns, so read must finish its queries inside.
            using (var conn = DbHelper.GetConnection())
            {
                return read(conn);
            }
        }

        private static List<PlatformCarConfigInfo> Page(string where, object param, int pageIndex, int pageSize, out int totalCount)
        {
            // Every page is ordered newest Id first.
            return DbHelper.Page<PlatformCarConfigInfo>(Select, From, where, "c.Id DESC", param, pageIndex, pageSize, out totalCount);
        }

        private static object KeyParam(string keyWord, int carId, int staffId)
        {
            // Agree is included so the same object serves both the Live and the Agreed filters.
            return new { Key = DbHelper.Like(keyWord), CarId = carId, StaffId = staffId, Agree = ProjectStatusEnum.Agree };
        }

        private static object DataParam(PlatformCarConfigInfo data)
        {
            // Key comes from CarNo and each id from data, where 0 turns its condition off.
            return new { Key = DbHelper.Like(data.CarNo), data.PlatformCarInfoId, data.CustomerInfoId, data.AplicationId, data.ApproveId, data.HistoryPlatformCarConfigInfoId, Agree = ProjectStatusEnum.Agree };
        }
    }
}
