/*
 * Fetches one page of a member's SMS records from the backend with an HTTP GET and returns them in
 * a ResultInfo. A transport failure passes its own message through. A backend refusal gets a fixed
 * prefix plus the backend's error text. An exception is logged and replaced by a generic message.
 * Only the success path sets IsSucc.
 */
using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Selvania.DAL
{
    /// <summary>
    /// 短信记录
    /// </summary>
    public static class SmsService
    {
        /// <summary>
        /// 获取会员的短信记录（分页）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<sms_smslist>> GetSmsSmsListByMemberId(string token, long memberId, int pageIndex, int pageSize)
        {
            var result = new ResultInfo<List<sms_smslist>>();

            try
            {
                var url = "/api/Sms/GetSmsListByMemberId?key={0}&memberId={1}&pageIndex={2}&pageSize={3}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, memberId, pageIndex, pageSize));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed)
                {
                    result.Msg = "获取短信记录失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // 没有记录时 Data 为 null
                if (checkRet.values is JArray)
                    result.Data = ((JToken)checkRet.values).ToObject<List<sms_smslist>>();
                // Success is reported even when values is not an array and Data stays null, so
                // callers must allow a null list.
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取短信记录期间，应用程序发生错误";
            }

            return result;
        }
    }
}
