/*
 * Keeps device types, device models and devices, with each device's factory links in
 * ResDeviceFactoryInfo. Device reads share one select over ResDeviceInfo, with LEFT JOINs for the
 * type, factory and manufacturer names; WithFactories then attaches each device's links with one
 * more query per device. Device writes run in DbHelper.InTransaction: the device row goes first so
 * its Id is known, then SaveFactories replaces the links. Deletes of types and of devices first
 * look for dependent rows (devices of the type, stock of the device) and refuse the whole batch
 * when any is found.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// FactoryInfo is joined twice, as f for FactoryId and m for ManufacturerId, so both names
        /// come back; the LEFT JOINs keep devices whose type or factory has no matching row, with
        /// null names.
        /// </summary>
        private const string DeviceSelect = "d.*, t.TypeName, f.FactoryName, m.FactoryName AS ManufacturerName";
        private const string DeviceFrom = "ResDeviceInfo d LEFT JOIN DeviceType t ON t.Id = d.TypeId LEFT JOIN FactoryInfo f ON f.Id = d.FactoryId LEFT JOIN FactoryInfo m ON m.Id = d.ManufacturerId";
        /// <summary>
        /// SET list for ModifyDeviceInfo; it names the same columns as the insert in AddDeviceInfo
        /// and must stay in step with it.
        /// </summary>
        private const string DeviceColumns = "No = @No, TypeId = @TypeId, Brand = @Brand, Model = @Model, Name = @Name, Unit = @Unit, Describe = @Describe, ExtendEx = @ExtendEx, IsAssembly = @IsAssembly, AssemblyId = @AssemblyId, FactoryId = @FactoryId, ManufacturerId = @ManufacturerId, MainParameter = @MainParameter, SellName = @SellName, SellModel = @SellModel";

        #region 设备类型
        public IEnumerable<DeviceType> GetAllDeviceTypes()
        {
            return DbHelper.Query<DeviceType>("SELECT * FROM DeviceType ORDER BY Id");
        }

        public IEnumerable<DeviceType> GetDeviceTypes()
        {
            // Gives the same result as GetAllDeviceTypes; no filter is applied.
            return GetAllDeviceTypes();
        }

        public DeviceType GetDeviceTypeById(int id)
        {
            return DbHelper.QueryFirst<DeviceType>("SELECT * FROM DeviceType WHERE Id = @Id", new { Id = id });
        }

        public bool IsHaveDeviceType(string typeName)
        {
            // Matches the whole name exactly, across all types whatever their parent.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM DeviceType WHERE TypeName = @TypeName", new { TypeName = typeName }) > 0;
        }

        public int AddDeviceType(DeviceType deviceType)
        {
            return DbHelper.Insert("INSERT INTO DeviceType (TypeName, ParentId) VALUES (@TypeName, @ParentId)", deviceType);
        }

        public bool ModifyDeviceType(DeviceType deviceType)
        {
            return DbHelper.Execute("UPDATE DeviceType SET TypeName = @TypeName, ParentId = @ParentId WHERE Id = @Id", deviceType) > 0;
        }

        /// <summary>
        /// Deletes the types with all their sub-types, unless a device of one of them exists.
        /// </summary>
        public bool DeletDeviceType(List<DeviceType> deviceTypes)
        {
            // All types are loaded once, so the sub-type walk below runs in memory.
            var all = GetAllDeviceTypes().ToList();
            var ids = new HashSet<int>(deviceTypes.Select(p => p.Id));
            int count;
            // Grows ids to its closure under ParentId: each pass adds the children of every id
            // held, and the loop ends on a pass that adds none. Example: with types 1 (parent 0),
            // 2 (parent 1) and 3 (parent 2), deleting [1] gives {1}, then {1,2}, then {1,2,3},
            // then no growth, so three rows are deleted.
            do
            {
                count = ids.Count;
                ids.UnionWith(all.Where(p => ids.Contains(p.ParentId)).Select(p => p.Id));
            } while (ids.Count > count);
            // One parameter object per id, so Dapper runs each statement once per id.
            var param = ids.Select(id => new { Id = id }).ToList();
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // A device of any collected type returns false before any row is deleted.
                if (param.Sum(p => conn.ExecuteScalar<int>("SELECT COUNT(*) FROM ResDeviceInfo WHERE TypeId = @Id", p, transaction)) > 0)
                    return false;
                // The number of deleted rows is not checked; the result is true once the device
                // check has passed.
                conn.Execute("DELETE FROM DeviceType WHERE Id = @Id", param, transaction);
                return true;
            });
        }
        #endregion

        #region 设备型号
        public IEnumerable<DeviceModel> GetDeviceModelsByPage(int pageIndex, int pageSize, string keyWord, out int total)
        {
            // DbHelper.Like's result is used as the LIKE pattern, against ModelName only.
            return DbHelper.Page<DeviceModel>("*", "DeviceModel", "ModelName LIKE @Key", "Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out total);
        }

        public DeviceModel GetDeviceModelById(int id)
        {
            return DbHelper.QueryFirst<DeviceModel>("SELECT * FROM DeviceModel WHERE Id = @Id", new { Id = id });
        }

        public bool IsHaveDeviceModel(string modelName)
        {
            // Exact match on ModelName.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM DeviceModel WHERE ModelName = @ModelName", new { ModelName = modelName }) > 0;
        }

        public bool AddDeviceModel(DeviceModel deviceModel)
        {
            return DbHelper.Execute("INSERT INTO DeviceModel (ModelName) VALUES (@ModelName)", deviceModel) > 0;
        }

        public bool ModifyDeviceModel(DeviceModel deviceModel)
        {
            return DbHelper.Execute("UPDATE DeviceModel SET ModelName = @ModelName WHERE Id = @Id", deviceModel) > 0;
        }

        public bool DeletDeviceModel(List<DeviceModel> deviceModels)
        {
            // True only when every id removed a row; a repeated or missing id makes the count fall
            // short.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM DeviceModel WHERE Id = @Id", deviceModels, transaction) == deviceModels.Count);
        }
        #endregion

        #region 设备
        public IEnumerable<ResDeviceInfo> GetDevicesByPage(int pageIndex, int pageSize, string keyWord, int typeId, out int total)
        {
            // The keyword is matched against number, name and model; a typeId of 0 drops the type
            // filter.
            return WithFactories(DbHelper.Page<ResDeviceInfo>(DeviceSelect, DeviceFrom,
                "(d.No LIKE @Key OR d.Name LIKE @Key OR d.Model LIKE @Key) AND (@TypeId = 0 OR d.TypeId = @TypeId)", "d.Id",
                new { Key = DbHelper.Like(keyWord), TypeId = typeId }, pageIndex, pageSize, out total));
        }

        public ResDeviceInfo GetDeviceInfoByNo(string no)
        {
            // When several devices share this number, only the first in Id order is returned.
            return QueryDevices("d.No = @No", new { No = no }).FirstOrDefault();
        }

        public ResDeviceInfo GetDeviceInfoById(int id)
        {
            return QueryDevices("d.Id = @Id", new { Id = id }).FirstOrDefault();
        }

        public IEnumerable<ResDeviceInfo> GetDeviceInfoByTypeId(int typeId)
        {
            // Matches this exact type only; devices of its sub-types are not included.
            return QueryDevices("d.TypeId = @TypeId", new { TypeId = typeId });
        }

        public bool IsHaveDeviceInfo(string no)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM ResDeviceInfo WHERE No = @No", new { No = no }) > 0;
        }

        public int AddDeviceInfo(ResDeviceInfo deviceInfo)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // The INSERT and SELECT SCOPE_IDENTITY() run as one batch, so ExecuteScalar
                // returns the new row's Id; it is written to deviceInfo before SaveFactories,
                // which stamps the links with it.
                deviceInfo.Id = conn.ExecuteScalar<int>("INSERT INTO ResDeviceInfo (No, TypeId, Brand, Model, Name, Unit, Describe, ExtendEx, IsAssembly, AssemblyId, FactoryId, ManufacturerId, MainParameter, SellName, SellModel) VALUES (@No, @TypeId, @Brand, @Model, @Name, @Unit, @Describe, @ExtendEx, @IsAssembly, @AssemblyId, @FactoryId, @ManufacturerId, @MainParameter, @SellName, @SellModel); SELECT CAST(SCOPE_IDENTITY() AS INT)", deviceInfo, transaction);
                SaveFactories(conn, transaction, deviceInfo);
                return deviceInfo.Id;
            });
        }

        public bool ModifyDeviceInfo(ResDeviceInfo deviceInfo)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // When no row has this Id, the method returns false before the links are touched.
                if (conn.Execute("UPDATE ResDeviceInfo SET " + DeviceColumns + " WHERE Id = @Id", deviceInfo, transaction) == 0)
                    return false;
                SaveFactories(conn, transaction, deviceInfo);
                return true;
            });
        }

        /// <summary>
        /// Deletes the devices and their factory links, unless one of them has stock.
        /// </summary>
        public bool DeletDeviceInfo(List<ResDeviceInfo> deviceInfos)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                // A device with any StockInfo row of positive Num blocks the whole batch, and
                // nothing is deleted.
                if (deviceInfos.Sum(p => conn.ExecuteScalar<int>("SELECT COUNT(*) FROM StockInfo WHERE DeviceId = @Id AND Num > 0", p, transaction)) > 0)
                    return false;
                // Links are deleted first, so none is left pointing at a removed device.
                conn.Execute("DELETE FROM ResDeviceFactoryInfo WHERE DeviceId = @Id", deviceInfos, transaction);
                // True only when every device id removed one row; a repeated id in the list makes
                // this false.
                return conn.Execute("DELETE FROM ResDeviceInfo WHERE Id = @Id", deviceInfos, transaction) == deviceInfos.Count;
            });
        }

        private static List<ResDeviceInfo> QueryDevices(string where, object param)
        {
            // where is spliced into the SQL text, so callers pass only fixed conditions and keep
            // the values in param.
            return WithFactories(DbHelper.Query<ResDeviceInfo>("SELECT " + DeviceSelect + " FROM " + DeviceFrom + " WHERE " + where + " ORDER BY d.Id", param));
        }

        /// <summary>
        /// Reads each device's factory links into DeviceFactoryInfos.
        /// </summary>
        private static List<ResDeviceInfo> WithFactories(List<ResDeviceInfo> devices)
        {
            foreach (var device in devices)
            {
                // Dapper reads @Id from the device's Id; FactoryName is null for a link with no
                // matching FactoryInfo row.
                device.DeviceFactoryInfos = DbHelper.Query<ResDeviceFactoryInfo>(
                    "SELECT l.*, f.FactoryName FROM ResDeviceFactoryInfo l LEFT JOIN FactoryInfo f ON f.Id = l.FactoryId WHERE l.DeviceId = @Id ORDER BY l.Id", device);
            }
            return devices;
        }

        /// <summary>
        /// Replaces the device's factory links with those it carries.
        /// </summary>
        private static void SaveFactories(System.Data.IDbConnection conn, System.Data.IDbTransaction transaction, ResDeviceInfo deviceInfo)
        {
            // Delete-then-insert replaces the full set, so a device whose list is empty ends up
            // with no links.
            conn.Execute("DELETE FROM ResDeviceFactoryInfo WHERE DeviceId = @Id", deviceInfo, transaction);
            // A null list counts as empty; only FactoryId is taken from each link, and DeviceId is
            // always the device's own Id.
            var links = (deviceInfo.DeviceFactoryInfos ?? new List<ResDeviceFactoryInfo>()).Select(p => new { DeviceId = deviceInfo.Id, p.FactoryId }).ToList();
            // Dapper runs the insert once per link, so an empty list inserts nothing.
            conn.Execute("INSERT INTO ResDeviceFactoryInfo (DeviceId, FactoryId) VALUES (@DeviceId, @FactoryId)", links, transaction);
        }
        #endregion
    }
}
