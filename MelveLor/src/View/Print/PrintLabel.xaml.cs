/*
 * Lets the user pick products by category or by search and print labels for them. Picking a
 * first-level category loads its children into the second selector and shows a product panel
 * cached for that first-level id. A second-level pick narrows the panel that is on screen. A
 * search with one hit adds that product straight to the left-hand list, and a search with several
 * hits shows a result panel that is not cached. Printing runs once for each enabled template
 * switch, whether it comes from the left list or from the whole visible panel. Both switch states
 * are read from local config on load and written back through synchronization when they change.
 */
using Selvania.Common;
using Selvania.Model;
using MelveLor.View.Controls;
using MelveLor.View.Counter;
using MelveLor.View.SoldOut;
using MelveLor.View.More.Synchronize;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Input;
using MelveLor.View.Login;
using ProductPanel = MelveLor.View.Counter.ProductPanel;

namespace MelveLor.View.Print
{
    /// <summary>
    /// PrintLabel.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabel : UserControl
    {
        public PrintLabel()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Product panels keyed by first-level category id. GetDisplay builds each one once, and
        /// later selections reuse it. Search panels are never stored here.
        /// </summary>
        private Dictionary<int, ProductPanel> ctrls = new Dictionary<int, ProductPanel>();



        private void Init()
        {
            // Switch states, selector mode and first-level categories are filled in each time the
            // control is loaded.
            Loaded += OnLoaded;

            category_first.Selected += OnCategorySelectedOfFirst;
            category_first.SelectedAll += OnCategorySelectedAllOfFirst;

            category_second.Selected += OnCategorySelectedOfSecond;

            // Toggling a switch saves its enabled flag under the Print module. The first switch
            // uses PrintLabelFk2 and the second uses PrintClothing, the same keys that OnLoaded
            // reads back.
            switch_print_one.OnIsCheckChanging = flag => DataSynchronize.Instance.SyncUserModuleConfig.UpdateIsEnabled("Print", "PrintLabelFk2", flag);

            switch_print_two.OnIsCheckChanging = flag => DataSynchronize.Instance.SyncUserModuleConfig.UpdateIsEnabled("Print", "PrintClothing", flag);

            label_left.Search = Search;

            label_left.Print = PrintSelected;
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            switch_print_one.IsChecked = DataHelper.GetLocalUseMuduleConfigIsEnabled("Print", "PrintLabelFk2", false);
            switch_print_two.IsChecked = DataHelper.GetLocalUseMuduleConfigIsEnabled("Print", "PrintClothing", false);
            // Both selectors share one display mode, taken from the user's
            // ProductCategoryIsMoreLine setting and converted to int.
            category_first.Mode = category_second.Mode = DataHelper.GetUserConfigIsEnable("ReceptionCashierSet", "ProductCategoryIsMoreLine", false).ToObject<int>();
            // Only enabled top-level categories, those with ParentId 0, are offered in the first
            // selector.
            category_first.Categorys = Global.Setting.ProductCategories.Where(q => q.ParentId == 0 && q.IsEnabled).ToList();
            SetDisplay();
        }


        private void OnCategorySelectedAllOfFirst()
        {
            // Selecting all at the first level empties the second selector and clears its
            // selection. It then shows the panel for the first selector's current id.
            category_second.Categorys = new List<ProductCategory>();
            category_second.ClearValue(CategorySelector.CategoryIdProperty);
            SetDisplay();
        }


        private void OnCategorySelectedOfFirst(ProductCategory category)
        {
            // Children are matched by ParentId against the chosen category's OnlineId.
            category_second.Categorys = Global.Setting.ProductCategories.Where(q => q.ParentId == category.OnlineId).ToList();
            category_second.ClearValue(CategorySelector.CategoryIdProperty);
            var panle = SetDisplay();

            // A cached panel may still hold an older second-level filter, so it is reset to -1.
            // The refresh filter in ProductSelected_Executed treats -1 as matching any
            // second-level category.
            panle.CategoryIdOfSecond = -1;
        }

        private void OnCategorySelectedOfSecond(ProductCategory category)
        {
            ProductPanel updatePanel = display.Content as ProductPanel;
            // This narrows the panel currently shown instead of fetching another one from ctrls.
            updatePanel.CategoryIdOfSecond = (int)category.OnlineId;
        }

        /// <summary>
        /// 获取显示的 panel
        /// </summary>
        private ProductPanel SetDisplay()
        {
            // GetDisplay runs only when the current first-level id has no cached panel yet. It
            // reads both selectors at that moment, so a new panel starts with the second
            // selector's current id.
            var panel = ctrls.GetOrAdd(category_first.CategoryId, GetDisplay);
            display.Content = panel;
            return panel;
        }

        private ProductPanel GetDisplay(int key)
        {
            return new ProductPanel() { CategoryIdOfFirst = category_first.CategoryId, CategoryIdOfSecond = category_second.CategoryId };
        }


        private void ProductSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var product = e.Parameter as Product;
            // A missing product, or one with OnlineId 0, opens the new-product dialog instead of
            // adding a label row.
            if (product == null || product.OnlineId == 0)
            {
                new NewProduct(true)
                {
                    Completed = n =>
                    {
                        // After a product is created, each cached panel whose filters cover the
                        // new product's categories is refreshed, as long as it has no search text;
                        // -1 matches any category.
                        var panels = ctrls.Values.Where(q => (q.CategoryIdOfFirst == -1 || q.CategoryIdOfFirst == n.CategoryIdOfFirst)
                            && (q.CategoryIdOfSecond == -1 || q.CategoryIdOfSecond == n.CategoryIdOfSecond)
                            && string.IsNullOrEmpty(q.Search));
                        foreach (var item in panels)
                        {
                            item.Refresh(null);
                        }
                    }
                }.Show();
            }
            else
                label_left.AddProduct(product);
        }


        /// <summary>
        /// 搜索框商品发生改变
        /// </summary>
        private void Search(string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                // Clearing the search resets both selectors and falls back to the all-categories
                // view.
                category_first.ClearValue(CategorySelector.CategoryIdProperty);
                category_second.ClearValue(CategorySelector.CategoryIdProperty);
                OnCategorySelectedAllOfFirst();
            }
            else
            {
                // Results load into a fresh panel that is not cached, so the next category pick
                // replaces it.
                var panel = new ProductPanel() { Search = search };

                panel.Refresh(result =>
                {
                    if (!result.IsSucc) return;

                    // Item1 is used as the hit count. Zero shows a prompt, one adds that product
                    // to the left list with one copy, and more replaces the display with the
                    // result panel.
                    if (result.Data.Item1 == 0)
                    {
                        TextPrompt.Show("没找到");
                    }
                    else if (result.Data.Item1 == 1)
                    {
                        label_left.AddProduct(panel.Products[0]);
                    } else
                    {
                        category_first.CategoryId = -2;
                        category_second.CategoryId = -2;
                        display.Content = panel;
                    }
                });
            }
        }

        private bool CanPrint()
        {
            // At least one template switch must be on, because PrintProduct prints only for
            // checked switches.
            if (!switch_print_one.IsChecked && !switch_print_two.IsChecked)
            {
                TextPrompt.Show("没有启用任何标签打印模板");
                return false;
            }
            return true;
        }


        private void PrintSelected(List<KeyValuePair<Product, int>> list)
        {
            if (!CanPrint()) return;


            // Each entry's value is its copy count.
            foreach (var item in list)
                PrintProduct(item.Key, item.Value);
        }

        private void Button_Print_Page_Click(object sender, RoutedEventArgs e)
        {
            if (!CanPrint()) return;

            var panel = display.Content as ProductPanel;
            if (panel.Products.Count == 0)
            {
                TextPrompt.Show("没有商品");
                return;
            }

            // Every product in the visible panel prints with one copy.
            foreach (var item in panel.Products)
                PrintProduct(item);
        }

        /// <summary>
        /// 打印商品
        /// </summary>
        private void PrintProduct(Product product, int copies = 1)
        {
            // One label payload is built and shared by both templates. With both switches on, each
            // product gives two print jobs, one Label and one LabelDemo. For example, three list
            // entries with 2 copies each make six jobs of 2 copies.
            var data = product.ToLabelTemplateData();

            if (switch_print_one.IsChecked)
            {
                new PrintBuilder()
                {
                    LabelTemplateData = data,
                    PrinterTemplateType = PrinterTemplateType.Label,
                    Copies = copies
                }.Print();
            }

            if (switch_print_two.IsChecked)
            {
                new PrintBuilder()
                {
                    LabelTemplateData = data,
                    PrinterTemplateType = PrinterTemplateType.LabelDemo,
                    Copies = copies
                }.Print();
            }
        }
    }
}
