/*
 * Holds the current order and table for the counter page and keeps
 * Global.Setting.ProductsOfShopping in step with the order's new items. Every assignment to Order
 * moves the CollectionChanged handler from the old product list to the new one and recomputes the
 * totals. LoadOrder, LoadTable and Reset all go through that setter.
 */
namespace MelveLor.ViewModel.Counter
{
    using MelveLor.Command;
    using Selvania.Common;
    using Selvania.Model;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// 点单界面控制器：当前的订单与餐台
    /// </summary>
    public sealed class CounterMainController : ViewModelBase
    {
        private SettleOfOrder order;
        private CateringTableModel table;

        public CounterMainController()
        {
            this.Order = new SettleOfOrder();
        }

        /// <summary>
        /// 订单
        /// </summary>
        public SettleOfOrder Order
        {
            get { return this.order; }
            private set
            {
                // Unsubscribing from the old list stops a replaced order from still updating the
                // shopping totals.
                if (this.order != null)
                    this.order.Products.CollectionChanged -= this.OnProductsChanged;
                // The field is assigned before subscribing, so both the new handler and the
                // recompute read the new order.
                this.Set(ref this.order, value, q => q.Order);
                this.order.Products.CollectionChanged += this.OnProductsChanged;
                this.UpdateShopping();
            }
        }

        /// <summary>
        /// 餐台，没有时为 null
        /// </summary>
        public CateringTableModel Table
        {
            get { return this.table; }
            private set { this.Set(ref this.table, value, q => q.Table); }
        }

        /// <summary>
        /// 加载订单，null 时为新订单
        /// </summary>
        public void LoadOrder(SettleOfOrder order)
        {
            this.Order = order ?? new SettleOfOrder();
        }

        /// <summary>
        /// 加载餐台：有挂单时为该挂单，否则为该餐台的新订单
        /// </summary>
        public void LoadTable(CateringTableModel table)
        {
            this.Table = table;
            // A table's pending order is converted when there is one; otherwise a new order takes
            // the table's id, name and seating count. Table is set first.
            this.Order = table.without_list?.ToSettleOfOrder()
                ?? new SettleOfOrder { TableId = table.sv_table_id, TableName = table.sv_table_name, PersonNum = table.sv_table_use_number };
        }

        /// <summary>
        /// 购物车中各商品的数量（Global.Setting.ProductsOfShopping）：新菜按商品合计
        /// </summary>
        public void UpdateShopping()
        {
            // Only new items count, grouped by product online id and summed; e.g. two new lines of
            // one product with quantities 2 and 1 give that id 3.
            Global.Setting.ProductsOfShopping = this.Order.Products.Where(q => q.IsNew).GroupBy(q => q.Product.OnlineId).ToDictionary(q => q.Key, q => q.Sum(p => p.QuantityOfBuy));
        }

        private void OnProductsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, replace or reset of the product list recomputes the totals; a
            // quantity change on an existing item does not raise this event.
            this.UpdateShopping();
        }

        /// <summary>
        /// 重置：新订单，没有餐台
        /// </summary>
        public void Reset()
        {
            this.Table = null;
            this.Order = new SettleOfOrder();
        }
    }
}
