/*
 * Serves HTTP endpoints for software types: list all, get one, add, rename or update, list the
 * software under a type, and batch delete. Like the software controller, each action validates the
 * token via Session.Instance, calls an ISoftWareTypeService, and returns a CustomResult. The write
 * actions deserialize QueryParam.Data, enforce unique TypeName values and check that the ids
 * exist. After a successful write they broadcast a fixed message string to every connected client.
 * Exceptions are logged at Fatal level and returned as Fail with the exception message.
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
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 软件类型控制器
    /// </summary>
    public class SoftWareTypeController : ApiController
    {
        /// <summary>
        /// A new SoftWareTypeService is created for each controller instance, and this field is the
        /// controller's only state.
        /// </summary>
        ISoftWareTypeService softWareTypeService = new SoftWareTypeService();
        #region 查询
        /// <summary>
        /// 查询所有类型
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetAllSoftWareTypes(string token)
        {
            try
            {
                #region
                //安全性验证
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                
                var list = softWareTypeService.GetSofrtWareTypes();
                // Only a null list counts as a failure. An empty type list is returned as a
                // success.
                if (list == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SqlFailed);
                }
                return CustomResult.Success(list);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "查询软件类型数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据id获取软件类型详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetSoftWareTypeById(int id, string token)
        {
            try
            {
                #region
                //安全性验证
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                
                var model = softWareTypeService.GetSofrtWareTypeById(id);
                // A null model is reported as a Fail result whose message contains the requested
                // id, rather than as an empty success.
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的软件类型",id));
                }
                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "根据id获取软件类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
        #region 增删改
        /// <summary>
        /// 添加软件类型,需要同步
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddSoftWareType(QueryParam param)
        {
            try
            {
                #region
                // The JSON is parsed before the token check, so invalid Data throws into the catch
                // block instead of producing a TokenError.
                string jsonInfo = param.Data.ToString();
                SoftWareType entity = JsonConvert.DeserializeObject<SoftWareType>(jsonInfo);
                //安全性验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                //看数据库是都已经存在该类型名了
                if (softWareTypeService.IsHaveSofrtWareType(entity.TypeName))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的软件类型",entity.TypeName));
                }
                //否则新增一个软件类型
                int newId = softWareTypeService.AddSofrtWareType(entity);
                // AddSofrtWareType signals failure with -1 and otherwise returns the new row's id.
                // That id is what the client receives on success.
                if (newId==-1)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SqlFailed);
                }

                //5.向所有的终端发送信息，主要是告诉他后台的数据发生了改变，需要重新拉取
                new List<int>(Session.Instance.ConnectedClients.Keys).ForEach(it =>
                {
                    // The message string sent here is the same one that AddSoftWare sends for
                    // software records. Keys are copied to a list first, so the loop runs over the
                    // clients connected at that moment.
                    SocketServerHelper.Instance.SendMessage("FF1501", it);
                });
                // Unlike AddSoftWare, which returns a boolean, this returns the new id.
                return CustomResult.Success(newId);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "添加软件类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据传过来的实体更新软件类型,需要同步
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifySoftWareType(QueryParam param)
        {
            try
            {
                #region
                SoftWareType entity = JsonConvert.DeserializeObject<SoftWareType>(param.Data.ToString());
                //安全性验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                //在看数据库里有没有这么Id的数据
                var typeEntity = softWareTypeService.GetSofrtWareTypeById(entity.Id);
                // The type must already exist under entity.Id. Otherwise the request fails before
                // the name check or the write.
                if (typeEntity == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的软件类型", entity.Id));
                }
                //上面根据Id能查到说明存在，那么下面如果name变了存不存在名字相同的类型了
                if (!entity.TypeName.Equals(typeEntity.TypeName))
                {
                    // The uniqueness lookup runs only when the name actually changes, so updating
                    // other fields while keeping the same name is not rejected as a duplicate of
                    // itself.
                    if (softWareTypeService.IsHaveSofrtWareType(entity.TypeName))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已将存在名为{0}的软件类型了",entity.TypeName));
                    }

                }
        
                //否则跟新软件类型
                bool flag = softWareTypeService.ModifySofrtWareType(entity);
                // A false result from the service is reported as a SQL failure, and no broadcast
                // is sent.
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SqlFailed);
                }
                //5.向所有的终端发送信息，主要是告诉他后台的数据发生了改变，需要重新拉取
                new List<int>(Session.Instance.ConnectedClients.Keys).ForEach(it =>
                {
                    SocketServerHelper.Instance.SendMessage("FF1502", it);
                });
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "修改软件类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据类型id获取软件
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetSoftWareInfosByTypeId(int typeId, string token)
        {
            try
            {
                #region
                //安全性验证
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                var model = softWareTypeService.GetSoftWareInfosByTypeId(typeId);
                // Only a null result is treated as not found. A type with no software presumably
                // yields an empty, non-null collection, which is returned as a success.
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到TypeId为{0}的软件", typeId));
                }
                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "根据TypeId获取软件时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 删除软件类型,需要同步
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteSoftWareType(QueryParam param)
        {
            try
            {
                #region
                // Data must be a JSON array of type objects, and only their Id values are checked
                // here.
                List<SoftWareType> entitys = JsonConvert.DeserializeObject<List<SoftWareType>>(param.Data.ToString());
                string token = param.Token;
                //安全性验证
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                //判断要删除的参数中，是否有不存在的类型
                foreach (var entity in entitys)
                {
                    // All ids are confirmed before the service is called. The first missing id
                    // aborts the whole batch, and no type is deleted.
                    if (softWareTypeService.GetSofrtWareTypeById(entity.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的软件类型",entity.Id));
                    }
                }
                //再判断　类型下面是否有类型和软件
                var flag = softWareTypeService.DeletSofrtWareType(entitys);
                // Any refusal from DeletSofrtWareType, including the service's own checks on what
                // lies under each type, is reported to the client only as
                // ErrorMessage.SoftWareTypeDeleteFailed.
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SoftWareTypeDeleteFailed);
                }

                //5.向所有的终端发送信息，主要是告诉他后台的数据发生了改变，需要重新拉取
                new List<int>(Session.Instance.ConnectedClients.Keys).ForEach(it =>
                {
                    // The broadcast follows only a successful delete, and reuses the same delete
                    // message string as the software controller.
                    SocketServerHelper.Instance.SendMessage("FF1503", it);
                });
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                // The log entry gets the full exception, while the response carries only
                // ex.Message.
                LogHelper.WriteLog(LogLevelEnum.Fatal, "删除软件类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
    }
}
