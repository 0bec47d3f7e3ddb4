/*
 * Reports on out-storage orders by joining their material lines with the order, device, device
 * type and customer, and keeps only confirmed orders through the shared OutFrom and OutDone
 * fragments. Paged reports pass a select list, a filter and grouping columns to PageGroups.
 * PageGroups wraps the grouped query as a derived table and hands it to DbHelper.Page. The two
 * history queries and the per-project and per-contract breakdowns each run a single query instead.
 * Every parameter object carries Sure, because OutDone and the in-storage history both refer to
 * @Sure.
 */
using System;
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Statistics over the issued lines of out-storage orders and the confirmed lines of
    /// in-storage orders (status Sure, neither deleted nor voided).
    /// </summary>
    public class StatisticsService : IStatisticsService
    {
        /// <summary>
        /// The inner join requires the line's order. The left joins keep lines whose device, device
        /// type or customer row is missing, leaving those columns null.
        /// </summary>
        private const string OutFrom = "OutMaterialInfo m JOIN OutStorageInfo o ON o.Id = m.OutStorageId LEFT JOIN ResDeviceInfo d ON d.Id = m.DeviceId LEFT JOIN DeviceType t ON t.Id = d.TypeId LEFT JOIN CustomerInfo c ON c.No = o.CustomerNo";
        /// <summary>
        /// Counts only orders at status Sure. A null IsDelete or IsToTovoid counts as 0, so orders
        /// where those were never set are included.
        /// </summary>
        private const string OutDone = "o.Statue = @Sure AND COALESCE(o.IsDelete, 0) = 0 AND COALESCE(o.IsToTovoid, 0) = 0";
        /// <summary>
        /// Built for grouping by m.DeviceId. The MIN wrappers pick the device's single name, code,
        /// type and model, and MIN(m.Id) supplies the Id column that PageGroups orders by.
        /// </summary>
        private const string DeviceSum = "MIN(m.Id) AS Id, m.DeviceId, MIN(d.Name) AS DeviceName, MIN(d.No) AS DeviceCode, MIN(t.TypeName) AS DeviceType, MIN(d.Model) AS Model, SUM(m.Num) AS Num";
        /// <summary>
        /// The customer name comes from the customer table when the order's CustomerNo matches a
        /// row there, and otherwise from the name stored on the order.
        /// </summary>
        private const string OutHistory = "m.DeviceId, o.OutPersonName AS PersonName, o.ApprovalPersonName, o.DateTime AS OperTime, o.ApplicatDate AS AplicateTime, o.No AS StoragerNo, m.Num, o.ProjectName, o.ContractNo AS OrderNo, c.Id AS CustomerId, COALESCE(c.Name, o.CustomerName) AS CustomerName";
        private const int Sure = (int)StatueType.Sure;

        public IEnumerable<OutDeviceStatistic> GetDeviceStatisticByTime(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string keyword, out int totalCount)
        {
            // Gives totals per device over orders whose DateTime lies between startTime and
            // endTime, both ends included, where the device name or code matches the keyword.
            // Devices missing from ResDeviceInfo are compared as empty strings.
            return PageGroups<OutDeviceStatistic>(DeviceSum, "o.DateTime >= @Start AND o.DateTime <= @End AND (COALESCE(d.Name, '') LIKE @Key OR COALESCE(d.No, '') LIKE @Key)", "m.DeviceId",
                new { Sure, Start = startTime, End = endTime, Key = DbHelper.Like(keyword) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<DeviceHistory> DeviceInStorageHistory(int pageIndex, int pageSize, int deviceId, DateTime startTime, DateTime endTime, out int totalCount)
        {
            // In-storage lines come from Material and InStorageInfo under the same status, delete
            // and void rules as OutDone. A line's Num is its QualifiedNum, or its Num when no
            // qualified count was set. Rows are ordered by the order's DateTime.
            return DbHelper.Page<DeviceHistory>("mm.DeviceId, i.InPersonName AS PersonName, i.StockPersonName AS ApprovalPersonName, i.DateTime AS OperTime, i.ApplicatDate AS AplicateTime, i.No AS StoragerNo, COALESCE(mm.QualifiedNum, mm.Num) AS Num, i.ContractNo AS OrderNo",
                "Material mm JOIN InStorageInfo i ON i.Id = mm.InStorageId",
                "i.Statue = @Sure AND COALESCE(i.IsDelete, 0) = 0 AND COALESCE(i.IsToTovoid, 0) = 0 AND mm.DeviceId = @DeviceId AND i.DateTime >= @Start AND i.DateTime <= @End", "i.DateTime",
                new { Sure, DeviceId = deviceId, Start = startTime, End = endTime }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<DeviceHistory> DeviceOutStorageHistory(int pageIndex, int pageSize, int deviceId, DateTime startTime, DateTime endTime, out int totalCount)
        {
            return DbHelper.Page<DeviceHistory>(OutHistory, OutFrom, OutDone + " AND m.DeviceId = @DeviceId AND o.DateTime >= @Start AND o.DateTime <= @End", "o.DateTime",
                new { Sure, DeviceId = deviceId, Start = startTime, End = endTime }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ContractInfo> GetAllOrders()
        {
            // Not filtered by status or deletion: returns every ContractInfo row in Id order.
            return DbHelper.Query<ContractInfo>("SELECT * FROM ContractInfo ORDER BY Id");
        }

        public IEnumerable<OrderAndProjectOfDevice> GetOrderAndProjectOfDeviceStatistic(int pageIndex, int pageSize, int deviceId, out int totalCount)
        {
            // Returns one row per project and contract pair the device was issued to, with the
            // summed quantity. For example, two lines of 3 and 4 under the same pair give Num 7.
            return PageGroups<OrderAndProjectOfDevice>("MIN(m.Id) AS Id, o.ProjectName, o.ContractNo AS OrderNo, SUM(m.Num) AS Num", "m.DeviceId = @DeviceId", "o.ProjectName, o.ContractNo",
                new { Sure, DeviceId = deviceId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<OutDeviceStatistic> GetOutDeviceStatisticByProject(int pageIndex, int pageSize, string keyword, out int totalCount)
        {
            return PageGroups<OutDeviceStatistic>(DeviceSum + ", o.ProjectNo, o.ProjectName", "(COALESCE(o.ProjectNo, '') LIKE @Key OR COALESCE(o.ProjectName, '') LIKE @Key)", "o.ProjectNo, o.ProjectName, m.DeviceId",
                new { Sure, Key = DbHelper.Like(keyword) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<OutDeviceStatistic> GetOutDeviceStatisticByOrderNo(int pageIndex, int pageSize, string contractNo, int customerId, out int totalCount)
        {
            // A customerId of 0 turns the customer filter off. Lines whose order has no matching
            // customer group under a null CustomerId, so they appear only when the filter is off.
            return PageGroups<OutDeviceStatistic>(DeviceSum + ", o.ContractNo AS OrderNo, c.Id AS CustomerId, MIN(COALESCE(c.Name, o.CustomerName)) AS CustomerName",
                "COALESCE(o.ContractNo, '') LIKE @Key AND (@CustomerId = 0 OR c.Id = @CustomerId)", "o.ContractNo, c.Id, m.DeviceId",
                new { Sure, Key = DbHelper.Like(contractNo), CustomerId = customerId }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<OutDeviceStatistic> GetOutDeviceStatisticsGoupByType(int deviceId, string projectNo)
        {
            // Unpaged: returns all contract and customer groups of one device within exactly one
            // ProjectNo, sorted by contract.
            return DbHelper.Query<OutDeviceStatistic>("SELECT " + DeviceSum + ", o.ProjectNo, MIN(o.ProjectName) AS ProjectName, o.ContractNo AS OrderNo, c.Id AS CustomerId, MIN(COALESCE(c.Name, o.CustomerName)) AS CustomerName FROM " + OutFrom +
                " WHERE " + OutDone + " AND m.DeviceId = @DeviceId AND o.ProjectNo = @ProjectNo GROUP BY m.DeviceId, o.ProjectNo, o.ContractNo, c.Id ORDER BY o.ContractNo",
                new { Sure, DeviceId = deviceId, ProjectNo = projectNo });
        }

        public IEnumerable<DeviceHistory> GetHistoryOutDeviceStatisticsGoupByContract(int deviceId, string contractNo, int customerId)
        {
            return DbHelper.Query<DeviceHistory>("SELECT " + OutHistory + " FROM " + OutFrom + " WHERE " + OutDone + " AND m.DeviceId = @DeviceId AND o.ContractNo = @ContractNo AND (@CustomerId = 0 OR c.Id = @CustomerId) ORDER BY o.DateTime",
                new { Sure, DeviceId = deviceId, ContractNo = contractNo, CustomerId = customerId });
        }

        /// <summary>
        /// One page of the issued out-storage lines that match where, summed per groupBy.
        /// </summary>
        private static List<T> PageGroups<T>(string select, string where, string groupBy, object param, int pageIndex, int pageSize, out int totalCount)
        {
            // The grouped query becomes the derived table g, so DbHelper.Page pages and counts
            // groups rather than lines. Its own filter is the always-true 1 = 1, and it orders by
            // each group's MIN(m.Id).
            return DbHelper.Page<T>("*", string.Format("(SELECT {0} FROM {1} WHERE {2} AND {3} GROUP BY {4}) g", select, OutFrom, OutDone, where, groupBy),
                "1 = 1", "Id", param, pageIndex, pageSize, out totalCount);
        }
    }
}
