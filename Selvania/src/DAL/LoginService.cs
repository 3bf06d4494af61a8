using Selvania.Common;
using Selvania.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Selvania.DAL
{
    /// <summary>
    /// 登录与店铺的模块配置
    /// </summary>
    public static class LoginService
    {
        /// <summary>
        /// 登录：成功时为登录的店铺（Token、UserInfo 及其模块配置、餐饮模式、店员、会员等级与分组）
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<Setting> Login(string account, string password)
        {
            var result = new ResultInfo<Setting>();

            try
            {
                var url = "/api/Login/Login";

                var ret = new HttpHelper().HttpPost<CheckResult>(url, JsonConvert.SerializeObject(new { account, password }));
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "登录失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JObject)checkRet.values).ToObject<Setting>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "登录期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 获取店铺的模块配置
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<List<UserModuleConfigModel>> GetUserModuleConfigList(string token)
        {
            var result = new ResultInfo<List<UserModuleConfigModel>>();

            try
            {
                var url = "/api/UserModuleConfig/GetUserModuleConfigList?key=" + token;

                var ret = new HttpHelper().HttpGet<CheckResult>(url);
                if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }

                CheckResult checkRet = ret.Data;
                if (!checkRet.succeed || checkRet.values == null)
                {
                    result.Msg = "获取模块配置失败" + checkRet.ToErrorMsg();
                    return result;
                }

                result.Data = ((JArray)checkRet.values).ToObject<List<UserModuleConfigModel>>();
                result.IsSucc = true;

                return result;
            }
            catch (Exception ex)
            {
                AppLogger.Error(ex.Message, ex);
                result.Msg = "获取模块配置期间，应用程序发生错误";
            }

            return result;
        }

        /// <summary>
        /// 启用或停用店铺的一项模块配置；成功后登录的店铺中的该配置随之改变
        /// </summary>
        /// <returns></returns>
        public static ResultInfo<bool> UpdateUserConfigIsEnable(string token, string module, string key, bool isEnable)
        {
            var result = new ResultInfo<bool>();

            var url = "/api/UserModuleConfig/UpdateUserConfigIsEnable?key={0}&moduleCode={1}&configCode={2}&isEnable={3}";
            var ret = new HttpHelper().HttpGet<CheckResult>(string.Format(url, token, Uri.EscapeDataString(module), Uri.EscapeDataString(key), isEnable));

            if (!ret.IsSucc) { result.Msg = ret.Msg; return result; }
            CheckResult checkRet = ret.Data;
            if (!checkRet.succeed)
            {
                result.Msg = "修改配置失败" + checkRet.ToErrorMsg();
                return result;
            }

            if (Global.Setting != null)
                DataHelper.GetUserConfigDetails(module, key).ForEach(q => q.sv_detail_is_enable = isEnable);

            result.IsSucc = result.Data = true;

            return result;
        }
    }
}
