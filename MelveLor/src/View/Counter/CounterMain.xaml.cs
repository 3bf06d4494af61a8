/*
 * Hosts the counter checkout screen: it picks a left-hand order panel by business type, lists
 * products by a two-level category selector, and turns product picks, barcode searches and scale
 * readings into lines on the current order. Order and table state live in CounterMainController,
 * and LoadOrder, LoadTable and Reset forward that state to the left panel, the settle panel and,
 * when it exists, the secondary screen. Product panels are cached per first-level category, so
 * switching categories reuses an existing panel instead of building a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MelveLor.ViewModel.Counter;
using MelveLor.View.Controls;

using MelveLor.View.More.Synchronize;
using Selvania.Model;
using Selvania.Common;
using Selvania.DAL;
using MelveLor.View.SecondaryScreen;

namespace MelveLor.View.Counter {
    /// <summary>
    /// CounterMain.xaml 的交互逻辑
    /// </summary>
    public partial class CounterMain : UserControl {
        #region Fields

        /// <summary>
        /// Backing field for Instance, created lazily on first access.
        /// </summary>
        private static CounterMain instance;

        private CounterMainController controller;
        /// <summary>
        /// Cache of product panels keyed by the first-level category id, filled by SetDisplay and
        /// scanned after a new product is created so that matching panels refresh.
        /// </summary>
        private Dictionary<int, ProductPanel> ctrls = new Dictionary<int, ProductPanel>();

        #endregion

        #region Constructors

        public CounterMain() {
            InitializeComponent();

            // The controller is both the binding source and the owner of Order and Table, so it
            // must exist before Init runs.
            this.DataContext = this.controller = new CounterMainController();

            this.Init();
        }

        #endregion

        #region Properties

        public static CounterMain Instance {
            get { return instance ?? (instance = new CounterMain()); }
        }

        public ICounterLeft CounterLeft { get; private set; }

        public SettleOfOrder Order { get { return this.controller.Order; } }

        public CateringTableModel Table { get { return this.controller.Table; } }

        #endregion

        #region Functions

        /// <summary>
        /// Passing null lets the controller decide the order; the settle panel is shown only when a
        /// concrete order was passed in.
        /// </summary>
        public void LoadOrder(SettleOfOrder order = null) {
            this.controller.LoadOrder(order);

            this.CounterLeft.LoadOrder(Order);
            this.settle.LoadOrder(Order);
            SecondaryScreenLeft.Instance?.LoadOrder(Order);

            this.SetSettle(order != null);
        }

        public void LoadTable(CateringTableModel table) {
            this.controller.LoadTable(table);

            this.CounterLeft.LoadTable(table, Order);
            this.settle.LoadOrder(Order);
            SecondaryScreenLeft.Instance?.LoadTable(table, Order);

            // The settle panel is shown only when the table is already in the 结账 state.
            this.SetSettle(table.sv_table_using_state == EnumTableUsingState.结账);
        }

        /// <summary>
        /// Recomputes the table total from order lines, leaving out lines that are new, gifts, or
        /// have StatusOfReturn 2; for example, lines worth 30 and 20 plus a new line worth 10 give
        /// 50.
        /// </summary>
        public void UpdateTable() {
            if (Table == null) return;

            decimal money = 0;

            foreach (var sp in Order.Products) {
                if (sp.IsNew || sp.IsGift || sp.StatusOfReturn == 2) continue;

                money += sp.TotalOfSales;
            }

            Table.total_money = money;
        }

        public void SetSettle(bool isShow) {
            this.settle.Visibility = isShow ? Visibility.Visible : Visibility.Hidden;
        }

        public void Reset() {
            this.controller.Reset();

            this.CounterLeft.Reset();
            SecondaryScreenLeft.Instance?.Reset();
            this.settle.Reset();

            this.SetSettle(false);
        }

        /// <summary>
        /// Loaded has two handlers: OnLoaded runs on every load, and OnLoadedOnce removes itself
        /// after the first.
        /// </summary>
        private void Init() {
            this.Loaded += OnLoaded;
            this.Loaded += OnLoadedOnce;
            this.Unloaded += OnUnloaded;

            // IsDinner is tested before IsCatering, so the dinner panel wins when both are set;
            // retail is the fallback.
            if (Global.Setting.IsDinner) {
                this.main_left.Content = CounterLeft = new CounterLeftOfDinner();
            } else if (Global.Setting.IsCatering) {
                this.main_left.Content = CounterLeft = new CounterLeftOfCatering();
            } else {
                this.main_left.Content = CounterLeft = new CounterLeftOfRetail();
            }
            // The left panel's search input is routed to Search on this control.
            this.CounterLeft.Search = Search;

            this.category_first.Selected += OnCategorySelectedOfFirst;
            this.category_first.SelectedAll += OnCategorySelectedAllOfFirst;
            this.category_first.Add += OnCategoryAddOfFirst;

            this.category_second.Selected += OnCategorySelectedOfSecond;
            this.category_second.Add += OnCategoryAddOfSecond;

            // Each toggle of the kitchen print switch is saved to the user config on the server
            // with the current token.
            this.switch_print.OnIsCheckChanging = (flag) => LoginService.UpdateUserConfigIsEnable(Global.Setting.Token, "PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen", flag);
        }

        private void OnLoadedOnce(object sender, RoutedEventArgs e) {
            this.Loaded -= OnLoadedOnce;

            this.GetCategories();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Settings are read again on every load, so changes made elsewhere show up when the
            // screen comes back.
            this.switch_print.IsChecked = (DataHelper.GetUserConfigIsEnable("PrintMasterSwitchInTheKitchen", "PrintMasterSwitchInTheKitchen", false));

            this.category_first.Mode = this.category_second.Mode = DataHelper.GetUserConfigIsEnable("ReceptionCashierSet", "ProductCategoryIsMoreLine", false).ToObject<int>();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            // Leaving the screen clears the order, the left panel, the secondary screen and the
            // settle panel.
            this.Reset();
        }

        /// <summary>
        /// Uses the cached category list when it has already been synced; otherwise it shows a
        /// loading window and fills the first-level selector from the sync result. Top-level
        /// categories are those with ParentId 0 that are enabled.
        /// </summary>
        private void GetCategories() {
            if (DataSynchronize.Instance.SyncProductCategory.HasSync) {
                category_first.Categorys = Global.Setting.ProductCategories.Where((q) => q.ParentId == 0 && q.IsEnabled).ToList();
                this.SetDisplay();
                return;
            }

            var loading = new Loading();
            loading.Show();
            DataSynchronize.Instance.SyncProductCategory.GetOrSync((result) => {
                loading.Close();

                if (!result.IsSucc) {
                    // No error prompt is shown when the user cancelled the loading window.
                    if (!loading.IsCancel) TextPrompt.Show(result.Msg, 1000);
                } else {
                    category_first.Categorys = result.Data.Where((q) => q.ParentId == 0 && q.IsEnabled).ToList();
                    this.SetDisplay();
                }
            });
        }

        /// <summary>
        /// Empties the second-level list and clears its selection, then shows the cached panel for
        /// the current first-level category.
        /// </summary>
        private void OnCategorySelectedAllOfFirst() {
            category_second.Categorys = new List<ProductCategory>();
            category_second.ClearValue(CategorySelector.CategoryIdProperty);

            this.SetDisplay();
        }

        private void OnCategorySelectedOfFirst(ProductCategory category) {
            category_second.Categorys = Global.Setting.ProductCategories.Where((q) => q.ParentId == category.OnlineId).ToList();

            category_second.ClearValue(CategorySelector.CategoryIdProperty);
            var ctrl = this.SetDisplay();
            // -1 on the panel's second-level id is treated as matching any subcategory by the
            // refresh filter in SelectProduct.
            ctrl.CategoryIdOfSecond = -1;
        }

        private void OnCategorySelectedOfSecond(ProductCategory category) {
            var ctrl = display.Content as ProductPanel;
            ctrl.CategoryIdOfSecond = (int)category.OnlineId;
        }


        private void OnCategoryAddOfFirst() {
            // Opens the category dialog for level 1 with parent 0 and reloads the top-level list
            // from the global cache when it completes.
            new NewCategory(1, 0) {
                Completed = (a) => {
                    category_first.Categorys = Global.Setting.ProductCategories.Where((q) => q.ParentId == 0 && q.IsEnabled).ToList();
                }
            }.Show();
        }

        private void OnCategoryAddOfSecond() {
            // New second-level categories are created under the selected first-level category, and
            // the list is reloaded from the global cache.
            new NewCategory(2, category_first.CategoryId) {
                Completed = (a) => {
                    category_second.Categorys = Global.Setting.ProductCategories.Where((q) => q.ParentId == category_first.CategoryId).ToList();
                }
            }.Show();
        }

        private ProductPanel SetDisplay() {
            // Builds a panel only the first time a first-level id is seen; after that, the cached
            // panel is reused.
            var ctrl = this.ctrls.GetOrAdd(category_first.CategoryId, GetDisplay);
            display.Content = ctrl;

            return ctrl;
        }

        private ProductPanel GetDisplay(int key) {
            // The new panel takes whichever first- and second-level ids are selected at the moment
            // it is created.
            return new ProductPanel() { CategoryIdOfFirst = category_first.CategoryId, CategoryIdOfSecond = category_second.CategoryId };
        }

        private void ProductSelected_Executed(object sender, ExecutedRoutedEventArgs e) {
            var product = e.Parameter as Product;
            this.SelectProduct(product);
        }

        /// <summary>
        /// A null product or OnlineId 0 opens the new-product dialog instead of adding anything. If
        /// the created product comes back with OnlineId -1, it is selected at once; otherwise every
        /// cached panel whose category filters match it (-1 matches any) and which has no search
        /// text is refreshed.
        /// </summary>
        private void SelectProduct(Product _product, bool isByBarCode = false) {
            if (_product == null || _product.OnlineId == 0) {
                new NewProduct(false) {
                    Completed = (n) => {
                        if (n.OnlineId == -1) {
                            SelectProduct(n);
                        } else {
                            var ctrls = this.ctrls.Values.Where((q) => (q.CategoryIdOfFirst == -1 || q.CategoryIdOfFirst == n.CategoryIdOfFirst)
                                    && (q.CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == n.CategoryIdOfSecond)
                                    && string.IsNullOrEmpty(q.Search));

                            foreach (var ctrl in ctrls) {
                                ctrl.Refresh(null);
                            }
                        }
                    }
                }.Show();

                return;
            }

            // The left panel can refuse additions, for example depending on its own state, and
            // then nothing is added.
            if (!this.CounterLeft.CanAdd()) return;

            var product = _product.ToSettleOfProduct(1, this.Order.DiscountOfMember);
            // IsNew keeps the line out of UpdateTable's total.
            product.IsNew = true;
            product.IsByBarCode = isByBarCode;

            if (_product.ProductType == 2) { // 套餐
                // In type 0 groups every required item is preselected. In other groups the
                // required items are counted, and if a group's SelectedCount is higher the detail
                // dialog opens so the user can finish the choice; for example, SelectedCount 2
                // with one required item opens it.
                bool isShowDetail = false;
                foreach (var group in product.PackageProductGroups) {
                    if (group.Type == 0) {
                        foreach (var p in group.PackageProducts) {
                            if (p.IsRequired) {
                                p.IsSelected = true;
                                product.PackageProducts.Add(p);
                            }
                        }
                    } else {
                        int count = 0;
                        foreach (var p in group.PackageProducts) {
                            if (p.IsRequired) {
                                p.IsSelected = true;
                                product.PackageProducts.Add(p);
                                count++;
                            }
                        }
                        if (count < group.SelectedCount) isShowDetail = true;
                    }
                }
                if (isShowDetail) {
                    new SettleProductDetailOfPackage(product) {
                        Confirmed = (p) => {
                            this.Order.Products.Add(p);
                        }
                    }.Show();
                } else {
                    // Package lines go straight onto the order and are never merged by
                    // PrevAddProduct.
                    this.Order.Products.Add(product);
                }
            } else if (_product.PricingMethod == PricingMethod.ByWeight) { // 称重
                // For a 13-character barcode whose characters 2–6 equal the product number, the
                // weight comes from characters 7–9 and 10–11 joined by a dot; for example,
                // "2012345001250" with product number 12345 gives 001.25, that is 1.25.
                if (isByBarCode && !string.IsNullOrEmpty(_product.BarCode) && _product.BarCode.Length == 13 && _product.BarCode.Substring(2, 5) == _product.ProductNo) { // 店内码
                    decimal weight = string.Join(".", _product.BarCode.Substring(7, 3), _product.BarCode.Substring(10, 2))
                        .ToObject<decimal>();

                    if (weight > 0) {
                        product.QuantityOfBuy = weight;
                        product.CalculatePrice();
                        this.PrevAddProduct(product);
                    }
                } else if (ScalesReader.Instance.Status == 1 && ScalesReader.Instance.Weight > 0) { // 已连接电子秤
                    product.QuantityOfBuy = ScalesReader.Instance.Weight;
                    product.CalculatePrice();
                    this.PrevAddProduct(product);
                } else {
                    // With no barcode weight and no usable scale reading, the user enters the
                    // weight in a dialog.
                    new ProductWeighting(product) {
                        Confirmed = (p) => {
                            this.PrevAddProduct(p);
                        }
                    }.Show();
                }
            } else {
                this.PrevAddProduct(product);
            }
        }

        /// <summary>
        /// Catering always adds a separate line. Other modes merge into an existing line for the
        /// same product: 2 already on the order plus 1.5 gives 3.5, the price is recalculated, and
        /// the controller's shopping state is updated.
        /// </summary>
        private void PrevAddProduct(SettleOfProduct product) {
            if (Global.Setting.IsCatering) {
                this.Order.Products.Add(product);
                return;
            }
            var exist = this.Order.Products.FirstOrDefault((q) => q.Product.OnlineId == product.Product.OnlineId);

            if (exist == null)
                this.Order.Products.Add(product);
            else {
                exist.QuantityOfBuy += product.QuantityOfBuy;
                exist.CalculatePrice();
                this.controller.UpdateShopping();
            }
        }

        /// <summary>
        /// Empty text clears both selectors and shows the panel for the whole first-level list.
        /// Otherwise a temporary, uncached panel runs the search: no hits shows a prompt, one hit
        /// is added as if scanned (so in-store weight barcodes are parsed), and several hits set
        /// both selectors to -2 and show the result panel.
        /// </summary>
        private void Search(string search) {
            if (string.IsNullOrEmpty(search)) {
                category_first.ClearValue(CategorySelector.CategoryIdProperty);
                category_second.ClearValue(CategorySelector.CategoryIdProperty);
                this.OnCategorySelectedAllOfFirst();
                return;
            }

            var panel = new ProductPanel() { Search = search };
            panel.Refresh((result) => {
                if (!result.IsSucc) return;

                if (result.Data.Item1 == 0) {
                    TextPrompt.Show("无此商品", 1000);
                } else if (result.Data.Item1 == 1) {
                    this.SelectProduct(panel.Products[0], true);
                } else {
                    category_first.CategoryId = -2;
                    category_second.CategoryId = -2;
                    display.Content = panel;
                }
            });
        }

        #endregion
    }
}
