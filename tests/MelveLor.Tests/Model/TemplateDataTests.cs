/*
 * Builds print data from orders. It makes a kitchen slip for a whole order and slips split by
 * printer, using category links stored through DataBase. It also makes a takeaway slip from a
 * platform order's dish JSON and one label per dish with its copy count. The constructor caches a
 * shop, two products in categories 7 and 8, and three printers, of which only printers 1 and 2 are
 * enabled.
 */
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.Model
{
    /// <summary>
    /// The slip and label data that PublicResources and CounterLeftOfDinnerController print.
    /// </summary>
    [Collection("BackOffice")]
    public class TemplateDataTests
    {
        public TemplateDataTests()
        {
            Global.Setting = new Setting
            {
                UserInfo = new UserInfo { user_id = "u1", sv_us_name = "小店" },
                Products = { new Product { OnlineId = 1, Name = "凉拌黄瓜", CategoryIdOfFirst = 7 }, new Product { OnlineId = 2, Name = "宫保鸡丁", CategoryIdOfFirst = 8 } },
                PrinterModels =
                {
                    new CateringKitchenPrinterModel { sv_printer_id = 1, sv_printer_ip = "127.0.0.11", sv_enabled = true },
                    new CateringKitchenPrinterModel { sv_printer_id = 2, sv_printer_ip = "127.0.0.12", sv_enabled = true },
                    new CateringKitchenPrinterModel { sv_printer_id = 3, sv_printer_ip = "127.0.0.13" }
                }
            };
        }

        [Fact]
        public void Kitchen_slips_go_to_the_printers_of_each_dish_category_and_DishIsPrintedOnce_prints_a_dish_once()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "PrinterAssociation.json");
            // Removing the file leaves only the four associations added below.
            if (File.Exists(path)) File.Delete(path);
            using (var db = new DataBase())
            {
                db.Add(new PrinterAssociation { UserId = "u1", PrinterId = 1, CategoryIdJson = "7,8" });
                db.Add(new PrinterAssociation { UserId = "u1", PrinterId = 2, CategoryIdJson = "8" });
                // For user u1, printer 1 takes categories 7 and 8, printer 2 takes 8, and disabled
                // printer 3 takes both; the u2 row belongs to another user.
                db.Add(new PrinterAssociation { UserId = "u1", PrinterId = 3, CategoryIdJson = "7,8" });
                db.Add(new PrinterAssociation { UserId = "u2", PrinterId = 2, CategoryIdJson = "7" });
            }
            var order = new SettleOfOrder { TableName = "A01", SerialNo = "0003" };
            // All products plus all but the first again gives one line of product 1 followed by
            // two lines of product 2.
            foreach (var product in Global.Setting.Products.Concat(Global.Setting.Products.Skip(1)))
                order.Products.Add(product.ToSettleOfProduct(1, 1));
            // The first product 2 line is marked to wait for a call-up.
            order.Products[1].StatusOfCallUp = 1;
            // A product with no id or category, at quantity 4, ends up on no slip and isn't
            // counted.
            order.Products.Add(new Product { Name = "服务费" }.ToSettleOfProduct(4, 1));

            var total = order.ToPrinterTemplateDataOfKitchen();
            // The line waiting for a call-up gets a suffix on its name, and the total counts three
            // dishes.
            Assert.Equal(new[] { "凉拌黄瓜", "宫保鸡丁(等叫)", "宫保鸡丁" }, total.GoodsList.Select(q => q.Name));
            Assert.Equal("合计：3份", total.NumberOfDishes);

            var slips = order.ToPrinterTemplateDataGroupByPrintId();
            // Only enabled u1 printers get a slip: printer 1 gets all three lines and printer 2
            // the two product 2 lines; the u2 row adds nothing to printer 2.
            Assert.Equal(new[] { 1, 2 }, slips.Select(q => q.PrinterId));
            Assert.Equal(new[] { "A01", "127.0.0.12" }, new[] { slips[0].TableNo, slips[1].PrinterIp });
            Assert.Equal(new[] { 3, 2 }, slips.Select(q => q.GoodsList.Count));

            order.Products[1].StatusOfCallUp = 0;
            // With the call-up mark cleared, passing true merges the lines of one dish, so product
            // 2 has a count of 1 + 1 = 2.
            Assert.Equal(new[] { 1m, 2m }, order.ToPrinterTemplateDataOfKitchen(true).GoodsList.Select(q => q.Count));
            // With true each dish is printed once, so a single slip holds both dishes and a total
            // count of 3.
            var once = Assert.Single(order.ToPrinterTemplateDataGroupByPrintId(true));
            Assert.Equal(new[] { "凉拌黄瓜", "宫保鸡丁" }, once.GoodsList.Select(q => q.Name));
            Assert.Equal(3m, once.GoodsTatolCount);
        }

        [Fact]
        public void A_takeaway_slip_lists_the_dishes_with_the_address_and_the_amount_paid_with_freight()
        {
            var data = new TakeOutFoodOrderInfoAPIModel
            {
                takeout_order_id = "MT7001", recipient_phone = "13800000002", recipient_address = "示例路 1 号", caution = "不要香菜", shipping_fee = 5, order_money = 61,
                detail = "[{\"food_name\":\"宫保鸡丁\",\"quantity\":2,\"price\":28.0}]"
            }.ToPrinterTemplateData();

            var line = Assert.Single(data.GoodsList);
            // The line total is 2 × 28 = 56.
            Assert.Equal(new object[] { "宫保鸡丁", 2m, 28m, 56m }, new object[] { line.Name, line.Count, line.UnitPrice, line.TotalPrice });
            // OriginalPrice sums the lines to 56, Freight is the shipping fee of 5, PaidIn is
            // order_money, 61 = 56 + 5, and GoodsTatolCount counts the 2 portions.
            Assert.Equal(new[] { 56m, 5m, 61m, 2m }, new[] { data.OriginalPrice, data.Freight, data.PaidIn, data.GoodsTatolCount });
            // The shop name comes from the cached UserInfo, and the other fields come from the
            // takeaway order.
            Assert.Equal(new[] { "小店", "MT7001", "13800000002", "示例路 1 号", "不要香菜" }, new[] { data.ShopName, data.OrderNo, data.Phone, data.Address, data.Note });
        }

        [Fact]
        public void An_order_prints_one_label_per_dish_with_its_quantity_as_copies()
        {
            var order = new order_list
            {
                order_running_id = "XS1", everyday_serialnumber = "0003", recipient_phone = "13800000001",
                prlist = new List<OrderProductModel>
                {
                    new OrderProductModel { sv_p_name = "奶茶", product_num = 3, product_price = 12, product_total = 36 },
                    new OrderProductModel { sv_p_name = "烤鸭", product_num = 0.5m, product_price = 80, product_total = 40 }
                }
            };

            var labels = order.ToLabelTemplateData(Global.Setting.UserInfo);
            // Each label pairs its data with a copy count: 3 for a quantity of 3, and 1 for the
            // 0.5 portion.
            Assert.Equal(new[] { 3, 1 }, labels.Select(q => q.Value));
            // NumberOfDishes numbers the labels as position/number of dishes.
            Assert.Equal(new[] { "1/2", "2/2" }, labels.Select(q => q.Key.NumberOfDishes));
            Assert.Equal(new[] { "奶茶", "0003", "XS1", "13800000001", "小店" }, new[] { labels[0].Key.Title, labels[0].Key.SerialNo, labels[0].Key.OrderNo, labels[0].Key.Phone, labels[0].Key.ShopName });
        }
    }
}
