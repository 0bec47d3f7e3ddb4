/*
 * Manages system types over Web API, following the same pattern as the project endpoints: token
 * check through Session.Instance.CheckeToken, a service call, and a CustomResult reply. Add,
 * modify and delete actions parse JSON from QueryParam.Data and reject duplicate type names or
 * missing Ids first. After success they send "FF18" followed by "01", "02" or "03" to every
 * connected client key. One read lists all system types, and another lists software records for a
 * type Id through the second service. Exceptions are logged at Warn level and returned as Fail
 * with the exception message.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using System;
using SYLERO.CarManager.ServiceHost.Common;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class SystemTypeController : ApiController
    {
        /// <summary>
        /// Both services are created per controller instance; _systemService is used only by
        /// GetSoftWareInfosByTypeId.
        /// </summary>
        private ISystemTypeService _productTypeService = new SystemTypeService();
        private ISystemService _systemService = new SystemService();
        /// <summary>
        /// 添加系统类型
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddSystemType(QueryParam param)
        {
            try
            {
                SystemType systemType = JsonConvert.DeserializeObject<SystemType>(param.Data.ToString());
                //安全验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // A type name already in use stops the add before AddProductType runs.
                if (_productTypeService.IsHaveProductTypeName(systemType.TypeName))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在名称为{systemType.TypeName}的系统类型了");
                }
                // AddProductType returns the new Id, with -1 meaning failure. On success that Id
                // is the payload, for example Success(17), rather than a bool as in the other
                // write actions.
                int newId = _productTypeService.AddProductType(systemType);
                if (newId == -1) return CustomResult.Fail(ResultCode.Fail);
                // Iterates over a snapshot of the client keys and sends each one "FF1801".
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01", "FF18"), ip);
                }
                return CustomResult.Success(newId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "添加系统类型信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 修改系统类型
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifySystemType(QueryParam param)
        {
            try
            {
                SystemType systemType = JsonConvert.DeserializeObject<SystemType>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The type must still exist by Id before it is updated.
                SystemType oldType = _productTypeService.GetProductTypeById(systemType.Id);
                if (oldType == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "修改的系统类型已经不存在");
                }
                // The duplicate check applies only when the name changes. != is an ordinal,
                // case-sensitive comparison, so renaming "Abc" to "ABC" still queries
                // IsHaveProductTypeName.
                if (oldType.TypeName != systemType.TypeName && _productTypeService.IsHaveProductTypeName(systemType.TypeName))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在名称为{systemType.TypeName}的系统类型了");
                }
                bool result = _productTypeService.ModifyProductType(systemType);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // Sends "FF1802" to each connected client key after a successful update.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}02", "FF18"), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "修改系统；类型信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除系统类型信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteSystemType(QueryParam param)
        {
            try
            {
                // Here Data is a JSON array of system types, not a single object.
                List<SystemType> systemTypes = JsonConvert.DeserializeObject<List<SystemType>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Each Id is verified first, and the first missing one aborts the request before
                // DeleteProductType runs. An empty list skips this loop.
                foreach (var systemType in systemTypes)
                {
                    if (_productTypeService.GetProductTypeById(systemType.Id)== null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{systemType.Id}的系统类型");
                    }

                }
                bool result = _productTypeService.DeleteProductType(systemTypes);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Sends "FF1803" to each connected client key after the delete succeeds.
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}03", "FF18"), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "删除系统类型信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///查询系统类型
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetSystemTypes(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Only a null result counts as failure; an empty list is returned as success.
                var result = _productTypeService.GetProductTypes();
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "查询系统类型数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Returns the software records of one type from _systemService. Only a null result is
        /// reported as not found, with the type Id in the message.
        /// </summary>
        [HttpGet]
        public CustomResult GetSoftWareInfosByTypeId(int typeId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var result = _systemService.GetSoftWareInfosByTypeId(typeId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没有找到TypeId为{typeId}的软件");
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "根据TypeId获取软件时发生异常", ex);
                // As in the other actions, the exception message is returned to the caller after
                // being logged.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
