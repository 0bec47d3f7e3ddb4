/*
 * Stores returned-device rows keyed by a Type and an F_KId, and produces grouped repair counts for
 * a time window. Adds and edits take a list and run one Dapper statement per item inside a
 * DbHelper transaction. They report success only when the total of affected rows equals the list
 * length. The statistics read picks one of four fixed grouping queries by index and pages its rows
 * through DbHelper.Page, largest counts first.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class RebackDeviceInfoService : IRebackDeviceInfoService
    {
        /// <summary>
        /// This SET list covers the same columns as the INSERT in AddRebackDeviceInfo, so a column
        /// must be added to or removed from both.
        /// </summary>
        private const string Columns = "Type = @Type, F_KId = @F_KId, PlatformConfigId = @PlatformConfigId, DeviceId = @DeviceId, DeviceName = @DeviceName, DeviceModel = @DeviceModel, DeviceNo = @DeviceNo, XulieNo = @XulieNo, Describe = @Describe, Unit = @Unit, Num = @Num, ManufacturerId = @ManufacturerId, ManufacturerName = @ManufacturerName, FactoryInfoId = @FactoryInfoId, FactoryInfoName = @FactoryInfoName, IsBackToPurchase = @IsBackToPurchase";

        /// <summary>
        /// Per statickey: the grouped columns of the repair orders in the time range.
        /// </summary>
        private static readonly string[] Statistics =
        {
            "o.CustomerInfoId AS CustomerId, c.Name AS CustomerName, COUNT(*) AS Num FROM RepairOrderInfo o LEFT JOIN CustomerInfo c ON c.Id = o.CustomerInfoId WHERE o.SubmitDate BETWEEN @Start AND @End GROUP BY o.CustomerInfoId, c.Name",
            "o.PlatCarConfigId AS PlatformConfigId, p.CarNo, COUNT(*) AS Num FROM RepairOrderInfo o LEFT JOIN PlatformCarConfigInfo p ON p.Id = o.PlatCarConfigId WHERE o.SubmitDate BETWEEN @Start AND @End GROUP BY o.PlatCarConfigId, p.CarNo",
            "o.PlatformSystemId AS PlatformSystemInfoId, s.TypeId AS PlatformSystemTypeId, s.TypeName AS PlatformSystemTypeName, COUNT(*) AS Num FROM RepairOrderInfo o LEFT JOIN PlatformSystemInfo s ON s.Id = o.PlatformSystemId WHERE o.SubmitDate BETWEEN @Start AND @End GROUP BY o.PlatformSystemId, s.TypeId, s.TypeName",
            "e.ObjId AS DeviceId, e.OldeName AS DeviceName, e.OldModel AS DeviceModel, COUNT(*) AS Num FROM RepairEquipmentInfo e JOIN RepairOrderInfo o ON o.Id = e.RepairOrderId WHERE o.SubmitDate BETWEEN @Start AND @End GROUP BY e.ObjId, e.OldeName, e.OldModel"
        };

        public bool AddRebackDeviceInfo(List<RebackDeviceInfo> infos)
        {
            // Each item inserts one row, so the result is true only when every item was written.
            return DbHelper.InTransaction((conn, transaction) => conn.Execute(
                "INSERT INTO RebackDeviceInfo (Type, F_KId, PlatformConfigId, DeviceId, DeviceName, DeviceModel, DeviceNo, XulieNo, Describe, Unit, Num, ManufacturerId, ManufacturerName, FactoryInfoId, FactoryInfoName, IsBackToPurchase) VALUES (@Type, @F_KId, @PlatformConfigId, @DeviceId, @DeviceName, @DeviceModel, @DeviceNo, @XulieNo, @Describe, @Unit, @Num, @ManufacturerId, @ManufacturerName, @FactoryInfoId, @FactoryInfoName, @IsBackToPurchase)",
                infos, transaction) == infos.Count);
        }

        public bool ModifyRebackDeviceInfo(List<RebackDeviceInfo> infos)
        {
            // Each info must carry its Id, and an Id that matches nothing lowers the total and
            // gives false.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("UPDATE RebackDeviceInfo SET " + Columns + " WHERE Id = @Id", infos, transaction) == infos.Count);
        }

        public IEnumerable<RebackDeviceInfo> GetRebackDeviceInfosByPage(int pageIndex, int pageSize, int type, int fkId, out int totalCount)
        {
            // Both Type and F_KId must match exactly, and rows are paged in Id order.
            return DbHelper.Page<RebackDeviceInfo>("*", "RebackDeviceInfo", "Type = @Type AND F_KId = @FkId", "Id",
                new { Type = type, FkId = fkId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<RepairStaticInfo> GetRepairStaticInfos(int pageIndex, int pageSize, int statickey, DateTime startTime, DateTime endTime, out int totalCount)
        {
            // Index 0 groups by customer, 1 by platform car configuration, 2 by platform system
            // and 3 by repaired device. Any other value yields null with totalCount 0, so callers
            // must check for null.
            if (statickey < 0 || statickey >= Statistics.Length)
            {
                totalCount = 0;
                return null;
            }
            // The chosen fragment becomes a derived table g, so paging and Num DESC apply to the
            // grouped rows, while "1 = 1" keeps them all. BETWEEN includes both startTime and
            // endTime.
            return DbHelper.Page<RepairStaticInfo>("*", "(SELECT " + Statistics[statickey] + ") g", "1 = 1", "Num DESC",
                new { Start = startTime, End = endTime }, pageIndex, pageSize, out totalCount);
        }
    }
}
