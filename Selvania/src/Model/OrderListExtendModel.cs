/*
 * Takeout-platform order as listed by the store: the store's order id beside the platform's order
 * number, the source, state codes for the order, refund and dispatch, and the courier details and
 * amounts.
 */
using System;

namespace Selvania.Model
{
    /// <summary>
    /// 外卖平台订单
    /// </summary>
    public class OrderListExtendModel
    {
        public long order_id { get; set; }

        /// <summary>
        /// 外卖平台的订单号
        /// </summary>
        public string takeout_order_id { get; set; }

        /// <summary>
        /// 订单来源，0：店内线下；1：店内线上；2：美团；3：饿了么；4：百度外卖；5：口碑外卖
        /// </summary>
        public int sv_order_source { get; set; }

        /// <summary>
        /// Kept as a string, unlike the numeric order_id.
        /// </summary>
        public string everyday_serialnumber { get; set; }

        /// <summary>
        /// 订单状态，0：待接单；1：已接单；2：已取消；3：配送中
        /// </summary>
        public int order_state { get; set; }

        /// <summary>
        /// 退款状态，0：无；1：申请中；2：已同意；3：已拒绝
        /// </summary>
        public int refund_state { get; set; }

        /// <summary>
        /// 配送状态，0：未发起；1：已发起；2：已派单
        /// </summary>
        public int dispatch_state { get; set; }

        public decimal tip_amount { get; set; }

        public decimal shipping_fee { get; set; }

        public string courier_name { get; set; }

        public string courier_phone { get; set; }

        public decimal order_money { get; set; }

        public DateTime order_datetime { get; set; }
    }
}
