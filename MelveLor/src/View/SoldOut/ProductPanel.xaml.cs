/*
 * Shows product tiles in a WrapPanel, with a fixed add tile kept as its first child.
 * CalculatePageSize sets PageSize from how many tiles fit the visible area, and the container `dr`
 * calls BeginRefresh and BeginLoadMore itself. Each request asks for PageSize * PerPageCount
 * products with no second-category filter, and results are merged into AllProducts only inside
 * DispatcherHelper.Invoke in each loader's finally block. Products is AllProducts passed through
 * one local predicate, and the tiles after the add tile are rebuilt or extended in step with it.
 * Because of that, changing CategoryIdOfSecond only re-filters memory and sends no new request.
 */
using Selvania.Model;
using MelveLor.View.Counter;
using MelveLor.View.More.Synchronize;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace MelveLor.View.SoldOut
{
    /// <summary>
    /// ProductPanel.xaml 的交互逻辑。
    /// </summary>
    public partial class ProductPanel : UserControl
    {
        public ProductPanel()
        {
            InitializeComponent();

            // The container's display panel is cast to WrapPanel; the add tile added below becomes
            // its child at index 0, and Filter never removes that child.
            wrap_products = this.dr.Display as WrapPanel;

            // Any resize recomputes the tile grid, so PageSize follows the visible area.
            dr.SizeChanged += (a, b) => { CalculatePageSize(); };
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            // The container calls these loaders itself; RefreshCompleted then passes the outcome
            // to any callback given to Refresh.
            dr.Refresh = BeginRefresh;
            dr.LoadMore = BeginLoadMore;

            productItemOfAdd = new ProductItem(false);
            wrap_products.Children.Add(productItemOfAdd);
            dr.RefreshCompleted = RefreshCompleted;
        }
        #region 成员

        private double width_product_item;
        private WrapPanel wrap_products;
        private ProductItem productItemOfAdd;

        /// <summary>
        /// -1 means no filter on that category; CategoryIdOfFirst is sent with every request, while
        /// the second category is applied only locally.
        /// </summary>
        public int CategoryIdOfFirst { get; set; } = -1;
        private int categoryIdOfSecond = -1;

        /// <summary>
        /// Every product fetched so far, before local filtering; its count drives PageIndex.
        /// </summary>
        public List<Product> AllProducts { get; set; } = new List<Product>();
        /// <summary>
        /// AllProducts after the local predicate, matching the tiles that follow the add tile.
        /// </summary>
        public List<Product> Products = new List<Product>();
        /// <summary>
        /// Recomputed by CalculatePageSize; one request asks for PageSize * PerPageCount products,
        /// e.g. 100 * 2 = 200.
        /// </summary>
        public int PageSize { get; set; } = 100;
        public int PerPageCount { get; set; } = 2;
        /// <summary>
        /// Shares ProductItem's WithoutImage property; a change recomputes the layout, and OnLoaded
        /// binds it one-way to the global setting.
        /// </summary>
        public static DependencyProperty WithoutImageProperty = ProductItem.WithoutImageProperty.AddOwner(typeof(ProductPanel), new PropertyMetadata(OnWithoutImageChanged));

        public bool WithoutImage
        {
            get { return (bool)GetValue(WithoutImageProperty); }
            set { SetValue(WithoutImageProperty, value); }
        }
        private static void OnWithoutImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = d as ProductPanel;
            t.CalculatePageSize();
        }
        public int CategoryIdOfSecond
        {
            get { return categoryIdOfSecond; }
            set
            {
                // Setting the same value does nothing; a new value rebuilds the tiles from
                // AllProducts without a new request.
                if (categoryIdOfSecond == value) return;
                categoryIdOfSecond = value;
                Filter();
            }
        }
        public string Search { get; set; }

        #endregion

        #region 事件

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Parent == null) BindingOperations.ClearAllBindings(this);// 清除绑定，防止内存泄漏。仅对非工厂模式的控件有效。
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed on the first run, so the binding and the first layout calculation
            // happen only once even if the control is loaded again.
            this.Loaded -= OnLoaded;
            SetBinding(WithoutImageProperty, new System.Windows.Data.Binding("WithoutImage")
            {
                Source = Selvania.Common.Global.Setting,
                Mode = System.Windows.Data.BindingMode.OneWay
            });
            CalculatePageSize();
        }

        void CalculatePageSize()
        {
            // Deferred until the application is idle so ActualWidth and ActualHeight reflect the
            // finished layout.
            Selvania.Common.DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo()
            {
                Name = "沽清计算布局" + this.GetHashCode(),
                Task = new Action(() =>
                {
                    var width = dr.Display.ActualWidth;
                    var height = dr.Display.ActualHeight;

                    //计算每页产品数量
                    var product = new ProductItem(true);
                    var tile = product.Content as FrameworkElement;
                    // Columns round down so only whole tiles count, while rows round up so a
                    // partly visible row is filled too. Example: width 1000 and a tile 180 wide
                    // with margins 5 and 5 give col = 1000 / 190 = 5.
                    int col = (int)(width / (tile.Width + tile.Margin.Left + tile.Margin.Right));
                    int row = (int)Math.Ceiling(height / (tile.Height + tile.Margin.Top + tile.Margin.Bottom));
                    // No whole tile fits yet (e.g. zero width before layout); the next SizeChanged
                    // calculates again.
                    if (col == 0) return;
                    // Tiles are stretched to share the spare width: with the numbers above, 1000 /
                    // 5 - 10 = 190.
                    width_product_item = width / col - (tile.Margin.Left + tile.Margin.Right);
                    productItemOfAdd.DesignWidth = width_product_item;
                    PageSize = col * row;

                    // 增加新的一页数据。
                    if (!dr.IsEnd)
                    {
                        // Nothing is loaded yet, so a full refresh starts from the first request.
                        if (Products.Count == 0) Refresh();
                        else
                        {
                            SetProductItemWidth();
                            // Keep only the whole requests at the new PageSize, rebuild the tiles
                            // from them, then load the rest again.
                            var count = (PageIndex - 1) * PageSize * PerPageCount;
                            // Example with PageSize 100 and PerPageCount 2: 350 products give
                            // PageIndex ceil(351 / 200) = 2, so count = 200 and the last 150 are
                            // dropped. BeginLoadMore then asks for request 2 again.
                            AllProducts.RemoveRange(count, AllProducts.Count - count);
                            Filter();
                            dr.BeginLoadMore();
                        }
                    }
                    else SetProductItemWidth();
                })
            });
        }
        void SetProductItemWidth()
        {
            // Every child gets the new width, including the add tile at index 0.
            foreach (ProductItem item in wrap_products.Children)
            {
                item.DesignWidth = width_product_item;
            }
        }

        /// <summary>
        /// 增量，从0页开始加载PageSize个。
        /// </summary>
        /// <returns></returns>
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            // Data holds how many products passed the filter and whether the server has no more
            // items; the first value of the returned tuple is the cancellation state.
            var result = new ResultInfo<Tuple<int, bool>>();
            var products = new List<Product>();
            // 本次加载的全部商品，只在UI线程（finally）并入AllProducts。
            var all = new List<Product>();
            // Returned when a request fails; IsSucc is not set to true on that path, so the UI
            // step shows Msg.
            var value = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);

            try
            {
                // pageIndex keeps the number of the last request, which decides the end flag
                // below.
                int total = 0, pageIndex = 0, count = PageSize * PerPageCount;
                bool loadAll = false;
                do
                {
                    // The index starts again at 1 and grows with every full page, so each
                    // iteration requests the next batch.
                    var tempIndex = all.Count / count + 1;
                    // The second category is always sent as -1, so AllProducts holds every second
                    // category and CategoryIdOfSecond can be changed by filtering in memory.
                    var temp = DataSynchronize.Instance.SyncProduct.GetAndUpdate(tempIndex, count, CategoryIdOfFirst, categoryIdOfSecond: -1, search: Search);
                    // Checked after the request returns; a cancelled load reports true with no
                    // result, and the finally block skips the UI update.
                    if (token.IsCancellationRequested)
                    {
                        return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(true, null);
                    }
                    if (!temp.IsSucc)
                    {
                        result.Msg = temp.Msg;
                        return value;
                    }

                    total = temp.Data.Item1;
                    pageIndex = tempIndex;

                    //判断是否全部加载
                    loadAll = temp.Data.Item2.Count == count;

                    // A full batch means more may exist, so the loop keeps asking until a short
                    // batch arrives or PageSize filtered products are collected. For example, if
                    // only 40 of a 200-item batch pass the filter with PageSize 100, a second
                    // batch is fetched.
                    products.AddRange(temp.Data.Item2.Where(q => q.CategoryType == 0 && q.ProductType != 2 && (CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond))); //换页条件，条件不是可卖，因为还得加载后面的。
                    all.AddRange(temp.Data.Item2);
                }
                while (loadAll && products.Count < PageSize);

                // The second value marks the end. For example, a total of 350 or 400 with count 200
                // is reached at pageIndex 2.
                result.Data = new Tuple<int, bool>(products.Count, pageIndex * count >= total);
                result.IsSucc = true;
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                // Runs on every exit path, including failure and cancellation, and hands result
                // and products to the UI thread; all UI and list updates happen only here.
                Selvania.Common.DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;

                    if (!a.IsSucc)
                    {
                        Controls.TextPrompt.Show(a.Msg);
                    }
                    else
                    {
                        // Refresh replaces everything except the add tile, filtered by the current
                        // second category.
                        AllProducts = all;
                        // Filter clears the old tiles after the add tile and rebuilds Products
                        // from the new list.
                        Filter();
                    }
                }, result, products);
            }
        }
        /// <summary>
        /// 加载更多。
        /// </summary>
        /// <returns></returns>
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginLoadMore(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();
            var products = new List<Product>();
            // 本次加载的全部商品，只在UI线程（finally）并入AllProducts。
            var all = new List<Product>();
            var value = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, result);

            try
            {
                int total = 0, pageIndex = 0, count = PageSize * PerPageCount;
                bool loadAll = false;
                do
                {
                    // PageIndex reads AllProducts, which grows only later in finally, so it stays
                    // fixed during the loop while the offset moves on one request per full batch.
                    // For example, with 400 products and count 200 the requests are 3, then 4.
                    var tempIndex = PageIndex + all.Count / count;
                    var temp = DataSynchronize.Instance.SyncProduct.GetAndUpdate(tempIndex, count, CategoryIdOfFirst, categoryIdOfSecond: -1, search: Search);
                    if (token.IsCancellationRequested)
                    {
                        return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(true, null);
                    }
                    if (!temp.IsSucc)
                    {
                        result.Msg = temp.Msg;
                        return value;
                    }

                    total = temp.Data.Item1;
                    pageIndex = tempIndex;

                    //判断是否全部加载
                    loadAll = temp.Data.Item2.Count == count;

                    products.AddRange(temp.Data.Item2.Where(q => q.CategoryType == 0 && q.ProductType != 2 && (CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond))); //换页条件，条件不是可卖，因为还得加载后面的。
                    all.AddRange(temp.Data.Item2);
                }
                while (loadAll && products.Count < PageSize);

                // The end is reached once the requests so far cover the total, as in BeginRefresh.
                result.Data = new Tuple<int, bool>(products.Count, pageIndex * count >= total);
                result.IsSucc = true;
                return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
            }
            finally
            {
                Selvania.Common.DispatcherHelper.Invoke((a, b) =>
                {
                    if (token.IsCancellationRequested) return;

                    if (!a.IsSucc)
                    {
                        Controls.TextPrompt.Show(a.Msg);
                    }
                    else
                    {
                        // Appended rather than replaced, and the filter runs again here on the UI
                        // thread with the current CategoryIdOfSecond instead of reusing the list
                        // filtered during loading.
                        AllProducts.AddRange(all);
                        b = all.Where(q => q.CategoryType == 0 && q.ProductType != 2 && (CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond)).ToList(); // 按当前二级分类筛选
                        Products.AddRange(b);// AllProducts不会在分类操作改变
                        // Only the new tiles are appended; the existing ones stay in place.
                        AddProducts(b);
                    }
                }, result, products);
            }
        }

        /// <summary>
        /// 筛选，从内存集合中筛选。
        /// </summary>
        public void Filter()
        {
            // Removes every tile except the add tile at index 0; when only that tile is present,
            // the range is empty.
            wrap_products.Children.RemoveRange(1, wrap_products.Children.Count - 1);
            Products = AllProducts.Where(q => q.CategoryType == 0 && q.ProductType != 2 && (CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == CategoryIdOfSecond)).ToList();
            AddProducts(Products);
        }
        /// <summary>
        /// 刷新。
        /// </summary>
        public void Refresh(Action<ResultInfo<Tuple<int, bool>>> callback = null)
        {
            // Held until the container reports completion; calling Refresh again before then
            // replaces a callback that has not run.
            this.refreshCallback = callback;
            dr.BeginRefresh();
        }
        private void AddProducts(IEnumerable<Product> products)
        {
            foreach (var temp in products)
            {
                ProductItem productItem = new ProductItem(true) { Product = temp, DesignWidth = width_product_item };
                wrap_products.Children.Add(productItem);
            }
        }

        #endregion

        #region 刷新毁掉

        int PageIndex
        {
            // The 1-based number of the next request: 0 products give ceil(1 / 200) = 1, and 200
            // give ceil(201 / 200) = 2. The +1 moves past a batch that is exactly full.
            get { return (int)Math.Ceiling((double)(AllProducts.Count + 1) / (PageSize * PerPageCount)); }
        }
        Action<ResultInfo<Tuple<int, bool>>> refreshCallback;

        private void RefreshCompleted(ResultInfo<Tuple<int, bool>> result)
        {
            // Runs at most once per Refresh and is then cleared, so refreshes the container starts
            // by itself report to no callback.
            refreshCallback?.Invoke(result);
            refreshCallback = null;
        }

        #endregion
    }
}
