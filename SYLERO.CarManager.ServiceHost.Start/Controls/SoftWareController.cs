/*
 * Serves HTTP endpoints for software records: a paged, filtered list, lookup by id, add, update,
 * batch logical delete, and a paged history for one software id. Each action checks the caller's
 * token with Session.Instance.CheckeToken, hands the work to an ISoftWareService, and wraps the
 * result in a CustomResult. After a successful add, update or delete, a fixed message string is
 * sent over SocketServerHelper to every client key in Session.Instance.ConnectedClients.
 * Exceptions are logged at Fatal level and returned as a Fail result that carries the exception
 * message.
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
    /// <summary>
    /// 软件信息控制器
    /// </summary>
    public class SoftWareController : ApiController
    {
        /// <summary>
        /// Each controller instance creates its own SoftWareService. The controller keeps no other
        /// state, so every action depends only on its arguments and on the shared Session and
        /// SocketServerHelper singletons.
        /// </summary>
        ISoftWareService softWareService = new SoftWareService();
        /// <summary>
        /// 根据页数，页大小，关键字分页查询软件
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="keyWord"></param>
        /// <param name="typeId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetSoftWaresByPage(int pageIndex, int pageSize, string keyWord, int typeId, string token)
        {
            // Every exception, including one from the token check or the service, lands in the
            // catch below. The caller therefore always gets a CustomResult and never an unhandled
            // error.
            try
            {
                #region
                //安全性验证
                if (!Session.Instance.CheckeToken(token))
                {
                    // A bad token ends the request here with ResultCode.TokenError, before the
                    // service is called.
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                int recordCount = 0;
                // recordCount is filled through the out parameter with the total number of
                // matching rows. The returned list holds only the rows of the requested page.
                var list = softWareService.GetSoftWareInfosByPage(pageIndex, pageSize,keyWord,typeId, out recordCount);
                // A null list is treated as a query failure. An empty list is not null, so it goes
                // on to return a success with count 0.
                if (list == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SqlFailed);
                }
                // Any null IsDelete or Extend is set to 0 on each row before it is returned, so
                // clients get 0 instead of null; a row with IsDelete 1 keeps 1.
                foreach (var item in list)
                {
                    item.IsDelete = item.IsDelete == null ? 0 : item.IsDelete;
                    item.Extend = item.Extend == null ? 0 : item.Extend;
                    
                }
                // The second argument is the size of this page and the third is the total across
                // all pages. For example, a last page holding 3 of 23 matching rows gives 3 and
                // 23.
                return CustomResult.Success(pageIndex, list.Count(), recordCount, list);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "分页查询软件数据时异常", ex);
                // The client receives the raw exception message. Only the log entry gets the full
                // exception object.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据id获取软件详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetSoftWareById(int id, string token)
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
                // A missing id produces ResultCode.Fail with a message naming the id rather than an
                // empty success.
                var model = softWareService.GetSoftWareInfoById(id);
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的软件", id));
                }
                // A found record is returned as is, without the null-to-0 normalisation done by
                // the list endpoints.
                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "根据id获取软件信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 添加软件，需要同步
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddSoftWare(QueryParam param)
        {
            try
            {
                #region
                // Data is deserialized before the token is checked. Malformed JSON or a null Data
                // therefore throws into the catch block and returns a Fail result no matter what
                // the token is.
                ResSoftWareInfo entity = JsonConvert.DeserializeObject<ResSoftWareInfo>(param.Data.ToString());
                //安全性验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                //看数据库是都已经存在该软件名和版本了
                if (softWareService.IsHaveSoftWareInfo(entity.Name,entity.Version))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format(ErrorMessage.SoftWareExist,entity.Name,entity.Version));
                }
                //否则新增一个软件
                bool flag = softWareService.AddSoftWareInfo(entity);
                // AddSoftWareInfo reports success only as a boolean, so the new row's id is not
                // available to return to the client.
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SqlFailed);
                }

                //5.向所有的终端发送信息，主要是告诉他后台的数据发生了改变，需要重新拉取
                new List<int>(Session.Instance.ConnectedClients.Keys).ForEach(it =>
                {
                    // The client keys are first copied into a new list, so the sends run over the
                    // set of ids present at that moment. The same fixed string goes to each id,
                    // and the result is not checked.
                    SocketServerHelper.Instance.SendMessage("FF1501", it);
                });
                // Success returns the true flag, not the saved entity.
                return CustomResult.Success(flag);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "添加软件信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据传过来的实体跟新软件数据,需要同步
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModyfySoftWare(QueryParam param)
        {
            try
            {
                #region
                ResSoftWareInfo entity = JsonConvert.DeserializeObject<ResSoftWareInfo>(param.Data.ToString());
                //安全性验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                // The record to change must already exist under entity.Id. An unknown id ends the
                // request before any duplicate check or write.
                var oldEntity = softWareService.GetSoftWareInfoById(entity.Id);
                if (oldEntity == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的软件", entity.Id));
                }
                //上面根据Id能查到说明存在，那么下面如果name变了存不存在名字相同版本相同的软件了
                if (!object.Equals(entity.Name, oldEntity.Name) || !object.Equals(entity.Version, oldEntity.Version))
                {
                    // object.Equals also handles null on either side. The duplicate lookup runs
                    // only when Name or Version differs from the stored row, so saving a row whose
                    // pair is unchanged is never rejected as clashing with itself. Changing
                    // Version from 1.0 to 1.1 does trigger the check.
                    if (softWareService.IsHaveSoftWareInfo(entity.Name, entity.Version))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format(ErrorMessage.SoftWareExist,entity.Name,entity.Version));
                    }
                }
                //否则跟新软件
                bool flag = softWareService.ModifySoftWareInfo(entity);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SqlFailed);
                }

                //5.向所有的终端发送信息，主要是告诉他后台的数据发生了改变，需要重新拉取
                new List<int>(Session.Instance.ConnectedClients.Keys).ForEach(it =>
                {
                    // This is the same broadcast loop as in AddSoftWare, but with a different
                    // fixed message string.
                    SocketServerHelper.Instance.SendMessage("FF1502", it);
                });
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "修改软件信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据Id逻辑删除软件信息,需要同步
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteSoftWare(QueryParam param)
        {
            try
            {
                #region
                // Data must be a JSON array of software objects. Only each element's Id is used by
                // the checks below.
                List<ResSoftWareInfo> entitys = JsonConvert.DeserializeObject<List<ResSoftWareInfo>>(param.Data.ToString());
                string token = param.Token;
                //安全性验证
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed);
                }
                #endregion
                //判断要删除的参数中，是否有不存在的软件
                foreach (var entity in entitys)
                {
                    // Every id is looked up before anything is deleted. The first id that is not
                    // found returns a failure, and no row in the batch is deleted.
                    if (softWareService.GetSoftWareInfoById(entity.Id)==null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的软件",entity.Id));
                    }
                }
                //直接删除
                var flag = softWareService.DeleteSoftWareInfo(entitys);
                // An empty array passes the loop above unchanged, so the outcome depends entirely
                // on what DeleteSoftWareInfo returns for an empty list.
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.SoftWareDeleteFailed);
                }

                //5.向所有的终端发送信息，主要是告诉他后台的数据发生了改变，需要重新拉取
                new List<int>(Session.Instance.ConnectedClients.Keys).ForEach(it =>
                {
                    // This broadcast is reached only after the service reports the delete as
                    // successful.
                    SocketServerHelper.Instance.SendMessage("FF1503", it);
                });
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "删除软件信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据软件id分页查询历史软件数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistorySoftWareInfosBysoftId(int pageIndex, int pageSize, int id, string token)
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
                int recordCount = 0;
                // This works like GetSoftWaresByPage, but filters by software id. A null list here
                // reports ErrorMessage.QueryFailed instead of SqlFailed.
                var list = softWareService.GetHistorySoftWareInfosBysoftId(pageIndex,pageSize,id, out recordCount);
                if (list == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.QueryFailed);
                }
                foreach (var item in list)
                {
                    // The same null-to-0 normalisation of IsDelete and Extend is applied to the
                    // history rows.
                    item.IsDelete = item.IsDelete == null ? 0 : item.IsDelete;
                    item.Extend = item.Extend == null ? 0 : item.Extend;
                   
                }
                // The paging metadata follows the same pattern as GetSoftWaresByPage: the page
                // number, the row count of this page, and the total.
                return CustomResult.Success(pageIndex, list.Count(), recordCount, list);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Fatal, "根据软件信息分页查询软件历史数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
