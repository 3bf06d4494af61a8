/*
 * Overlay listing several orders on one table. Each order is paired with the PrinterTemplateData
 * built from it and the current user, and the pair is added to an OrdersInTableController, which
 * becomes the DataContext. The caller supplies Table and the Take, MergeTable and ChangeTable
 * callbacks; Show and Close add and remove the overlay on AppMain.
 */
using MelveLor.View.Login;
using MelveLor.ViewModel.Counter;
using MelveLor.ViewModel.Order;
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// 取单
    /// </summary>
    /// <param name="order">订单</param>
    /// <param name="onlyTakeFood">只取菜（加菜）</param>
    public delegate void TakeOrderHandler(without_list order, bool onlyTakeFood);

    /// <summary>
    /// OrdersInTable.xaml 的交互逻辑：餐台上的多个订单
    /// </summary>
    public partial class OrdersInTable : UserControl
    {
        private CateringTableModel table;

        public OrdersInTable(IEnumerable<without_list> orders)
        {
            InitializeComponent();
            var controller = new OrdersInTableController(this);
            foreach (var order in orders)
            {
                // Orders keep the order they were given in, and the print data for each is built
                // once, here.
                controller.Orders.Add(new Tuple<without_list, PrinterTemplateData>(order, order.ToPrinterTemplateData(Global.Setting.UserInfo)));
            }
            this.DataContext = controller;
        }

        /// <summary>
        /// 餐台
        /// </summary>
        public CateringTableModel Table
        {
            get { return table; }
            // Setting Table also shows its sv_table_name in the title.
            set { table = value; txt_title.Text = value.sv_table_name; }
        }

        /// <summary>
        /// 取单
        /// </summary>
        public TakeOrderHandler Take { get; set; }

        /// <summary>
        /// 并台
        /// </summary>
        public Action MergeTable { get; set; }

        /// <summary>
        /// 换台完成，参数为目标餐台
        /// </summary>
        public Action<CateringTableModel> ChangeTable { get; set; }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            // The flyout is shut before the overlay is removed, so it does not stay open after the
            // list is gone.
            OrderFlyoutController.Instance.IsOpen = false;
            AppMain.Instance.RemoveLay(this);
        }

        private void Btn_CloseFlyout_Click(object sender, RoutedEventArgs e)
        {
            OrderFlyoutController.Instance.IsOpen = false;
        }
    }
}
