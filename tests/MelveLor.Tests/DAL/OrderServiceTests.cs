/*
 * Drives OrderService against the test back office. It pages online and takeaway orders and reads
 * single orders. It accepts and refunds takeaway orders, moves a held order between tables and
 * returns and restores its dishes. It also empties the print queues. The last two tests check
 * failure messages: a refused request, a stopped server, and a one-shot HttpListener whose answer
 * carries a total that is not a number.
 */
using Newtonsoft.Json.Linq;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using Selvania.Model.Map;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace MelveLor.Tests.DAL
{
    public class OrderServiceTests : BackOfficeTest
    {
        [Fact]
        public void Lists_online_and_takeaway_orders_by_page_and_reads_one_order()
        {
            var online = OrderService.GetCateringOnlineOrderPageListByUserId(Key, new CateringOnlineQueryModel());
            Assert.True(online.IsSucc, online.Msg);
            // Item1 holds the rows and Item2 the total count: one online order, 102.
            Assert.Equal(new long[] { 102 }, online.Data.Item1.Select(q => q.sv_without_list_id));
            Assert.Equal(1, online.Data.Item2);

            // With a page size of 1, page 2 holds the second of the two takeaway orders, 7002,
            // while Item2 still gives the full total of 2.
            var page = OrderService.GetTakeOutFoodOrderPageListByUserId(Key, new QueryTakeOutFoodInfoModel { pageIndex = 2, pageSize = 1 });
            Assert.True(page.IsSucc, page.Msg);
            Assert.Equal(2, page.Data.Item2);
            Assert.Equal(7002, page.Data.Item1.Single().order_id);

            var info = OrderService.GetTakeOutFoodAPIInfoByOrderId(Key, 7001);
            Assert.Equal("13800000002", info.Data.recipient_phone);
            Assert.Contains("宫保鸡丁", info.Data.detail);
            // An order id the platform no longer has gives the server's own text as the message,
            // with no prefix.
            Assert.Equal("外卖平台已经把该订单删除", OrderService.GetTakeOutFoodAPIInfoByOrderId(Key, 9999).Msg);

            Assert.Equal(5002, OrderService.GetOrderListByOrderId(Key, "XS20261213000002").Data.order_id);
        }

        [Fact]
        public void Accepting_a_takeaway_order_and_agreeing_a_refund_show_in_the_list()
        {
            // Confirming MT7001 on Meituan and agreeing the refund of EL7002 on Eleme both change
            // rows that the list read next shows.
            Assert.True(OrderService.ConfirmOrderByOrderId(Key, EnumTakeOutFoodConfig.Meituan, "MT7001").IsSucc);
            Assert.True(OrderService.AgreeRefundByOrderId(Key, EnumTakeOutFoodConfig.Eleme, "EL7002", "缺货").IsSucc);

            var accepted = OrderService.GetTakeOutFoodOrderPageListByUserId(Key, new QueryTakeOutFoodInfoModel { MeiTuanStatus = 1 });
            // Filtering on MeiTuanStatus 1 lists both orders, and the refund shows on 7002 as
            // refund_state 2.
            Assert.Equal(new long[] { 7001, 7002 }, accepted.Data.Item1.Select(q => q.order_id));
            Assert.Equal(2, accepted.Data.Item1.Single(q => q.order_id == 7002).refund_state);

            // A second confirmation of the same order is refused because it has already been
            // handled.
            var again = OrderService.ConfirmOrderByOrderId(Key, EnumTakeOutFoodConfig.Meituan, "MT7001");
            Assert.False(again.IsSucc);
            Assert.Equal("操作失败：订单已处理", again.Msg);
        }

        [Fact]
        public void A_held_order_moves_to_another_table_and_its_dishes_are_returned_and_restored()
        {
            // Held order 101 moves from table 1 to table 2, after which table 1 has no held order.
            Assert.True(OrderService.FightTableChangeToNewTable(Key, 101, 1, 2).IsSucc);
            Assert.Empty(OrderService.GetWithoutListByTableId(Key, 1).Data);
            // Either argument can pick the held order: here table 2 with order id 0, while Dish
            // passes table 0 with order 101.
            var moved = OrderService.GetGuandanmModelByTableId(Key, 2, 0);
            Assert.Equal(101, moved.Data.sv_without_list_id);

            // Returning one of dish 1001 raises its sv_return_num from 0 to 1, and cancelling that
            // return brings it back to 0.
            Assert.True(OrderService.SubtractWithOrderFoodNumberWithCatering(Key, 1001, 1).IsSucc);
            Assert.Equal(1, Dish(1001).sv_return_num);
            Assert.True(OrderService.CancelSubtractWithOrderFoodNumberWithCatering(Key, 1001, 1).IsSucc);
            Assert.Equal(0, Dish(1001).sv_return_num);

            // The arguments are a table name, a set clause and a where clause, so this sets
            // sv_is_rouse to 2 on both dishes of order 101.
            Assert.True(OrderService.UpdateTableRowByRowName(Key, "without_product", "sv_is_rouse=2", "sv_without_product_id  in (1001,1002)").IsSucc);
            Assert.All(OrderService.GetGuandanmModelByTableId(Key, 0, 101).Data.prlist, q => Assert.Equal(2, q.sv_is_rouse));

            // Once order 101 is cancelled, the held-order list keeps 102, 103 and 104.
            Assert.True(OrderService.CancelWithOrderWithTable(Key, 101, true).IsSucc);
            var all = OrderService.GetWithoutList(Key, false, 10, 1);
            Assert.Equal(new long[] { 102, 103, 104 }, all.Data.Item2.Select(q => q.sv_without_list_id));
        }

        [Fact]
        public void An_order_marked_printed_leaves_the_print_queue()
        {
            // The mobile print queue holds only order 5001; marking it printed leaves the queue
            // empty.
            var queue = OrderService.GetMobileOrderListPrintByUserId(Key, false);
            Assert.Equal(5001, queue.Data.Single().order_id);
            Assert.True(OrderService.SignOrderListPrintStateById(Key, 5001).IsSucc);
            Assert.Empty(OrderService.GetMobileOrderListPrintByUserId(Key, false).Data);

            // Two reads in a row give one order and then none, so reading the takeaway print queue
            // with true takes the order off it.
            Assert.Single(OrderService.GetTakeOutFoodOrderAddListPrintByUserId(Key, true).Data);
            Assert.Empty(OrderService.GetTakeOutFoodOrderAddListPrintByUserId(Key, true).Data);
        }

        [Fact]
        public void A_refusal_gives_the_fixed_prefix_and_the_server_message()
        {
            // A wrong key and an unknown target table each give the operation prefix, a colon and
            // the server's reason.
            Assert.Equal("获取挂单列表失败：key 无效，请重新登录", OrderService.GetWithoutList("wrong", false, 10, 1).Msg);
            Assert.Equal("换台失败：目标桌台不存在", OrderService.FightTableChangeToNewTable(Key, 101, 1, 99).Msg);
        }

        [Fact]
        public void A_server_that_is_down_or_answers_a_total_that_is_not_a_number_fails_with_a_message()
        {
            // With the server stopped the request fails at the network level, and the message
            // starts with the network-failure text.
            this.Server.Dispose();
            var down = OrderService.GetWithoutListByTableId(Key, 1);
            Assert.False(down.IsSucc);
            Assert.StartsWith("网络请求失败", down.Msg);

            using (var listener = new HttpListener())
            {
                // Global.ApiUrl is pointed at a listener on a free port, so the service call below
                // reaches it.
                listener.Prefixes.Add(Global.ApiUrl = "http://127.0.0.1:" + FreePort() + "/");
                listener.Start();
                // The thread answers exactly one request, with succeed true but errmsg holding a
                // word where this call reads its total, so the service reports its generic error
                // message.
                new Thread(() =>
                {
                    var context = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes("{\"succeed\":true,\"errmsg\":\"many\",\"values\":[]}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }).Start();
                var result = OrderService.GetTakeOutFoodOrderPageListByUserId(Key, new QueryTakeOutFoodInfoModel());
                Assert.False(result.IsSucc);
                Assert.Equal("获取订单数据期间，程序发生错误", result.Msg);
            }
        }

        /// <summary>
        /// Reads one dish of held order 101 by its sv_without_product_id; Single throws if the dish
        /// is missing or found twice.
        /// </summary>
        private static without_product Dish(long id)
        {
            return OrderService.GetGuandanmModelByTableId(Key, 0, 101).Data.prlist.Single(q => q.sv_without_product_id == id);
        }
    }
}
