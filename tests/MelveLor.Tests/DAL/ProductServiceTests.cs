/*
 * Covers products on the test back office. It checks categories and paged product lists filtered
 * by category, name, barcode or code, and sold-out marks. It places two orders onto one table's
 * held order. It checks that a set meal fetches the dishes missing from Global.Setting.Products,
 * and it adds a category and a product.
 */
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.DAL
{
    public class ProductServiceTests : BackOfficeTest
    {
        [Fact]
        public void Products_are_listed_by_category_and_search_a_page_at_a_time()
        {
            Assert.Equal(new[] { "热菜", "主食", "酒水" }, ProductService.GetFirstCategory(Key, true).Data.Select(q => q.Name));
            // The first number is the parent category: a category added with ParentId 1 shows up
            // in this same call further down.
            Assert.Equal(new long[] { 11, 12 }, ProductService.GetCategoryById(Key, 1, 1, 1000).Data.Select(q => q.OnlineId));

            // Page 2 of size 2 in first category 1: Item1 gives all 5 matching products and Item2
            // the two on that page, 4 and 6.
            var page = ProductService.GetProductList(Key, 2, 2, 1);
            Assert.Equal(5, page.Data.Item1);
            Assert.Equal(new long[] { 4, 6 }, page.Data.Item2.Select(q => q.OnlineId));
            // Adding second category 12 narrows the list to the same products 4 and 6.
            Assert.Equal(new long[] { 4, 6 }, ProductService.GetProductList(Key, 1, 10, 1, 12).Data.Item2.Select(q => q.OnlineId));
            // A semicolon splits the search into parts, each matched on its own: a name and a
            // barcode give products 3 and 5.
            Assert.Equal(new long[] { 3, 5 }, ProductService.GetProductList(Key, 1, 10, search: "米饭;6900000000059").Data.Item2.Select(q => q.OnlineId));
            // The full scanned code with code 20001 finds product 6, and the listed BarCode is
            // that scanned code.
            var weighed = ProductService.GetProductList(Key, 1, 10, search: "2820001012345", code: "20001").Data.Item2.Single();
            Assert.Equal((6L, "2820001012345"), (weighed.OnlineId, weighed.BarCode));
        }

        [Fact]
        public void A_sold_out_mark_shows_in_the_next_lists()
        {
            // Only product 4 starts out sold out.
            Assert.Equal(new long[] { 4 }, ProductService.GetSelectList(Key).Data.Select(q => q.OnlineId));
            Assert.True(ProductService.OperateProductExtend(Key, new sv_product_extend { product_id = 1, sv_is_select = true, sv_select_count = 3, sv_select_remaining = 3 }).IsSucc);
            // An extend with no sold-out fields clears product 4's mark, leaving product 1 as the
            // only sold-out product.
            Assert.True(ProductService.OperateProductExtend(Key, new sv_product_extend { product_id = 4 }).IsSucc);

            var product = ProductService.GetSelectList(Key).Data.Single();
            Assert.Equal((1L, 3m, 3m), (product.OnlineId, product.QuantityOfSoldOut, product.TotalQuantityOfSoldOut));
            Assert.False(ProductService.GetProductList(Key, 1, 10, 1, 12).Data.Item2.Single(q => q.OnlineId == 4).IsSoldOut);
            // An unknown product id is refused with the prefixed reason.
            Assert.Equal("设置沽清失败：商品不存在", ProductService.OperateProductExtend(Key, new sv_product_extend { product_id = 99 }).Msg);
        }

        [Fact]
        public void A_placed_order_is_held_on_its_table_under_a_new_id_a_second_one_adds_its_dishes_and_sold_out_counts_go_down()
        {
            Assert.True(CateringService.OperateCateringTableByOperateType(Key, new OperateCateringTableModel { OperateTableId = 6, OperateType = EnumOperateCateringTable.清台 }).IsSucc);
            var serial = ProductService.GetSerialNo(Key).Data;
            Assert.Equal("0005", serial);
            var order = new without_list { sv_table_id = 2, sv_person_num = 3, everyday_serialnumber = serial, sv_order_total_money = 28, prlist = new List<without_product> { new without_product { product_id = 1, product_num = 1, product_price = 28 } } };
            // PlaceOrder answers the serial number of the order it placed.
            Assert.Equal(serial, ProductService.PlaceOrder(Key, order).Data);

            // The second order takes a new serial, 0006, and carries 1.5 of product 4 for 72 = 1.5
            // × 48.
            order.everyday_serialnumber = ProductService.GetSerialNo(Key).Data;
            order.sv_order_total_money = 72;
            order.prlist[0] = new without_product { product_id = 4, product_num = 1.5m, product_price = 48 };
            Assert.Equal("0006", ProductService.PlaceOrder(Key, order).Data);

            // Both orders end on one held order, 105, at table 2: it keeps the first serial,
            // totals 100 = 28 + 72 and holds products 1 and 4.
            var held = OrderService.GetGuandanmModelByTableId(Key, 2, 0).Data;
            Assert.Equal((105L, serial, 100m), (held.sv_without_list_id, held.everyday_serialnumber, held.sv_order_total_money));
            Assert.Equal(new long[] { 1, 4 }, held.prlist.Select(q => q.product_id));
            // Product 4 is the only sold-out product and was ordered at 1.5, so its remaining
            // count ends at 0.5.
            Assert.Equal(0.5m, ProductService.GetSelectList(Key).Data.Single().QuantityOfSoldOut);
            var table = CateringService.GetCashierRegionTableInfo(Key).Data.CateringTablePageList.Single(q => q.sv_table_id == 2);
            // The table now shows as ordered, with the order's person count of 3.
            Assert.Equal((EnumTableUsingState.已点菜, 3), (table.sv_table_using_state, table.sv_table_use_number));
        }

        [Fact]
        public void A_set_meal_fetches_and_caches_the_dishes_not_cached_yet()
        {
            var meal = ProductService.GetProductList(Key, 1, 10, search: "双人套餐").Data.Item2.Single();
            var chicken = ProductService.GetProductList(Key, 1, 10, search: "宫保鸡丁").Data.Item2.Single();
            // Before the meal is expanded, the product cache holds only the chicken and the meal.
            Global.Setting = new Setting { Token = Key, Products = { chicken, meal } };

            var line = meal.ToSettleOfProduct(1, 1);
            // The meal's dishes come in group order as 1, 3, 2 and 5; dish 1 is the cached chicken
            // object itself.
            Assert.Equal(new long[] { 1, 3, 2, 5 }, line.PackageProductGroups.SelectMany(q => q.PackageProducts).Select(q => q.Product.OnlineId));
            Assert.Same(chicken, line.PackageProductGroups[0].PackageProducts[0].Product);
            // Dishes 2, 3 and 5, which weren't cached, were fetched and appended after chicken 1
            // and meal 7.
            Assert.Equal(new long[] { 1, 7, 2, 3, 5 }, Global.Setting.Products.Select(q => q.OnlineId));
        }

        [Fact]
        public void A_new_category_and_a_new_product_are_listed_under_their_parents()
        {
            // AddCategory answers the created category with its server OnlineId.
            var category = ProductService.AddCategory(Key, new ProductCategory { Name = "凉菜", ParentId = 1, IsEnabled = true }).Data;
            Assert.Equal("凉菜", ProductService.GetCategoryById(Key, 1, 1, 1000).Data.Single(q => q.OnlineId == category.OnlineId).Name);
            Assert.Equal("新增分类失败：上级分类不存在", ProductService.AddCategory(Key, new ProductCategory { Name = "汤", ParentId = 99 }).Msg);

            // AddProduct answers the product with its new OnlineId, and the list filtered by the
            // new subcategory returns that product.
            var product = ProductService.AddProduct(Key, new Product { Name = "拍黄瓜", UnitPrice = 12, CategoryIdOfFirst = 1, CategoryIdOfSecond = category.OnlineId }).Data;
            var listed = ProductService.GetProductList(Key, 1, 10, 1, category.OnlineId).Data.Item2.Single();
            Assert.Equal((product.OnlineId, "拍黄瓜", 12m), (listed.OnlineId, listed.Name, listed.UnitPrice));
        }
    }
}
