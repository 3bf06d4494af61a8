/*
 * Overlay form for a new product: it validates the name and price and derives the first- and
 * second-level category ids from the chosen category. It then either returns an unsaved temporary
 * product (OnlineId -1) at once, or saves the product through ProductService.AddProduct on a
 * worker thread and passes the server's product to Completed.
 */
using MelveLor.View.Controls;
using MelveLor.View.Login;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// NewProduct.xaml 的交互逻辑：新增商品；点单时也可以是临时商品（OnlineId 为 -1，不保存）
    /// </summary>
    public partial class NewProduct : UserControl
    {
        /// <param name="onlySaved">只能新增保存的商品（沽清、标签打印），否则可以是临时商品</param>
        public NewProduct(bool onlySaved)
        {
            InitializeComponent();
            // The combo lists the same collection that NewCategory appends to.
            combo_category.ItemsSource = Global.Setting.ProductCategories;
            if (onlySaved) check_temporary.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 新增完成
        /// </summary>
        public Action<Product> Completed { get; set; }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        private void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // The price is parsed with the invariant culture, so the decimal mark is '.'; for
            // example "12.50" gives 12.50 whatever the system locale.
            if (string.IsNullOrWhiteSpace(txt_name.Text) || !decimal.TryParse(txt_price.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal price))
            {
                TextPrompt.Show("请输入商品名称和售价");
                return;
            }
            // 选中二级分类时一级分类为其上级
            var category = combo_category.SelectedItem as ProductCategory;
            // Category mapping: with no selection, both ids are 0. A first-level category
            // (ParentId 0) with OnlineId 5 gives first 5 and second 0. A second-level category
            // with ParentId 5 and OnlineId 12 gives first 5 and second 12.
            var product = new Product
            {
                Name = txt_name.Text.Trim(),
                UnitPrice = price,
                CategoryIdOfFirst = category == null ? 0 : category.ParentId == 0 ? category.OnlineId : category.ParentId,
                CategoryIdOfSecond = category == null || category.ParentId == 0 ? 0 : category.OnlineId
            };
            // A temporary product skips the service and is handed to Completed immediately.
            if (check_temporary.IsChecked == true)
            {
                product.OnlineId = -1;
                Close();
                Completed?.Invoke(product);
                return;
            }
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                var result = ProductService.AddProduct(Global.Setting.Token, product);
                DispatcherHelper.Invoke(() =>
                {
                    loading.Close();
                    // A cancelled save leaves the form open and does not call Completed.
                    if (loading.IsCancel) return;
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg, 1000);
                        return;
                    }
                    Close();
                    Completed?.Invoke(result.Data);
                });
            });
        }
    }
}
