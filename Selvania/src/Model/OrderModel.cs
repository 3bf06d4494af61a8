/*
 * Consumption history of a member: paid orders with running number, time, amount, payment method
 * and product lines, plus one page of such orders with its total row count.
 */
using System;
using System.Collections.Generic;

namespace Selvania.Model
{
    /// <summary>
    /// 会员的消费记录（已结账的订单）
    /// </summary>
    public class OrderModel
    {
        public long order_id { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string order_running_id { get; set; }

        public DateTime order_datetime { get; set; }

        public decimal order_money { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string order_payment { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public List<OrderProductModel> prlist { get; set; }
    }

    /// <summary>
    /// 订单的商品
    /// </summary>
    public class OrderProductModel
    {
        public long product_id { get; set; }

        public string sv_p_name { get; set; }

        /// <summary>
        /// Decimal, so a line can hold a fractional quantity.
        /// </summary>
        public decimal product_num { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal product_price { get; set; }

        public decimal product_total { get; set; }
    }

    /// <summary>
    /// 消费记录的一页
    /// </summary>
    public class IntelligentSalesListModel
    {
        /// <summary>
        /// Orders of the current page only; RowCount is the total across pages, held as a decimal.
        /// </summary>
        public List<OrderModel> OrderList { get; set; }

        /// <summary>
        /// 总行数
        /// </summary>
        public decimal RowCount { get; set; }
    }
}
