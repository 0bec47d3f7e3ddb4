/*
 * Exposes contract records over HTTP. Every action first checks the caller's token with
 * Session.Instance.CheckeToken, then calls the one IContractService instance and wraps the outcome
 * in a CustomResult. Read actions rewrite a concluding date that is null or 1 January 1900 to
 * DateTime.MinValue, so callers see a single value for "not concluded". Write actions deserialize
 * the JSON in QueryParam.Data and save through the service. On success they push a short text
 * message to every client in Session.Instance.ConnectedClients through SocketServerHelper. Any
 * exception is logged and returned as a Fail result that carries the exception message.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;

using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Service;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class ContractController : ApiController
    {
        /// <summary>
        /// One service instance, created with the controller, is used by every action below.
        /// </summary>
        IContractService contractService = new ContractService();

        #region query

        [HttpGet]
        public CustomResult GetContractInfosByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                // A failed token check returns TokenError before the service is called, so no
                // query runs for a caller without a valid token.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount;
                // The service fills totalCount through the out parameter, and it is passed to the
                // result separately from the page contents.
                var contracts = contractService.QueryContractInfosByPage (pageIndex, pageSize, keyWord, out totalCount);
                // A null list from the service counts as a failure, while an empty list passes
                // through as a successful empty page.
                if (contracts == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach(var item in contracts)
                {
                    // CancelConcludingContractInfo stores 1900-01-01 to mean "not concluded". Both
                    // that value and null are mapped to DateTime.MinValue, so a cancelled contract
                    // read here reports DateTime.MinValue rather than 1900-01-01.
                    if(null == item.Concludingdate || item.Concludingdate == new DateTime(1900, 1, 1))
                    {
                        item.Concludingdate = DateTime.MinValue;
                    }
                }
                
                // The second argument is the number of items actually returned for this page, not
                // the requested pageSize.
                return CustomResult.Success(pageIndex, contracts.Count(), totalCount, contracts);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询合同数据时异常", ex);
                // The client receives the raw exception message; the full exception goes only to
                // the log.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetContractInfoByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var contractInfo = contractService.GetContractInfoByNo(no);
                if (contractInfo == null)
                {
                    // A missing number is reported as a plain Fail, with the requested number in
                    // the text.
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到编码为{0}的合同", no));
                }
                // Applies the same date mapping as the list actions, here to a single record.
                if (null == contractInfo.Concludingdate || contractInfo.Concludingdate == new DateTime(1900, 1, 1))
                {
                    contractInfo.Concludingdate = DateTime.MinValue;
                }
                return CustomResult.Success(contractInfo);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编号获取合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetAllContractInfos(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var contractInfos = contractService.GetAllContractInfos();
                // As in the paged query, only null is a failure; an empty set is returned as
                // success.
                if (contractInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach (var item in contractInfos)
                {
                    if (null == item.Concludingdate || item.Concludingdate == new DateTime(1900, 1, 1))
                    {
                        item.Concludingdate = DateTime.MinValue;
                    }
                }
                return CustomResult.Success(contractInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取所有合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetAllContractInfosOfNoConcluded(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service decides which contracts count as not concluded, and the date mapping
                // below still runs on every returned item.
                var contractInfos = contractService.GetAllContractInfosOfNoConcluded();
                if (contractInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach (var item in contractInfos)
                {
                    if (null == item.Concludingdate || item.Concludingdate == new DateTime(1900, 1, 1))
                    {
                        item.Concludingdate = DateTime.MinValue;
                    }
                }
                return CustomResult.Success(contractInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取所有未结题合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetContractInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var contractInfo = contractService.GetContractInfoById(id);
                if (contractInfo == null)
                {
                    // A missing Id is reported as a plain Fail with the Id in the text, not as a
                    // separate not-found code.
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到Id为{0}的合同", id));
                }
                if (null == contractInfo.Concludingdate || contractInfo.Concludingdate == new DateTime(1900, 1, 1))
                {
                    contractInfo.Concludingdate = DateTime.MinValue;
                }
                return CustomResult.Success(contractInfo);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion

        #region modifi

        [HttpPost]
        public CustomResult AddContractInfo(QueryParam param)
        {
            try
            {
                // Deserialization runs before the token check. A Data payload that cannot be
                // parsed into a ContractInfo therefore lands in the catch block and returns Fail
                // whatever the token.
                var contractInfo = JsonConvert.DeserializeObject<ContractInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Contract numbers must be unique, so an existing No rejects the add before
                // anything is written.
                if (contractService.IsHaveContractInfo(contractInfo.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, String.Format("已经存在编号为{0}的合同了", contractInfo.No));
                }
                var result = contractService.AddContractInfo(contractInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // The keys are copied into a list first, so the send loop does not enumerate the
                // live client collection while messages go out.
                var clientIdList = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var clientId in clientIdList)
                {
                    // The message is TcpHeader.ContractInfoChanged followed by "01". Modify and
                    // delete send the same header with "02" and "03", which lets clients tell the
                    // three kinds of change apart.
                    SocketServerHelper.Instance.SendMessage(String.Format("{0}01", TcpHeader.ContractInfoChanged), clientId);
                }
                // Clients are notified only after the service reports success, and the response
                // carries that boolean.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyContractInfo(QueryParam param)
        {
            try
            {
                var contractInfo = JsonConvert.DeserializeObject<ContractInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The record must already exist by Id, and its stored No is needed for the
                // uniqueness check that follows.
                var old = contractService.GetContractInfoById(contractInfo.Id);
                if (old == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没找到id为{0}的合同", contractInfo.Id));
                }
                // The duplicate check runs only when the number changes, so saving a contract
                // under its own number is allowed. A null incoming No makes Equals throw, which
                // ends in the catch block.
                if (!contractInfo.No.Equals(old.No) && contractService.IsHaveContractInfo(contractInfo.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, String.Format("已经存在编号为{0}的合同了", contractInfo.No));
                }
                var result = contractService.ModifyContractInfo(contractInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                var clientIdList = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var clientId in clientIdList)
                {
                    SocketServerHelper.Instance.SendMessage(String.Format("{0}02", TcpHeader.ContractInfoChanged), clientId);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeleteContractInfos(QueryParam param)
        {
            try
            {
                var contracts = JsonConvert.DeserializeObject<List<ContractInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Every Id is checked before anything is deleted, and the first missing one aborts
                // the whole request. An empty list skips the loop and goes straight to the
                // service.
                foreach (var item in contracts)
                {
                    if (contractService.GetContractInfoById(item.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, String.Format("没找到id为{0}的合同", item.Id));
                    }
                }
                // The whole list is handed to the service in a single call, and its one boolean
                // decides the response.
                var contractResult = contractService.DeleteContractInfo(contracts);
                if (!contractResult)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                var clientIdList = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var clientId in clientIdList)
                {
                    SocketServerHelper.Instance.SendMessage(String.Format("{0}03", TcpHeader.ContractInfoChanged), clientId);
                }
                return CustomResult.Success(contractResult);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除合同信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ConcludingContractInfo(QueryParam param)
        {
            try
            {
                var contractInfo = JsonConvert.DeserializeObject<ContractInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Server time is stamped as the concluding date, replacing whatever date the
                // client sent.
                contractInfo.Concludingdate = DateTime.Now;
                // The same service call handles both concluding and cancelling; only the date
                // written beforehand differs.
                var result = contractService.Concluding(contractInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                var clientIdList = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var clientId in clientIdList)
                {
                    // This notice uses the literal prefix "FF2C" instead of TcpHeader, followed by
                    // "01" and the contract Id. For example, contract 15 gives "FF2C0115".
                    SocketServerHelper.Instance.SendMessage(String.Format("{0}01{1}", "FF2C", contractInfo.Id), clientId);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "合同结题时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult CancelConcludingContractInfo(QueryParam param)
        {
            try
            {
                var contractInfo = JsonConvert.DeserializeObject<ContractInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Writes the 1900-01-01 marker that the read actions turn back into
                // DateTime.MinValue.
                contractInfo.Concludingdate = new DateTime(1900, 1, 1);
                var result = contractService.Concluding(contractInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                var clientIdList = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var clientId in clientIdList)
                {
                    // Uses the same layout as the concluding notice but with "00", so contract 15
                    // gives "FF2C0015".
                    SocketServerHelper.Instance.SendMessage(String.Format("{0}00{1}", "FF2C", contractInfo.Id), clientId);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                // The log text is the same as in the concluding action, so only the stack trace
                // shows which of the two actions failed.
                LogHelper.WriteLog(LogLevelEnum.Error, "合同结题时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
    }
}
