/*
 * Left panel for fast-food ordering, bound to a SettleOfOrder. On each Loaded it rebinds to
 * CounterMain's current order, and LoadOrder or LoadTable rebind it to another order. Its buttons
 * pass the search text to Search, clear the products of CounterMain's current order, or open
 * settlement.
 */
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// CounterLeftOfCatering.xaml 的交互逻辑：快餐的左侧面板，订单的菜品、搜索、清空与结算
    /// </summary>
    public partial class CounterLeftOfCatering : UserControl, ICounterLeft
    {
        public CounterLeftOfCatering()
        {
            InitializeComponent();
            // Runs every time the panel is loaded, not only the first time.
            this.Loaded += (a, b) => { Reset(); };
        }

        public Action<string> Search { get; set; }

        /// <summary>
        /// 总可以添加
        /// </summary>
        public Func<bool> CanAdd { get; } = () => true;

        /// <summary>
        /// 显示点单界面的当前订单
        /// </summary>
        public void Reset()
        {
            this.DataContext = CounterMain.Instance.Order;
        }

        public void LoadOrder(SettleOfOrder order)
        {
            this.DataContext = order;
        }

        public void LoadTable(CateringTableModel table, SettleOfOrder order)
        {
            // The table argument is not used here; only the order is bound.
            this.DataContext = order;
        }

        private void Btn_Search_Click(object sender, RoutedEventArgs e)
        {
            Search?.Invoke(txt_search.Text.Trim());
            // The box is cleared after the trimmed text has been passed on.
            txt_search.Text = null;
        }

        private void Txt_Search_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter behaves like the search button.
            if (e.Key == Key.Enter) Btn_Search_Click(sender, e);
        }

        private void Btn_Empty_Click(object sender, RoutedEventArgs e)
        {
            CounterMain.Instance.Order.Products.Clear();
        }

        /// <summary>
        /// 结算：以当前订单打开结算页
        /// </summary>
        private void Btn_Settle_Click(object sender, RoutedEventArgs e)
        {
            CounterMain.Instance.LoadOrder(CounterMain.Instance.Order);
        }
    }
}
