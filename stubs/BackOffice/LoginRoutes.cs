// Stand-in for the shop's back-office server: the routes of Selvania.DAL.LoginService (signing in
// with the account in data.json, reading and switching the module configs of the shop).
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        /// <summary>
        /// The signed-in shop: its key as the token, the account's user info with the module
        /// configs, its modes and salesclerk, the member levels and groups.
        /// </summary>
        [Route("api/Login/Login", false)]
        private object Login(Request request)
        {
            var posted = request.Json;
            var account = this.Data["account"];
            if ((string)posted["account"] != (string)account["account"] || (string)posted["password"] != (string)account["password"])
            {
                throw new RefusedException("账号或密码错误");
            }
            var user = (JObject)account["UserInfo"].DeepClone();
            user["UserModuleConfigList"] = this.Table("user_module_config").DeepClone();
            return new JObject
            {
                { "Token", account["key"] }, { "UserInfo", user }, { "Salesclerk", account["Salesclerk"] },
                { "IsDinner", account["IsDinner"] }, { "IsCatering", account["IsCatering"] }, { "PrintOfRecharge", account["PrintOfRecharge"] },
                { "MemberLevels", this.Table("sv_memberlevel") }, { "MemberGroups", this.Table("sv_membergroup") }
            };
        }

        [Route("api/UserModuleConfig/GetUserModuleConfigList")]
        private object GetUserModuleConfigList(Request request)
        {
            return this.Table("user_module_config").DeepClone();
        }

        [Route("api/UserModuleConfig/UpdateUserConfigIsEnable")]
        private object UpdateUserConfigIsEnable(Request request)
        {
            var details = this.Table("user_module_config").Where(q => (string)q["sv_user_module_code"] == request["moduleCode"])
                .SelectMany(q => q["details"]).Where(q => (string)q["sv_user_config_code"] == request["configCode"]).ToList();
            if (details.Count == 0) throw new RefusedException("配置不存在");
            details.ForEach(q => q["sv_detail_is_enable"] = request.Bool("isEnable"));
            return null;
        }
    }
}
