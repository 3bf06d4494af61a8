/*
 * View model for the left side of the secondary screen, showing a table, an order and its product
 * lines. LoadOrder and LoadTable set Order, which moves the CollectionChanged subscription from
 * the old order's Products to the new one. They then queue a count refresh for idle time and copy
 * the order's lines into Products. After that, changes to the order's collection are copied in
 * step by step in OnProductsCollectionChanged. Reset detaches from the order and empties
 * everything.
 */
namespace MelveLor.ViewModel.SecondaryScreen
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using Selvania.Common;
    using Selvania.Model;
    using MelveLor.Command;

    /// <summary>
    /// 副屏显示控制器
    /// </summary>
    public sealed class SecondaryScreenLeftController : ViewModelBase
    {
        private CateringTableModel table;
        private SettleOfOrder order;
        private int countInShopping;

        #region Property

        /// <summary>
        /// 餐台
        /// </summary>
        public CateringTableModel Table
        {
            get { return table; }
            set { Set(ref table, value, q => q.Table); }
        }
        /// <summary>
        /// 订单
        /// </summary>
        public SettleOfOrder Order
        {
            get { return order; }
            set
            {
                // The old order is kept so its handler can be removed after Set replaces the
                // field.
                var orderOrigin = order;
                // Rewiring happens only on a real change, so loading the same order again keeps a
                // single subscription.
                if (Set(ref order, value, q => q.Order))
                {
                    if (orderOrigin != null) orderOrigin.Products.CollectionChanged -= OnProductsCollectionChanged;
                    if (value != null) value.Products.CollectionChanged += OnProductsCollectionChanged;
                }
            }
        }
        /// <summary>
        /// 购物车中商品总数
        /// </summary>
        public int CountInShopping
        {
            get { return countInShopping; }
            set { Set(ref countInShopping, value, q => q.CountInShopping); }
        }

        #endregion

        /// <summary>
        /// 商品集合
        /// </summary>
        public ObservableCollection<SettleOfProduct> Products { get; } = 
            new ObservableCollection<SettleOfProduct>();

        /// <summary>
        /// 加载订单
        /// </summary>
        /// <param name="order">订单</param>
        public void LoadOrder(SettleOfOrder order)
        {
            // Expects a non-null order, because UpdateProducts enumerates Order.Products.
            Order = order;
            Update();
            UpdateProducts();
        }
        /// <summary>
        /// 加载餐台
        /// </summary>
        /// <param name="table">餐台</param>
        /// <param name="order">订单</param>
        public void LoadTable(CateringTableModel table, SettleOfOrder order)
        {
            this.Table = table;
            this.Order = order;
            Update();
            UpdateProducts();
        }
        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Setting Order to null detaches the handler. CountInShopping is zeroed directly
            // because the idle refresh does nothing without an order.
            Order = null;
            Table = null;
            ClearProducts();
            CountInShopping = 0;
        }

        #region Update View

        /// <summary>
        /// 刷新界面
        /// </summary>
        void Update()
        {
            // The task is named from this instance's hash code, so each controller queues its own
            // refresh.
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo()
            {
                Name = "更新视图" + this.GetHashCode(),
                Task = new Action(() =>
                {
                    // This runs at idle and reads Order as it is then. Only lines whose product
                    // has a non-zero OnlineId are counted. After Reset there is no order and the
                    // count stays 0.
                    if (Order == null) return;
                    // Lines are counted, not quantities. Example: three lines, one with OnlineId
                    // 0, give 2.
                    CountInShopping = Order.Products.Where(q => q.Product.OnlineId != 0).Count();
                })
            });
        }

        /// <summary>
        /// 商品集合变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProductsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The count refresh is queued on every collection change before the displayed list is
            // adjusted.
            Update();
            //清空
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) ClearProducts();
            //删除
            if (e.OldItems != null)
            {
                foreach (SettleOfProduct product in e.OldItems)
                {
                    // Only removed lines with IsNew set leave the displayed list; other removed
                    // lines stay on screen.
                    if (!product.IsNew) continue;
                    for (int i = 0; i < Products.Count; i++)
                    {
                        // Matched by reference, and only the first match is removed.
                        if (Products[i] == product)
                        {
                            Products.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            //新增
            if (e.NewItems != null)
            {
                // Added lines go to the end of Products whatever their index in the order.
                foreach (SettleOfProduct product in e.NewItems)
                {
                    AddProduct(product);
                }
            }
        }
        /// <summary>
        /// 清除商品列表
        /// </summary>
        private void ClearProducts() { Products.Clear(); }
        /// <summary>
        /// 增加商品
        /// </summary>
        /// <param name="product">商品</param>
        private void AddProduct(SettleOfProduct product)
        {
            Products.Add(product);
        }
        /// <summary>
        /// 更新商品列表
        /// </summary>
        private void UpdateProducts()
        {
            // A full rebuild: the displayed list is emptied and refilled in the order's sequence.
            ClearProducts();
            foreach (SettleOfProduct product in Order.Products)
            {
                AddProduct(product);
            }
        }

        #endregion
    }
}
