/*
 * Shows products as tiles in a wrap panel inside `dr`, stretching the tiles to fill the visible
 * width and deriving PageSize from how many tiles fit on screen. `dr` calls BeginRefresh and
 * BeginLoadMore, which request batches of PageSize × PerPageCount products by first-level category
 * and search text. Each call passes its result to the dispatcher, which updates AllProducts and
 * the tiles. AllProducts keeps every fetched product, and Products keeps those matching the
 * second-level category, shown after a fixed first tile. Size or WithoutImage changes recalculate
 * PageSize, then trim and reload the partly loaded data.
 */
using Selvania.Common;
using Selvania.Model;
using MelveLor.View.Controls;
using MelveLor.View.More.Synchronize;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// ProductPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ProductPanel : UserControl
    {
        /// <summary>
        /// Shares ProductItem's property; a change runs CalculatePageSize again, which measures a
        /// new tile.
        /// </summary>
        public static DependencyProperty WithoutImageProperty = ProductItem.WithoutImageProperty.AddOwner(typeof(ProductPanel), new PropertyMetadata(OnWithoutImageChanged));
        /// <summary>
        /// Sent with every request; setting it triggers no reload by itself.
        /// </summary>
        public int CategoryIdOfFirst { get; set; } = -1;
        /// <summary>
        /// -1 means no sub-category filter; matching happens on the client, because requests always
        /// pass -1 for this argument.
        /// </summary>
        private int categoryIdOfSecond = -1;
        /// <summary>
        /// Every product fetched so far, regardless of sub-category; its count drives PageIndex.
        /// </summary>
        public List<Product> AllProducts { get; set; } = new List<Product>();
        /// <summary>
        /// The AllProducts entries matching CategoryIdOfSecond, one tile each after the first
        /// child.
        /// </summary>
        public List<Product> Products = new List<Product>();

        /// <summary>
        /// 是否隐藏图片
        /// </summary>
        public bool WithoutImage
        {
            get { return (bool)GetValue(WithoutImageProperty); }
            set { SetValue(WithoutImageProperty, value); }
        }

        private static void OnWithoutImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as ProductPanel;

            c.CalculatePageSize();
        }

        /// <summary>
        /// 二级分类
        /// </summary>
        public int CategoryIdOfSecond
        {
            get { return categoryIdOfSecond; }
            set
            {
                // An unchanged value skips the rebuild; a new one only re-filters loaded products,
                // with no request.
                if (categoryIdOfSecond == value) return;
                categoryIdOfSecond = value;

                Filter();
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        public string Search { get; set; }

        private int PageIndex
        {
            // Next 1-based request page for take = PageSize × PerPageCount. With take 200: 0
            // loaded gives 1, 350 gives ceil(351/200) = 2, and 400 gives 3.
            get { return (int)Math.Ceiling((AllProducts.Count + 1) * 1.0 / (PageSize * PerPageCount)); }
        }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 100;

        /// <summary>
        /// 加载更多时以此页面大小的几倍进行请求
        /// </summary>
        public int PerPageCount { get; set; } = 2;

        /// <summary>
        /// Width given to every tile; stays 0 until CalculatePageSize finds at least one column.
        /// </summary>
        private double width_product_item;

        private WrapPanel wrap_products;
        /// <summary>
        /// Always child 0 of the wrap panel; Filter removes only from index 1, so it survives every
        /// rebuild.
        /// </summary>
        private ProductItem productItemOfAdd;

        public ProductPanel()
        {
            this.InitializeComponent();

            wrap_products = dr.Display as WrapPanel;
            dr.SizeChanged += (a, b) => { CalculatePageSize(); };
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            dr.Refresh = BeginRefresh;
            dr.LoadMore = BeginLoadMore;
            productItemOfAdd = new ProductItem(false);
            // Added before any product tile, which makes it child 0.
            wrap_products.Children.Add(productItemOfAdd);

            dr.RefreshCompleted = RefreshCompleted;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Bindings are dropped only when the control has been removed from its parent, not on
            // a temporary unload.
            if (Parent == null)
                BindingOperations.ClearAllBindings(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching means the binding and first calculation happen once, on the first Loaded.
            this.Loaded -= OnLoaded;

            this.SetBinding(WithoutImageProperty, new Binding("WithoutImage") { Source = Global.Setting, Mode = BindingMode.OneWay });

            CalculatePageSize();
        }

        /// <summary>
        /// 计算此菜品容器一页菜的数量
        /// </summary>
        private void CalculatePageSize()
        {
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo { Name = "计算布局" + GetHashCode(), Task = (System.Action)(() =>
            {
                var display_width = dr.Display.ActualWidth;
                var display_height = dr.Display.ActualHeight;
                // Throwaway tile, used only to read the tile size and margins.
                var product = new ProductItem(false);
                var tile = product.Content as FrameworkElement;
                var columns = (display_width / (tile.Width + tile.Margin.Left + tile.Margin.Right));
                var rows = (display_height / (tile.Height + tile.Margin.Top + tile.Margin.Bottom));
                // No whole tile fits yet (e.g. zero width before layout); the next SizeChanged
                // calculates again.
                if ((int)columns == 0) return;
                // Stretches tiles to fill the row. Example: width 1000 and tile 180 + 5 + 5 give 5
                // columns, so 200 - 10 = 190 per tile.
                width_product_item = display_width / (int)columns - (tile.Margin.Left + tile.Margin.Right);
                productItemOfAdd.DesignWidth = width_product_item;
                // Rows are rounded up so a page fills the visible area; with height 600 and tile
                // 140 + 10, 4 rows give PageSize 20.
                PageSize = (int)columns * (int)Math.Ceiling(rows);

                if (!dr.IsEnd)
                {
                    // Nothing loaded yet, so a full refresh is started instead of a trim.
                    if (Products.Count == 0) //无产品资料
                        Refresh();
                    else
                    {
                        SetProductItemWidth();
                        // Keeps only the whole requests at the new page size, rebuilds the tiles
                        // from them, then reloads the rest with the new page size.
                        var keep = (PageIndex - 1) * PageSize * PerPageCount;
                        // Example with the new take 200 and 350 loaded: PageIndex is 2, so 200
                        // stay, 150 are removed, and load-more asks for page 2 again.
                        AllProducts.RemoveRange(keep, AllProducts.Count - keep);
                        Filter();
                        dr.BeginLoadMore();
                    }
                }
                else
                    SetProductItemWidth();
            })});
        }

        private void SetProductItemWidth()
        {
            foreach (ProductItem item in wrap_products.Children)
            {
                item.DesignWidth = width_product_item;
            }
        }

        /// <summary>
        /// Returns (cancelled, result); on success Data holds the number of products matching the
        /// sub-category and whether the end of the list was reached.
        /// </summary>
        private System.Tuple<bool, ResultInfo<System.Tuple<int, bool>>> BeginRefresh(System.Threading.CancellationToken token)
        {
            var resultInfo = new ResultInfo<System.Tuple<int, bool>>();
            var products = new List<Product>();
            // Raw products of this run. Only the UI thread changes AllProducts, in finally.
            var all = new List<Product>();
            var res = new System.Tuple<bool, ResultInfo<System.Tuple<int, bool>>>(false, resultInfo);

            try
            {
                var max_items = 0;
                var max_index = 0;
                // Batch size; a change to PageSize between calls changes the page boundaries.
                var take = PageSize * PerPageCount;
                var next = false;

                do
                {
                    // Starts again at page 1; a further pass follows only a full page.
                    var index = all.Count / take + 1;
                    var result = DataSynchronize.Instance.SyncProduct.GetAndUpdate(index, take, CategoryIdOfFirst, -1, Search);
                    // Cancellation returns (true, null); the finally block still runs, but its
                    // dispatcher action returns early.
                    if (token.IsCancellationRequested)
                        return new System.Tuple<bool, ResultInfo<Tuple<int, bool>>>(true, null);

                    if (!result.IsSucc)
                    {
                        resultInfo.Msg = result.Msg;
                        return res;
                    }

                    max_items = result.Data.Item1;
                    max_index = index;
                    // Only a full batch means more may follow; a short batch ends the loop.
                    next = result.Data.Item2.Count == take;

                    // Only matching products count toward PageSize, so a narrow sub-category can
                    // need several batches.
                    products.AddRange(result.Data.Item2.Where(q => CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond));
                    all.AddRange(result.Data.Item2);
                } while (next && products.Count < PageSize);

                // Item2 is true once the last index times take reaches the reported total. For
                // example, index 2 with take 200 and a total of 350 or 400.
                resultInfo.Data = new Tuple<int, bool>(products.Count, max_index * take >= max_items);
                resultInfo.IsSucc = true;
                return new System.Tuple<bool, ResultInfo<System.Tuple<int, bool>>>(token.IsCancellationRequested, resultInfo);
            }
            finally
            {
                // The UI is updated on the dispatcher even when the request fails. A failure shows
                // the message, and success replaces AllProducts and rebuilds the tiles after the add
                // tile with the current sub-category.
                DispatcherHelper.Invoke((a, b) =>
                {
                    // Checked again on the dispatcher, since cancellation can arrive after the
                    // loop ends.
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        TextPrompt.Show(a.Msg, 1000);
                    }
                    else
                    {
                        // Replaced, not appended, because a refresh starts again at page 1.
                        AllProducts = all;
                        Filter();
                    }
                }, resultInfo, products, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Same loop as BeginRefresh, but continues from PageIndex and appends to the existing
        /// tiles instead of replacing them.
        /// </summary>
        private System.Tuple<bool, ResultInfo<System.Tuple<int, bool>>> BeginLoadMore(System.Threading.CancellationToken token)
        {
            var resultInfo = new ResultInfo<System.Tuple<int, bool>>();
            var products = new List<Product>();
            // Raw products of this run. Only the UI thread changes AllProducts, in finally.
            var all = new List<Product>();
            var res = new System.Tuple<bool, ResultInfo<System.Tuple<int, bool>>>(false, resultInfo);

            try
            {
                var max_items = 0;
                var max_index = 0;
                var take = PageSize * PerPageCount;
                var next = false;

                do
                {
                    // AllProducts stays unchanged during the loop, so index advances by the whole
                    // batches of this run: with 400 loaded and take 200, first 3, then 4.
                    var index = PageIndex + all.Count / take;
                    var result = DataSynchronize.Instance.SyncProduct.GetAndUpdate(index, take, CategoryIdOfFirst, -1, Search);
                    if (token.IsCancellationRequested)
                        return new System.Tuple<bool, ResultInfo<Tuple<int, bool>>>(true, null);

                    if (!result.IsSucc)
                    {
                        resultInfo.Msg = result.Msg;
                        return res;
                    }

                    max_items = result.Data.Item1;
                    max_index = index;
                    next = result.Data.Item2.Count == take;

                    products.AddRange(result.Data.Item2.Where(q => CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond));
                    all.AddRange(result.Data.Item2);
                } while (next && products.Count < PageSize);

                // Same end test as BeginRefresh: the last index times take reaches the reported
                // total.
                resultInfo.Data = new Tuple<int, bool>(products.Count, max_index * take >= max_items);
                resultInfo.IsSucc = true;
                return new System.Tuple<bool, ResultInfo<System.Tuple<int, bool>>>(token.IsCancellationRequested, resultInfo);
            }
            finally
            {
                DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        TextPrompt.Show(a.Msg, 1000);
                    }
                    else
                    {
                        // Appends to the products already shown, filtered by the current
                        // sub-category.
                        AllProducts.AddRange(all);
                        // Filters with CategoryIdOfSecond as it stands when this runs on the
                        // dispatcher, not the list passed in.
                        b = all.Where(q => CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond).ToList();
                        Products.AddRange(b);
                        AddProducts(b);
                    }
                }, resultInfo, products, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        public void Filter()
        {
            // Keeps child 0, the add tile, and removes every product tile.
            wrap_products.Children.RemoveRange(1, wrap_products.Children.Count - 1);
            Products = AllProducts.Where(q => CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond).ToList();
            AddProducts(Products);
        }

        /// <summary>
        /// Only one callback is kept; a second Refresh before completion replaces the first.
        /// </summary>
        private Action<ResultInfo<System.Tuple<int, bool>>> refreshCallback;

        public void Refresh(Action<ResultInfo<System.Tuple<int, bool>>> callback = null)
        {
            refreshCallback = callback;
            dr.BeginRefresh();
        }

        /// <summary>
        /// New tiles get the current width_product_item; later size changes reach them through
        /// SetProductItemWidth.
        /// </summary>
        private void AddProducts(IEnumerable<Product> products)
        {
            foreach (var item in products)
            {
                var p = new ProductItem(false) { Product = item, DesignWidth = width_product_item };
                wrap_products.Children.Add(p);
            }
        }

        private void RefreshCompleted(ResultInfo<Tuple<int, bool>> result)
        {
            refreshCallback?.Invoke(result);
            // Cleared so the callback runs once, and a later refresh started by `dr` itself calls
            // nothing.
            refreshCallback = null;
        }
    }
}
