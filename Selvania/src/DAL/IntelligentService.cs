using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json.Linq;
using System;

namespace Selvania.DAL
{
    /// <summary>
    /// 消费记录
    /// </summary>
    public static class IntelligentService
    {
        /// <summary>
        /// 获取会员的消费记录（分页）
        /// </summary>
        /// <param name="m_SearchMemberid">会员的 OnlineId</param>
        /// <returns></returns>
        public static ResultInfo<IntelligentSalesListModel> GetIntelligentSalesList(string token, string m_SearchMemberid, int PageIndex, int PageSize)
        {
            var result = new ResultInfo<IntelligentSalesListModel>();

            try
            {
                var url = "/api/Intelligent/GetIntelligentSalesList?key={0}&m_SearchMemberid={1}&PageIndex={2}&PageSize={3}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, Uri.EscapeDataString(m_SearchMemberid ?? string.Empty), PageIndex, PageSize));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取消费记录失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JObject)checkRet.values).ToObject<IntelligentSalesListModel>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取消费记录期间，应用程序发生错误";
            }

            return result;
        }
    }
}
