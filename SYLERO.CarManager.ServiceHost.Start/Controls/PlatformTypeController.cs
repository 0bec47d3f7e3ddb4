/*
 * Web API controller for listing, fetching, adding, modifying and deleting platform car types, and
 * for listing the platform cars under a type. Every action first validates the caller's session
 * token through Session.Instance.CheckeToken. It then delegates to the IPlatformCarTypeService and
 * wraps the outcome in a CustomResult. Any exception is logged and returned as a Fail carrying the
 * exception message. After a successful add, modify or delete, the controller pushes a command
 * string over the socket server to every connected client: "FF17" followed by "01", "02" or "03"
 * respectively.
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

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class PlatformTypeController : ApiController
    {
        /// <summary>
        /// The service is constructed directly with the controller rather than injected, so every
        /// action in this class uses this concrete PlatformCarTypeService.
        /// </summary>
        private IPlatformCarTypeService _platformTypeService = new PlatformCarTypeService();
        [HttpGet]
        public CustomResult GetAllPlatformTypes(string token)
        {
            try
            {
                // A rejected token short-circuits with ResultCode.TokenError and a message asking
                // the user to log in again; no service call is made.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var platformTypes = _platformTypeService.GetPlatformCarTypes();
                // Only a null result counts as failure here; an empty collection from the service
                // is still returned as Success.
                if(platformTypes==null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(platformTypes);
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "查询平台车类型数据时异常", ex);
                // The raw exception message is sent back to the client, while the full exception
                // goes to the log.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetPlatformTypeById(int id,string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var platformType = _platformTypeService.GetPlatformCarTypeById(id);
                if(platformType==null)
                {
                    // Not found is reported as a plain Fail with the requested id in the message,
                    // e.g. id 7 yields a message naming Id 7.
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的平台车类型", id));
                }
                return CustomResult.Success(platformType);
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取平台车类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult AddPlatformType(QueryParam param)
        {
            try
            {
                // The JSON body is parsed before the token is checked, so malformed Data throws
                // and comes back as Fail even when the token is invalid.
                var platformType = JsonConvert.DeserializeObject<PlatformCarType>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Type names must be unique; the existence check and the insert are separate
                // service calls.
                if(_platformTypeService.IsHavePlatformCarType(platformType.TypeName))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的平台车类型", platformType.TypeName));
                }
                int newId = _platformTypeService.AddPlatformCarType(platformType);

                // AddPlatformCarType signals failure with -1; any other value is the new record's
                // id and is returned to the caller.
                if(newId==-1)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Keys are copied with ToList so the loop walks a snapshot rather than the live
                // client collection while messages are sent. For an add, each client receives
                // "FF1701".
                foreach (int key in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    string command = "FF17";
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01", command), key);
                }
                return CustomResult.Success(newId);
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加平台车类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyPlatformType(QueryParam param)
        {
            try
            {
                var platformType = JsonConvert.DeserializeObject<PlatformCarType>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The record to modify is identified solely by the Id inside the posted payload.
                var oldPlatformType = _platformTypeService.GetPlatformCarTypeById(platformType.Id);
                if (oldPlatformType == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的平台车类型", platformType.Id));
                }
                // The duplicate-name check runs only when the name changed, so saving a record
                // under its own name passes. The comparison is case-sensitive, and a null TypeName
                // throws here and is reported through the catch block.
                if(!platformType.TypeName.Equals(oldPlatformType.TypeName)&&_platformTypeService.IsHavePlatformCarType(platformType.TypeName))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的平台车类型", platformType.TypeName));
                }
                // A false return from the service is reported as Fail with no message, and no
                // clients are notified.
                var bFlag=_platformTypeService.ModifyPlatformCarType(platformType);
                if(!bFlag)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                foreach (int key in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    string command = "FF17";
                    // Each connected client receives "FF1702" after a successful modify.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}02", command), key);
                }
                return CustomResult.Success(bFlag);
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改平台车类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeletePlatformType(QueryParam param)
        {
            try
            {
                var list = JsonConvert.DeserializeObject<List<PlatformCarType>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Every id is verified before anything is deleted; the first missing id aborts the
                // whole request. An empty list skips this loop and goes straight to the delete
                // call.
                foreach(var platformType in list)
                {
                    if(_platformTypeService.GetPlatformCarTypeById(platformType.Id)==null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的平台车类型", platformType.Id));
                    }
                }
                bool bFlag = _platformTypeService.DeletPlatformCarType(list);
                if(!bFlag)
                {
                    // A false result from the delete is reported as needing the type's child nodes
                    // and its software records removed first.
                    return CustomResult.Fail(ResultCode.Fail, "请先删除子节点和该类型的软件信息");
                }
                foreach (int key in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    string command = "FF17";
                    // Each connected client receives "FF1703" after a successful delete.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}03", command), key);
                }
                return CustomResult.Success(bFlag);
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除平台车类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetPlatformCarInfoByTypeId(int typeId,string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var platforms = _platformTypeService.GetPlatformCarInfoByTypeId(typeId);
                // Only a null result is treated as not found; the message includes the requested
                // typeId.
                if(platforms==null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到TypeId为{0}的平台车",typeId));
                }
                return CustomResult.Success(platforms);
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据TypeId获取平台车时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
