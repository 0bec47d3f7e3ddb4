/*
 * Exposes document, document type and document history operations over HTTP. Each action forwards
 * to one IDocmentService instance and wraps the outcome in a CustomResult. Write actions
 * deserialize the JSON in QueryParam.Data into an entity, verify the token through Session and
 * call the service. Only when that call succeeds do they push a change notice over the socket
 * server to each client key held in Session.ConnectedClients. Read actions take the token and
 * their paging or filter values as query arguments, and return either a page with counts or a
 * whole list. A client learns of a change from the notice and can then reload through the read
 * actions.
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
    /// Web API controller for documents, document types and document history. Every action checks
    /// the caller's token before it touches the service. On a token failure it returns TokenError
    /// with a re-login message, and on any exception it logs and returns Fail with the
    /// exception message.
    /// </summary>
    public class DocmentController : ApiController
    {
        /// <summary>
        /// Each controller instance builds its own DocmentService, and every action in that
        /// instance goes through it.
        /// </summary>
        IDocmentService _docmentService = new DocmentService();

        [HttpPost]
        public CustomResult AddDocmentInfo(QueryParam param)
        {
            try
            {
                // The payload is deserialized before the token check. A malformed or missing Data
                // throws and is reported through the catch block as Fail, not as a token
                // failure.
                DocmentInfo info = JsonConvert.DeserializeObject<DocmentInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // The service reports the outcome only as a bool, so the controller cannot
                    // tell why an add failed. A false result goes to the plain Fail branch below.
                    bool flag = _docmentService.AddDocmentInfo(info);
                    if (flag)
                    {
                        // Copying the keys with ToList makes the loop run over a snapshot. Clients
                        // that connect or drop while notices are being sent do not change the set
                        // being iterated.
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            // The notice is the document header followed by a two-digit operation
                            // code, 01 here for an add. For a header value H the message sent is
                            // "H01".
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}01", TcpHeader.DocmentInfoChange), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        // A false result from the service returns Fail with no message, and no
                        // notice goes out, so clients are not told to reload.
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                // This line is reached only when the token check fails. Nothing has been written
                // and no notice is sent.
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加文档信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyDocmentInfo(QueryParam param)
        {
            try
            {
                // Data must hold the full DocmentInfo, including its Id, because the service
                // receives this object as the record to update.
                DocmentInfo info = JsonConvert.DeserializeObject<DocmentInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    bool flag = _docmentService.ModifyDocmentInfo(info);
                    if (flag)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            // This is the same broadcast as for an add, but with code 02, so a
                            // client can tell a modification from an addition under one header.
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}02", TcpHeader.DocmentInfoChange), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改文档信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeleteDocmentInfos(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of documents. A JSON null gives a null list, the
                // foreach below then throws, and the call returns Fail with the exception message.
                List<DocmentInfo> infos = JsonConvert.DeserializeObject<List<DocmentInfo>>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // Every Id is looked up before anything is deleted. The first unknown Id
                    // returns Fail, and DeleteDocmentInfos is never called for the batch. An empty
                    // array skips the check and passes an empty list to the service.
                    foreach (var info in infos)
                    {
                        if (_docmentService.GetDocmentInfosById(info.Id) == null)
                        {
                            return CustomResult.Fail(ResultCode.Fail, string.Format("没找到Id为{0}的文档", info.Id));
                        }
                    }
                    bool flag = _docmentService.DeleteDocmentInfos(infos);
                    if (flag)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            // Code 03 marks a deletion under the document header.
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}03", TcpHeader.DocmentInfoChange), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }

                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除文档信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// This GET overload filters by a free-text keyword. The POST overload below filters by a
        /// DocmentInfo instead.
        /// </summary>
        [HttpGet]
        public CustomResult GetDocmentInfosByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    int totalCount = 0;
                    // The service fills totalCount with the number of matches across all pages,
                    // not only the page returned.
                    var infos = _docmentService.GetDocmentInfosByPage(pageIndex, pageSize, keyWord, out totalCount);
                    // Only a null list counts as failure. An empty page is still Success, with a
                    // count of zero.
                    if (infos != null)
                    {
                        // The second argument is the size of this page and the third is the
                        // overall total. With 23 matches and a page holding 3 items, the result
                        // reports 3 and 23.
                        return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询文档信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult GetDocmentInfosByPage(QueryParam param)
        {
            try
            {
                // The deserialized DocmentInfo serves as the filter. Paging values come from
                // param.pageIndex and param.pageSize rather than from Data.
                DocmentInfo docmentInfo = JsonConvert.DeserializeObject<DocmentInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    int totalCount = 0;
                    var infos = _docmentService.GetDocmentInfosByPage(param.pageIndex, param.pageSize, docmentInfo, out totalCount);
                    if (infos != null)
                    {
                        return CustomResult.Success(param.pageIndex, infos.Count(), totalCount, infos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改文档信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetAllDocmentInfos(string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    // The whole list comes back unpaged. Only a null result from the service is
                    // treated as failure.
                    var infos = _docmentService.GetAllDocmentInfos();
                    if (infos != null)
                    {
                        return CustomResult.Success(infos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "查询所有文档信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #region 文档类型

        /// <summary>
        /// Document type handlers broadcast with TcpHeader.DocmentTypeChange, so clients can refresh types
        /// apart from documents.
        /// </summary>
        [HttpPost]
        public CustomResult AddDocmentType(QueryParam param)
        {
            try
            {
                DocmentType info = JsonConvert.DeserializeObject<DocmentType>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // The service returns the new type's id, with -1 meaning failure.
                    int typeId = _docmentService.AddDocmentType(info);
                    // Only -1 is rejected. Any other value, including zero or other negatives, is
                    // broadcast and returned to the caller as the new id.
                    if (typeId != -1)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}01", TcpHeader.DocmentTypeChange), key);
                        }
                        return CustomResult.Success(typeId);
                    }
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加文档类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyDocmentType(QueryParam param)
        {
            try
            {
                DocmentType info = JsonConvert.DeserializeObject<DocmentType>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    bool flag = _docmentService.ModifyDocmentType(info);
                    if (flag)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}02", TcpHeader.DocmentTypeChange), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改文档类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        [HttpPost]
        public CustomResult DeleteDocmentTypes(QueryParam param)
        {
            try
            {
                List<DocmentType> infos = JsonConvert.DeserializeObject<List<DocmentType>>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // Unlike DeleteDocmentInfos, no per-item existence check runs first. Whether
                    // unknown or empty entries fail is left to DeleteDocmentTypes.
                    bool flag = _docmentService.DeleteDocmentTypes(infos);
                    if (flag)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            // Code 03 under the type header tells clients that types were removed.
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}03", TcpHeader.DocmentTypeChange), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }

                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除文档类型时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetAllDocmentTypes(string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    // Document types are returned as one unpaged list.
                    var infos = _docmentService.GetAllDocmentTypes();
                    if (infos != null)
                    {
                        return CustomResult.Success(infos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询文档类型时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion

        #region 历史文档

        /// <summary>
        /// Returns one page of the history records belonging to the document whose Id is given as
        /// id.
        /// </summary>
        [HttpGet]
        public CustomResult GetHistoryDocmentsByDocId(int pageIndex, int pageSize, int id, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    int totalCount = 0;
                    // As with the document pages, totalCount is the total of history rows for that
                    // document, and the page size is taken from the returned list.
                    var infos = _docmentService.GetHistoryDocmentsByDocId(pageIndex, pageSize, id, out totalCount);
                    if (infos != null)
                    {
                        return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据文档Id分页查询文档历史信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion
    }
}
