/*
 * Runs the sync classes' worker passes against the back office set up by BackOfficeTest, with
 * Global.Setting reset to user 10001 before each test. Sync turns a pass's callback into a
 * blocking result and fails the test on an unsuccessful one. Clear empties local tables by
 * deleting their AppData JSON files before a test seeds them.
 */
using MelveLor.View.More.Synchronize;
using Newtonsoft.Json.Linq;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MelveLor.Tests.Synchronize
{
    /// <summary>
    /// The sync classes' worker passes (Sync), which run without the dispatcher that Begin needs.
    /// </summary>
    public class SyncTests : BackOfficeTest
    {
        public SyncTests()
        {
            Global.Setting = new Setting { Token = Key, UserInfo = new UserInfo { user_id = "10001" } };
        }

        private static T Sync<T>(Action<CancellationToken, Action<ResultInfo<T>>> sync)
        {
            // Blocks on Result until the pass calls back. A pass that never calls back hangs the
            // test, and a second callback makes SetResult throw.
            var done = new TaskCompletionSource<ResultInfo<T>>();
            sync(CancellationToken.None, done.SetResult);
            var result = done.Task.Result;
            Assert.True(result.IsSucc, result.Msg);
            return result.Data;
        }

        private static void Clear(params string[] tables)
        {
            foreach (var table in tables)
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", table + ".json");
                if (File.Exists(path)) File.Delete(path);
            }
        }

        [Fact]
        public void A_module_switch_is_stored_on_this_machine_and_read_back()
        {
            Clear("LocalModuleConfig");
            var sync = DataSynchronize.Instance.SyncUserModuleConfig;

            Assert.True(sync.UpdateIsEnabled("Weight", "AutoRead", false).Data);
            // Reading with a default of true still gives false, so the stored value wins over the
            // default.
            Assert.False(DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoRead", true));
            Assert.True(sync.UpdateIsEnabled("Weight", "AutoRead", true).IsSucc);
            Assert.True(DataHelper.GetLocalUseMuduleConfigIsEnabled("Weight", "AutoRead"));
            using (var db = new DataBase())
            {
                // Turning the switch back on updates the same row rather than adding a second one.
                Assert.Single(db.Set<LocalModuleConfig>());
            }
        }

        [Fact]
        public void The_user_config_sync_reads_the_shops_current_module_configs()
        {
            // The switch is set on the back office side first, so the sync has to read it from
            // there.
            LoginService.UpdateUserConfigIsEnable(Key, "DishIsPrintedOnce", "DishIsPrintedOnce", true);

            var configs = Sync<List<UserModuleConfigModel>>(new SyncUserConfig().Sync);
            Assert.True(configs.Single(q => q.sv_user_module_code == "DishIsPrintedOnce").details.Single().sv_detail_is_enable);
        }

        [Fact]
        public void Only_fetched_products_with_zero_stock_keep_the_cached_stock()
        {
            // UpdateGlobal runs on the dispatcher in the program, so it is called directly here.
            Global.Setting.Products = new List<Product> { new Product { OnlineId = 1, TotalQuantityOfSoldOut = 4 }, new Product { OnlineId = 2, TotalQuantityOfSoldOut = 3 } };
            var fetched = new List<Product> { new Product { OnlineId = 1 }, new Product { OnlineId = 2, TotalQuantityOfSoldOut = 5 } };

            typeof(SyncProduct).GetMethod("UpdateGlobal", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SyncProduct(), new object[] { fetched });

            // Product 1 came back with 0 and keeps its cached 4, while product 2 came back with 5,
            // which replaces 3.
            Assert.Equal(new decimal[] { 4, 5 }, Global.Setting.Products.Select(q => q.TotalQuantityOfSoldOut));
        }

        [Fact]
        public void Printer_associations_are_mirrored_into_the_local_database_with_a_sync_record()
        {
            Clear("PrinterAssociation", "SyncRecord");
            using (var db = new DataBase())
            {
                db.Add(new PrinterAssociation { OnlineId = 1, UserId = "10001", CategoryIdJson = "99" });
                db.Add(new PrinterAssociation { OnlineId = 9, UserId = "10001" });
                // After Clear these rows take OfflineIds 1 to 3, and the last one belongs to
                // another user.
                db.Add(new PrinterAssociation { OnlineId = 9, UserId = "other" });
            }
            ((JArray)this.Server.Data["tables"]["printer_association"]).Add(new JObject { { "OnlineId", 2 }, { "PrinterId", 1 }, { "CategoryIdJson", "21" } });

            Sync<List<PrinterAssociation>>(new SyncPrinterAssociation().Sync);

            using (var db = new DataBase())
            {
                var rows = db.Set<PrinterAssociation>().OrderBy(q => q.OfflineId).ToList();
                // The server row with category 21 is added as OfflineId 4 and row 1 keeps its ids.
                // The other user's row is untouched, and the 10001 row with OnlineId 9 is gone.
                Assert.Equal(new[] { "1 10001 1", "3 other ", "4 10001 21" }, rows.Select(q => q.OfflineId + " " + q.UserId + " " + q.CategoryIdJson));
                Assert.Equal(1, rows[0].OnlineId);
                // A sync record naming the table is written for the current user.
                Assert.Equal("PrinterAssociation", db.Set<SyncRecord>().Single(q => q.UserId == "10001").TableName);
            }
        }
    }
}
