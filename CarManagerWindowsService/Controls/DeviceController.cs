/*
 * Serves HTTP endpoints for reading and maintaining three kinds of records: device types, device
 * models and device info entries (stock devices), all through one IDeviceService held by the
 * controller. Each action first checks the caller's token with Session.Instance.CheckeToken and
 * returns a TokenError result if it fails. Otherwise the action calls the service and wraps the
 * outcome in CustomResult. Read actions take plain query parameters. Write actions receive a
 * QueryParam whose Data is JSON that is deserialized into entities. Add and modify actions check
 * that a name or number is unique before writing, and delete actions confirm that every listed id
 * exists before one batch call. Exceptions are logged and returned as Fail results that carry the
 * exception message.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace CarManagerWindowsService.Controls
{
    /// <summary>
    /// Web API builds a controller per request, so each request gets its own DeviceService instance
    /// from the field initializer, shared by whichever action runs.
    /// </summary>
    public class DeviceController : ApiController
    {
        /// <summary>
        /// 设备网络服务
        /// </summary>
        private IDeviceService deviceService = (new DeviceService());

        #region 设备类型相关
        /// <summary>
        /// 获取所有设备类型信息
        /// </summary>
        [HttpGet]
        public CustomResult GetAllDeviceTypes(string token)
        {
            try
            {
                // The token is checked before any service lookup, so a caller with a bad token
                // gets TokenError and the device data is never queried.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                IEnumerable<DeviceType> deviceTypes = deviceService.GetDeviceTypes();
                // Only a null result counts as a service failure and yields Fail with no message;
                // an empty sequence still returns Success with an empty list.
                if (deviceTypes == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(deviceTypes);
            }
            catch (Exception ex)
            {
                // Any exception from the token check or the service ends here: it is logged at
                // Error level and the message goes back to the client as a normal Fail result
                // rather than an HTTP error.
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("询设备类型数据时异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据id获取设备类型
        /// </summary>
        [HttpGet]
        public CustomResult GetDeviceTypeById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A missing id gives null here, which is turned into a Fail whose text contains
                // the requested id.
                DeviceType deviceType = deviceService.GetDeviceTypeById(id);
                if (deviceType == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的设备类型", id));
                }
                return CustomResult.Success(deviceType);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据id获取设备类型时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加设备类型
        /// </summary>
        [HttpPost]
        public CustomResult AddDeviceType(QueryParam param)
        {
            try
            {
                // Deserialization runs before the token check, so a null Data or malformed JSON
                // throws into the catch and returns Fail with the exception text, not TokenError.
                DeviceType deviceType = JsonConvert.DeserializeObject<DeviceType>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Names must be unique across device types; a duplicate TypeName is rejected
                // before any insert, and the message names the duplicate.
                if (deviceService.IsHaveDeviceType(deviceType.TypeName))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的设备类型了", deviceType.TypeName));
                }
                int status = deviceService.AddDeviceType(deviceType);
                // The service signals failure with -1; any other value is returned unchanged as
                // the success payload.
                if (status == -1)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(status);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("添加设备类型时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改设备类型
        /// </summary>
        [HttpPost]
        public CustomResult ModyfyDeviceType(QueryParam param)
        {
            try
            {
                // As in AddDeviceType, parsing comes before the token check, so bad JSON surfaces
                // as a Fail with the exception message.
                DeviceType deviceType = JsonConvert.DeserializeObject<DeviceType>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The stored record is loaded by the payload's Id so the rename check below can
                // compare against the current name. An unknown Id stops the update here.
                var oldDeviceType=deviceService.GetDeviceTypeById(deviceType.Id);
                if (oldDeviceType == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的设备类型", deviceType.Id));
                }
                // Uniqueness is only queried when the name changes. Example: type 3 stored as "A"
                // and sent as "A" skips IsHaveDeviceType, so it doesn't collide with itself, while
                // sending "B" calls IsHaveDeviceType("B") and fails if another type already uses
                // it.
                if (!deviceType.TypeName.Equals(oldDeviceType.TypeName) && deviceService.IsHaveDeviceType(deviceType.TypeName ))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的设备类型了", deviceType.TypeName));
                }


                if (!deviceService.ModifyDeviceType(deviceType))
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The payload on success is the literal true, not the updated entity.
                return CustomResult.Success(true);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("修改设备类型时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除设备类型
        /// </summary>
        [HttpPost]
        public CustomResult DeleteDeviceType(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of device types; only the Id of each element is used
                // by the checks below before the whole list goes to the service.
                List<DeviceType> deviceTypes = JsonConvert.DeserializeObject<List<DeviceType>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Every id is checked before DeletDeviceType is called. The first unknown id ends
                // the action with that id in the message, and the delete call is never made.
                foreach (var deviceType in deviceTypes)
                {
                    if (deviceService.GetDeviceTypeById(deviceType.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的设备类型", deviceType.Id));
                    }

                }
                // A false result is always reported with the same fixed message about stock or
                // material data under the node or its children; the controller itself does not
                // check which cause applied.
                bool flag = deviceService.DeletDeviceType(deviceTypes);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, "要删除节点或子节点存在库存数据或者存在物料信息，不能删除");
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("删除设备类型时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion

        #region 设备型号相关
        /// <summary>
        /// 分页查询设备型号信息
        /// </summary>
        [HttpGet]
        public CustomResult GetDeviceModelsByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The service fills total through the out parameter; the initial 0 only meets the
                // definite-assignment rule.
                int total = 0;
                IEnumerable<DeviceModel> deviceModels = deviceService.GetDeviceModelsByPage(pageIndex,
                    pageSize, keyWord, out total);
                if (deviceModels == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The page index is echoed back, Count() enumerates the returned sequence to give
                // the number of items on this page, and total is the overall count from the
                // service.
                return CustomResult.Success(pageIndex, deviceModels.Count(), total, deviceModels);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("分页查询设备型号数据时异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    
        /// <summary>
        /// 根据id获取设备型号
        /// </summary>
        [HttpGet]
        public CustomResult GetDeviceModelById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A null model means the id is unknown, and the message includes that id.
                DeviceModel deviceModel = deviceService.GetDeviceModelById(id);
                if (deviceModel == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的设备型号", id));
                }
                return CustomResult.Success(deviceModel);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据id获取设备型号时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加设备型号
        /// </summary>
        [HttpPost]
        public CustomResult AddDeviceModel(QueryParam param)
        {
            try
            {
                // Unlike AddDeviceType, the model service returns a bool, so success carries true
                // rather than a status value.
                DeviceModel deviceModel = JsonConvert.DeserializeObject<DeviceModel>(param.Data.ToString());
               
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Model names are unique across models; a duplicate ModelName is rejected before
                // AddDeviceModel runs.
                if (deviceService.IsHaveDeviceModel(deviceModel.ModelName))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的设备型号了", deviceModel.ModelName));
                }
                bool flag = deviceService.AddDeviceModel(deviceModel);
                if (!flag )
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("添加设备型号时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改设备型号
        /// </summary>
        [HttpPost]
        public CustomResult ModyfyDeviceModel(QueryParam param)
        {
            try
            {
                DeviceModel deviceModel = JsonConvert.DeserializeObject<DeviceModel>(param.Data.ToString());
    
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                 // The existing model is fetched by the payload's Id, both to confirm it exists
                 // and to get the stored name for the rename comparison.
                 var oldDeviceModel=deviceService.GetDeviceModelById(deviceModel.Id);
                if (oldDeviceModel == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的设备型号", deviceModel.Id));
                }
                // IsHaveDeviceModel is only asked when ModelName differs from the stored one, so
                // saving a model under its own name is allowed.
                if (!deviceModel.ModelName.Equals(oldDeviceModel.ModelName) && deviceService.IsHaveDeviceModel(deviceModel.ModelName))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的设备型号了", deviceModel.ModelName));
                }
               

                bool flag = deviceService.ModifyDeviceModel(deviceModel);
                if ( !flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("修改设备型号时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除设备型号
        /// </summary>
        [HttpPost]
        public CustomResult DeleteDeviceModel(QueryParam param)
        {
            try
            {
                // Data is a JSON array; the token is read separately from param after
                // deserialization, so malformed Data fails before the token is checked.
                List<DeviceModel> deviceModels = JsonConvert.DeserializeObject<List<DeviceModel>>(param.Data.ToString());
                string token=param.Token;

                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // All ids are checked first, so one unknown id blocks the whole batch and the
                // message names that id.
                foreach (var deviceModel in deviceModels)
                {
                    if (deviceService.GetDeviceModelById(deviceModel.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的设备型号", deviceModel.Id));
                    }

                }
                // On false this action returns Fail with no message, whereas the type and
                // device-info deletes give an explanatory text.
                bool flag = deviceService.DeletDeviceModel(deviceModels);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("删除设备型号时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion

        #region 设备库存相关
        /// <summary>
        /// 分页查询设备信息
        /// </summary>
        /// <param name="typeId">设备类型id</param>
        [HttpGet]
        public CustomResult GetDevicesByPage(int pageIndex, int pageSize, string keyWord, int typeId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // total is an out value set by the service to the full count of matches for
                // keyWord and typeId.
                int total = 0;
                // typeId is passed to the service alongside the keyword to narrow the paging query
                // to one device type.
                IEnumerable<ResDeviceInfo> devices = deviceService.GetDevicesByPage(pageIndex,
                    pageSize, keyWord, typeId, out total);
                if (devices == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The response carries the echoed page index, the item count of this page from
                // Count() and the overall total.
                return CustomResult.Success(pageIndex, devices.Count(), total, devices);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("分页查询设备数据时异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据编码查询设备信息
        /// </summary>
        [HttpGet]
        public CustomResult GetDeviceInfoByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The lookup is by the device's number string, and a null result gives a Fail that
                // names that number.
                ResDeviceInfo device = deviceService.GetDeviceInfoByNo(no);
                if (device == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到编码为{0}的设备", no));
                }
                return CustomResult.Success(device);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据编码获取设备信息时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据id查询设备信息
        /// </summary>
        [HttpGet]
        public CustomResult GetDeviceInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Same lookup as the number-based action but keyed by numeric id, returning the
                // same ResDeviceInfo shape.
                ResDeviceInfo device = deviceService.GetDeviceInfoById(id);
                if (device == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的设备", id));
                }
                return CustomResult.Success(device);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据id获取设备信息时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加设备信息
        /// </summary>
        [HttpPost]
        public CustomResult AddDeviceInfo(QueryParam param)
        {
            try
            {
                // Device info uses the ResDeviceInfo shape for both input and output, so the JSON
                // in Data is expected to match it.
                ResDeviceInfo deviceInfo = JsonConvert.DeserializeObject<ResDeviceInfo>(param.Data.ToString());
               
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Device numbers (No) must be unique, and an existing number stops the insert with
                // a message naming it.
                if (deviceService.IsHaveDeviceInfo(deviceInfo.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的设备了", deviceInfo.No));
                }
                int status = deviceService.AddDeviceInfo(deviceInfo);
                // As with device types, -1 is the service's failure sentinel; other status values
                // are returned as the success payload.
                if (status == -1)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(status);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("添加设备信息时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改设备信息
        /// </summary>
        [HttpPost]
        public CustomResult ModifyDeviceInfo(QueryParam param)
        {
            try
            {
                ResDeviceInfo deviceInfo = JsonConvert.DeserializeObject<ResDeviceInfo>(param.Data.ToString());
    
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The current record is loaded by Id to confirm it exists and to get its stored No
                // for the uniqueness check.
                var oldDeviceInfo=deviceService.GetDeviceInfoById(deviceInfo.Id);
                if (oldDeviceInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的设备", deviceInfo.Id));
                }
                // Only a changed No is checked against existing devices. Example: device 5 keeping
                // No "X" skips the check, while changing it to "Y" fails if "Y" belongs to another
                // device.
                if (!deviceInfo.No.Equals(oldDeviceInfo.No) && deviceService.IsHaveDeviceInfo(deviceInfo.No ))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的设备了", deviceInfo.No));
                }
                

                bool flag = deviceService.ModifyDeviceInfo(deviceInfo);
                if ( !flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("修改设备信息时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除设备信息
        /// </summary>
        [HttpPost]
        public CustomResult DeleteDeviceInfo(QueryParam param)
        {
            try
            {
                // Data is a JSON array of device info entries; each element only needs a valid Id
                // for the checks and the batch call.
                List<ResDeviceInfo> deviceInfos = JsonConvert.DeserializeObject<List<ResDeviceInfo>>(param.Data.ToString());
                string token=param.Token;

                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Every id must exist before DeletDeviceInfo is called, and the first missing one
                // aborts the request with its id.
                foreach (var deviceInfo in deviceInfos)
                {
                    if (deviceService.GetDeviceInfoById(deviceInfo.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的设备", deviceInfo.Id));
                    }

                }
                bool flag = deviceService.DeletDeviceInfo(deviceInfos);
                if (!flag)
                {
                    // Any false from the service is reported with this fixed message about stock
                    // data; the controller does not tell it apart from other failure causes.
                    return CustomResult.Fail(ResultCode.Fail, "库存中存在该物料的数据，不能删除");
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("删除设备信息时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据设备类型id获取设备信息
        /// </summary>
        /// <param name="typeId">设备类型id</param>
        [HttpGet]
        public CustomResult GetDeviceInfoByTypeId(int typeId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Returns every device with the given type id.
                IEnumerable<ResDeviceInfo> device = deviceService.GetDeviceInfoByTypeId(typeId);
                // Only null is treated as not found; an empty sequence for a type with no devices
                // is returned as Success.
                if (device == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到typeId为{0}的设备", typeId));
                }
                return CustomResult.Success(device);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据typeId获取设备信息时发生异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
    }
}
