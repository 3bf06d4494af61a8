/*
 * Plain data carriers that a printing layer fills in and passes to receipt, label,
 * member-recharge, shift-handover and table-change templates. Only PrinterTemplateData has
 * behaviour. A receipt is built by setting its header fields and then calling SetGoods, which
 * works out the total quantity and the dish-count line from the rows. Copy then gives a second
 * receipt with the same header values, and calling SetGoods on that copy gives it its own rows
 * without touching the original. CategoryInfo reuses GoodsInfo rows to group sales by category
 * inside ConnectTemplateData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 小票的数据（结账单、宾客单、厨打单、外卖单等）
    /// </summary>
    public class PrinterTemplateData
    {
        public string Title { get; set; }

        public string ShopName { get; set; }

        public string TableNo { get; set; }

        public string OrderNo { get; set; }

        public DateTime OrderTime { get; set; }

        public DateTime SettleTime { get; set; }

        /// <summary>
        /// 收银员
        /// </summary>
        public string Cashier { get; set; }

        /// <summary>
        /// 就餐人数
        /// </summary>
        public int PersonNum { get; set; }

        /// <summary>
        /// Starts as an empty list, so a template can loop over it even if SetGoods was never
        /// called. SetGoods replaces this list instance rather than adding to it.
        /// </summary>
        public List<GoodsInfo> GoodsList { get; set; } = new List<GoodsInfo>();

        /// <summary>
        /// 商品总数量
        /// </summary>
        public decimal GoodsTatolCount { get; set; }

        /// <summary>
        /// 原价合计
        /// </summary>
        public decimal OriginalPrice { get; set; }

        /// <summary>
        /// 优惠
        /// </summary>
        public decimal Coupon { get; set; }

        public string PaymentMethod { get; set; }

        /// <summary>
        /// 找零
        /// </summary>
        public decimal Change { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        public decimal PaidIn { get; set; }

        public string MemberName { get; set; }

        public string MemberCardNo { get; set; }

        /// <summary>
        /// 会员可用余额
        /// </summary>
        public decimal AvailableAmount { get; set; }

        /// <summary>
        /// 会员消费金额
        /// </summary>
        public decimal MemberConsumption { get; set; }

        /// <summary>
        /// 本次积分
        /// </summary>
        public decimal Integral { get; set; }

        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal IntegralSum { get; set; }

        /// <summary>
        /// 收货电话
        /// </summary>
        public string Phone { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 配送费
        /// </summary>
        public decimal Freight { get; set; }

        public string PhoneOfMember { get; set; }

        public string AddressOfMember { get; set; }

        /// <summary>
        /// 菜品数，如“合计：2份”
        /// </summary>
        public string NumberOfDishes { get; set; }

        /// <summary>
        /// 厨打分单的打印机
        /// </summary>
        public int PrinterId { get; set; }

        public string PrinterIp { get; set; }

        /// <summary>
        /// 放入菜品行，并计算总数量与菜品数
        /// </summary>
        internal PrinterTemplateData SetGoods(IEnumerable<GoodsInfo> goods)
        {
            // ToList reads the sequence once, so a lazy query passed in is run only here, and
            // later changes to the source do not reach the receipt. A null argument makes LINQ
            // throw ArgumentNullException.
            this.GoodsList = goods.ToList();
            // Sums quantities, which may be fractional: rows with Count 1.5 and 2 give 3.5, and an
            // empty list gives 0.
            this.GoodsTatolCount = this.GoodsList.Sum(q => q.Count);
            // Counts rows, not quantity: the same two rows give "合计：2份", and a single row of 3
            // portions still counts as one.
            this.NumberOfDishes = "合计：" + this.GoodsList.Count + "份";
            // Returning this lets a caller chain Copy().SetGoods(...) in one expression.
            return this;
        }

        /// <summary>
        /// 同一小票的另一份（菜品行另放）
        /// </summary>
        internal PrinterTemplateData Copy()
        {
            // MemberwiseClone is shallow. Strings, numbers and dates are copied, but GoodsList
            // still refers to the original's list until SetGoods on the copy assigns a new one.
            // Adding to the copy's GoodsList before then would change both receipts.
            return (PrinterTemplateData)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// 小票的一行商品
    /// </summary>
    public class GoodsInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// Decimal so weighed items can carry fractional quantities; SetGoods adds these into
        /// GoodsTatolCount.
        /// </summary>
        public decimal Count { get; set; }

        public decimal UnitPrice { get; set; }

        /// <summary>
        /// Filled in by the caller; nothing in this class checks it against Count × UnitPrice.
        /// </summary>
        public decimal TotalPrice { get; set; }
    }

    /// <summary>
    /// 交接班小结中一个分类的销售
    /// </summary>
    public class CategoryInfo
    {
        public string Name { get; set; }

        public decimal TotalPrice { get; set; }

        /// <summary>
        /// Not initialised, so it stays null until the caller assigns a list.
        /// </summary>
        public List<GoodsInfo> GoodsList { get; set; }
    }

    /// <summary>
    /// 标签的数据
    /// </summary>
    public class LabelTemplateData
    {
        public string ShopName { get; set; }

        /// <summary>
        /// 第几个菜品，如“1/3”
        /// </summary>
        public string NumberOfDishes { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 口味
        /// </summary>
        public List<string> Taste { get; set; }

        public decimal UnitPrice { get; set; }

        public decimal UnitPriceOfMember { get; set; }

        public decimal TotalPrice { get; set; }

        public string SerialNo { get; set; }

        public string OrderNo { get; set; }

        public string TableNo { get; set; }

        public string Phone { get; set; }

        public DateTime OrderTime { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// 保质期
        /// </summary>
        public string ShelfLife { get; set; }

        public DateTime ProductionDate { get; set; }

        public string ProductionAddress { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Specs { get; set; }
    }

    /// <summary>
    /// 会员充值小票的数据
    /// </summary>
    public class MemberTemplateData
    {
        public string ShopName { get; set; }

        public string Name { get; set; }

        public string LevelName { get; set; }

        public string CardNo { get; set; }

        /// <summary>
        /// 交易类型，如“充值”
        /// </summary>
        public string DealType { get; set; }

        public decimal AmountOfBefore { get; set; }

        public decimal AmountOfAfter { get; set; }

        public decimal Amount { get; set; }

        public decimal AmountOfGive { get; set; }

        public string PaymentMethod { get; set; }

        public DateTime OperateTime { get; set; }

        public string Note { get; set; }
    }

    /// <summary>
    /// 交接班小结的数据
    /// </summary>
    public class ConnectTemplateData
    {
        public string Title { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Cashier { get; set; }

        public string ShopName { get; set; }

        /// <summary>
        /// 营业额
        /// </summary>
        public decimal Turnover { get; set; }

        /// <summary>
        /// 结账笔数
        /// </summary>
        public int CountOfPay { get; set; }

        /// <summary>
        /// Keyed by payment method name. Like the other dictionaries in this class, it is null
        /// until assigned.
        /// </summary>
        public Dictionary<string, decimal> AmountByPaymentMethod { get; set; }

        /// <summary>
        /// Each total is stored on its own and is not computed from its dictionary here, so the
        /// caller has to keep the two in step.
        /// </summary>
        public decimal TotalOfAmountByPaymentMethod { get; set; }

        public Dictionary<string, decimal> AmountByCoupon { get; set; }

        public decimal TotalOfAmountByCoupon { get; set; }

        /// <summary>
        /// 按支付方式的充值：笔数、金额
        /// </summary>
        public Dictionary<string, Tuple<int, decimal>> AmountByRecharge { get; set; }

        public decimal TotalOfAmountByRecharge { get; set; }

        public Dictionary<string, decimal> AmountByRefund { get; set; }

        public decimal TotalOfAmountByRefund { get; set; }

        public List<CategoryInfo> CategoryList { get; set; }

        /// <summary>
        /// Also set by the caller; it is not summed from CategoryList in this class.
        /// </summary>
        public decimal TotalOfCategory { get; set; }
    }

    /// <summary>
    /// 换台、并台单的数据
    /// </summary>
    public class ChangeTableTemplateData
    {
        public string Title { get; set; }

        public DateTime ChangedTime { get; set; }

        public string OriginalTableName { get; set; }

        public string TargetTableName { get; set; }

        public string Note { get; set; }
    }
}
