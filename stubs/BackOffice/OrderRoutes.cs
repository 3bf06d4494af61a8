// Stand-in for the shop's back-office server: the routes of Selvania.DAL.OrderService (online and
// takeaway orders, held orders of the dining tables, the print queue).
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        private static readonly Dictionary<string, int> platforms = new Dictionary<string, int> { { "Meituan", 2 }, { "Eleme", 3 } };

        #region held orders (without_list, without_product)
        /// <summary>
        /// A held order with its dishes (prlist).
        /// </summary>
        private JObject WithDishes(JToken order)
        {
            var copy = (JObject)order.DeepClone();
            copy["prlist"] = new JArray(this.Table("without_product").Where(q => (long)q["sv_without_list_id"] == (long)order["sv_without_list_id"]).Select(q => q.DeepClone()));
            return copy;
        }

        /// <summary>
        /// Frees or occupies a table by whether held orders stand on it.
        /// </summary>
        private void RefreshTableState(long tableId)
        {
            var table = this.Table("sv_catering_table").FirstOrDefault(q => (long)q["sv_table_id"] == tableId);
            if (table == null) return;
            var busy = this.Table("without_list").Any(q => (long)q["sv_table_id"] == tableId);
            table["sv_table_using_state"] = busy ? 2 : 0;
            if (!busy) table["sv_table_use_number"] = 0;
        }

        private void RemoveHeldOrder(long id)
        {
            var order = this.Find("without_list", "sv_without_list_id", id, "挂单不存在");
            foreach (var dish in this.Table("without_product").Where(q => (long)q["sv_without_list_id"] == id).ToList()) dish.Remove();
            order.Remove();
            this.RefreshTableState((long)order["sv_table_id"]);
        }

        [Route("api/OnlineOrder/GetCateringOnlineOrderPageListByUserId")]
        private object GetCateringOnlineOrderPageList(Request request)
        {
            var query = JObject.Parse(string.IsNullOrEmpty(request.Body) ? "{}" : request.Body);
            var search = (string)query["seachStr"];
            var accept = (int?)query["acceptState"] ?? -1;
            var rows = this.Table("without_list").Where(q => (int)q["sv_order_source"] == 1
                && (string.IsNullOrEmpty(search) || ((string)q["sv_table_name"] ?? "").Contains(search) || (string)q["everyday_serialnumber"] == search)
                && (accept == -1 || (int)q["sv_mobile_order_is_accept"] == accept));
            return Page(rows.Select(this.WithDishes), (int?)query["pageIndex"] ?? 1, (int?)query["pageSize"] ?? 20);
        }

        [Route("api/OnlineOrder/HandleCateringOrderDeliverGoodsByOrderId")]
        private object HandleCateringOrderDeliverGoods(Request request)
        {
            var order = this.Find("without_list", "sv_without_list_id", request.Long("orderId"), "订单不存在");
            if ((int)order["sv_order_source"] != 1) throw new RefusedException("不是网店订单");
            order["sv_deliver_status"] = request.Int("operateType") == 0 ? 1 : 2;
            return null;
        }

        [Route("Catering/OperateCateringMobileOrder")]
        private object OperateCateringMobileOrder(Request request)
        {
            var order = this.Find("without_list", "sv_without_list_id", request.Long("withOutOrderId"), "订单不存在");
            if ((int)order["sv_mobile_order_is_accept"] != 0) throw new RefusedException("订单已处理");
            order["sv_mobile_order_is_accept"] = request.Int("operateType") == 0 ? 1 : 2;
            return null;
        }

        [Route("Order/GetguandanTwo")]
        private object GetWithoutList(Request request)
        {
            var anti = request.Bool("isAntiSettlement");
            var tableId = request.Long("tableId");
            var selectType = request.Int("selectType");
            var rows = this.Table("without_list").Where(q => ((bool?)q["is_anti_settlement"] ?? false) == anti
                && (tableId == 0 || (long)q["sv_table_id"] == tableId)
                && (selectType <= 0 || (int)q["sv_order_source"] == selectType - 1)).ToList();
            var size = request.Int("pageSize");
            var page = size > 0 ? rows.Skip(Math.Max(request.Int("page") - 1, 0) * size).Take(size) : rows;
            return new JObject { { "Total", rows.Count }, { "DataList", new JArray(page.Select(this.WithDishes)) } };
        }

        [Route("Order/GetGuandanmModelByTableId")]
        private object GetGuandanmModelByTableId(Request request)
        {
            var id = request.Long("withoutListId");
            var tableId = request.Long("tableId");
            var order = this.Table("without_list").FirstOrDefault(q => id != 0 ? (long)q["sv_without_list_id"] == id : (long)q["sv_table_id"] == tableId);
            return order == null ? null : this.WithDishes(order);
        }

        [Route("Catering/GetWithoutListByTableId")]
        private object GetWithoutListByTableId(Request request)
        {
            var tableId = request.Long("tableId");
            return new JArray(this.Table("without_list").Where(q => (long)q["sv_table_id"] == tableId).Select(this.WithDishes));
        }

        [Route("Order/DeleteWithOrderList")]
        private object DeleteWithOrderList(Request request)
        {
            this.RemoveHeldOrder(request.Long("withListId"));
            return null;
        }

        [Route("Catering/CancelWithOrderWithTable")]
        [Route("Catering/CancelWithOrderWithTableWithCatering")]
        private object CancelWithOrderWithTable(Request request)
        {
            this.RemoveHeldOrder(request.Long("sv_without_list_id"));
            return null;
        }

        [Route("Catering/FightTableChangeToNewTable")]
        private object FightTableChangeToNewTable(Request request)
        {
            var order = this.Find("without_list", "sv_without_list_id", request.Long("orderListId"), "挂单不存在");
            if ((long)order["sv_table_id"] != request.Long("mainTableId")) throw new RefusedException("挂单不在原桌台");
            var target = this.Find("sv_catering_table", "sv_table_id", request.Long("newTableId"), "目标桌台不存在");
            order["sv_table_id"] = target["sv_table_id"];
            order["sv_table_name"] = target["sv_table_name"];
            this.RefreshTableState(request.Long("mainTableId"));
            this.RefreshTableState((long)target["sv_table_id"]);
            return null;
        }

        [Route("Order/UpdateTableRowByRowName")]
        private object UpdateTableRowByRowName(Request request)
        {
            var rows = this.Data["tables"][request["tableName"] ?? ""] as JArray ?? throw new RefusedException("表不存在");
            var where = Regex.Match(request["where"] ?? "", @"^\s*(\w+)\s*(=\s*'?([^']*)'?|in\s*\(([^)]*)\))\s*$", RegexOptions.IgnoreCase);
            if (!where.Success) throw new RefusedException("条件无效");
            var values = where.Groups[4].Success ? where.Groups[4].Value.Split(',').Select(q => q.Trim().Trim('\'')).ToList() : new List<string> { where.Groups[3].Value };
            var sets = (request["setRow"] ?? "").Split(',').Select(q => q.Split('=')).ToList();
            if (sets.Any(q => q.Length != 2)) throw new RefusedException("更新内容无效");
            foreach (JObject row in rows.Where(q => values.Contains((string)q[where.Groups[1].Value])).ToList())
            {
                foreach (var set in sets)
                {
                    var text = set[1].Trim().Trim('\'');
                    row[set[0].Trim()] = decimal.TryParse(text, out var number) ? (JToken)number : text;
                }
            }
            return null;
        }

        [Route("Catering/SubtractWithOrderFoodNumber")]
        private object SubtractWithOrderFoodNumber(Request request)
        {
            var dish = this.Find("without_product", "sv_without_product_id", request.Long("orderProductId"), "挂单商品不存在");
            var left = (decimal)dish["product_num"] - request.Decimal("num");
            if (left <= 0) dish.Remove(); else dish["product_num"] = left;
            return null;
        }

        [Route("Catering/SubtractWithOrderFoodNumberWithCatering")]
        private object ReturnDishes(Request request)
        {
            var dish = this.Find("without_product", "sv_without_product_id", request.Long("orderProductId"), "挂单商品不存在");
            var returned = ((decimal?)dish["sv_return_num"] ?? 0) + request.Decimal("num");
            if (returned > (decimal)dish["product_num"]) throw new RefusedException("退菜数量超过点菜数量");
            dish["sv_return_num"] = returned;
            return null;
        }

        [Route("Catering/CancelSubtractWithOrderFoodNumberWithCatering")]
        private object CancelReturnDishes(Request request)
        {
            var dish = this.Find("without_product", "sv_without_product_id", request.Long("orderProductId"), "挂单商品不存在");
            var returned = ((decimal?)dish["sv_return_num"] ?? 0) - request.Decimal("num");
            if (returned < 0) throw new RefusedException("取消数量超过已退数量");
            dish["sv_return_num"] = returned;
            return null;
        }
        #endregion

        #region takeaway orders (takeout_order)
        private JObject TakeoutOrder(Request request, bool checkPlatform)
        {
            var id = request["orderId"];
            var order = this.Table("takeout_order").Children<JObject>().FirstOrDefault(q => (string)q["takeout_order_id"] == id || (string)q["order_id"] == id)
                ?? throw new RefusedException("外卖订单不存在");
            if (checkPlatform && (!platforms.TryGetValue(request["dataType"] ?? "", out var source) || source != (int)order["sv_order_source"]))
            {
                throw new RefusedException("外卖平台不符");
            }
            return order;
        }

        private static void Require(JObject order, string field, int state, string message)
        {
            if ((int)order[field] != state) throw new RefusedException(message);
        }

        [Route("api/TakeOutFood/GetTakeOutPageList")]
        private object GetTakeOutPageList(Request request)
        {
            var type = request.Int("takeOutFoodType");
            var status = request.Int("meiTuanStatus");
            var search = request["seachStr"];
            DateTime.TryParse(request["beginDate"], out var begin);
            var end = DateTime.TryParse(request["endDate"], out var e) ? e : DateTime.MaxValue;
            if (request.Int("queryDayType") == 1) { begin = DateTime.Today; end = DateTime.Today.AddDays(1); }
            var rows = this.Table("takeout_order").Where(q => (type == 0 || (int)q["sv_order_source"] == type)
                && (status == -1 || (int)q["order_state"] == status)
                && (string.IsNullOrEmpty(search) || (string)q["takeout_order_id"] == search || (string)q["everyday_serialnumber"] == search || (string)q["recipient_phone"] == search)
                && (DateTime)q["order_datetime"] >= begin && (DateTime)q["order_datetime"] < end);
            return Page(rows, request.Int("pageIndex"), request.Int("pageSize"));
        }

        [Route("api/TakeOutFood/GetQueryOrderInfoById")]
        private object GetQueryOrderInfoById(Request request)
        {
            return this.Table("takeout_order").FirstOrDefault(q => (long)q["order_id"] == request.Long("orderId"));
        }

        [Route("api/TakeOutFood/ConfirmOrderByOrderId")]
        private object ConfirmOrder(Request request)
        {
            var order = this.TakeoutOrder(request, true);
            Require(order, "order_state", 0, "订单已处理");
            order["order_state"] = 1;
            return null;
        }

        [Route("api/TakeOutFood/CancelOrderByOrderId")]
        private object CancelOrder(Request request)
        {
            var order = this.TakeoutOrder(request, true);
            if ((int)order["order_state"] == 2) throw new RefusedException("订单已取消");
            order["order_state"] = 2;
            order["cancel_reason"] = request["reasonCode"] + " " + request["remark"];
            return null;
        }

        [Route("api/TakeOutFood/AgreeRefundByOrderId")]
        private object AgreeRefund(Request request)
        {
            var order = this.TakeoutOrder(request, true);
            Require(order, "refund_state", 1, "没有待处理的退款");
            order["refund_state"] = 2;
            return null;
        }

        [Route("api/TakeOutFood/RejectRefundByOrderId")]
        private object RejectRefund(Request request)
        {
            var order = this.TakeoutOrder(request, true);
            Require(order, "refund_state", 1, "没有待处理的退款");
            order["refund_state"] = 3;
            order["refund_reject_reason"] = request["reason"];
            return null;
        }

        [Route("api/TakeOutFood/UpdateZbDispatchTipByOrderId")]
        private object UpdateDispatchTip(Request request)
        {
            this.TakeoutOrder(request, false)["tip_amount"] = request.Decimal("tipAmount");
            return null;
        }

        [Route("api/TakeOutFood/EleMeCallDelivery")]
        private object EleMeCallDelivery(Request request)
        {
            var order = this.TakeoutOrder(request, false);
            if ((int)order["sv_order_source"] != platforms["Eleme"]) throw new RefusedException("不是饿了么订单");
            order["dispatch_state"] = 1;
            order["shipping_fee"] = request.Int("fee");
            return null;
        }

        [Route("api/TakeOutFood/PrepareZbDispatchByOrderId")]
        private object PrepareDispatch(Request request)
        {
            var order = this.TakeoutOrder(request, false);
            order["dispatch_state"] = 1;
            order["shipping_fee"] = request.Decimal("shippingFee");
            order["tip_amount"] = request.Decimal("tipAmount");
            return null;
        }

        [Route("api/TakeOutFood/DispatchShipByOrderId")]
        private object DispatchShip(Request request)
        {
            var order = this.TakeoutOrder(request, false);
            Require(order, "dispatch_state", 1, "尚未发起配送");
            order["dispatch_state"] = 2;
            return null;
        }

        [Route("api/TakeOutFood/DeliveringOrderByOrderId")]
        private object DeliveringOrder(Request request)
        {
            var order = this.TakeoutOrder(request, true);
            Require(order, "order_state", 1, "订单未接单");
            order["order_state"] = 3;
            order["courier_name"] = request["courierName"];
            order["courier_phone"] = request["courierPhone"];
            return null;
        }

        [Route("api/TakeOutFood/CancelDispatchByOrderId")]
        private object CancelDispatch(Request request)
        {
            var order = this.TakeoutOrder(request, true);
            if ((int)order["dispatch_state"] == 0) throw new RefusedException("尚未发起配送");
            order["dispatch_state"] = 0;
            return null;
        }

        [Route("api/TakeOutFood/GetTakeOutFoodOrderListPrint")]
        private object GetTakeOutFoodOrderListPrint(Request request)
        {
            return new JArray(this.Table("takeout_order").Where(q => !(bool)q["printed"] && (int)q["order_state"] != 2).Select(q => q.DeepClone()));
        }
        #endregion

        #region orders and the print queue (order_list)
        [Route("Order/GetOrderListByOrderId")]
        private object GetOrderListByOrderId(Request request)
        {
            var id = request["order_id"];
            return this.Table("order_list").FirstOrDefault(q => (string)q["order_running_id"] == id || (string)q["order_id"] == id);
        }

        /// <summary>
        /// The orders of a print queue not printed yet; mark takes them off the queue.
        /// </summary>
        private JArray PrintQueue(string queue, bool mark)
        {
            var rows = this.Table("order_list").Where(q => (string)q["print_queue"] == queue && !(bool)q["printed"]).ToList();
            var result = new JArray(rows.Select(q => q.DeepClone()));
            if (mark) rows.ForEach(q => q["printed"] = true);
            return result;
        }

        [Route("api/TakeOutFood/GetMobileOrderListPrintByUserId")]
        private object GetMobileOrderListPrint(Request request) => this.PrintQueue("mobile", request.Bool("sign"));

        [Route("api/TakeOutFood/GetWithOrderAddListPrint")]
        private object GetWithOrderAddListPrint(Request request) => this.PrintQueue("add", request.Bool("needprint"));

        [Route("api/TakeOutFood/GetWithOrderReturnListPrint")]
        private object GetWithOrderReturnListPrint(Request request) => this.PrintQueue("return", request.Bool("needprint"));

        [Route("api/TakeOutFood/GetWithOrderPaidWaitingListPrint")]
        private object GetWithOrderPaidWaitingListPrint(Request request) => this.PrintQueue("paid_waiting", false);

        [Route("Catering/SignOrderListPrintStateById")]
        private object SignOrderListPrintState(Request request)
        {
            this.Find("order_list", "order_id", request.Long("orderId"), "订单不存在")["printed"] = true;
            return null;
        }
        #endregion
    }
}
