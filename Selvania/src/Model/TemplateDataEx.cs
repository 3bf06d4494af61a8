/*
 * Converts orders, held orders, takeaway orders, products and recharge records into data for
 * receipts, kitchen slips, labels and recharge slips. Receipt and label methods map fields
 * directly and treat a null dish list as empty. Kitchen slips are built from a header plus lines
 * keyed by product id, which ToKitchenGoods can merge. The lines are then printed either as one
 * list or split per printer by GroupByPrintId. That split uses category links read from the local
 * DataBase together with the products and printers cached in Global.Setting.
 */
using Newtonsoft.Json.Linq;
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 订单、商品与会员充值转为打印的数据
    /// </summary>
    public static class TemplateDataEx
    {
        #region 小票

        /// <summary>
        /// 结账单：店铺、收银员、单号、支付方式、金额与商品
        /// </summary>
        public static PrinterTemplateData ToPrinterTemplateData(this OrderModel order, UserInfo user)
        {
            // Order time and settle time both take order_datetime, and the original price equals
            // the amount paid, so this receipt shows no discount.
            return new PrinterTemplateData
            {
                ShopName = user.sv_us_name,
                Cashier = user.sv_code_Name,
                OrderNo = order.order_running_id,
                OrderTime = order.order_datetime,
                SettleTime = order.order_datetime,
                PaymentMethod = order.order_payment,
                OriginalPrice = order.order_money,
                PaidIn = order.order_money
            }.SetGoods((order.prlist ?? new List<OrderProductModel>()).Select(ToGoodsInfo));
        }

        /// <summary>
        /// 订单的小票：另有餐台与收货电话、地址；member 不为空时带会员的信息
        /// </summary>
        public static PrinterTemplateData ToPrinterTemplateData(this order_list order, UserInfo user, Member member)
        {
            // order_list derives from OrderModel, so this calls the overload above and then adds
            // the table and delivery fields.
            var data = order.ToPrinterTemplateData(user);
            data.TableNo = order.sv_table_name;
            data.Phone = order.recipient_phone;
            data.Address = order.recipient_address;
            // With no member, the member fields keep their default values.
            if (member != null)
            {
                data.MemberName = member.Name;
                data.MemberCardNo = member.CardNo;
                data.AvailableAmount = member.Balance;
                data.IntegralSum = member.IntegralSum;
            }
            return data;
        }

        /// <summary>
        /// 挂单的宾客单：餐台、人数、备注、未退的菜品，金额为挂单的金额
        /// </summary>
        public static PrinterTemplateData ToPrinterTemplateData(this without_list order, UserInfo user)
        {
            // Fully returned dishes are dropped, and the rest print only their remaining count.
            // For example, 3 ordered with 1 returned prints 2 × price. The original price is still
            // the stored list total, not the sum of the printed rows.
            return new PrinterTemplateData
            {
                ShopName = user.sv_us_name,
                Cashier = user.sv_code_Name,
                TableNo = order.sv_table_name,
                OrderNo = order.everyday_serialnumber,
                OrderTime = order.sv_without_list_date,
                PersonNum = order.sv_person_num,
                Note = order.sv_remark,
                OriginalPrice = order.sv_order_total_money
            }.SetGoods((order.prlist ?? new List<without_product>()).Where(q => q.product_num > q.sv_return_num)
                .Select(q => new GoodsInfo { Name = q.sv_p_name, Count = q.product_num - q.sv_return_num, UnitPrice = q.product_price, TotalPrice = q.product_price * (q.product_num - q.sv_return_num) }));
        }

        /// <summary>
        /// 下单的宾客单：即所下挂单的宾客单
        /// </summary>
        public static PrinterTemplateData ToPrinterTemplateDataFromWithoutList(this SettleOfOrder order, UserInfo user)
        {
            // ToDataOfPlaceOrder carries no returned counts, so every line prints its full
            // quantity and only zero-quantity lines are dropped; the total is the sum of
            // TotalOfSales.
            return order.ToDataOfPlaceOrder().ToPrinterTemplateData(user);
        }

        /// <summary>
        /// 外卖单：detail 中的菜品，收货电话、地址，备注；实收为订单金额（含配送费）
        /// </summary>
        public static PrinterTemplateData ToPrinterTemplateData(this TakeOutFoodOrderInfoAPIModel order)
        {
            // detail is parsed as a JSON array of objects with food_name, quantity and price. Each
            // total is quantity × price without rounding, e.g. 2 × 18.5 = 37.0. The shop name
            // comes from Global.Setting rather than from a passed account.
            var goods = JArray.Parse(order.detail).Select(q => new GoodsInfo { Name = (string)q["food_name"], Count = (decimal)q["quantity"], UnitPrice = (decimal)q["price"], TotalPrice = (decimal)q["quantity"] * (decimal)q["price"] });
            var data = new PrinterTemplateData
            {
                ShopName = Global.Setting.UserInfo.sv_us_name,
                OrderNo = order.takeout_order_id,
                OrderTime = order.order_datetime,
                Phone = order.recipient_phone,
                Address = order.recipient_address,
                Note = order.caution,
                Freight = order.shipping_fee,
                PaidIn = order.order_money
            }.SetGoods(goods);
            // The original price sums the dishes only, so freight is not in it; PaidIn keeps the
            // order's own amount.
            data.OriginalPrice = data.GoodsList.Sum(q => q.TotalPrice);
            return data;
        }

        #endregion

        #region 厨打

        /// <summary>
        /// 厨打总单：订单中各菜品；dishIsPrintedOnce 时同一菜品合为一行
        /// </summary>
        public static PrinterTemplateData ToPrinterTemplateDataOfKitchen(this SettleOfOrder order, bool dishIsPrintedOnce = false)
        {
            // Neither split by printer nor filtered by category; with dishIsPrintedOnce, equal
            // dishes are merged first.
            return order.ToKitchenHead().SetGoods(ToKitchenGoods(order.ToKitchenLines(), dishIsPrintedOnce).Select(q => q.Value));
        }

        /// <summary>
        /// 厨打分单：每台打印机一份
        /// </summary>
        public static List<PrinterTemplateData> ToPrinterTemplateDataGroupByPrintId(this SettleOfOrder order, bool dishIsPrintedOnce = false)
        {
            return GroupByPrintId(order.ToKitchenHead(), order.ToKitchenLines(), dishIsPrintedOnce);
        }

        /// <summary>
        /// 订单的厨打分单：每台打印机一份
        /// </summary>
        public static List<PrinterTemplateData> ToPrinterTemplateDataGroupByPrintId(this order_list order, bool dishIsPrintedOnce)
        {
            // Unlike the header built from a current order, this one has no shop name or person
            // count. Its lines are not expanded into package dishes and are not marked as waiting.
            var head = new PrinterTemplateData { TableNo = order.sv_table_name, OrderNo = order.order_running_id, OrderTime = order.order_datetime };
            // Keyed by product_id so that GroupByPrintId can look up each dish's category.
            var lines = (order.prlist ?? new List<OrderProductModel>()).Select(q => new KeyValuePair<long, GoodsInfo>(q.product_id, ToGoodsInfo(q)));
            return GroupByPrintId(head, lines, dishIsPrintedOnce);
        }

        private static PrinterTemplateData ToKitchenHead(this SettleOfOrder order)
        {
            return new PrinterTemplateData { ShopName = order.ShopName, TableNo = order.TableName, OrderNo = order.SerialNo, OrderTime = order.OrderTime, PersonNum = order.PersonNum };
        }

        /// <summary>
        /// 厨房要做的菜品（Key 为商品编号）：不含服务费，套餐按其中的菜品，等叫的注明
        /// </summary>
        private static IEnumerable<KeyValuePair<long, GoodsInfo>> ToKitchenLines(this SettleOfOrder order)
        {
            // Lines whose product OnlineId is 0 are left out of kitchen slips.
            foreach (var line in order.Products.Where(q => q.Product.OnlineId != 0))
            {
                // Waiting lines (status 1) get a suffix on every dish name, so a waiting line and
                // a normal line of the same dish never merge in ToKitchenGoods.
                var note = line.StatusOfCallUp == 1 ? "(等叫)" : string.Empty;
                // Package dishes are priced 0 and counted per package: 2 packages with 1 soup each
                // give a soup row with count 2 and price 0. The package's own price does not
                // appear.
                var items = line.PackageProducts.Count == 0
                    ? new[] { new { line.Product, Count = line.QuantityOfBuy, UnitPrice = line.UnitPriceOfProduct } }
                    : line.PackageProducts.Select(q => new { q.Product, Count = q.QuantityOfBuy * line.QuantityOfBuy, UnitPrice = 0M }).ToArray();
                foreach (var item in items)
                    yield return new KeyValuePair<long, GoodsInfo>(item.Product.OnlineId, new GoodsInfo { Name = item.Product.Name + note, Count = item.Count, UnitPrice = item.UnitPrice, TotalPrice = item.UnitPrice * item.Count });
            }
        }

        /// <summary>
        /// dishIsPrintedOnce 时同一菜品（编号、名称、单价相同）合为一行
        /// </summary>
        private static List<KeyValuePair<long, GoodsInfo>> ToKitchenGoods(IEnumerable<KeyValuePair<long, GoodsInfo>> lines, bool dishIsPrintedOnce)
        {
            if (!dishIsPrintedOnce)
                return lines.ToList();
            // Grouping by id, name and price keeps the same dish at two prices as two rows. For
            // example, 1 + 2 rice at 2.00 become one row of 3 totalling 6.00.
            return lines.GroupBy(q => new { q.Key, q.Value.Name, q.Value.UnitPrice })
                .Select(g => new KeyValuePair<long, GoodsInfo>(g.Key.Key, new GoodsInfo { Name = g.Key.Name, UnitPrice = g.Key.UnitPrice, Count = g.Sum(q => q.Value.Count), TotalPrice = g.Sum(q => q.Value.TotalPrice) }))
                .ToList();
        }

        /// <summary>
        /// 按打印机分单：菜品的一级分类关联了哪台打印机（本地的 PrinterAssociation），就在哪台打印；
        /// dishIsPrintedOnce 时每个菜品只打印一次，在第一台关联的打印机（按 Global.Setting.PrinterModels 的顺序）
        /// </summary>
        private static List<PrinterTemplateData> GroupByPrintId(PrinterTemplateData head, IEnumerable<KeyValuePair<long, GoodsInfo>> lines, bool dishIsPrintedOnce)
        {
            List<PrinterAssociation> associations;
            using (var db = new DataBase())
            {
                // Reads this shop's non-deleted links that have a category list; links with a null
                // or empty list take no part in the split.
                associations = db.Set<PrinterAssociation>().Where(q => !q.IsDeleted && q.UserId == Global.Setting.UserInfo.user_id && !string.IsNullOrEmpty(q.CategoryIdJson)).ToList();
            }
            // Merging happens once, before the loop, so the rows handed to each printer are
            // already combined.
            var goods = ToKitchenGoods(lines, dishIsPrintedOnce);
            var result = new List<PrinterTemplateData>();
            // Printers are visited in PrinterModels order, and only those with sv_enabled true and
            // sv_is_active false are used.
            foreach (var printer in Global.Setting.PrinterModels.Where(q => !q.sv_is_active && q.sv_enabled))
            {
                // A printer can have several link rows. Their comma-separated category ids are
                // joined into one list and compared to the dish's category as exact strings, with
                // no trimming.
                var categoryIds = associations.Where(q => q.PrinterId == printer.sv_printer_id).SelectMany(q => q.CategoryIdJson.Split(',')).ToList();
                // A dish not found in the cached products has a null category and never matches,
                // so it goes to no printer.
                var goodsOfPrinter = goods.Where(q => categoryIds.Contains(CategoryIdOf(q.Key))).ToList();
                // A printer with nothing to print gets no slip.
                if (goodsOfPrinter.Count == 0)
                    continue;
                // Removing the dishes this printer took means later printers cannot print them
                // again. So with dishIsPrintedOnce each dish goes only to the first matching
                // printer; without it, a dish goes to every printer whose categories include it.
                if (dishIsPrintedOnce)
                    goods = goods.Except(goodsOfPrinter).ToList();
                var data = head.Copy();
                data.PrinterId = printer.sv_printer_id;
                data.PrinterIp = printer.sv_printer_ip;
                result.Add(data.SetGoods(goodsOfPrinter.Select(q => q.Value)));
            }
            return result;
        }

        /// <summary>
        /// 缓存中商品的一级分类；没有时为 null
        /// </summary>
        private static string CategoryIdOf(long productId)
        {
            // The category is turned into a string to match the link lists; if an id appears more
            // than once, the first cached product wins.
            return Global.Setting.Products.Where(q => q.OnlineId == productId).Select(q => q.CategoryIdOfFirst.ToString()).FirstOrDefault();
        }

        private static GoodsInfo ToGoodsInfo(OrderProductModel product)
        {
            // The total is the stored product_total, not recomputed from count and price.
            return new GoodsInfo { Name = product.sv_p_name, Count = product.product_num, UnitPrice = product.product_price, TotalPrice = product.product_total };
        }

        #endregion

        #region 标签与会员

        /// <summary>
        /// 商品的价签
        /// </summary>
        public static LabelTemplateData ToLabelTemplateData(this Product product)
        {
            // The total equals the unit price, as for one unit, and the production date is the
            // moment the label is made.
            return new LabelTemplateData
            {
                ShopName = Global.Setting.UserInfo.sv_us_name,
                Title = product.Name,
                UnitPrice = product.UnitPrice,
                UnitPriceOfMember = product.UnitPriceOfMember,
                TotalPrice = product.UnitPrice,
                Barcode = product.BarCode,
                ProductionDate = DateTime.Now
            };
        }

        /// <summary>
        /// 订单的标签：每个菜品一张，Value 为打印份数，即其数量（不是整数的，如称重的，为 1 份）
        /// </summary>
        public static List<KeyValuePair<LabelTemplateData, int>> ToLabelTemplateData(this order_list order, UserInfo user)
        {
            var lines = order.prlist ?? new List<OrderProductModel>();
            // The index gives each label its position, e.g. the second of three dishes reads 2/3.
            // The copy count is the quantity only when it is whole: 3.0 gives 3, 0.75 gives 1, and
            // 0 gives no copies.
            return lines.Select((q, i) => new KeyValuePair<LabelTemplateData, int>(new LabelTemplateData
            {
                ShopName = user.sv_us_name,
                NumberOfDishes = (i + 1) + "/" + lines.Count,
                Title = q.sv_p_name,
                UnitPrice = q.product_price,
                TotalPrice = q.product_total,
                SerialNo = order.everyday_serialnumber,
                OrderNo = order.order_running_id,
                TableNo = order.sv_table_name,
                Phone = order.recipient_phone,
                Address = order.recipient_address,
                OrderTime = order.order_datetime
            }, q.product_num == decimal.Truncate(q.product_num) ? (int)q.product_num : 1)).ToList();
        }

        /// <summary>
        /// 充值小票：充值前的余额为会员当前余额
        /// </summary>
        public static MemberTemplateData ToMemberTemplateData(this sv_memberrechargerecord record, Member member)
        {
            // The shop name comes from the record's memberuserName, not from the logged-in
            // account. The balance after is computed here as balance + amount + gift, e.g. 100 +
            // 200 + 20 = 320, which is right only while member.Balance still holds the balance
            // from before the recharge.
            return new MemberTemplateData
            {
                ShopName = record.memberuserName,
                Name = member.Name,
                LevelName = member.MemberLevelName,
                CardNo = member.CardNo,
                DealType = "充值",
                AmountOfBefore = member.Balance,
                Amount = record.sv_mrr_money,
                AmountOfGive = record.sv_mrr_present,
                AmountOfAfter = member.Balance + record.sv_mrr_money + record.sv_mrr_present,
                PaymentMethod = record.sv_mrr_payment,
                OperateTime = record.sv_mrr_date,
                Note = record.sv_mrr_desc
            };
        }

        #endregion
    }
}
