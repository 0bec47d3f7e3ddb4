/*
 * Keeps one record per repair order or plan task, keyed by RepairOrderOrTaskId with Type, pointing
 * at a copy of the car's configuration. PlatformConfigService makes that copy with SaveHistory
 * before the record is inserted; a modify deletes the old copy and saves a new one in the same
 * transaction. Find is shared by the modify and the detail read. The status change is a
 * conditional update that works only while the stored status equals the one the caller read.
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
    /// The configuration a repair order or plan task leaves a car in, kept as a history version
    /// of the car's configuration (HistoryPlatformCarConfigId), with who repaired and who
    /// approved it. One record per repair order or task (RepairOrderOrTaskId with Type).
    /// </summary>
    public class RepairPlatformCarInfoConfigService : IRepairPlatformCarInfoConfigService
    {
        /// <summary>
        /// No parent or history column, so Insert writes just these columns and Update matches on
        /// Id.
        /// </summary>
        private static readonly RowTable Records = new RowTable("RepairPlatformCarInfoConfigInfo", null, null,
            "RepairOrderOrTaskId, Type, PlatformCarInfoConfigId, HistoryPlatformCarConfigId, Status, RepairStaffId, RepairDate, RepairApproveStaffId, RepairApproveDate");

        /// <summary>
        /// r.Status is also read as CurrentStatus, so an entity read here carries the status that
        /// ChangeStatus compares against.
        /// </summary>
        private const string Select = "r.*, r.Status AS CurrentStatus, c.PlatformCarInfoId, c.CarNo, c.LastYearlyInspectionDate, c.DateOfProduction, c.Bogie, c.TectonicSpeed, c.MaximumSpeed, c.CustomerInfoId,"
            + " c.IsHistory, c.HistoryPlatformCarConfigInfoId, u.Name AS CustomerName, s1.Name AS RepairStaffName, s2.Name AS RepairApproveStaffName";
        /// <summary>
        /// The car columns come from the configuration copy (HistoryPlatformCarConfigId), not from
        /// the live configuration.
        /// </summary>
        private const string From = "RepairPlatformCarInfoConfigInfo r LEFT JOIN PlatformCarConfigInfo c ON c.Id = r.HistoryPlatformCarConfigId LEFT JOIN CustomerInfo u ON u.Id = c.CustomerInfoId"
            + " LEFT JOIN StaffInfo s1 ON s1.Id = r.RepairStaffId LEFT JOIN StaffInfo s2 ON s2.Id = r.RepairApproveStaffId";
        /// <summary>
        /// Starts with a space so it can be appended straight after a table alias.
        /// </summary>
        private const string Key = " WHERE r.RepairOrderOrTaskId = @RepairOrderOrTaskId AND r.Type = @Type";

        public bool IsHave(int repairOrderOrTaskId, RepairPlatformCarInfoConfigType type)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM RepairPlatformCarInfoConfigInfo r" + Key, new { RepairOrderOrTaskId = repairOrderOrTaskId, Type = type }) > 0;
        }

        /// <summary>
        /// Returns the new record's id.
        /// </summary>
        public int AddRepairPlatformCarInfoConfigInfo(RepairPlatformCarInfoConfigInfo entity)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // The copy is saved first so that the record row is inserted already pointing at
                // it.
                entity.HistoryPlatformCarConfigId = PlatformConfigService.SaveHistory(conn, transaction, entity, entity.PlatformCarInfoConfigId);
                return Records.Insert(conn, transaction, entity);
            });
        }

        /// <summary>
        /// Replaces the stored configuration version of the record with the one sent; returns the
        /// record's id, or -1 when there is no record.
        /// </summary>
        public int ModifyRepairPlatformCarInfoConfigInfo(RepairPlatformCarInfoConfigInfo entity)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // Looked up inside the transaction by order or task and Type; the entity's own Id
                // is not used to find it.
                var stored = Find(conn, transaction, entity.RepairOrderOrTaskId, entity.Type);
                if (stored == null)
                    return -1;
                // The previous copy is removed before the new one is saved, so the record never
                // keeps more than one copy.
                PlatformConfigService.Configs.Delete(conn, transaction, new[] { stored.HistoryPlatformCarConfigId });
                // Taking the stored Id makes Records.Update write to the row that was found.
                entity.Id = stored.Id;
                entity.HistoryPlatformCarConfigId = PlatformConfigService.SaveHistory(conn, transaction, entity, entity.PlatformCarInfoConfigId);
                Records.Update(conn, transaction, entity);
                return entity.Id;
            });
        }

        /// <summary>
        /// Writes the new status, approved by LoginStaffId now, when the stored status is still
        /// CurrentStatus.
        /// </summary>
        public bool ChangeStatus(RepairPlatformCarInfoConfigInfo entity)
        {
            // Returns false both when there is no record and when the status has already moved on.
            // For example, with CurrentStatus 1 and Status 2, a second caller sending the same
            // values finds Status = 2 and updates nothing. The approval date comes from GETDATE(),
            // the database server's clock.
            return DbHelper.Execute("UPDATE RepairPlatformCarInfoConfigInfo SET Status = @Status, RepairApproveStaffId = @LoginStaffId, RepairApproveDate = GETDATE() WHERE RepairOrderOrTaskId = @RepairOrderOrTaskId AND Type = @Type AND Status = @CurrentStatus",
                new { entity.Status, entity.LoginStaffId, entity.RepairOrderOrTaskId, entity.Type, entity.CurrentStatus }) > 0;
        }

        public RepairPlatformCarInfoConfigInfo GetRepairPlatformCarInfoConfigInfo(int repairOrderOrTaskId, RepairPlatformCarInfoConfigType type)
        {
            using (var conn = DbHelper.GetConnection())
            {
                var entity = Find(conn, null, repairOrderOrTaskId, type);
                // The found record and its copy's id go to LoadTree, and its result is returned.
                return entity == null ? null : PlatformConfigService.LoadTree(conn, null, entity, entity.HistoryPlatformCarConfigId);
            }
        }

        public IEnumerable<RepairPlatformCarInfoConfigInfo> GetRepairPlatformCarInfoConfigInfosOfRepairBypage(int pageIndex, int pageSize, int platformConfigId, out int total)
        {
            // Records made from one live configuration, newest first.
            return DbHelper.Page<RepairPlatformCarInfoConfigInfo>(Select, From, "r.PlatformCarInfoConfigId = @Id", "r.Id DESC",
                new { Id = platformConfigId }, pageIndex, pageSize, out total);
        }

        private static RepairPlatformCarInfoConfigInfo Find(IDbConnection conn, IDbTransaction transaction, int repairOrderOrTaskId, RepairPlatformCarInfoConfigType type)
        {
            // The transaction parameter lets Modify read within its own transaction; when several
            // rows share the key, the first one returned is used.
            return conn.Query<RepairPlatformCarInfoConfigInfo>("SELECT " + Select + " FROM " + From + Key, new { RepairOrderOrTaskId = repairOrderOrTaskId, Type = type }, transaction).FirstOrDefault();
        }
    }
}
