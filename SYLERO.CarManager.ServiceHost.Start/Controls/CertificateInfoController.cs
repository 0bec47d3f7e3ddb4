/*
 * Exposes Web API endpoints that add, modify, delete and page through certificate records. Each
 * POST action parses QueryParam.Data as JSON into CertificateInfo entities, checks the session
 * token through the Session singleton, and hands the entities to the certificate service. The GET
 * action takes its token as a query argument and checks it first. A false or null service result
 * becomes Fail, and any exception is logged and returned as Fail with its message.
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
    public class CertificateInfoController : ApiController
    {
        /// <summary>
        /// The service is created with the controller rather than injected, so every action of one
        /// instance uses the same concrete CertificateInfoService.
        /// </summary>
        private ICertificateInfoService _certificateInfoService = new CertificateInfoService();

        [HttpPost]
        public CustomResult AddCertificateInfo(QueryParam param)
        {
            try
            {
                // The body is parsed before the token is checked, so malformed JSON or a null Data
                // is caught below and reported as Fail, not TokenError, even when the token is also
                // bad.
                CertificateInfo certificate = JsonConvert.DeserializeObject<CertificateInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // TokenError is the code that tells the client to log in again. It is kept apart
                    // from Fail so that an expired session is not mistaken for a data error.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = _certificateInfoService.AddCertificateInfo(certificate);
                // The service reports failure as false instead of throwing. False maps to a bare
                // Fail with no message, so Success here always wraps true.
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加合格证信息时发生异常", ex);
                // The exception text goes back to the client, so parse errors, a null Data and
                // service exceptions all reach the caller as Fail with their message.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyCertificateInfo(QueryParam param)
        {
            try
            {
                CertificateInfo certificate = JsonConvert.DeserializeObject<CertificateInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var result = _certificateInfoService.ModifyCertificateInfo(certificate);
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改合格证信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpPost]
        public CustomResult DeleteCertificateInfo(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of certificate objects, and only each element's Id is
                // used below. A Data of JSON null gives a null list, which makes the loop throw
                // and land in the catch.
                List<CertificateInfo> certificateInfos = JsonConvert.DeserializeObject<List<CertificateInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Every id is looked up before anything is deleted, so one unknown id rejects the
                // whole batch. For ids 3, 7 and 9 with 7 missing, the reply names id 7 and the
                // service delete is never called. An empty array skips the loop and goes straight
                // to the delete.
                foreach (CertificateInfo info in certificateInfos)
                {
                    if (_certificateInfoService.GetCertificateInfoById(info.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{info.Id}的合格证记录");
                    }
                }

                var result = _certificateInfoService.DeleteCertificateInfo(certificateInfos);
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除合格证记录时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetCertificateInfosByPage(int pageIndex, int pageSize, int systemId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                var certificateInfos = _certificateInfoService.GetcertificateInfosByPage(pageIndex, pageSize, systemId, out totalCount);
                // Only null counts as failure, so an empty page is returned as Success with a
                // count of 0.
                if (certificateInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // totalCount from the service spans all pages, while Count() is the size of this
                // page only. If the service returns 5 records for pageIndex 3 and sets totalCount
                // to 25, the reply carries 3, 5 and 25 with the records.
                return CustomResult.Success(pageIndex, certificateInfos.Count(), totalCount, certificateInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询合格证记录时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

    }
}
