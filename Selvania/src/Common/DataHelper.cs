/*
 * Answers configuration questions. The user-config lookups all funnel into GetUserConfigDetails,
 * which finds the module in the logged-in user's module list and returns that module's detail rows
 * for one key. Local switches are read from the local database, and CanSoldOut checks the cached
 * product list.
 */
using Selvania.Model;
using System.Collections.Generic;
using System.Linq;

namespace Selvania.Common
{
    /// <summary>
    /// 配置：登录店铺的模块配置（Global.Setting.UserInfo）与本机的模块开关（本地数据库）
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// 配置是否启用；没有该配置时返回 defaultValue
        /// </summary>
        public static bool GetUserConfigIsEnable(string module, string key, bool defaultValue = false)
        {
            var detail = GetUserConfigDetail(module, key);
            return detail == null ? defaultValue : detail.sv_detail_is_enable;
        }

        /// <summary>
        /// 配置的值；没有该配置或值时返回 defaultValue
        /// </summary>
        public static string GetUserConfigValue(string module, string key, string defaultValue = null)
        {
            // A missing row and a row whose value is null both give defaultValue.
            return GetUserConfigDetail(module, key)?.sv_detail_value ?? defaultValue;
        }

        /// <summary>
        /// 配置的第一行；没有时为 null
        /// </summary>
        public static UserModuleConfigdetailModel GetUserConfigDetail(string module, string key)
        {
            return GetUserConfigDetails(module, key).FirstOrDefault();
        }

        /// <summary>
        /// 配置的各行；没有时为空列表
        /// </summary>
        public static List<UserModuleConfigdetailModel> GetUserConfigDetails(string module, string key)
        {
            // Only the first module with that code is searched, and a null module list or details
            // list gives an empty list instead of throwing; UserInfo itself must not be null.
            var config = Global.Setting.UserInfo.UserModuleConfigList?.FirstOrDefault(q => q.sv_user_module_code == module);
            return config?.details?.Where(q => q.sv_user_config_code == key).ToList() ?? new List<UserModuleConfigdetailModel>();
        }

        /// <summary>
        /// 本机的模块开关；没有保存过时返回 defaultValue
        /// </summary>
        public static bool GetLocalUseMuduleConfigIsEnabled(string module, string key, bool defaultValue = false)
        {
            using (var db = new DataBase())
            {
                var config = db.Set<LocalModuleConfig>().FirstOrDefault(q => q.ModuleCode == module && q.ConfigCode == key);
                return config == null ? defaultValue : config.IsEnabled;
            }
        }

        /// <summary>
        /// 商品是否参与沽清：缓存中的菜品，套餐除外
        /// </summary>
        public static bool CanSoldOut(long productId)
        {
            var product = Global.Setting.Products.FirstOrDefault(q => q.OnlineId == productId);
            // True only for a cached product with CategoryType 0 whose ProductType is not 2; an id
            // not in the cache gives false.
            return product != null && product.CategoryType == 0 && product.ProductType != 2;
        }
    }
}
