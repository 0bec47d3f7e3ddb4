/*
 * Declares statistics queries on devices, each returning a collection: out-device figures by time,
 * project, contract number or type, in and out storage history of one device, and the orders and
 * projects tied to a device.
 */
using System;
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IStatisticsService
    {
        /// <summary>
        /// Paged members take pageIndex and pageSize and give a count in totalCount. GetAllOrders,
        /// GetOutDeviceStatisticsGoupByType and GetHistoryOutDeviceStatisticsGoupByContract take no
        /// paging arguments.
        /// </summary>
        IEnumerable<OutDeviceStatistic> GetDeviceStatisticByTime(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string keyword, out int totalCount);
        IEnumerable<DeviceHistory> DeviceInStorageHistory(int pageIndex, int pageSize, int deviceId, DateTime startTime, DateTime endTime, out int totalCount);
        IEnumerable<DeviceHistory> DeviceOutStorageHistory(int pageIndex, int pageSize, int deviceId, DateTime startTime, DateTime endTime, out int totalCount);
        /// <summary>
        /// Returns ContractInfo items.
        /// </summary>
        IEnumerable<ContractInfo> GetAllOrders();
        IEnumerable<OrderAndProjectOfDevice> GetOrderAndProjectOfDeviceStatistic(int pageIndex, int pageSize, int deviceId, out int totalCount);
        IEnumerable<OutDeviceStatistic> GetOutDeviceStatisticByProject(int pageIndex, int pageSize, string keyword, out int totalCount);
        IEnumerable<OutDeviceStatistic> GetOutDeviceStatisticByOrderNo(int pageIndex, int pageSize, string contractNo, int customerId, out int totalCount);
        IEnumerable<OutDeviceStatistic> GetOutDeviceStatisticsGoupByType(int deviceId, string projectNo);
        IEnumerable<DeviceHistory> GetHistoryOutDeviceStatisticsGoupByContract(int deviceId, string contractNo, int customerId);
    }
}
