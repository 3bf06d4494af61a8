/*
 * Represents an order held on a table, with its dishes, as the back office returns it.
 * ToSettleOfOrder turns it into the editable current order and converts each dish through
 * without_product.ToSettleOfProduct. That step looks products up in the cached
 * Global.Setting.Products and recomputes prices, while SettleOfOrder.ToDataOfPlaceOrder builds the
 * reverse shape.
 */
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 挂单（餐台上未结账的订单）
    /// </summary>
    public class without_list
    {
        public long sv_without_list_id { get; set; }

        public int sv_table_id { get; set; }

        public string sv_table_name { get; set; }

        /// <summary>
        /// 就餐人数
        /// </summary>
        public int sv_person_num { get; set; }

        /// <summary>
        /// 订单来源，0：店内线下；1：店内线上（手机）
        /// </summary>
        public int sv_order_source { get; set; }

        /// <summary>
        /// 打印状态，2：已打印
        /// </summary>
        public int sv_order_print_status { get; set; }

        public EnumWithOrderPaymentType sv_payment_type { get; set; }

        public EnumMobileOrderIsAccept sv_mobile_order_is_accept { get; set; }

        /// <summary>
        /// 网店订单的发货状态，0：未发货；1：已发货；2：已完成
        /// </summary>
        public int sv_deliver_status { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string everyday_serialnumber { get; set; }

        public DateTime sv_without_list_date { get; set; }

        public decimal sv_order_total_money { get; set; }

        public string sv_remark { get; set; }

        /// <summary>
        /// 反结账
        /// </summary>
        public bool is_anti_settlement { get; set; }

        /// <summary>
        /// 菜品
        /// </summary>
        public List<without_product> prlist { get; set; }

        /// <summary>
        /// 转为当前订单：菜品都是已下单的
        /// </summary>
        public SettleOfOrder ToSettleOfOrder()
        {
            // The remark, source and payment fields are not copied into the current order. The
            // resulting lines have IsNew false, so SetSoldOut leaves their counts alone when the
            // order is placed again.
            var order = new SettleOfOrder
            {
                WithoutListId = this.sv_without_list_id,
                TableId = this.sv_table_id,
                TableName = this.sv_table_name,
                PersonNum = this.sv_person_num,
                SerialNo = this.everyday_serialnumber,
                OrderTime = this.sv_without_list_date,
                IsAntiSettlement = this.is_anti_settlement
            };
            // A null dish list gives an order with no lines.
            foreach (var item in this.prlist ?? new List<without_product>())
                order.Products.Add(item.ToSettleOfProduct());
            return order;
        }
    }

    /// <summary>
    /// 挂单的菜品
    /// </summary>
    public class without_product
    {
        public long sv_without_product_id { get; set; }

        public long sv_without_list_id { get; set; }

        public long product_id { get; set; }

        public string sv_p_name { get; set; }

        public decimal product_num { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal product_price { get; set; }

        /// <summary>
        /// 已退数量
        /// </summary>
        public decimal sv_return_num { get; set; }

        /// <summary>
        /// 叫起状态，0：无；1：等叫；2：已叫起
        /// </summary>
        public int sv_is_rouse { get; set; }

        /// <summary>
        /// 转为订单中的菜品：商品取自缓存，没有时按编号、名称新建；全部退掉的为已退，否则数量为未退的
        /// </summary>
        public SettleOfProduct ToSettleOfProduct()
        {
            // A line counts as returned only when something was returned and the return covers the
            // whole quantity. For example, 3 ordered with 3 returned is returned, while 3 with 1
            // returned stays live with 2.
            var returned = this.sv_return_num > 0 && this.sv_return_num >= this.product_num;
            // An unknown product id gets a bare Product with only its id and name, so it has no
            // cached category for kitchen splitting. A fully returned line keeps its full quantity
            // rather than zero.
            var product = new SettleOfProduct
            {
                Product = Global.Setting.Products.FirstOrDefault(q => q.OnlineId == this.product_id) ?? new Product { OnlineId = this.product_id, Name = this.sv_p_name },
                QuantityOfBuy = returned ? this.product_num : this.product_num - this.sv_return_num,
                UnitPriceOfOriginal = this.product_price,
                StatusOfCallUp = this.sv_is_rouse,
                StatusOfReturn = returned ? 2 : 0,
                WithoutListProductId = this.sv_without_product_id
            };
            // The stored price becomes the original price with discount 1, and the minimum price
            // stays 0, so the sale price equals the stored price rounded to two places. The amount
            // is that price × the remaining quantity, e.g. 12.5 × 2 = 25.00.
            product.CalculatePrice();
            return product;
        }
    }
}
