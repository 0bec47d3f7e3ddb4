/*
 * Declares the stock operations in six groups: in-storage records, out-storage records, extend
 * records of device stock, stock per device, storage positions of devices, and files of in-storage
 * records.
 */
using System;
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IStockService
    {
        /// <summary>
        /// IsHaveInStorage checks a number. AddInStorageInfo returns an int, while modify and
        /// delete return bool; delete takes a list.
        /// </summary>
        bool IsHaveInStorage(string no);
        int AddInStorageInfo(InStorageInfo inStorage);
        bool ModyfyInStorage(InStorageInfo inStorage);
        bool DeleteInStorage(List<InStorageInfo> inStorages);
        InStorageInfo GetInStorageById(int id);
        /// <summary>
        /// This paged overload takes a time range, a StorDateQuerType and an applicatNo as separate
        /// arguments. The next overload and StorGetInStoragesByPage take a StorageQueryParam
        /// instead; all three give a count in totalCount.
        /// </summary>
        IEnumerable<InStorageInfo> GetInStoragesByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, StorDateQuerType queryType, string applicatNo, out int totalCount);
        IEnumerable<InStorageInfo> GetInStoragesByPage(StorageQueryParam param, out int totalCount);
        IEnumerable<InStorageInfo> StorGetInStoragesByPage(StorageQueryParam param, out int totalCount);
        /// <summary>
        /// ChangeInStorageStatue returns an int, and ChangeIsInput returns a bool.
        /// </summary>
        int ChangeInStorageStatue(InStorageInfo inStorage);
        bool ChangeIsInput(InStorageInfo inStorage);

        /// <summary>
        /// Mirrors the in-storage group for OutStorageInfo, and adds a lookup by number.
        /// </summary>
        int AddOutStorageInfo(OutStorageInfo outStorage);
        bool ModyfyOutStorage(OutStorageInfo outStorage);
        bool DeleteOutStorage(List<OutStorageInfo> outStorages);
        OutStorageInfo GetOutStorageById(int id);
        OutStorageInfo GetOutStorageByNo(string no);
        IEnumerable<OutStorageInfo> GetOutStoragesByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, StorDateQuerType queryType, string applicatNo, out int totalCount);
        IEnumerable<OutStorageInfo> GetOutStoragesByPage(StorageQueryParam param, out int totalCount);
        /// <summary>
        /// Takes a StorageQueryParam together with a StatueType status.
        /// </summary>
        IEnumerable<OutStorageInfo> QueryAllOutStarageByStatus(StorageQueryParam param, StatueType status, out int totalCount);
        int ChangeOutStorageStatue(OutStorageInfo outStorage);
        bool ChangeOutIsInput(OutStorageInfo outStorage);

        /// <summary>
        /// Extend records are read back by inMaterialInfoId. Add and modify each return an int.
        /// </summary>
        int AddDeviceStockExtend(ResDeviceStockExtend item);
        int ModifyDeviceStockExtend(ResDeviceStockExtend item);
        IEnumerable<ResDeviceStockExtend> GetResDeviceStockExtendByInMaterialInfoId(int inMaterialInfoId);

        /// <summary>
        /// Two paged overloads: one takes a deviceTypeId and a key word, the other a DeviceStock as
        /// the filter.
        /// </summary>
        IEnumerable<StockInfo> GetStoragesByPage(int pageIndex, int pageSize, int deviceTypeId, string keyWord, out int totalCount);
        IEnumerable<StockInfo> GetStoragesByPage(int pageIndex, int pageSize, DeviceStock stock, out int totalCount);
        StockInfo GetStorageById(int id);
        StockInfo GetStorageByDevieId(int deviceId);
        IEnumerable<StockInfo> GetAllStockHaveNums();

        /// <summary>
        /// Position records are read back one at a time by id, or as a list by deviceId.
        /// </summary>
        int AddPostionOfStockInfo(PositionOfDeviceStoreInfo stock);
        bool ModifyPostionOfStockInfo(PositionOfDeviceStoreInfo stock);
        bool DeletePostionOfStockInfo(PositionOfDeviceStoreInfo stock);
        PositionOfDeviceStoreInfo GetPositionOfDeviceStoreInfo(int id);
        IEnumerable<PositionOfDeviceStoreInfo> GetPositionOfDeviceStoreInfosByDeviceId(int deviceId);

        /// <summary>
        /// Files are listed by instorageId; AddInStorageFile returns an int.
        /// </summary>
        IEnumerable<InStorageFile> GetInStorageFilesByInstorageId(int instorageId);
        int AddInStorageFile(InStorageFile file);
        bool DeleteInStorageFile(InStorageFile file);
    }
}
