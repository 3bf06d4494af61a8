/*
 * Tests the counter cart. Products become priced lines, and set meals expand into groups of cached
 * products. Placing a line or taking it back moves sold-out counts. A held order becomes a cart
 * and then the data for placing only its new lines. CounterMainController loads a table and
 * resets. The constructor caches three products in Global.Setting, and the class shares the
 * BackOffice collection with TemplateDataTests, so xUnit doesn't run them in parallel while both
 * set Global.Setting.
 */
using MelveLor.ViewModel.Counter;
using Selvania.Common;
using Selvania.Model;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.Model
{
    /// <summary>
    /// The cart as the counter (CounterMain, ProductWeightingController, CounterLeftOfDinnerController) uses it.
    /// </summary>
    [Collection("BackOffice")]
    public class SettleOfOrderTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets fresh product objects
        /// even though tests change chicken's QuantityOfSoldOut.
        /// </summary>
        private readonly Product rice = new Product { OnlineId = 1, Name = "米饭", UnitPrice = 2 };
        /// <summary>
        /// Chicken has MinimumPrice 20 and 10 left on its sold-out count, and both are used below.
        /// </summary>
        private readonly Product chicken = new Product { OnlineId = 2, Name = "宫保鸡丁", UnitPrice = 30, MinimumPrice = 20, IsSoldOut = true, QuantityOfSoldOut = 10 };
        private readonly Product soup = new Product { OnlineId = 3, Name = "例汤", UnitPrice = 8 };

        public SettleOfOrderTests()
        {
            // Lines, set-meal groups and held orders resolve product ids to these same cached
            // objects.
            Global.Setting = new Setting { Products = { rice, chicken, soup } };
        }

        [Fact]
        public void A_line_is_priced_from_its_unit_price_discount_and_weight_but_not_below_the_minimum_price()
        {
            // The arguments are quantity and discount: 30 × 0.8 gives a unit price of 24 and a
            // total of 24 for one.
            var line = chicken.ToSettleOfProduct(1, 0.8m);
            Assert.Equal(new[] { 24m, 24m }, new[] { line.UnitPriceOfProduct, line.TotalOfProduct });

            line.UnitPriceOfOriginal = 32.5m;
            line.QuantityOfBuy = 1.255m;
            SettleOfProductEx.CalculatePrice(line);
            // 32.5 × 0.8 = 26 per unit, and 26 × 1.255 = 32.63 after rounding to two places.
            Assert.Equal(new[] { 26m, 32.63m }, new[] { line.UnitPriceOfProduct, line.TotalOfProduct });

            line.Discount = 0.5m;
            line.CalculatePrice();
            // 32.5 × 0.5 = 16.25 is below MinimumPrice 20, so the unit price is 20 and the total
            // is 20 × 1.255 = 25.1; the extension form prices the line as the static call does.
            Assert.Equal(new[] { 20m, 25.1m }, new[] { line.UnitPriceOfProduct, line.TotalOfProduct });
        }

        [Fact]
        public void A_set_meal_offers_its_cached_dishes_by_group_and_placing_it_takes_its_dishes_off_the_sold_out_count()
        {
            var meal = new Product
            {
                OnlineId = 10, Name = "套餐", ProductType = 2, UnitPrice = 40,
                PackageGroups = new List<PackageGroup>
                {
                    new PackageGroup { Items = { new PackageItem { ProductId = 2, Quantity = 1, IsRequired = true }, new PackageItem { ProductId = 1, Quantity = 2, IsRequired = true } } },
                    new PackageGroup { Type = 1, SelectedCount = 1, Items = { new PackageItem { ProductId = 3, Quantity = 1 } } }
                }
            };
            // Two meals at 40 with discount 0.9 total 2 × 40 × 0.9 = 72.
            var line = meal.ToSettleOfProduct(2, 0.9m);
            Assert.Equal(72m, line.TotalOfProduct);
            // Each group's Type comes from its PackageGroup: 0 when unset and 1 for the second
            // group.
            Assert.Equal(new[] { 0, 1 }, line.PackageProductGroups.Select(q => q.Type));
            var group = line.PackageProductGroups[0].PackageProducts;
            // The group's dishes are the cached chicken and rice objects, with the item quantities
            // 1 and 2.
            Assert.Equal(new object[] { chicken, rice }, group.Select(q => q.Product));
            Assert.Equal(new[] { 1m, 2m }, group.Select(q => q.QuantityOfBuy));
            // The soup item sets no IsRequired, so its line reads false.
            Assert.Equal(new[] { false }, line.PackageProductGroups[1].PackageProducts.Select(q => q.IsRequired));

            // CounterMain adds the required dishes; placing the new line (SetSoldOut(false, false)) takes 2 × 1 chicken off.
            line.PackageProducts.AddRange(group.Where(q => q.IsRequired));
            line.IsNew = true;
            // With IsNew true this call takes 2 meals × 1 chicken off the count: 10 becomes 8.
            line.SetSoldOut(false, false);
            Assert.Equal(8m, chicken.QuantityOfSoldOut);
            line.IsNew = false;
            line.SetSoldOut(false, false);
            line.SetSoldOut(true, false);
            // After IsNew is cleared, the two further calls together bring the count back to 10.
            Assert.Equal(10m, chicken.QuantityOfSoldOut);
        }

        [Fact]
        public void A_held_order_becomes_the_cart_and_adding_dishes_places_only_the_new_lines()
        {
            var held = new without_list
            {
                sv_without_list_id = 101, sv_table_id = 1, sv_table_name = "A01", sv_person_num = 4, everyday_serialnumber = "0001",
                prlist = new List<without_product>
                {
                    new without_product { sv_without_product_id = 1001, product_id = 2, sv_p_name = "宫保鸡丁", product_num = 2, product_price = 28, sv_return_num = 1, sv_is_rouse = 1 },
                    new without_product { sv_without_product_id = 1002, product_id = 3, sv_p_name = "例汤", product_num = 1, product_price = 8, sv_return_num = 1 }
                }
            };
            // Each held dish becomes a line for the cached product whose OnlineId matches its
            // product_id.
            var order = held.ToSettleOfOrder();
            Assert.Equal(new object[] { chicken, soup }, order.Products.Select(q => q.Product));
            Assert.Equal(new[] { 1m, 1m }, order.Products.Select(q => q.QuantityOfBuy));
            // Chicken's 2 with 1 returned gives a quantity of 1 and a total of 28; soup, whose
            // only portion was returned, keeps a quantity of 1 and gets StatusOfReturn 2.
            Assert.Equal(new[] { 28m, 8m }, order.Products.Select(q => q.TotalOfProduct));
            Assert.Equal(new[] { 0, 2 }, order.Products.Select(q => q.StatusOfReturn));
            // sv_is_rouse carries over as StatusOfCallUp.
            Assert.Equal(1, order.Products[0].StatusOfCallUp);

            // CounterLeftOfDinnerController.ConfirmedOfPlaceOrder while adding dishes.
            var added = rice.ToSettleOfProduct(3, order.DiscountOfMember);
            added.IsNew = true;
            order.Products.Add(added);
            order.IsAddNew = true;
            // place ends up with only the line the loop adds, so the placed data holds just the
            // new rice line.
            var place = order.Copy();
            foreach (var line in order.Products.Where(q => q.IsNew))
                place.Products.Add(line);

            var data = place.ToDataOfPlaceOrder();
            // The data keeps held order 101, table 1 and 4 persons, and it totals only the new
            // line: 3 × 2 = 6.
            Assert.Equal(new object[] { 101L, 1, 4, 6m }, new object[] { data.sv_without_list_id, data.sv_table_id, data.sv_person_num, data.sv_order_total_money });
            var sent = Assert.Single(data.prlist);
            Assert.Equal(new object[] { 1L, 3m, 2m }, new object[] { sent.product_id, sent.product_num, sent.product_price });
            // Building the copy leaves the cart itself with all three lines.
            Assert.Equal(3, order.Products.Count);
        }

        [Fact]
        public void Opening_a_table_gives_its_held_order_or_a_new_order_for_the_table_the_new_dishes_are_counted_by_product_and_a_reset_empties_the_cart()
        {
            var controller = new CounterMainController();
            controller.LoadTable(new CateringTableModel { sv_table_id = 2, sv_table_name = "A02", sv_table_use_number = 3 });
            // A table with no held order gives a new order for that table, with WithoutListId 0.
            Assert.Equal((2, "A02", 3, 0L), (controller.Order.TableId, controller.Order.TableName, controller.Order.PersonNum, controller.Order.WithoutListId));

            var held = new without_list { sv_without_list_id = 101, sv_table_id = 1, prlist = new List<without_product> { new without_product { product_id = 1, product_num = 2, product_price = 2 } } };
            // A table with a held order loads that order as the cart, and its dish maps to the
            // cached rice.
            controller.LoadTable(new CateringTableModel { sv_table_id = 1, without_list = held });
            Assert.Equal((101L, rice), (controller.Order.WithoutListId, controller.Order.Products.Single().Product));

            // CounterMain adds each dish as a new line; a line already on the held order is not counted.
            foreach (var line in new[] { chicken.ToSettleOfProduct(2, 1), chicken.ToSettleOfProduct(1, 1), rice.ToSettleOfProduct(1.5m, 1) })
            {
                line.IsNew = true;
                controller.Order.Products.Add(line);
            }
            // ProductsOfShopping follows the lines as they are added, with no explicit recount:
            // chicken is 2 + 1 = 3 and rice is 1.5, keyed by OnlineId.
            Assert.Equal(new Dictionary<long, decimal> { { 2, 3m }, { 1, 1.5m } }, Global.Setting.ProductsOfShopping);

            // Reset clears the table, the cart and ProductsOfShopping together.
            controller.Reset();
            Assert.Null(controller.Table);
            Assert.Empty(controller.Order.Products);
            Assert.Empty(Global.Setting.ProductsOfShopping);
        }
    }
}
