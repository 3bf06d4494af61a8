using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Selvania.DAL
{
    /// <summary>
    /// 会员：列表、新增、修改、补卡、充值记录
    /// </summary>
    public static class MemberService
    {
        /// <summary>
        /// 获取会员的充值记录（每页条数由服务器决定）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<intellitop_up>> GetSavingsList(string token, long memberId, string userId, int pageIndex)
        {
            var result = new ResultInfo<List<intellitop_up>>();

            try
            {
                var url = "/api/Member/GetSavingsList?key={0}&memberId={1}&userId={2}&pageIndex={3}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, memberId, Uri.EscapeDataString(userId ?? string.Empty), pageIndex));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取充值记录失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<intellitop_up>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取充值记录期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取会员列表（分页）
        /// </summary>
        /// <param name="search">卡号、姓名或手机</param>
        /// <param name="birthday">非 0 时只要本月生日的会员</param>
        /// <returns>Item1：总数量；Item2：当前页会员</returns>
        public static ResultInfo<Tuple<int, List<Member>>> GetMemberList(string token, int pageIndex, int pageSize, string search, int birthday)
        {
            var result = new ResultInfo<Tuple<int, List<Member>>>();

            try
            {
                var url = "/api/Member/GetMemberList?key={0}&pageIndex={1}&pageSize={2}&search={3}&birthday={4}";

                var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, pageIndex, pageSize, Uri.EscapeDataString(search ?? string.Empty), birthday));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed)
                {
                    result.Msg = "获取会员列表失败" + checkRet.ToErrorMsg();
                    return result;
                }

                // 总数量在 errmsg 中
                var total = Convert.ToInt32(checkRet.errmsg);
                var list = checkRet.values is JArray ? ((JToken)checkRet.values).ToObject<List<Member>>() : new List<Member>();

                result.Data = new Tuple<int, List<Member>>(total, list);
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取会员列表期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 新增会员（含开卡充值）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> AddMember(string token, Member member)
        {
            return OperateMember(token, "AddMember", member, "添加会员失败");
        }

        /// <summary>
        /// 修改会员资料
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> UpdateMember(string token, Member member)
        {
            return OperateMember(token, "UpdateMember", member, "修改会员失败");
        }

        /// <summary>
        /// 会员补卡（换为 member 的卡号）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> Reissue(string token, Member member)
        {
            return OperateMember(token, "Reissue", member, "补卡失败");
        }

        private static ResultInfo<bool> OperateMember(string token, string action, Member member, string failure)
        {
            var result = new ResultInfo<bool>();

            var url = string.Format("/api/Member/{0}?key={1}", action, token);
            var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(member));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = failure + checkRet.ToErrorMsg();
                return result;
            }

            result.IsSucc = result.Data = true;

            return result;
        }
    }
}
