/*
 * Lists products that carry a sold-out flag or a sold-out quantity, kept in the controller that
 * serves as DataContext. The container `dr` calls BeginRefresh, which syncs sold-out data through
 * DataSynchronize and then rebuilds the controller's collection on the UI thread. AddProduct and
 * RemoveProduct adjust that collection afterwards.
 */
using Selvania.Model;
using MelveLor.View.More.Synchronize;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.SoldOut
{
    /// <summary>
    /// SoldOutLeft.xaml 的交互逻辑。
    /// </summary>
    public partial class SoldOutLeft : UserControl
    {
        public SoldOutLeft()
        {
            this.InitializeComponent();

            this.DataContext = controller = new ViewModel.SoldOut.SoldOutLeftController(this);
            this.Loaded += OnLoaded;
            dr.Refresh = BeginRefresh;
        }
        #region 成员

        private bool isFirstLoaded = true;
        public Action<Product> Modify { get; set; }
        public Action<Product> Clear { get; set; }
        public Action<IEnumerable<Product>> ClearAll { get; set; }
        public Action<string> Search { get; set; }
        ViewModel.SoldOut.SoldOutLeftController controller { get; }

        #endregion

        #region 事件

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The first load always refreshes; later loads refresh again only when lazy loading is
            // switched off.
            if (isFirstLoaded || !Selvania.Common.Global.Setting.SwitchOfLazyLoad)
            {
                isFirstLoaded = false;
                dr.BeginRefresh();
            }
        }

        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            var result = new ResultInfo<Tuple<int, bool>>();

            var tempResult = DataSynchronize.Instance.SyncProduct.GetSoldOutAndUpdate();
            result.IsSucc = tempResult.IsSucc;
            result.Msg = tempResult.Msg;
            // The second value is always true because the whole list comes from one request, so
            // there is nothing more to page in.
            if (tempResult.IsSucc) result.Data = new Tuple<int, bool>(tempResult.Data.Count, true);

            // The collection is built from the global product list, not from tempResult.Data. It
            // keeps products with IsSoldOut set or a positive sold-out quantity, and a cancelled
            // refresh leaves it unchanged.
            Selvania.Common.DispatcherHelper.Invoke((a) =>
            {
                if (token.IsCancellationRequested) return;
                if (!a.IsSucc)
                {
                    Controls.TextPrompt.Show(a.Msg);
                }
                else controller.Products = new ObservableCollection<Product>(Selvania.Common.Global.Setting.Products.Where(q => q.IsSoldOut || q.QuantityOfSoldOut > 0 || q.TotalQuantityOfSoldOut > 0));
            }, tempResult);

            return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, result);
        }

        #endregion

        #region 方法

        public void AddProduct(Product product)
        {
            // Contains keeps the same product from being listed twice.
            if (!controller.Products.Contains(product)) controller.Products.Add(product);
        }
        public void RemoveProduct(Product product)
        {
            controller.Products.Remove(product);
        }

        #endregion
    }
}
