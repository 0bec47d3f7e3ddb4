/*
 * Stores repair orders with three child tables (files, deal records and equipment) through the
 * RowTable descriptions in its static fields, each child row linked to its order by RepairOrderId.
 * Writes run inside DbHelper.InTransaction, and the order row is written first because its id is
 * what the child saves need. Reads share Select and From, which add platform system, customer, car
 * number and staff names by left joins. The detail read then loads the three child lists as
 * further queries on the same connection. A replacement listed in the order's equipment can also
 * be written into the car's configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class RepairOrderService : IRepairOrderService
    {
        /// <summary>
        /// No history column is given, so Insert writes only RepairOrderId and these columns, and
        /// Rows filters on x.RepairOrderId.
        /// </summary>
        private static readonly RowTable Files = new RowTable("RepairOrderFileInfo", "RepairOrderId", null, "FileName, FilePath, FileSize, Type");
        /// <summary>
        /// The custom select adds DealPersonName by a left join, so a record whose staff row is
        /// gone still comes back, with a null name.
        /// </summary>
        private static readonly RowTable Recodes = new RowTable("RepairOrderDealRecodeInfo", "RepairOrderId", null, "DealPersonId, DealDate, Status, Remake, Reason, Extend, ExtendEx",
            "SELECT x.*, s.Name AS DealPersonName FROM RepairOrderDealRecodeInfo x LEFT JOIN StaffInfo s ON s.Id = x.DealPersonId");
        private static readonly RowTable Equipments = new RowTable("RepairEquipmentInfo", "RepairOrderId", null,
            "PlanTaskId, OldeName, NewName, OldeNo, NewNo, OldModel, NewModel, ObjId, NewObjId, OldBrand, NewBrand, FK_Id, PlatSystemId, InerTypeId, GroupId, Operation, Type, OldSerialNumber, NewSerialNumber, MainParameter, StaffId");
        /// <summary>
        /// Files, Recodes and Equipments are its children, so Orders.Delete first deletes the child
        /// rows of the given orders and only then the orders.
        /// </summary>
        private static readonly RowTable Orders = new RowTable("RepairOrderInfo", null, null,
            "DispatchInfoId, No, Name, PlatformSystemId, CustomerInfoId, PlatCarConfigId, Contacts, ContactWayOne, ContactWayTwo, Status, Description, Remake, SubmitStaffId, SubmitDate, AssignorId, AssignorDate, DealStaffId, PlanDealStartDate, PlanDealEndDate, ActualStartDate, ActualEndDate, DealRemrk",
            null, Files, Recodes, Equipments);
        /// <summary>
        /// The columns a status change writes.
        /// </summary>
        private static readonly RowTable Dealing = new RowTable("RepairOrderInfo", null, null,
            "Status, AssignorId, AssignorDate, DealStaffId, PlanDealStartDate, PlanDealEndDate, ActualStartDate, ActualEndDate, DealRemrk");

        /// <summary>
        /// StaffInfo is joined three times (s1, s2, s3) so that submitter, assignor and dealer
        /// names come back as separate columns.
        /// </summary>
        private const string Select = "o.*, ps.SystemName AS PlatformSystemName, ps.SystemNo AS platformSystemNo, cu.Name AS CustomerName, pc.CarNo, s1.Name AS SubmitStaffName, s2.Name AS AssignorName, s3.Name AS DealStaffName";
        /// <summary>
        /// Every join is a LEFT JOIN, so an order whose system, customer, car or staff row is
        /// missing is still listed, with nulls in those name columns.
        /// </summary>
        private const string From = "RepairOrderInfo o LEFT JOIN PlatformSystemInfo ps ON ps.Id = o.PlatformSystemId LEFT JOIN CustomerInfo cu ON cu.Id = o.CustomerInfoId LEFT JOIN PlatformCarConfigInfo pc ON pc.Id = o.PlatCarConfigId"
            + " LEFT JOIN StaffInfo s1 ON s1.Id = o.SubmitStaffId LEFT JOIN StaffInfo s2 ON s2.Id = o.AssignorId LEFT JOIN StaffInfo s3 ON s3.Id = o.DealStaffId";

        /// <summary>
        /// Returns the new order id.
        /// </summary>
        public int AddRepairOrderInfo(RepairOrderInfo entity)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // The order goes in first; each Save below gets its new id as parentId.
                int id = Orders.Insert(conn, transaction, entity);
                // Save updates items that carry an Id and inserts the rest, then deletes rows
                // under the order that it did not keep; a null list is saved as an empty one.
                Files.Save(conn, transaction, entity.FileInfos, id, false);
                Equipments.Save(conn, transaction, entity.RepairEquipmentInfos, id, false);
                Recodes.Save(conn, transaction, entity.DealRecodeInfos, id, false);
                return id;
            });
        }

        /// <summary>
        /// Saves the order with its files and equipment; deal records are only ever added.
        /// </summary>
        public bool ModifyRepairOrderInfo(RepairOrderInfo entity)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // When no order row has entity.Id, the method returns before any child list is
                // touched.
                if (Orders.Update(conn, transaction, entity) == 0)
                    return false;
                Files.Save(conn, transaction, entity.FileInfos, entity.Id, false);
                Equipments.Save(conn, transaction, entity.RepairEquipmentInfos, entity.Id, false);
                // Only deal records with Id 0 are inserted; stored records are never updated or
                // removed here, whatever the client sends for them.
                entity.DealRecodeInfos.Where(r => r.Id == 0).ToList().ForEach(r => Recodes.Insert(conn, transaction, r, entity.Id));
                return true;
            });
        }

        /// <summary>
        /// The deal record of the step is the new one the client sent (Id 0), else one made from
        /// DealRemrk; it is dated now and made by LoginStaffId unless it names its person.
        /// </summary>
        public bool ChangeStatus(RepairOrderInfo entity)
        {
            var recode = entity.DealRecodeInfos.LastOrDefault(r => r.Id == 0) ?? new RepairOrderDealRecodeInfo { Remake = entity.DealRemrk };
            recode.Status = entity.Status;
            recode.DealDate = DateTime.Now;
            if (recode.DealPersonId == 0)
                recode.DealPersonId = entity.LoginStaffId;
            // The record is inserted only after the update found the order, so a missing order
            // leaves no deal record behind. The record object is filled in before the transaction,
            // so the entity passed in is changed even when this returns false.
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Dealing lists only the status and dealing columns, so the order's other columns
                // keep their stored values whatever the entity holds.
                if (Dealing.Update(conn, transaction, entity) == 0)
                    return false;
                Recodes.Insert(conn, transaction, recode, entity.Id);
                return true;
            });
        }

        public bool DeleteRepairOrder(List<RepairOrderInfo> entities)
        {
            // Duplicates are removed so the count compares with rows actually deleted: ids 5, 5, 7
            // become [5, 7], and the result is true when both rows existed. An empty list gives 0
            // == 0, which is true.
            var ids = entities.Select(e => e.Id).Distinct().ToList();
            return DbHelper.InTransaction((conn, transaction) => Orders.Delete(conn, transaction, ids) == ids.Count);
        }

        public IEnumerable<RepairOrderDealRecodeInfo> GetRepairOrderDealRecodeInfos(int repairOrderId)
        {
            using (var conn = DbHelper.GetConnection())
            {
                // Oldest first, since Rows orders by x.Id; null transaction because this read runs
                // outside any transaction.
                return Recodes.Rows<RepairOrderDealRecodeInfo>(conn, null, repairOrderId);
            }
        }

        public RepairOrderInfo GetRepairOrderInfoById(int id)
        {
            using (var conn = DbHelper.GetConnection())
            {
                // When no order has the id, null is returned and no child list is queried.
                var order = conn.Query<RepairOrderInfo>("SELECT " + Select + " FROM " + From + " WHERE o.Id = @Id", new { Id = id }).FirstOrDefault();
                if (order != null)
                {
                    order.FileInfos = Files.Rows<RepairOrderFileInfo>(conn, null, id);
                    order.DealRecodeInfos = Recodes.Rows<RepairOrderDealRecodeInfo>(conn, null, id);
                    order.RepairEquipmentInfos = Equipments.Rows<RepairEquipmentInfo>(conn, null, id);
                }
                return order;
            }
        }

        public IEnumerable<RepairOrderInfo> GetRepairOrderInfoByDispatchId(int pageIndex, int pageSize, int dispatchId, out int total)
        {
            // Orders of one dispatch, newest first.
            return DbHelper.Page<RepairOrderInfo>(Select, From, "o.DispatchInfoId = @Id", "o.Id DESC", new { Id = dispatchId }, pageIndex, pageSize, out total);
        }

        public IEnumerable<RepairOrderInfo> GetRepairOrderInfoByPage(int pageIndex, int pageSize, int staffId, string keyWord, out int total)
        {
            // An empty staffId filter is 0, which matches every order; any other value keeps
            // orders that staff member submitted, assigned or deals with.
            return DbHelper.Page<RepairOrderInfo>(Select, From,
                "(o.No LIKE @Key OR o.Name LIKE @Key OR pc.CarNo LIKE @Key) AND (@StaffId = 0 OR o.SubmitStaffId = @StaffId OR o.AssignorId = @StaffId OR o.DealStaffId = @StaffId)",
                "o.Id DESC", new { Key = DbHelper.Like(keyWord), StaffId = staffId }, pageIndex, pageSize, out total);
        }

        public IEnumerable<RepairOrderInfo> GetRepairOrderInfoByPage(int pageIndex, int pageSize, RepairOrderInfo entity, out int total)
        {
            // No and Name are always matched with LIKE, so rows whose No or Name is NULL never
            // match. Each id or status filter is skipped when its value is 0.
            return DbHelper.Page<RepairOrderInfo>(Select, From,
                "o.No LIKE @No AND o.Name LIKE @Name AND (@Status = 0 OR o.Status = @Status) AND (@CustomerInfoId = 0 OR o.CustomerInfoId = @CustomerInfoId) AND (@PlatCarConfigId = 0 OR o.PlatCarConfigId = @PlatCarConfigId)"
                + " AND (@SubmitStaffId = 0 OR o.SubmitStaffId = @SubmitStaffId) AND (@DealStaffId = 0 OR o.DealStaffId = @DealStaffId) AND (@DispatchInfoId = 0 OR o.DispatchInfoId = @DispatchInfoId)",
                "o.Id DESC", new { No = DbHelper.Like(entity.No), Name = DbHelper.Like(entity.Name), entity.Status, entity.CustomerInfoId, entity.PlatCarConfigId, entity.SubmitStaffId, entity.DealStaffId, entity.DispatchInfoId },
                pageIndex, pageSize, out total);
        }

        public bool IsHaveRepairOrderInfo(string no)
        {
            // Counts every order with that exact No.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM RepairOrderInfo WHERE No = @No", new { No = no }) > 0;
        }

        public int OrderMaxId()
        {
            // COALESCE makes an empty table give 0 instead of NULL.
            return DbHelper.Scalar<int>("SELECT COALESCE(MAX(Id), 0) FROM RepairOrderInfo");
        }

        /// <summary>
        /// Each replacement puts its new device in place of the old one (DeviceId ObjId) in the
        /// inner type InerTypeId of a system, or else in the group GroupId, of configuration
        /// PlatCarConfigId, which is first kept as a history version. False when the
        /// configuration is not there or no replacement found its device.
        /// </summary>
        public bool ModifyPlatformConfigByRepairOrderInfo(RepairOrderInfo entity)
        {
            // Only replace operations change the configuration; other equipment operations are
            // ignored here.
            var replaced = entity.RepairEquipmentInfos.Where(e => e.Operation == OperationType.Replace).ToList();
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // An unknown configuration returns false before any device row is touched.
                var stored = PlatformConfigService.LoadLive(conn, transaction, entity.PlatCarConfigId);
                if (stored == null)
                    return false;
                int changed = 0;
                foreach (var e in replaced)
                {
                    // changed sums affected rows, so one replacement can add more than 1. For
                    // example, a replacement with InerTypeId 3 updating one device row and a group
                    // replacement matching none give changed = 1, which is enough for true.
                    changed += e.InerTypeId > 0
                        ? conn.Execute("UPDATE PlatformSystemDeviceInfo SET DeviceId = @NewObjId, DeviceNo = @NewNo, DeviceModel = @NewModel, DeviceName = @NewName, Brand = @NewBrand WHERE InnerTypeId = @InerTypeId AND DeviceId = @ObjId", e, transaction)
                        : conn.Execute("UPDATE PlatformEquipmentInfo SET DeviceId = @NewObjId, Name = @NewName, No = @NewNo, Model = @NewModel, SerialNumber = @NewSerialNumber, MainParameter = @MainParameter WHERE PlatformConfigGorupId = @GroupId AND DeviceId = @ObjId", e, transaction);
                }
                // stored was read before the updates, so SaveHistory gets the state from before
                // the replacements. No history is written when nothing matched.
                if (changed > 0)
                    PlatformConfigService.SaveHistory(conn, transaction, stored, stored.Id);
                return changed > 0;
            });
        }
    }
}
