/*
 * Lets the user pick dishes within each group of a package product and, on confirm, writes the
 * chosen dishes back to that same product. The control is shown and closed as a layer on AppMain,
 * and Confirmed receives the edited SettleOfProduct instance after the layer is removed.
 */
using MelveLor.View.Controls;
using MelveLor.View.Login;
using Selvania.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// SettleProductDetailOfPackage.xaml 的交互逻辑：选择套餐各分组中的菜品（必选的已选中）
    /// </summary>
    public partial class SettleProductDetailOfPackage : UserControl
    {
        private readonly SettleOfProduct product;

        public SettleProductDetailOfPackage(SettleOfProduct product)
        {
            InitializeComponent();
            // The product is both the binding source for the group lists and the object edited in
            // place.
            this.DataContext = this.product = product;
        }

        /// <summary>
        /// 选好的套餐
        /// </summary>
        public Action<SettleOfProduct> Confirmed { get; set; }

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

        /// <summary>
        /// 可选的分组须选够 SelectedCount 个；套餐的菜品为各分组中选中的
        /// </summary>
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Groups with Type 0 are skipped, and every other group must have exactly
            // SelectedCount selected items, not merely at least that many; e.g. SelectedCount 2
            // with 3 selected fails.
            var group = product.PackageProductGroups.FirstOrDefault(q => q.Type != 0 && q.PackageProducts.Count(p => p.IsSelected) != q.SelectedCount);
            if (group != null)
            {
                TextPrompt.Show($"请在分组中选 {group.SelectedCount} 个");
                return;
            }
            // Selected dishes are flattened across all groups in group order and replace
            // PackageProducts.
            product.PackageProducts = product.PackageProductGroups.SelectMany(q => q.PackageProducts).Where(q => q.IsSelected).ToList();
            // The layer is closed before Confirmed runs, so the callback sees it already removed.
            Close();
            Confirmed?.Invoke(product);
        }
    }
}
