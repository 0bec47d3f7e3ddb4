/*
 * Stores plans in PlanInfo together with a tree of child rows: systems with inner types, and each
 * inner type with devices, documents and software; plus groups with equipment, parameters,
 * documents, software and yearly inspection items. Writes go through InsertPlan and SaveTree
 * inside one DbHelper.InTransaction callback. Reads rebuild the tree with Fill, which issues one
 * query per level and per parent row. Listing and lookup queries filter on IsHistory to keep live
 * plans and snapshots apart. ChangePlatformconfigByPlanChangeEquipment applies the equipment
 * changes recorded on a plan's tasks to the live platform configuration through
 * PlatformConfigService.
 */
using System;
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
    /// Plans with their systems and groups. A plan's systems, groups and their items are its own
    /// rows (tables Plan*); a modification first stores the old plan as a history plan
    /// (IsHistory = 1, HistoryPlanId = the plan's id) with a copy of its systems and groups.
    /// </summary>
    public class PlanService : IPlanService
    {
        /// <summary>
        /// The full column list for inserting a plan or a snapshot. Id is absent.
        /// </summary>
        private const string PlanCols = "ProjectId, ProjectName, No, Name, PlatformCarConfigId, CarNo, AplicationId, AplicationName, ApplicationDate, PlanStartTime, PlanEndTime, EndTime, ApproveId, ApproveName, ApproveDate, Type, EstimateWorkload, Status, IsHistory, HistoryPlanId, RebackReason, ApplyKnotRemark, KnotRebackReason, CreatDate, KnotTime, Extend, ExtendEx";
        /// <summary>
        /// The only columns ModifyPlanInfo updates. Status, application, approval, knot and history
        /// fields are not in the list, so a modification cannot change them.
        /// </summary>
        private const string ModifyCols = "ProjectId, ProjectName, No, Name, PlatformCarConfigId, CarNo, PlanStartTime, PlanEndTime, Type, EstimateWorkload, Extend, ExtendEx";
        /// <summary>
        /// SaveTree supplies PlanId through a second parameter object rather than the system
        /// itself.
        /// </summary>
        private const string SystemCols = "PlanId, No, SystemId, SystemNo, SystemName, ProductionSystemId, PlatformCarConfigId, TypeId, TypeName, FactoryId, FactoryName, InstallPersonId, InstallPersonName, InstallDate, Number, Extend";
        private const string InerTypeCols = "PlatformSystemInfoId, Name, TypeName, Type, Extend, ExtendEx";
        /// <summary>
        /// Column spellings differ between tables (InnerTypeId versus InerTypeId,
        /// PlatformConfigGorupId versus PlatformConfigGroupId). The delete and query SQL in this
        /// class has to use the same spelling for each table.
        /// </summary>
        private const string SystemDeviceCols = "InnerTypeId, PlatformSystemId, ProductionDeviceId, No, DeviceId, DeviceNo, DeviceModel, DeviceName, Brand, Unit, Num, StaffId, StaffName";
        private const string SystemDocmentCols = "InerTypeId, DocmmentId, ProductionDocmentId, Name, TypeId, TypeName, FileSize, FTPPath, Remark";
        private const string SystemSoftWareCols = "InerTypeId, SoftWareId, ProductionSoftWareId, Name, Version, TypeId, FileSize, FTPPath, Describe";
        private const string GroupCols = "PlanId, PlatformCarConfigId, Type, Name, Extend, ExtendEx";
        private const string EquipmentCols = "PlatformConfigGorupId, DeviceId, Name, No, Model, SerialNumber, ServiceTime, MainParameter, Postion, Extend, ExtendEx";
        private const string ParameterCols = "PlatformConfigGroupId, ProductionSystemNo, ProductionSystemName, EquipmentName, EquipmentNo, ItemName, ItemValue, DefineStaffId, SetDate, Remark, FileName, FilePath, FileSize";
        private const string DocmentCols = "PlatformConfigGorupId, DocmentId, Name, TypeId, TypeName, StaffId, StaffName, FileSize, FTPPath, Remark, UpTime";
        private const string SoftWareCols = "PlatformConfigGorupId, SoftWareId, Name, Version, TypeId, TypeName, StaffId, StaffName, FileSize, FTPPath, Describe";
        private const string YearlyItemCols = "GroupId, ItemName, Content, Remark";

        /// <summary>
        /// Page ANDs this fragment to every keyword listing. One pattern from DbHelper.Like is
        /// tried against number, name, project name and car number.
        /// </summary>
        private const string KeyWhere = "(No LIKE @Key OR Name LIKE @Key OR ProjectName LIKE @Key OR CarNo LIKE @Key)";
        /// <summary>
        /// Id filters are skipped at 0 or below; Type and Status are skipped at 0. COALESCE lets a
        /// NULL Name still match a pattern that matches an empty string. No has no COALESCE, so
        /// plans with a NULL No never match.
        /// </summary>
        private const string FilterWhere = "No LIKE @No AND COALESCE(Name, '') LIKE @Name AND (@ProjectId <= 0 OR ProjectId = @ProjectId) AND (@PlatformCarConfigId <= 0 OR PlatformCarConfigId = @PlatformCarConfigId) AND (@Type = 0 OR Type = @Type) AND (@Status = 0 OR Status = @Status) AND (@AplicationId <= 0 OR AplicationId = @AplicationId) AND (@HistoryPlanId <= 0 OR HistoryPlanId = @HistoryPlanId)";
        /// <summary>
        /// Subqueries that select child ids: the plan's groups, and the plan's inner types reached
        /// through its systems.
        /// </summary>
        private const string PlanGroups = "(SELECT Id FROM PlanGroupInfo WHERE PlanId = @PlanId)";
        private const string PlanInerTypes = "(SELECT i.Id FROM PlanSystemInerTypeInfo i JOIN PlanSystemInfo s ON s.Id = i.PlatformSystemInfoId WHERE s.PlanId = @PlanId)";
        private const string ConfigGroups = "(SELECT Id FROM PlatformConfigGroupInfo WHERE PlatformCarConfigId = @ConfigId)";
        private const string ConfigInerTypes = "(SELECT i.Id FROM PlatformSystemInerTypeInfo i JOIN PlatformSystemInfo s ON s.Id = i.PlatformSystemInfoId WHERE s.PlatformCarConfigId = @ConfigId)";
        /// <summary>
        /// Leaf rows go first because their subqueries read the inner type and system rows.
        /// Deleting those rows earlier would leave the subqueries empty and strand the devices,
        /// documents and software.
        /// </summary>
        private const string DeleteSystems =
            "DELETE FROM PlanSystemDeviceInfo WHERE InnerTypeId IN " + PlanInerTypes + "; " +
            "DELETE FROM PlanSystemDocmentInfo WHERE InerTypeId IN " + PlanInerTypes + "; " +
            "DELETE FROM PlanSystemSoftWareInfo WHERE InerTypeId IN " + PlanInerTypes + "; " +
            "DELETE FROM PlanSystemInerTypeInfo WHERE PlatformSystemInfoId IN (SELECT Id FROM PlanSystemInfo WHERE PlanId = @PlanId); " +
            "DELETE FROM PlanSystemInfo WHERE PlanId = @PlanId";
        /// <summary>
        /// Removes only the items of the plan's groups. The groups themselves and their
        /// PlanChangeEquipMentInfo rows stay, and each caller decides what to do with the groups.
        /// </summary>
        private const string DeleteGroupItems =
            "DELETE FROM PlanEquipmentInfo WHERE PlatformConfigGorupId IN " + PlanGroups + "; " +
            "DELETE FROM PlanParameterInfo WHERE PlatformConfigGroupId IN " + PlanGroups + "; " +
            "DELETE FROM PlanDocmentInfo WHERE PlatformConfigGorupId IN " + PlanGroups + "; " +
            "DELETE FROM PlanSoftWareInfo WHERE PlatformConfigGorupId IN " + PlanGroups + "; " +
            "DELETE FROM PlanYearlySpectionItemInfo WHERE GroupId IN " + PlanGroups;

        public ResPlanInfo AddPlanInfo(ResPlanInfo plan)
        {
            // A new plan is always live and gets its creation date here. Only the None status is
            // replaced, with Add.
            plan.CreatDate = DateTime.Now;
            plan.IsHistory = false;
            plan.HistoryPlanId = 0;
            if (plan.Status == PlanStatus.None)
                plan.Status = PlanStatus.Add;
            // The transaction returns the new plan id. SaveTree has already set the ids of the
            // children.
            plan.Id = DbHelper.InTransaction((conn, tx) => InsertPlan(conn, tx, plan));
            return plan;
        }

        public bool ModifyPlanInfo(ResPlanInfo plan)
        {
            // Only live plans are found, so a snapshot's id returns false.
            var old = GetPlanInfoById(plan.Id);
            if (old == null)
                return false;
            // The old tree has to be loaded before anything is deleted, because it becomes the
            // snapshot's content.
            Fill(old);
            old.IsHistory = true;
            old.HistoryPlanId = old.Id;
            // Groups the caller sends with a positive id are kept; every other old group is
            // removed. For example, with old groups 5, 6 and 7, sending 5, 7 and a new group with
            // id 0 gives gone = [6].
            var kept = (plan.PlanGroupInfos ?? new List<PlanGroupInfo>()).Where(g => g.Id > 0).Select(g => g.Id).ToList();
            var gone = old.PlanGroupInfos.Where(g => !kept.Contains(g.Id)).Select(g => new { g.Id, PlanId = plan.Id }).ToList();
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Snapshot first: with keepGroups false, SaveTree inserts copies of every system
                // and group under the snapshot's new id, while the old rows are still present.
                InsertPlan(conn, tx, old);
                // Returns false when the update matches no plan row.
                if (conn.Execute("UPDATE PlanInfo SET " + DbHelper.SetSql(ModifyCols) + " WHERE Id = @Id", DbHelper.Params(plan), tx) == 0)
                    return false;
                // Clears the plan's whole system tree and all group items. Group rows survive
                // until the next line.
                conn.Execute(DeleteSystems + "; " + DeleteGroupItems, new { PlanId = plan.Id }, tx);
                // Runs once per element of gone; when the list is empty, nothing is deleted. The
                // PlanId condition limits each delete to this plan's groups.
                conn.Execute("DELETE FROM PlanGroupInfo WHERE Id = @Id AND PlanId = @PlanId", gone, tx);
                // With keepGroups true, kept groups are updated in place and keep their ids. This
                // keeps PlanChangeEquipMentInfo rows, which reference a GroupId and are never
                // deleted here, attached to them.
                SaveTree(conn, tx, plan.Id, plan, true);
                return true;
            });
        }

        public bool DeletePlanInfos(List<ResPlanInfo> plans)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                int deleted = 0;
                foreach (var plan in plans)
                {
                    var param = new { PlanId = plan.Id };
                    // Child rows and groups are deleted, while the plan's tasks are only flagged
                    // IsDelete = 1.
                    conn.Execute(DeleteSystems + "; " + DeleteGroupItems + "; DELETE FROM PlanGroupInfo WHERE PlanId = @PlanId; UPDATE PlanTaskInfo SET IsDelete = 1 WHERE PlanId = @PlanId", param, tx);
                    // The plan row delete has no IsHistory condition, so a snapshot id is deleted
                    // too. Snapshots of the deleted plan remain.
                    deleted += conn.Execute("DELETE FROM PlanInfo WHERE Id = @PlanId", param, tx);
                }
                // For example, deleting two plans when one id matches no row gives 1 against 2 and
                // returns false.
                return deleted == plans.Count;
            });
        }

        public bool ChangePlanInfoStatus(ResPlanInfo plan)
        {
            string fields;
            // Each status writes its own extra fields along with Status. Agreed and Reback both
            // store the approver, the approval time and whatever RebackReason the caller sent.
            // Finished and Knot stamp both KnotTime and EndTime. Any other status changes only
            // Status.
            switch (plan.Status)
            {
                case PlanStatus.Submit:
                    fields = ", ApplicationDate = GETDATE()";
                    break;
                case PlanStatus.Agreed:
                case PlanStatus.Reback:
                    fields = ", ApproveId = @ApproveId, ApproveName = @ApproveName, ApproveDate = GETDATE(), RebackReason = @RebackReason";
                    break;
                case PlanStatus.ApplyKnot:
                    fields = ", ApplyKnotRemark = @ApplyKnotRemark";
                    break;
                case PlanStatus.Finished:
                case PlanStatus.Knot:
                    fields = ", KnotTime = GETDATE(), EndTime = GETDATE(), KnotRebackReason = @KnotRebackReason";
                    break;
                default:
                    fields = "";
                    break;
            }
            // Snapshots never change status. Returns false when no live plan has the id.
            return DbHelper.Execute("UPDATE PlanInfo SET Status = @Status" + fields + " WHERE Id = @Id AND IsHistory = 0", DbHelper.Params(plan)) > 0;
        }

        public bool ChangePlatformconfigByPlanChangeEquipment(ResPlanInfo plan)
        {
            // The caller's object is replaced by the stored live plan; only its Id is used.
            plan = GetPlanInfoById(plan.Id);
            if (plan == null)
                return false;
            // The changes are read before the transaction opens. They come from
            // PlanChangeEquipMentInfo rows of the plan's non-deleted tasks, ordered by Id.
            var changes = DbHelper.Query<RepairEquipmentInfo>("SELECT c.* FROM PlanChangeEquipMentInfo c JOIN PlanTaskInfo t ON t.Id = c.PlanTaskId WHERE t.PlanId = @PlanId AND t.IsDelete = 0 ORDER BY c.Id", new { PlanId = plan.Id });
            return DbHelper.InTransaction((conn, tx) =>
            {
                // A missing live configuration returns false before anything changes.
                var stored = PlatformConfigService.LoadLive(conn, tx, plan.PlatformCarConfigId);
                if (stored == null)
                    return false;
                // The configuration is snapshotted before any change is applied.
                PlatformConfigService.SaveHistory(conn, tx, stored, stored.Id);
                // The target for added equipment is the smallest id among the Device-type groups,
                // or 0 when there are none. For example, device groups 12 and 9 give 9.
                int deviceGroup = stored.PlatformConfigGorupInfos.Where(g => g.Type == PlatGroupType.Device).Select(g => g.Id).DefaultIfEmpty().Min();
                foreach (var change in changes)
                {
                    var param = new { ConfigId = stored.Id, change.ObjId, change.NewObjId, change.NewName, change.NewNo, change.NewModel, change.NewSerialNumber, change.NewBrand, change.MainParameter };
                    switch (change.Operation)
                    {
                        case OperationType.Add:
                            // With no device group, an Add change is skipped.
                            if (deviceGroup > 0)
                                PlatformConfigService.Equipments.Insert(conn, tx, new PlatformEquipmentInfo { DeviceId = change.NewObjId, Name = change.NewName, No = change.NewNo, Model = change.NewModel, SerialNumber = change.NewSerialNumber, MainParameter = change.MainParameter }, deviceGroup);
                            break;
                        case OperationType.Delete:
                            // A delete removes the device from both the configuration's equipment
                            // rows and its system device rows.
                            conn.Execute("DELETE FROM PlatformEquipmentInfo WHERE DeviceId = @ObjId AND PlatformConfigGorupId IN " + ConfigGroups + "; DELETE FROM PlatformSystemDeviceInfo WHERE DeviceId = @ObjId AND InnerTypeId IN " + ConfigInerTypes, param, tx);
                            break;
                        default:
                            // Any operation other than Add or Delete is a replacement of the
                            // device's id, name, number, model, serial number and brand. A null
                            // MainParameter keeps the stored value. Only rows inside this
                            // configuration change.
                            conn.Execute("UPDATE PlatformEquipmentInfo SET DeviceId = @NewObjId, Name = @NewName, No = @NewNo, Model = @NewModel, SerialNumber = @NewSerialNumber, MainParameter = COALESCE(@MainParameter, MainParameter) WHERE DeviceId = @ObjId AND PlatformConfigGorupId IN " + ConfigGroups + "; " +
                                "UPDATE PlatformSystemDeviceInfo SET DeviceId = @NewObjId, DeviceName = @NewName, DeviceNo = @NewNo, DeviceModel = @NewModel, Brand = @NewBrand WHERE DeviceId = @ObjId AND InnerTypeId IN " + ConfigInerTypes, param, tx);
                            break;
                    }
                }
                // Returns true even when there were no changes or none matched a row.
                return true;
            });
        }

        public ResPlanInfo GetPlanInfoById(int id)
        {
            // Loads only the plan row, without its tree; the history getters below call Fill.
            return DbHelper.QueryFirst<ResPlanInfo>("SELECT * FROM PlanInfo WHERE Id = @Id AND IsHistory = 0", new { Id = id });
        }

        public ResPlanInfo GetHistoryPlanInfoById(int historyPlanId)
        {
            // Fill passes null through, so an unknown id returns null.
            return Fill(DbHelper.QueryFirst<ResPlanInfo>("SELECT * FROM PlanInfo WHERE Id = @Id AND IsHistory = 1", new { Id = historyPlanId }));
        }

        public ResPlanInfo GetNearrestHistoryPlanInfoById(int planId)
        {
            // The newest snapshot of a plan is the one with the highest Id among rows whose
            // HistoryPlanId is the plan's id.
            return Fill(DbHelper.QueryFirst<ResPlanInfo>("SELECT * FROM PlanInfo WHERE HistoryPlanId = @PlanId AND IsHistory = 1 ORDER BY Id DESC", new { PlanId = planId }));
        }

        public bool IsHavePlanInfoOfNo(string no)
        {
            // Only live plans count. Snapshots copy No, so they would otherwise make every
            // modified plan's number look taken.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM PlanInfo WHERE No = @No AND IsHistory = 0", new { No = no }) > 0;
        }

        public IEnumerable<ResPlanInfo> GetPlanInfosByPage(int pageIndex, int pageSize, string keyWord, int staffId, out int totalCount)
        {
            // A staffId of 0 or below lists every applicant's plans.
            return Page("IsHistory = 0 AND (@StaffId <= 0 OR AplicationId = @StaffId)", keyWord, staffId, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlanInfo> GetPlanInfosOfChagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, out int totalCount)
        {
            return Page("IsHistory = 0 AND Status >= 3 AND (@StaffId <= 0 OR ApproveId = @StaffId)", keyWord, staffId, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlanInfo> GetPlanInfosOfTaskChagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, out int totalCount)
        {
            // Unlike the other listings, the charger condition has no bypass. Only plans in status
            // 6 or 7 with a non-deleted task charged to the staff member are listed.
            return Page("IsHistory = 0 AND Status IN (6, 7) AND EXISTS (SELECT 1 FROM PlanTaskInfo t WHERE t.PlanId = PlanInfo.Id AND t.IsDelete = 0 AND t.ChargerId = @StaffId)", keyWord, staffId, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlanInfo> GetPlanInfosByPageOfApproved(int pageIndex, int pageSize, string keyword, out int totalCount)
        {
            // Lists live plans whose status is from 4 up to, but not including, 9.
            return Page("IsHistory = 0 AND Status >= 4 AND Status < 9", keyword, 0, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlanInfo> GetHistoryPlanInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            return Page("IsHistory = 1", keyWord, 0, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlanInfo> GetPlanInfosByPage(int pageIndex, int pageSize, ResPlanInfo plan, out int totalCount)
        {
            return PageByFilter(false, plan, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResPlanInfo> GetHistoryPlanInfosByPage(int pageIndex, int pageSize, ResPlanInfo plan, out int totalCount)
        {
            return PageByFilter(true, plan, pageIndex, pageSize, out totalCount);
        }

        /// <summary>
        /// These readers return child rows ordered by Id. Fill uses them to rebuild a tree.
        /// </summary>
        public IEnumerable<PlatformSystemInfo> GetPlanSystemInfosbyPlanId(int planId)
        {
            return DbHelper.Query<PlatformSystemInfo>("SELECT * FROM PlanSystemInfo WHERE PlanId = @Id ORDER BY Id", new { Id = planId });
        }

        public IEnumerable<PlatformSystemInerTypeInfo> GetPlanSystemInerTypesByPlanSystemId(int planSystemId)
        {
            return DbHelper.Query<PlatformSystemInerTypeInfo>("SELECT * FROM PlanSystemInerTypeInfo WHERE PlatformSystemInfoId = @Id ORDER BY Id", new { Id = planSystemId });
        }

        public IEnumerable<PlatformSystemDeviceInfo> GetPlatformSystemDeviceInfosByInerTypeId(int inerTypeId)
        {
            return DbHelper.Query<PlatformSystemDeviceInfo>("SELECT * FROM PlanSystemDeviceInfo WHERE InnerTypeId = @Id ORDER BY Id", new { Id = inerTypeId });
        }

        public IEnumerable<PlatformSystemDocmentInfo> GetPlatformSystemDocmentInfosByInerTypeId(int inerTypeId)
        {
            return DbHelper.Query<PlatformSystemDocmentInfo>("SELECT * FROM PlanSystemDocmentInfo WHERE InerTypeId = @Id ORDER BY Id", new { Id = inerTypeId });
        }

        public IEnumerable<PlatformSystemSoftWareInfo> GetPlatformSystemSoftWareInfosByInerTypeId(int inerTypeId)
        {
            return DbHelper.Query<PlatformSystemSoftWareInfo>("SELECT * FROM PlanSystemSoftWareInfo WHERE InerTypeId = @Id ORDER BY Id", new { Id = inerTypeId });
        }

        public IEnumerable<PlanGroupInfo> GetPlatformConfigGroupInfosByPlanId(int planId)
        {
            return DbHelper.Query<PlanGroupInfo>("SELECT * FROM PlanGroupInfo WHERE PlanId = @Id ORDER BY Id", new { Id = planId });
        }

        public IEnumerable<PlatformEquipmentInfo> GetPlatformEquipmentInfosByGroupId(int groupId)
        {
            return DbHelper.Query<PlatformEquipmentInfo>("SELECT * FROM PlanEquipmentInfo WHERE PlatformConfigGorupId = @Id ORDER BY Id", new { Id = groupId });
        }

        public IEnumerable<PlatformParameterInfo> GetPlatformParameterInfosByGroupId(int groupId)
        {
            return DbHelper.Query<PlatformParameterInfo>("SELECT * FROM PlanParameterInfo WHERE PlatformConfigGroupId = @Id ORDER BY Id", new { Id = groupId });
        }

        public IEnumerable<PlatformDocmentInfo> GetPlatformDocmentInfosByGroupId(int groupId)
        {
            return DbHelper.Query<PlatformDocmentInfo>("SELECT * FROM PlanDocmentInfo WHERE PlatformConfigGorupId = @Id ORDER BY Id", new { Id = groupId });
        }

        public IEnumerable<PlatformSoftWareInfo> GetPlatformSoftWareInfosByGroupId(int groupId)
        {
            return DbHelper.Query<PlatformSoftWareInfo>("SELECT * FROM PlanSoftWareInfo WHERE PlatformConfigGorupId = @Id ORDER BY Id", new { Id = groupId });
        }

        public IEnumerable<YearlySpectionItemInfo> GetYearlySpectionItemInfosByGroupId(int groupId)
        {
            return DbHelper.Query<YearlySpectionItemInfo>("SELECT * FROM PlanYearlySpectionItemInfo WHERE GroupId = @Id ORDER BY Id", new { Id = groupId });
        }

        public IEnumerable<RepairEquipmentInfo> GetRepairEquipmentInfosByGrouId(int groupId)
        {
            return DbHelper.Query<RepairEquipmentInfo>("SELECT * FROM PlanChangeEquipMentInfo WHERE GroupId = @Id ORDER BY Id", new { Id = groupId });
        }

        public IEnumerable<PlanTaskInfo> GetPlanTaskInfosByGroupId(int groupId)
        {
            // The join is on PlanId, so it returns every non-deleted task of the group's plan, not
            // tasks tied to the group.
            return DbHelper.Query<PlanTaskInfo>("SELECT t.* FROM PlanTaskInfo t JOIN PlanGroupInfo g ON g.PlanId = t.PlanId WHERE g.Id = @Id AND t.IsDelete = 0 ORDER BY t.Id", new { Id = groupId });
        }

        private IEnumerable<ResPlanInfo> Page(string where, string keyWord, int staffId, int pageIndex, int pageSize, out int totalCount)
        {
            // Pages are ordered by Id DESC, newest plan first.
            return DbHelper.Page<ResPlanInfo>("*", "PlanInfo", where + " AND " + KeyWhere, "Id DESC",
                new { Key = DbHelper.Like(keyWord), StaffId = staffId }, pageIndex, pageSize, out totalCount);
        }

        private IEnumerable<ResPlanInfo> PageByFilter(bool history, ResPlanInfo plan, int pageIndex, int pageSize, out int totalCount)
        {
            // Type and Status are cast to int so their 0 value can disable the condition in
            // FilterWhere.
            return DbHelper.Page<ResPlanInfo>("*", "PlanInfo", "IsHistory = @IsHistory AND " + FilterWhere, "Id DESC",
                new { IsHistory = history, No = DbHelper.Like(plan.No), Name = DbHelper.Like(plan.Name), plan.ProjectId, plan.PlatformCarConfigId, Type = (int)plan.Type, Status = (int)plan.Status, plan.AplicationId, plan.HistoryPlanId },
                pageIndex, pageSize, out totalCount);
        }

        /// <summary>
        /// A plan with its systems (their inner types and items) and groups (their items), or null.
        /// </summary>
        private ResPlanInfo Fill(ResPlanInfo plan)
        {
            // Returns the plan with its tree. For example, two systems with three inner types each
            // and two groups cost 1 + 2 + 18 + 1 + 12 = 34 queries.
            if (plan == null)
                return null;
            plan.PlatformSystemInfos = GetPlanSystemInfosbyPlanId(plan.Id).ToList();
            foreach (var system in plan.PlatformSystemInfos)
            {
                system.PlatformSystemInerTypeInfos = GetPlanSystemInerTypesByPlanSystemId(system.Id).ToList();
                foreach (var inerType in system.PlatformSystemInerTypeInfos)
                {
                    inerType.PlatformSystemDeviceInfos = GetPlatformSystemDeviceInfosByInerTypeId(inerType.Id).ToList();
                    inerType.PlatformSystemDocmentInfos = GetPlatformSystemDocmentInfosByInerTypeId(inerType.Id).ToList();
                    inerType.PlatformSystemSoftWareInfos = GetPlatformSystemSoftWareInfosByInerTypeId(inerType.Id).ToList();
                }
            }
            plan.PlanGroupInfos = GetPlatformConfigGroupInfosByPlanId(plan.Id).ToList();
            foreach (var group in plan.PlanGroupInfos)
            {
                group.PlatformEquipmentInfos = GetPlatformEquipmentInfosByGroupId(group.Id).ToList();
                group.PlatformParameterInfos = GetPlatformParameterInfosByGroupId(group.Id).ToList();
                group.DocmentInfos = GetPlatformDocmentInfosByGroupId(group.Id).ToList();
                group.SoftWareInfos = GetPlatformSoftWareInfosByGroupId(group.Id).ToList();
                group.YearlySpectionItemInfos = GetYearlySpectionItemInfosByGroupId(group.Id).ToList();
                group.RepairEquipmentInfos = GetRepairEquipmentInfosByGrouId(group.Id).ToList();
            }
            return plan;
        }

        private static int InsertPlan(IDbConnection conn, IDbTransaction tx, ResPlanInfo plan)
        {
            // The plan row is inserted first so its new id can parent the tree. The caller stores
            // the returned id on the plan.
            int id = DbHelper.Insert(conn, tx, "PlanInfo", PlanCols, DbHelper.Params(plan));
            SaveTree(conn, tx, id, plan, false);
            return id;
        }

        /// <summary>
        /// Inserts the plan's systems and the items of its groups; the groups themselves are
        /// inserted, or where keepGroups and a group has an id, updated in place. The new ids are
        /// set on the systems, inner types and groups.
        /// </summary>
        private static void SaveTree(IDbConnection conn, IDbTransaction tx, int planId, ResPlanInfo plan, bool keepGroups)
        {
            // Null child lists count as empty at every level. Each insert overwrites the object's
            // Id with the new row's id.
            foreach (var system in plan.PlatformSystemInfos ?? new List<PlatformSystemInfo>())
            {
                int systemId = system.Id = DbHelper.Insert(conn, tx, "PlanSystemInfo", SystemCols, DbHelper.Params(system, new { PlanId = planId }));
                foreach (var inerType in system.PlatformSystemInerTypeInfos ?? new List<PlatformSystemInerTypeInfo>())
                {
                    // The parent id is set before each insert so the child row is written with it.
                    inerType.PlatformSystemInfoId = systemId;
                    int id = inerType.Id = DbHelper.Insert(conn, tx, "PlanSystemInerTypeInfo", InerTypeCols, DbHelper.Params(inerType));
                    // Devices also store the system id directly; documents and software store only
                    // the inner type.
                    PlanDb.InsertAll(conn, tx, "PlanSystemDeviceInfo", SystemDeviceCols, inerType.PlatformSystemDeviceInfos, d => { d.InnerTypeId = id; d.PlatformSystemId = systemId; });
                    PlanDb.InsertAll(conn, tx, "PlanSystemDocmentInfo", SystemDocmentCols, inerType.PlatformSystemDocmentInfos, d => d.InerTypeId = id);
                    PlanDb.InsertAll(conn, tx, "PlanSystemSoftWareInfo", SystemSoftWareCols, inerType.PlatformSystemSoftWareInfos, s => s.InerTypeId = id);
                }
            }
            foreach (var group in plan.PlanGroupInfos ?? new List<PlanGroupInfo>())
            {
                // PlanId is set before both the update and the insert, so the update's PlanId
                // guard binds this plan.
                group.PlanId = planId;
                int id = group.Id;
                // A group is inserted when groups are not kept, when it has no id, or when the
                // update matches no row. For example, id 6 from another plan matches nothing and
                // becomes a new group with a new id.
                if (!keepGroups || id <= 0 || conn.Execute("UPDATE PlanGroupInfo SET " + DbHelper.SetSql(GroupCols) + " WHERE Id = @Id AND PlanId = @PlanId", DbHelper.Params(group), tx) == 0)
                    id = group.Id = DbHelper.Insert(conn, tx, "PlanGroupInfo", GroupCols, DbHelper.Params(group));
                // Items are always inserted fresh. ModifyPlanInfo deleted the old items first, and
                // in every other case the group is new.
                PlanDb.InsertAll(conn, tx, "PlanEquipmentInfo", EquipmentCols, group.PlatformEquipmentInfos, e => e.PlatformConfigGorupId = id);
                PlanDb.InsertAll(conn, tx, "PlanParameterInfo", ParameterCols, group.PlatformParameterInfos, p => p.PlatformConfigGroupId = id);
                PlanDb.InsertAll(conn, tx, "PlanDocmentInfo", DocmentCols, group.DocmentInfos, d => d.PlatformConfigGorupId = id);
                PlanDb.InsertAll(conn, tx, "PlanSoftWareInfo", SoftWareCols, group.SoftWareInfos, s => s.PlatformConfigGorupId = id);
                PlanDb.InsertAll(conn, tx, "PlanYearlySpectionItemInfo", YearlyItemCols, group.YearlySpectionItemInfos, y => y.GroupId = id);
            }
        }
    }
}
