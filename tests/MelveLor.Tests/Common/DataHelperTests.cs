/*
 * Checks how DataHelper reads shop settings: config details from the signed-in user's modules in
 * Global.Setting, local module switches stored through DataBase, and which cached products can be
 * sold out. Each test first sets the shared state it reads, so no result depends on an earlier
 * test.
 */
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.Common
{
    /// <summary>
    /// In the BackOffice collection because Global.Setting is shared with the DAL tests.
    /// </summary>
    [Collection("BackOffice")]
    public class DataHelperTests
    {
        [Fact]
        public void User_config_is_read_from_the_signed_in_shop_or_falls_back_to_the_default()
        {
            // Both rows use the same config code. The first has no enable flag set, a value of 10
            // and level type 1. The second is enabled, with a value of 20 and level type 2.
            var rows = new List<UserModuleConfigdetailModel>
            {
                new UserModuleConfigdetailModel { sv_user_config_code = "TopUpGiving", sv_detail_value = "10", sv_user_leveltype_id = 1 },
                new UserModuleConfigdetailModel { sv_user_config_code = "TopUpGiving", sv_detail_is_enable = true, sv_detail_value = "20", sv_user_leveltype_id = 2 }
            };
            Global.Setting = new Setting
            {
                UserInfo = new UserInfo { UserModuleConfigList = new List<UserModuleConfigModel> { new UserModuleConfigModel { sv_user_module_code = "Preferential", details = rows } } }
            };

            // Both rows come back in list order, but the single-value reads below take only the
            // first row. It is not enabled, so the default of true is ignored, and its value is
            // "10".
            Assert.Equal(new long[] { 1, 2 }, DataHelper.GetUserConfigDetails("Preferential", "TopUpGiving").Select(q => q.sv_user_leveltype_id));
            Assert.False(DataHelper.GetUserConfigIsEnable("Preferential", "TopUpGiving", true));
            Assert.Equal("10", DataHelper.GetUserConfigValue("Preferential", "TopUpGiving"));

            // A code not found under the module falls back to the given default. So does a module
            // not found at all: it gives no detail and hands back the default value.
            Assert.True(DataHelper.GetUserConfigIsEnable("Preferential", "Other", true));
            Assert.Null(DataHelper.GetUserConfigDetail("SetTardware", "SetTardware_pwd"));
            Assert.Equal("", DataHelper.GetUserConfigValue("SetTardware", "SetTardware_pwd", ""));
        }

        [Fact]
        public void Local_module_switches_read_the_stored_flag_or_the_default()
        {
            // Deleting any stored file first means the first read sees no flag and gives back the
            // default.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "LocalModuleConfig.json");
            if (File.Exists(path)) File.Delete(path);
            Assert.True(DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoRead", true));

            using (var db = new DataBase())
            {
                db.Add(new LocalModuleConfig { ModuleCode = "Weight", ConfigCode = "AutoRead", IsEnabled = false });
            }
            // The stored false wins over the default. A config code not stored still gets its
            // default.
            Assert.False(DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoRead", true));
            Assert.True(DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoReadWhileStable", true));
        }

        [Fact]
        public void Only_cached_dishes_that_are_not_set_meals_take_part_in_sold_out()
        {
            // Product 1 is plain, product 2 has ProductType 2 and product 3 has CategoryType 1.
            // Product 4 is not in the cache, so only product 1 passes.
            Global.Setting = new Setting { Products = { new Product { OnlineId = 1 }, new Product { OnlineId = 2, ProductType = 2 }, new Product { OnlineId = 3, CategoryType = 1 } } };

            Assert.Equal(new[] { true, false, false, false }, new long[] { 1, 2, 3, 4 }.Select(DataHelper.CanSoldOut));
        }
    }
}
