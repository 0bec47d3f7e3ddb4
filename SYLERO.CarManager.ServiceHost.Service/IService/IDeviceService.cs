/*
 * Declares three groups of operations: device types, device models and device records. Each group
 * has lookups, an existence check by a name or number, and add, modify and delete calls, with
 * deletes taking a list of entities.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IDeviceService
    {
        IEnumerable<DeviceType> GetAllDeviceTypes();
        IEnumerable<DeviceType> GetDeviceTypes();
        DeviceType GetDeviceTypeById(int id);
        bool IsHaveDeviceType(string typeName);
        /// <summary>
        /// Returns an int, whereas adding a device model returns a bool, so callers of the two add
        /// methods have to handle different result types.
        /// </summary>
        int AddDeviceType(DeviceType deviceType);
        bool ModifyDeviceType(DeviceType deviceType);
        bool DeletDeviceType(List<DeviceType> deviceTypes);

        IEnumerable<DeviceModel> GetDeviceModelsByPage(int pageIndex, int pageSize, string keyWord, out int total);
        DeviceModel GetDeviceModelById(int id);
        bool IsHaveDeviceModel(string modelName);
        bool AddDeviceModel(DeviceModel deviceModel);
        bool ModifyDeviceModel(DeviceModel deviceModel);
        bool DeletDeviceModel(List<DeviceModel> deviceModels);

        /// <summary>
        /// Pages devices by a keyword and a type id together, and returns the count through total.
        /// </summary>
        IEnumerable<ResDeviceInfo> GetDevicesByPage(int pageIndex, int pageSize, string keyWord, int typeId, out int total);
        ResDeviceInfo GetDeviceInfoByNo(string no);
        ResDeviceInfo GetDeviceInfoById(int id);
        IEnumerable<ResDeviceInfo> GetDeviceInfoByTypeId(int typeId);
        bool IsHaveDeviceInfo(string no);
        /// <summary>
        /// Takes a ResDeviceInfo and returns an int, like AddDeviceType and unlike
        /// ModifyDeviceInfo, which returns a bool.
        /// </summary>
        int AddDeviceInfo(ResDeviceInfo deviceInfo);
        bool ModifyDeviceInfo(ResDeviceInfo deviceInfo);
        bool DeletDeviceInfo(List<ResDeviceInfo> deviceInfos);
    }
}
