/*
 * Represents the order being built on a table: its lines, table and serial data, and flags. Copy
 * gives a header-only twin that callers fill with a subset of lines. ToDataOfPlaceOrder flattens
 * the order and every line into the without_list shape used to place it, and
 * without_list.ToSettleOfOrder goes the other way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 当前的订单（购物车）
    /// </summary>
    public class SettleOfOrder
    {
        /// <summary>
        /// The setter is private, so only Copy swaps the collection; views bound to an order keep
        /// observing the same instance.
        /// </summary>
        public ObservableCollection<SettleOfProduct> Products { get; private set; } = new ObservableCollection<SettleOfProduct>();

        /// <summary>
        /// 挂单编号，未下单时为 0
        /// </summary>
        public long WithoutListId { get; set; }

        public int TableId { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// 就餐人数
        /// </summary>
        public int PersonNum { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string SerialNo { get; set; }

        public DateTime OrderTime { get; set; }

        public string ShopName { get; set; }

        /// <summary>
        /// 会员折扣，1 为不打折
        /// </summary>
        public decimal DiscountOfMember { get; set; } = 1;

        /// <summary>
        /// 加菜中
        /// </summary>
        public bool IsAddNew { get; set; }

        /// <summary>
        /// 反结账的订单
        /// </summary>
        public bool IsAntiSettlement { get; set; }

        /// <summary>
        /// 同一订单，不含菜品：由调用者放入要下单或打印的菜品
        /// </summary>
        public SettleOfOrder Copy()
        {
            // MemberwiseClone is a shallow copy, so without the next line the copy would share
            // this Products collection, and filling it would also change the original order.
            var order = (SettleOfOrder)this.MemberwiseClone();
            order.Products = new ObservableCollection<SettleOfProduct>();
            return order;
        }

        /// <summary>
        /// 下单的数据：订单中的全部菜品
        /// </summary>
        public without_list ToDataOfPlaceOrder()
        {
            // The total sums TotalOfSales, so gift lines add 0, and DiscountOfMember is not
            // applied here. For example, a line of 2 × 12.50 and a gift line of 8.00 give 25.00.
            // Each line's quantity and sale price are carried over as they stand.
            return new without_list
            {
                sv_without_list_id = this.WithoutListId,
                sv_table_id = this.TableId,
                sv_table_name = this.TableName,
                sv_person_num = this.PersonNum,
                everyday_serialnumber = this.SerialNo,
                sv_without_list_date = this.OrderTime,
                sv_order_total_money = this.Products.Sum(q => q.TotalOfSales),
                is_anti_settlement = this.IsAntiSettlement,
                prlist = this.Products.Select(q => new without_product
                {
                    sv_without_product_id = q.WithoutListProductId,
                    sv_without_list_id = this.WithoutListId,
                    product_id = q.Product.OnlineId,
                    sv_p_name = q.Product.Name,
                    product_num = q.QuantityOfBuy,
                    product_price = q.UnitPriceOfProduct,
                    sv_is_rouse = q.StatusOfCallUp
                }).ToList()
            };
        }
    }
}
