/*
 * Screen for marking products sold out and clearing those marks. Two category selectors choose
 * which ProductPanel is shown: panels are cached in ctrls by first-level category id, and the
 * second-level choice only filters the shown panel. sold_out_left reports product picks, clears
 * and searches. A pick opens a quantity keypad checked by VerifySetSoldOut and applied by
 * ConfirmSetSoldOut, and clears go through ClearAllSoldOut. Each server call runs inside
 * ThreadHelper.CreateThread, and its result is applied to the products and to sold_out_left
 * through the dispatcher.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Selvania.Common;
using Selvania.Model;
using MelveLor.View.Keyboard;
using MelveLor.View.Counter;
using Selvania.DAL;
using MelveLor.View.Login;
using MelveLor.View.Controls;
using System.Linq.Expressions;
using System.Windows.Threading;
using MelveLor.View.More.Synchronize;

namespace MelveLor.View.SoldOut
{
    /// <summary>
    /// 沽清
    /// </summary>
    public partial class SoldOutMain : UserControl
    {
        /// <summary>
        /// Panels keyed by first-level category id, so returning to a category reuses its panel.
        /// Search panels are never stored here.
        /// </summary>
        Dictionary<int, ProductPanel> ctrls = new Dictionary<int, ProductPanel>();

        public SoldOutMain()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            category_first.Selected += OnCategorySelectedOfFirst;
            category_first.SelectedAll += OnCategorySelectedAllOfFirst;
            category_first.Add += OnCategoryAddOfFirst;
            category_second.Selected += OnCategorySelectedOfSecond;
            category_second.Add += OnCategoryAddOfSecond;

            sold_out_left.Modify = (product) => { SetSoldOut(product); };
            sold_out_left.Clear = (product) => { ClearSoldOut(product); };
            sold_out_left.ClearAll = (products) => { ClearAllSoldOut(products); };

            sold_out_left.Search = (search) => { Search(search); };
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Both selectors share one layout mode, taken from the user's multi-line category
            // setting.
            category_first.Mode = category_second.Mode = ObjectEx.ToObject<int>(DataHelper.GetUserConfigIsEnable("ReceptionCashierSet", "ProductCategoryIsMoreLine", false));
            category_first.Categorys = (from q in Global.Setting.ProductCategories where q.ParentId == 0 && q.IsEnabled select q).ToList();

            SetDisplay();
        }

        private void OnCategorySelectedAllOfFirst()
        {
            // Showing all first-level categories empties the second level and resets its selected
            // id to the property default before the panel is picked.
            category_second.Categorys = new List<ProductCategory>() { };
            category_second.ClearValue(CategorySelector.CategoryIdProperty);

            SetDisplay();
        }

        private void OnCategorySelectedOfFirst(ProductCategory category)
        {
            // Second-level choices are the categories whose ParentId equals the chosen category's
            // OnlineId.
            category_second.Categorys = (from q in Global.Setting.ProductCategories where q.ParentId == category.OnlineId select q).ToList();
            category_second.ClearValue(CategorySelector.CategoryIdProperty);

            var ctrl = SetDisplay();
            // A second-level id of -1 matches any second-level category, as the filter in
            // SetSoldOut's add-product completion shows.
            ctrl.CategoryIdOfSecond = -1;
        }

        private void OnCategorySelectedOfSecond(ProductCategory category)
        {
            // A second-level pick filters the panel already shown rather than switching panels,
            // because ctrls is keyed by first level only.
            var ctrl = display.Content as ProductPanel;
            ctrl.CategoryIdOfSecond = (int)category.OnlineId;
        }

        private void OnCategoryAddOfFirst()
        {
            new NewCategory(1) { Completed = a =>
              {
                  category_first.Categorys = (from q in Global.Setting.ProductCategories where q.ParentId == 0 && q.IsEnabled select q).ToList();
              } }.Show();
        }

        private void OnCategoryAddOfSecond()
        {
            // A new second-level category is created under the selected first-level category, and
            // afterwards the list is re-read for that parent from
            // Global.Setting.ProductCategories.
            new NewCategory(2, category_first.CategoryId) { Completed = a =>
              {
                  category_second.Categorys = (from q in Global.Setting.ProductCategories where q.ParentId == category_first.CategoryId select q).ToList();
              } }.Show();
        }

        private ProductPanel SetDisplay()
        {
            // A panel is built only for a first-level id not yet cached, and a cached panel keeps
            // its own second-level id.
            var ctrl = ctrls.GetOrAdd(category_first.CategoryId, GetDisplay);
            display.Content = ctrl;
            return ctrl;
        }

        private ProductPanel GetDisplay(int key)
        {
            // The key is ignored: both ids are taken from the selectors, and the first one equals
            // the key because SetDisplay uses category_first.CategoryId.
            return new ProductPanel { CategoryIdOfFirst = category_first.CategoryId, CategoryIdOfSecond = category_second.CategoryId };
        }

        private void SetSoldOut(Product product)
        {
            if (product == null || product.OnlineId == 0)
            {// 商品管理，添加商品
                new NewProduct(true)
                {
                    Completed = n =>
                    {
                        // Once a product is added, every cached panel without search text is
                        // refreshed if its first and second ids match the new product's, with -1
                        // matching any. A panel at (-1, -1), for example, always refreshes.
                        var ctrls = this.ctrls.Values.Where(q => (q.CategoryIdOfFirst == -1 || q.CategoryIdOfFirst == n.CategoryIdOfFirst) && (q.CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == n.CategoryIdOfSecond) && string.IsNullOrEmpty(q.Search));
                        foreach (var ctrl in ctrls)
                        {
                            ctrl.Refresh();
                        }
                    }
                }.Show();
                return;
            }

            // The keypad starts at the product's current sold-out quantity, and its Verify and
            // Confirm hooks close over the product.
            new KeypadOfNumber(product.QuantityOfSoldOut)
            {
                Confirm = val =>
                {
                    ConfirmSetSoldOut(product, val);
                },
                Verify = (val) =>
                {
                    return VerifySetSoldOut(product, val);
                },
            }.Show();
        }

        private ResultInfo<bool> VerifySetSoldOut(Product product, decimal val)
        {
            ResultInfo<bool> result = new ResultInfo<bool>();

            // Zero passes this check; only negative values are refused here.
            if (val < 0)
            {
                result.Msg = "不能小于零";
                return result;
            }

            // Products not sold by weight need a whole number. The test runs on decimal text, which
            // keeps scale, so 2.0 fails where 2 passes.
            if (product.PricingMethod != Selvania.Model.PricingMethod.ByWeight)
            {
                // For example, 3 passes, while 2.5 is refused with a prompt for an integer.
                if (!Regex.IsMatch(val.ToString(), @"^\d*$"))
                {
                    result.Msg = "请输入整数";
                    return result;
                }
            }

            result.IsSucc = result.Data = true;
            return result;
        }

        private void ConfirmSetSoldOut(Product product, decimal val)
        {
            ThreadHelper.CreateThread(() =>
            {
                // The server record marks the product as selected now, with count and remaining
                // both set to the entered value.
                var product_extend = product.ToSvProduct();
                product_extend.sv_is_select = true;
                product_extend.sv_select_date = DateTime.Now;
                product_extend.sv_select_count = product_extend.sv_select_remaining = val;

                var result = ProductService.OperateProductExtend(Global.Setting.Token, product_extend);
                DispatcherHelper.Invoke(() =>
                {
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg);
                        return;
                    }

                    // Local fields and the left list change only after the server accepts. On
                    // failure the product stays as it was and the message is shown.
                    product.IsSoldOut = true;
                    product.QuantityOfSoldOut = product.TotalQuantityOfSoldOut = val;
                    sold_out_left.AddProduct(product);
                });
            });
        }

        private void ClearSoldOut(Product product)
        {
            ClearAllSoldOut(new List<Product>() { product });
        }

        private void ClearAllSoldOut(IEnumerable<Product> products)
        {
            ThreadHelper.CreateThread(() =>
            {
                ResultInfo<List<Product>> result = new ResultInfo<List<Product>>();
                var ps = new List<Product>();

                // Each product is sent in its own call, and only those the server accepted are
                // collected, so one failure does not stop the rest.
                foreach (var product in products)
                {
                    var product_extend = product.ToSvProduct();
                    product_extend.sv_is_select = false;
                    product_extend.sv_select_date = null;
                    product_extend.sv_select_count = product_extend.sv_select_remaining = 0;

                    var operate_result = ProductService.OperateProductExtend(Global.Setting.Token, product_extend);
                    if (operate_result.IsSucc) ps.Add(product);
                }

                result.Data = ps;
                // With 3 products and 2 accepted, IsSucc is false and the partial-failure message
                // is set, but the 2 are still cleared below; with 0 accepted the overall failure
                // message is used. An empty input gives 0 == 0, which succeeds with nothing sent.
                result.IsSucc = ps.Count == products.Count();
                if (!result.IsSucc)
                {
                    if (ps.Count == 0) result.Msg = "取消沽清失败";
                    else result.Msg = "部分商品沽清失败";
                }

                DispatcherHelper.Invoke(() =>
                {
                    // Local marks are cleared for every product the server cleared; a failure
                    // is also shown.
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg);
                    }

                    foreach (var product in result.Data)
                    {
                        product.IsSoldOut = false;
                        product.QuantityOfSoldOut = product.TotalQuantityOfSoldOut = 0;
                        sold_out_left.RemoveProduct(product);
                    }
                });
            });
        }

        private void Search(string search)
        {
            // An empty search clears both selectors and then, as selecting all does, shows the
            // panel for the cleared first-level id.
            if (string.IsNullOrEmpty(search))
            {
                category_first.ClearValue(CategorySelector.CategoryIdProperty);
                category_second.ClearValue(CategorySelector.CategoryIdProperty);
                OnCategorySelectedAllOfFirst();
                return;
            }

            // Results load into a fresh panel that is not added to ctrls, and its search text
            // keeps it out of the add-product refresh.
            var panel = new ProductPanel { Search = search };
            panel.Refresh(result =>
            {
                if (!result.IsSucc) return;

                // Item1 of the panel's refresh result decides the outcome: none shows a prompt,
                // exactly one opens the sold-out keypad for that product directly, and more shows
                // the panel.
                if (result.Data.Item1 == 0)
                {
                    TextPrompt.Show("无此商品");
                    return;
                }

                if (result.Data.Item1 == 1)
                {
                    SetSoldOut(panel.Products[0]);
                    return;
                }

                category_first.CategoryId = -2;
                category_second.CategoryId = -2;
                display.Content = panel;
            });
        }

        private void ProductSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A missing or non-Product parameter becomes null, which SetSoldOut treats as the
            // add-product tile.
            var product = e.Parameter as Product;
            SetSoldOut(product);
        }
    }
}
