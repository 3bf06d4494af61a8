/*
 * Backs the window that lists one table's orders, each kept as a pair of the raw order and its
 * print template data. The selected pair (`Order`) drives the Take, AddFood and ChangeTable
 * commands. Take, AddFood and MergeTable close the window and hand off through the element's
 * callbacks. Detail opens the shared order flyout, first loading the order's goods on a worker
 * thread when the pair has none. Changing table calls the service off the UI thread, then on the
 * dispatcher prints a change slip, closes the window and reports the new table.
 */
namespace MelveLor.ViewModel.Counter
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Windows.Input;
    using System.Linq;

    using MelveLor.Command;
    using MelveLor.ViewModel.Order;
    using Selvania.Model;
    using View.Counter;
    using Selvania.Common;
    using Selvania.DAL;
    using View.Controls;
    using View.Print;

    public sealed class OrdersInTableController : ViewModelBase
    {
        /// <summary>
        /// Entries are replaced in place by index when details load, so a bound list shows the
        /// refreshed order without being rebuilt.
        /// </summary>
        private ObservableCollection<Tuple<without_list, PrinterTemplateData>> orders = new ObservableCollection<Tuple<without_list, PrinterTemplateData>>();
        private Tuple<without_list, PrinterTemplateData> order;

        private OrdersInTable element;
        /// <summary>
        /// Each detail load gets a new source and cancels the previous one, so only the latest
        /// request can open the flyout.
        /// </summary>
        private CancellationTokenSource cts;

        public OrdersInTableController(OrdersInTable element)
        {
            this.element = element;
        }

        public ICommand CloseCommand { get; private set; }
        public ICommand DetailCommand { get; private set; }

        public ICommand TakeCommand { get; private set; }
        public ICommand AddFoodCommand { get; private set; }
        public ICommand MargeTableCommand { get; private set; }
        public ICommand ChangeTableCommand { get; private set; }

        protected override void InitCommand()
        {
            base.InitCommand();

            this.CloseCommand = new DelegateCommand((obj) => this.CloseExecute());
            this.DetailCommand = new DelegateCommand((obj) => this.DetailExecute(obj));

            // Take, AddFood and ChangeTable share one guard, while MergeTable and Close can always
            // run.
            this.TakeCommand = new DelegateCommand((obj) => this.TakeExecute(), (obj)
                => this.TakeCanExecute());
            this.AddFoodCommand = new DelegateCommand((obj) => this.AddFoodExecute(), (obj)
                => this.TakeCanExecute());
            this.MargeTableCommand = new DelegateCommand((obj) => this.MargeTableExecute());
            this.ChangeTableCommand = new DelegateCommand((obj) => this.ChangeTableExecute(),
                (obj) => this.TakeCanExecute());
        }

        private void CloseExecute()
        {
            this.element.Close();
        }

        private void DetailExecute(object obj)
        {
            var tmpOrder = obj as Tuple<without_list, PrinterTemplateData>;
            if (null == tmpOrder)
                return;
            // A pair with no goods is treated as not yet loaded and is fetched before the flyout
            // opens.
            if (tmpOrder.Item2.GoodsList.Count > 0)
            {
                OrderFlyoutController.Instance.Data = tmpOrder.Item2;
                OrderFlyoutController.Instance.IsOpen = true;
            }
            else
            {
                // The earlier token is cancelled before it is replaced, so a slower earlier load
                // is discarded when it returns.
                cts?.Cancel();
                cts = new CancellationTokenSource();
                ThreadHelper.CreateThread<Tuple<CancellationToken, Tuple<without_list, PrinterTemplateData>>>(this.LoadDetail, new Tuple<CancellationToken, Tuple<without_list, PrinterTemplateData>>(cts.Token, tmpOrder), ThreadPriority.Normal);
            }
        }

        /// <summary>
        /// True if the print status is 2, whatever the other fields hold. Otherwise the source must
        /// be 1, the payment type NoPay and the mobile order not yet accepted. For example, source
        /// 1 with NoPay but already accepted gives false.
        /// </summary>
        private bool TakeCanExecute()
        {
            if (null == this.Order)
                return false;
            var order = this.Order.Item1;
            return order.sv_order_print_status == 2 ||
                (order.sv_order_source == 1 && order.sv_payment_type == EnumWithOrderPaymentType.NoPay
                && order.sv_mobile_order_is_accept == EnumMobileOrderIsAccept.NoAccpect);
        }

        private void TakeExecute()
        {
            // The window closes before the callback runs. Take passes onlyTakeFood false, and
            // AddFood passes true for the same order.
            this.element.Close();
            this.element.Take?.Invoke(this.Order.Item1, onlyTakeFood: false);
        }

        private void AddFoodExecute()
        {
            this.element.Close();
            this.element.Take?.Invoke(this.Order.Item1, onlyTakeFood: true);
        }

        private void MargeTableExecute()
        {
            this.element.Close();
            this.element.MergeTable?.Invoke();
        }

        private void ChangeTableExecute()
        {
            // Only free tables are offered, and picking one calls ChangeTable with it.
            new TablePicker()
            {
                UsingState = EnumTableUsingState.Free,
                Picked = this.ChangeTable,
            }.Show();
        }

        private void LoadDetail(Tuple<CancellationToken, Tuple<without_list, PrinterTemplateData>> tuple)
        {
            // This is a blocking service call on the worker thread. The cancellation check comes
            // after it, so a superseded request still completes but its result is dropped.
            var result = OrderService.GetGuandanmModelByTableId(Global.Setting.Token, 0, tuple.Item2.Item1.sv_without_list_id, 0);
            if (tuple.Item1.IsCancellationRequested)
                return;
            // The collection and the flyout are bound to the UI, so the update is marshalled to
            // the dispatcher.
            DispatcherHelper.Invoke(() =>
            {
                if (!result.IsSucc)
                {
                    TextPrompt.Show(result.Msg, 1000);
                    return;
                }
                var order = new Tuple<without_list, PrinterTemplateData>(result.Data
                    , result.Data.ToPrinterTemplateData(Global.Setting.UserInfo));
                // The lookup uses the pair that was clicked. If that pair is no longer in the
                // list, nothing is shown.
                var idx = this.Orders.IndexOf(tuple.Item2);
                // The entry is gone when an earlier load already replaced it or the list was
                // reloaded.
                if (idx < 0)
                    return;
                // The new pair carries goods, so a later Detail on it opens the flyout directly
                // without loading again.
                this.Orders[idx] = order;
                this.Order = order;
                OrderFlyoutController.Instance.Data = this.Order.Item2;
                OrderFlyoutController.Instance.IsOpen = true;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void ChangeTable(CateringTableModel table)
        {
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                // This uses the selection as it is when the worker runs. The source table comes
                // from the element, not from the order.
                var result = OrderService.FightTableChangeToNewTable(Global.Setting.Token
                    , this.Order.Item1.sv_without_list_id, this.element.Table.sv_table_id, table.sv_table_id);
                DispatcherHelper.Invoke(() =>
                {
                    loading.Close();
                    // If the user cancelled the loading window, the outcome is neither shown nor
                    // printed, although the service call has already returned.
                    if (loading.IsCancel)
                        return;
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg, 1000);
                        return;
                    }
                    TextPrompt.Show("换台成功", 1000);
                    var data = new ChangeTableTemplateData()
                    {
                        Title = "换台单",
                        ChangedTime = DateTime.Now,
                        OriginalTableName = this.element.Table.sv_table_name,
                        TargetTableName = table.sv_table_name,
                    };
                    // The slip records both table names and the local time of the change.
                    new MelveLor.View.Print.PrintBuilder()
                    {
                        ChangeTableTemplateData = data,
                        PrinterTemplateType = PrinterTemplateType.ChangeTable
                    }.Print();
                    this.element.Close();
                    this.element.ChangeTable?.Invoke(table);
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }, ThreadPriority.Normal);
        }

        public ObservableCollection<Tuple<without_list, PrinterTemplateData>> Orders
        {
            get { return this.orders; }
            // Set stores the value and raises change notification for the named property.
            set { this.Set(ref this.orders, value, q => q.Orders); }
        }

        public Tuple<without_list, PrinterTemplateData> Order
        {
            get { return this.order; }
            set { this.Set(ref this.order, value, q => q.Order); }
        }
    }
}
