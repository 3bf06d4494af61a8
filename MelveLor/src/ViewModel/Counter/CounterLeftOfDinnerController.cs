/*
 * Drives the left-hand panel of the counter ordering screen for one table: it holds the selected
 * table and its order, mirrors the order's products as view entries, and derives a status code
 * that decides which operation buttons are offered. LoadTable sets Table and Order, which
 * subscribes to the order's product collection, so every later add or remove both updates the view
 * entries and queues an idle-time Update that recomputes the count and Status. The Status setter
 * rebuilds Operations, and OperateCommand maps the clicked label string back to the matching
 * action. Actions that call services run on a worker thread behind a Loading dialog and marshal
 * their results back through DispatcherHelper.Invoke before touching the UI or the order. The
 * push, return and call-up actions read CounterMain.Instance.Order rather than this controller's
 * Order.
 */
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using MelveLor.Command;
using MelveLor.View.Controls;
using MelveLor.View.Counter;
using MelveLor.View.Keyboard;
using MelveLor.View.Print;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MelveLor.ViewModel.Counter
{
    /// <summary>
    /// 点餐台左侧视图控制器
    /// </summary>
    public sealed class CounterLeftOfDinnerController : ViewModelBase
    {
        #region 概览
        /// <summary>
        /// 餐台
        /// </summary>
        private CateringTableModel table;

        /// <summary>
        /// 订单
        /// </summary>
        private SettleOfOrder order;

        /// <summary>
        /// 搜索文本
        /// </summary>
        private string searchTxt;

        /// <summary>
        /// 状态
        /// </summary>
        private int status;

        /// <summary>
        /// 操作
        /// </summary>
        private ObservableCollection<string> operations;

        /// <summary>
        /// 购物车中数量
        /// </summary>
        private int countInShopping;
        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            // Base commands are set up first; each command here ignores its parameter except
            // OperateCommand, which forwards it to OperateExecute as the operation label.
            base.InitCommand();
            this.SearchCommand = new DelegateCommand(obj => this.SearchExecute());
            this.NumberOfPeopleCommand = new DelegateCommand(obj => this.NumberOfPeopleExecute());
            // The parameter is expected to be one of the label strings placed into Operations by
            // OnStatusChanged or the wait-for-call-up label swaps.
            this.OperateCommand = new DelegateCommand(obj => this.OperateExecute(obj));
            this.NavCommand = new DelegateCommand(obj => this.NavExecute());
        }
        #endregion

        #region 属性
        /// <summary>
        /// 餐台
        /// </summary>
        public CateringTableModel Table
        {
            get { return this.table; }
            set { this.Set(ref this.table, value); }
        }

        /// <summary>
        /// 订单
        /// </summary>
        public SettleOfOrder Order
        {
            get { return this.order; }
            set
            {
                // The old order is captured before Set overwrites the field, so its handler can
                // still be detached afterwards.
                SettleOfOrder order_old = this.order;
                // Handlers are only moved when Set reports a change; assigning the same order
                // again leaves exactly one subscription in place.
                if (this.Set(ref this.order, value))
                {
                    // Detaching matters: otherwise changes to a previously loaded order would keep
                    // rebuilding this panel's product list.
                    if (order_old != null)
                        order_old.Products.CollectionChanged -= this.OnProductsCollectionChanged;
                    if (value != null)
                        value.Products.CollectionChanged += this.OnProductsCollectionChanged;
                }
            }
        }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchTxt
        {
            get { return this.searchTxt; }
            set { this.Set(ref this.searchTxt, value); }
        }
        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand { get; private set; }
        /// <summary>
        /// 搜索执行
        /// </summary>
        private void SearchExecute()
        {
            // The callback gets the trimmed text, or null when the box is empty, and nothing
            // happens if no Search handler is attached.
            this.Search?.Invoke(this.SearchTxt?.Trim());
            // The box is cleared after every search, whether or not a handler ran.
            this.SearchTxt = null;
        }
        /// <summary>
        /// 搜索
        /// </summary>
        public Action<string> Search { get; set; }


        /// <summary>
        /// 状态
        /// </summary>
        public int Status
        {
            get { return this.status; }
            set
            {
                // OnStatusChanged runs only on a real change, so reassigning the current status
                // leaves Operations untouched, including any label swapped in by the
                // wait-for-call-up actions.
                if (this.Set(ref this.status, value))
                    this.OnStatusChanged();
            }
        }

        /// <summary>
        /// 操作
        /// </summary>
        public ObservableCollection<string> Operations
        {
            get { return this.operations; }
            set { this.Set(ref this.operations, value); }
        }

        /// <summary>
        /// 购物车中数量
        /// </summary>
        public int CountInShopping
        {
            get { return this.countInShopping; }
            set { this.Set(ref this.countInShopping, value); }
        }

        /// <summary>
        /// 点单的菜品
        /// </summary>
        public ObservableCollection<KeyValuePair<SettleOfProduct, FrameworkElement>> Products { get; } = new ObservableCollection<KeyValuePair<SettleOfProduct, FrameworkElement>>();

        /// <summary>
        /// 就餐人数命令
        /// </summary>
        public ICommand NumberOfPeopleCommand { get; private set; }
        /// <summary>
        /// 就餐人数执行
        /// </summary>
        private void NumberOfPeopleExecute()
        {
            // The keypad starts at the table's current head count and only accepts positive whole
            // numbers: 4 passes, while 0 and 2.5 fail because (int)2.5 is 2, which differs from
            // 2.5. The accepted value is then cast to int for NumberOfPeopleConfirm.
            new KeypadOfNumber(Table.sv_table_use_number) { Confirm = val => this.NumberOfPeopleConfirm((int)val), Verify = val => new ResultInfo<bool> { IsSucc = val > 0M && (int)val == val, Msg = "请输入正整数" } }.Show();
        }

        /// <summary>
        /// 菜单操作命令
        /// </summary>
        public ICommand OperateCommand { get; private set; }
        /// <summary>
        /// 菜单操作执行
        /// </summary>
        /// <param name="obj">操作</param>
        private void OperateExecute(object obj)
        {
            // Labels must match the strings in OnStatusChanged exactly; anything else, including a
            // null or non-string parameter, falls through to the empty default.
            switch (obj as string)
            {
                case "清桌":
                    this.ClearTable(); break;
                case "复制菜单":
                    this.CopyTable(); break;
                case "加菜":
                    this.AddFood(); break;
                case "取消加菜":
                    this.CancelAddFood(); break;
                case "清空":
                    this.EmptyShopping(); break;
                case "等叫":
                    this.WaitForCallUp(); break;
                case "取消等叫":
                    this.CancelWaitForCallUp(); break;
                case "下单":
                    this.PlaceOrder(); break;
                case "催菜":
                    this.PushFood(); break;
                case "退菜":
                    this.ReturnFood(); break;
                case "叫起":
                    this.CallUp(); break;
                case "并台":
                    this.MargeTable(); break;
                case "换台":
                    this.ChangeTable(); break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 展开收缩命令
        /// </summary>
        public ICommand NavCommand { get; private set; }
        /// <summary>
        /// 展开收缩执行
        /// </summary>
        private void NavExecute()
        {
            MainWindow.Instance.SetNavPosition(-75);
        }
        #endregion

        #region 私有
        /// <summary>
        /// 加载
        /// </summary>
        public void LoadTable(CateringTableModel table, SettleOfOrder order)
        {
            // Table must be set before Order because the queued Update reads
            // Table.sv_table_using_state; order must not be null because UpdateProducts enumerates
            // its products right away.
            this.Table = table;
            this.Order = order;
            // Update only queues its work for idle time, so the product list is rebuilt
            // immediately while the count and status follow later.
            this.Update();
            this.UpdateProducts();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Clearing Order first detaches the collection handler, so clearing the view entries
            // afterwards cannot be undone by late change events.
            this.Order = null;
            this.Table = null;
            this.ClearProducts();
            this.CountInShopping = 0;
            this.Status = 0;
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // The work is deferred until the application is idle, and the task name includes this
            // instance's hash code so that tasks from different controllers carry different names.
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo { Name = "更新视图" + this.GetHashCode(), Task = new Action(() =>
            {
                // A Reset that runs before the idle task fires leaves Order null, and the task
                // then does nothing.
                if (this.Order == null)
                    return;
                // Only items with a non-zero OnlineId count as shopping items; items with OnlineId
                // 0 are built as service entries by AddProduct and are left out of both the count
                // and the new-item test.
                IEnumerable<SettleOfProduct> shoppings = this.Order.Products.Where(q => q.Product.OnlineId != 0);
                this.CountInShopping = shoppings.Count();
                int countOfNew = shoppings.Where(q => q.IsNew).Count();
                // Pending new items take priority over the table state: an order with 3 online
                // items, 1 of them new, gives CountInShopping 3 and Status 2, even while in
                // add-food mode.
                if (countOfNew > 0)
                    this.Status = 2;
                else
                {
                    switch (this.Table.sv_table_using_state)
                    {
                        case EnumTableUsingState.已开台:
                            this.Status = 1;
                            break;
                        case EnumTableUsingState.已点菜:
                            // For a table that already has an order, the add-food flag decides
                            // between 4 (only cancel add-food is offered) and 3 (the full
                            // after-order menu).
                            this.Status = this.Order.IsAddNew ? 4 : 3;
                            break;
                        default:
                            this.Status = 0;
                            break;
                    }
                }
            })});
        }

        /// <summary>
        /// 状态改变
        /// </summary>
        private void OnStatusChanged()
        {
            // Status codes: 1 is an opened table with nothing pending, 2 has new items waiting to
            // be ordered, 3 is an ordered table, 4 is add-food mode, and anything else offers no
            // operations.
            switch (this.Status)
            {
                case 1:
                    this.Operations = new ObservableCollection<string>() { "清桌", "复制菜单" };
                    break;
                case 2:
                    this.Operations = new ObservableCollection<string>() { "清空", "等叫", "下单" };
                    break;
                case 3:
                    this.Operations = new ObservableCollection<string>() { "加菜", "催菜", "退菜", "叫起", "并台", "换台" };
                    break;
                case 4:
                    this.Operations = new ObservableCollection<string>() { "取消加菜" };
                    break;
                default:
                    this.Operations = new ObservableCollection<string>();
                    break;
            }
        }

        /// <summary>
        /// 处理订单菜品集合改变
        /// </summary>
        private void OnProductsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The count and status are queued before the view entries change, and the queued task
            // reads the collection later, so it sees the state after this change.
            this.Update();

            switch (e.Action)
            {
                // A reset drops all entries without the disposal that ClearProducts performs.
                case NotifyCollectionChangedAction.Reset:
                    this.Products.Clear();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (SettleOfProduct ele_remove in e.OldItems)
                        {
                            // Removing an item that was already ordered leaves its view entry in
                            // place; only entries for new items are taken out.
                            if (!ele_remove.IsNew)
                                continue;
                            for (int i = 0; i < this.Products.Count; i++)
                            {
                                // Entries are matched by reference to the removed product, and
                                // only the first matching entry is removed.
                                if (this.Products[i].Key == ele_remove)
                                {
                                    this.Products.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Add:
                    // Each added item gets its own entry through AddProduct, so the view type
                    // follows the same rules as a full rebuild; Replace and Move changes are
                    // ignored.
                    if (e.NewItems != null)
                    {
                        foreach (SettleOfProduct ele_add in e.NewItems)
                        {
                            this.AddProduct(ele_add);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 清空点单的菜品
        /// </summary>
        private void ClearProducts()
        {
            foreach (KeyValuePair<SettleOfProduct, FrameworkElement> kv in this.Products)
            {
                SettleOfProduct order_product = kv.Key;
                // Only service entries (new items with OnlineId 0) are disposed, which requires
                // their FoodsOfService view to be castable to IDisposable.
                if (order_product.IsNew && order_product.Product.OnlineId == 0)
                {
                    ((IDisposable)kv.Value).Dispose();
                }
            }
            this.Products.Clear();
        }

        /// <summary>
        /// 添加点单的菜品
        /// </summary>
        private void AddProduct(SettleOfProduct product)
        {
            // New items with OnlineId 0 get a FoodsOfService view, other new items a FoodsOfNew
            // view, and already ordered items a FoodsOfExisted view.
            if (product.IsNew && product.Product.OnlineId == 0)
            {
                this.Products.Add(new KeyValuePair<SettleOfProduct, FrameworkElement>(product, new FoodsOfService(product)));
            }
            else if (product.IsNew)
            {
                this.Products.Add(new KeyValuePair<SettleOfProduct, FrameworkElement>(product, new FoodsOfNew(product)));
            }
            else
            {
                this.Products.Add(new KeyValuePair<SettleOfProduct, FrameworkElement>(product, new FoodsOfExisted(product)));
            }
        }

        /// <summary>
        /// 更新菜品集合
        /// </summary>
        private void UpdateProducts()
        {
            // A full rebuild: existing entries are cleared and disposed where needed, then one
            // entry is added per order product in order.
            this.ClearProducts();
            foreach (SettleOfProduct ele in this.Order.Products)
            {
                this.AddProduct(ele);
            }
        }

        /// <summary>
        /// 编辑就餐确认
        /// </summary>
        /// <param name="val">就餐人数值</param>
        private void NumberOfPeopleConfirm(int val)
        {
            Loading loading = new Loading();
            loading.Show();
            // The service calls run off the UI thread while the Loading dialog is shown.
            ThreadHelper.CreateThread(new Action(() =>
            {
                ResultInfo<bool> result = new ResultInfo<bool>();
                try
                {
                    ResultInfo<bool> rt = OrderService.UpdateTableRowByRowName(Global.Setting.Token, "sv_catering_table", $"sv_table_use_number={val.ToString()}", $"sv_table_id='{this.Table.sv_table_id}'");
                    // An early return leaves result.IsSucc false with the service message, and the
                    // finally block below still runs to report it.
                    if (!rt.IsSucc)
                    {
                        result.Msg = rt.Msg;
                        return;
                    }
                    // The order record's head count is only updated when the table has an open
                    // order; a table without one succeeds after the first update alone.
                    if (this.Table.without_list != null)
                    {
                        ResultInfo<bool> rt_person = OrderService.UpdateTableRowByRowName(Global.Setting.Token, "without_list", $"sv_person_num={val.ToString()}", $"sv_without_list_id='{this.Table.without_list.sv_without_list_id}'");
                        if (!rt_person.IsSucc)
                        {
                            result.Msg = rt_person.Msg;
                            return;
                        }
                    }
                    // Success is only set after every required update has passed.
                    result.Data = result.IsSucc = true;
                }
                finally
                {
                    // The finally block reports the result on the UI thread even when the thread
                    // returns early or a call throws; in the thrown case IsSucc stays false.
                    DispatcherHelper.Invoke(new Action(() =>
                    {
                        // If the user cancelled the loading dialog, the result is dropped and the
                        // local table and order keep their old head count.
                        if (loading.IsCancel)
                            return;
                        loading.Close();
                        if (!result.IsSucc)
                        {
                            TextPrompt.Show(result.Msg, 1000);
                        }
                        else
                        {
                            // Local values change only after the server accepted them, keeping the
                            // table and the order's PersonNum in step with what was saved.
                            this.Table.sv_table_use_number = val;
                            this.Order.PersonNum = val;
                        }
                    }));
                }
            }));
        }
        /// <summary>
        /// 清桌
        /// </summary>
        private void ClearTable()
        {
            Loading loading = new Loading();
            loading.Show();
            // Clearing the table is a single table operation of type 清台 sent for this table id.
            ThreadHelper.CreateThread(new Action(() =>
            {
                OperateCateringTableModel operate = new OperateCateringTableModel { OperateTableId = this.Table.sv_table_id, OperateType = EnumOperateCateringTable.清台 };
                ResultInfo<bool> result = CateringService.OperateCateringTableByOperateType(Global.Setting.Token, operate);
                DispatcherHelper.Invoke(new Action(() =>
                {
                    // The dialog is closed first; an error message is suppressed when the user had
                    // cancelled, but a success is always acted on.
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        if (!loading.IsCancel)
                            TextPrompt.Show(result.Msg, 1000);
                    }
                    else
                    {
                        TextPrompt.Show("操作成功", 1000);
                        PublicResources.SendSocket("common_by_shop_refresh_desk_server");
                        // The local table is marked Free before the table list reloads and the
                        // screen switches back to the table view.
                        this.Table.sv_table_using_state = EnumTableUsingState.Free;
                        DiningTable.Instance.ReLoad();
                        MainWindow.Instance.Select("餐台");
                    }
                }));
            }));
        }

        /// <summary>
        /// 复制餐台
        /// </summary>
        private void CopyTable()
        {
            // Only tables that already have orders can be copied from.
            new TablePicker { UsingState = EnumTableUsingState.已点菜, Picked = this.PickedOfCopyTable }.Show();
        }

        /// <summary>
        /// 选中继台的餐台
        /// </summary>
        /// <param name="table">餐台</param>
        private void PickedOfCopyTable(CateringTableModel table)
        {
            // The picked table's order details are loaded first; the callback then runs with
            // table.without_list filled in.
            DiningTable.Instance.LoadWithoutListDetail(table, () =>
            {
                SettleOfOrder order = table.without_list.ToSettleOfOrder();
                List<string> list_msg = new List<string>();
                foreach (SettleOfProduct ele in order.Products)
                {
                    Product product_buy = ele.Product;
                    // Items with OnlineId 0 are not copied.
                    if (product_buy.OnlineId == 0)
                        continue;
                    // Each item's stock is checked for the quantity being copied before it is
                    // added to the current order.
                    ResultInfo<decimal?> rt_shopping = PublicResources.CanShopping(product_buy.OnlineId, ele.QuantityOfBuy);
                    if (!rt_shopping.IsSucc)
                    {
                        // A failed check with no remaining stock, or zero remaining, skips the
                        // item and records a sold-out note.
                        if (!rt_shopping.Data.HasValue || rt_shopping.Data.Value == 0)
                        {
                            list_msg.Add(product_buy.Name + "已沽清");
                            continue;
                        }
                        else
                        {
                            list_msg.Add($"{product_buy.Name}沽清仅剩{rt_shopping.Data.Value.ToString("0.###")}");
                            // With partial stock the item is copied at the remaining amount: 5
                            // requested with 2 left adds the item with quantity 2 and a note
                            // showing 2.
                            ele.QuantityOfBuy = rt_shopping.Data.Value;
                        }
                    }
                    //是否新菜
                    ele.IsNew = true;
                    // Adding to the current order fires its CollectionChanged, so each copied item
                    // gets a view entry and the status recount is queued.
                    this.Order.Products.Add(ele);

                }
                // The notes are joined one per line and shown for 3 seconds only when at least one
                // item was limited or skipped.
                if (list_msg.Count == 0)
                    return;
                TextPrompt.Show(string.Join(Environment.NewLine, list_msg), 3000);
            });
        }

        /// <summary>
        /// 催菜
        /// </summary>
        private void PushFood()
        {
            // Items that can be pushed are already ordered, not flagged IsCross, not returned
            // (StatusOfReturn 2) and not waiting for call-up (StatusOfCallUp 1).
            IEnumerable<SettleOfProduct> products = CounterMain.Instance.Order.Products.Where(q => !q.IsNew && !q.IsCross && q.StatusOfReturn != 2 && q.StatusOfCallUp != 1);
            if (products.Count() == 0)
            {
                TextPrompt.Show("不能催菜", 1000);
                return;
            }
            // A copy of the order is filled with only the pushable items so the slips list nothing
            // else.
            SettleOfOrder order = CounterMain.Instance.Order.Copy();
            order.Products.Clear();
            foreach (SettleOfProduct ele in products)
            {
                order.Products.Add(ele);
            }
            // One summary slip is printed, then one slip per kitchen printer group, sent by IP.
            PrinterTemplateData printer_data_kitchen = order.ToPrinterTemplateDataOfKitchen();
            printer_data_kitchen.Title = "催菜总单";
            new PrintBuilder
            {
                PrinterTemplateData = printer_data_kitchen,
                PrinterTemplateType = PrinterTemplateType.Kitchen_Push
            }.Print();
            List<PrinterTemplateData> printers_data_kitchens = order.ToPrinterTemplateDataGroupByPrintId();
            foreach (PrinterTemplateData ele in printers_data_kitchens)
            {
                ele.Title = "催菜单";
                new PrintBuilder
                {
                    PrinterTemplateData = ele,
                    PrinterTemplateType = PrinterTemplateType.Custome_Kitchen_Push,
                    ByIp = true
                }.Print();
            }
        }

        /// <summary>
        /// 退菜
        /// </summary>
        private void ReturnFood()
        {
            // Items that can be returned are already ordered, not flagged IsCross and not yet
            // returned.
            IEnumerable<SettleOfProduct> products = CounterMain.Instance.Order.Products.Where(q => !q.IsNew && !q.IsCross && q.StatusOfReturn != 2);
            if (products.Count() == 0)
            {
                TextPrompt.Show("不能退菜", 1000);
                return;
            }
            Loading loading = new Loading("正在退菜...");
            loading.Show();
            ThreadHelper.CreateThread(new Action(() =>
            {
                // The service cancels the order by its order id with the flag set to true; the
                // eligible items are marked locally only after that succeeds.
                ResultInfo<bool> result = OrderService.CancelWithOrderWithTable(Global.Setting.Token, CounterMain.Instance.Order.WithoutListId, true);
                DispatcherHelper.Invoke(new Action(() =>
                {
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        if (!loading.IsCancel)
                            TextPrompt.Show(result.Msg, 1000);
                    }
                    else
                    {
                        TextPrompt.Show("操作成功", 1000);
                        // The items marked below are collected into a copy of the order used for
                        // the return slips.
                        SettleOfOrder order = CounterMain.Instance.Order.Copy();
                        foreach (SettleOfProduct ele in products)
                        {
                            // Status 2 marks an item as returned, which keeps it out of later
                            // push, return and call-up selections.
                            ele.StatusOfReturn = 2;
                            order.Products.Add(ele);
                            ele.SetSoldOut(true, false);
                        }

                        // The table is refreshed before the return slips are printed.
                        CounterMain.Instance.UpdateTable();
                        PrinterTemplateData printer_data_kitchen = order.ToPrinterTemplateDataOfKitchen();
                        printer_data_kitchen.Title = "退菜总单";
                        new PrintBuilder
                        {
                            PrinterTemplateData = printer_data_kitchen,
                            PrinterTemplateType = PrinterTemplateType.Kitchen_Return
                        }.Print();
                        List<PrinterTemplateData> printers_data_kitchens = order.ToPrinterTemplateDataGroupByPrintId();
                        foreach (PrinterTemplateData ele in printers_data_kitchens)
                        {
                            ele.Title = "退菜单";
                            new PrintBuilder
                            {
                                PrinterTemplateData = ele,
                                PrinterTemplateType = PrinterTemplateType.Custome_Kitchen_Return,
                                ByIp = true
                            }.Print();
                        }
                    }
                }));
            }));
        }

        /// <summary>
        /// 叫起
        /// </summary>
        private void CallUp()
        {
            // Only already ordered items that are waiting for call-up (StatusOfCallUp 1), not
            // flagged IsCross and not returned are called up.
            IEnumerable<SettleOfProduct> products = CounterMain.Instance.Order.Products.Where(q => !q.IsNew && q.StatusOfCallUp == 1 && !q.IsCross && q.StatusOfReturn != 2);
            if (products.Count() == 0)
            {
                TextPrompt.Show("不能叫起", 1000);
                return;
            }
            Loading loading = new Loading("正在叫起...");
            loading.Show();
            ThreadHelper.CreateThread(new Action(() =>
            {
                // The selected product ids are joined into the condition: ids 11 and 12 give
                // "sv_without_product_id  in (11,12)", and every matching row gets sv_is_rouse=2.
                ResultInfo<bool> result = OrderService.UpdateTableRowByRowName(Global.Setting.Token, "without_product", $"sv_is_rouse=2", $"sv_without_product_id  in ({string.Join(",", products.Select(q => q.WithoutListProductId))})");
                DispatcherHelper.Invoke(new Action(() =>
                {
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        if (!loading.IsCancel)
                            TextPrompt.Show(result.Msg, 1000);
                    }
                    else
                    {
                        TextPrompt.Show("操作成功", 1000);
                        SettleOfOrder order = CounterMain.Instance.Order.Copy();
                        foreach (SettleOfProduct ele in products)
                        {
                            // Status 2 marks the item as called up, so a second call-up finds
                            // nothing and shows the refusal prompt.
                            ele.StatusOfCallUp = 2;
                            order.Products.Add(ele);
                        }
                        PrinterTemplateData printer_data_kitchen = order.ToPrinterTemplateDataOfKitchen();
                        printer_data_kitchen.Title = "叫起总单";
                        new PrintBuilder
                        {
                            PrinterTemplateData = printer_data_kitchen,
                            PrinterTemplateType = PrinterTemplateType.Kitchen_CallUp
                        }.Print();
                        List<PrinterTemplateData> printers_data_kitchens = order.ToPrinterTemplateDataGroupByPrintId();
                        foreach (PrinterTemplateData ele in printers_data_kitchens)
                        {
                            ele.Title = "叫起单";
                            new PrintBuilder
                            {
                                PrinterTemplateData = ele,
                                PrinterTemplateType = PrinterTemplateType.Custome_Kitchen_CallUp,
                                ByIp = true
                            }.Print();
                        }
                    }
                }));
            }));
        }

        /// <summary>
        /// 并台
        /// </summary>
        private void MargeTable()
        {
            // Tables in region -2 are refused for merging.
            if (this.Table.sv_region_id == -2)
            {
                TextPrompt.Show("不能并台", 1000);
                return;
            }
            // The picker offers only tables that already have orders and leaves out this table.
            new TablePicker { UsingState = EnumTableUsingState.已点菜, ExcludeIds = new List<int> { this.Table.sv_table_id }, Picked = this.PickedOfMarge }.Show();
        }

        /// <summary>
        /// 选中继台的餐台
        /// </summary>
        /// <param name="table_new">餐台</param>
        private void PickedOfMarge(CateringTableModel table_new)
        {
            Loading loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(new Action(() =>
            {
                // The merge sends this table's order id and the picked table's id, so this table
                // must have an open order.
                ResultInfo<bool> result = CateringService.AndCateringTable(Global.Setting.Token, this.Table.without_list.sv_without_list_id, table_new.sv_table_id);
                DispatcherHelper.Invoke(new Action(() =>
                {
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        if (!loading.IsCancel)
                            TextPrompt.Show(result.Msg, 1000);
                    }
                    else
                    {
                        TextPrompt.Show("操作成功", 1000);
                        DiningTable.Instance.ReLoad();
                        MainWindow.Instance.Select("餐台");
                        // The slip names this controller's current table as the original and the
                        // picked table as the target.
                        ChangeTableTemplateData data = new ChangeTableTemplateData { Title = "并台单", ChangedTime = DateTime.Now, OriginalTableName = table.sv_table_name, TargetTableName = table_new.sv_table_name };
                        new PrintBuilder
                        {
                            ChangeTableTemplateData = data,
                            PrinterTemplateType = PrinterTemplateType.CashierDesk_ChangeTable
                        }.Print();
                    }
                }));
            }));
        }
        /// <summary>
        /// 换台
        /// </summary>
        private void ChangeTable()
        {
            // Tables in region -2 are refused for changing, the same check as for merging.
            if (this.Table.sv_region_id == -2)
            {
                TextPrompt.Show("不能换台", 1000);
                return;
            }
            // Only free tables can be picked as the target.
            new TablePicker { UsingState = EnumTableUsingState.Free, Picked = this.PickedOfChange }.Show();
        }
        /// <summary>
        /// 选中餐台
        /// </summary>
        /// <param name="table_new">餐台</param>
        private void PickedOfChange(CateringTableModel table_new)
        {
            Loading loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(new Action(() =>
            {
                // The change is one table operation of type 换台, with the picked table's id as the
                // target.
                OperateCateringTableModel operate = new OperateCateringTableModel
                {
                    OperateTableId = this.Table.sv_table_id,
                    OperateType = EnumOperateCateringTable.换台,
                    ChangeOrFightCateringTableId = table_new.sv_table_id
                };
                ResultInfo<bool> result = CateringService.OperateCateringTableByOperateType(Global.Setting.Token, operate);
                DispatcherHelper.Invoke(new Action(() =>
                {
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        if (!loading.IsCancel)
                            TextPrompt.Show(result.Msg, 1000);
                    }
                    else
                    {
                        TextPrompt.Show("操作成功", 1000);
                        DiningTable.Instance.ReLoad();
                        MainWindow.Instance.Select("餐台");
                        // The slip records this controller's current table as the original and the
                        // picked table as the target.
                        ChangeTableTemplateData data = new ChangeTableTemplateData { Title = "换台单", ChangedTime = DateTime.Now, OriginalTableName = table.sv_table_name, TargetTableName = table_new.sv_table_name };
                        new PrintBuilder
                        {
                            ChangeTableTemplateData = data,
                            PrinterTemplateType = PrinterTemplateType.CashierDesk_ChangeTable
                        }.Print();
                    }
                }));
            }));
        }

        /// <summary>
        /// 加菜
        /// </summary>
        private void AddFood()
        {
            // Add-food mode is flagged on the order; setting Status 4 goes through the setter, so
            // Operations becomes only the cancel label.
            this.Order.IsAddNew = true;
            this.Status = 4;
            // The existing entries are cleared so the panel starts empty and only shows items
            // added from now on; once a new online item arrives, Update moves the status to 2.
            this.ClearProducts();
            CounterMain.Instance.SetSettle(false);
        }

        /// <summary>
        /// 取消加菜
        /// </summary>
        private void CancelAddFood()
        {
            // Leaving add-food mode restores status 3 and rebuilds the entries from every product
            // in the order.
            this.Order.IsAddNew = false;
            this.Status = 3;
            this.UpdateProducts();
            CounterMain.Instance.SetSettle(true);
        }
        /// <summary>
        /// 清空菜单
        /// </summary>
        private void EmptyShopping()
        {
            List<int> list_remove = new List<int>();
            // Indices are collected from the end, so they are removed in descending order and
            // earlier indices stay valid: new items at 1 and 3 give [3, 1], removing 3 and then 1.
            for (int i = this.Order.Products.Count - 1; i >= 0; i--)
            {
                SettleOfProduct ele = this.Order.Products[i];
                if (ele.IsNew && ele.Product.OnlineId != 0)
                    list_remove.Add(i);
            }
            // Each removal fires the order's Remove change, which also drops the matching view
            // entry because these items are new.
            foreach (int ele in list_remove)
            {
                this.Order.Products.RemoveAt(ele);
            }
        }
        /// <summary>
        /// 等叫
        /// </summary>
        private void WaitForCallUp()
        {
            new Confirm { Msg = "是否确认，所有菜品都进入等叫？", Confirmed = this.ConfirmedOfWaitForCallUp }.Show();

        }
        /// <summary>
        /// 确认等叫
        /// </summary>
        private void ConfirmedOfWaitForCallUp()
        {
            // Only new online items are put into waiting for call-up (StatusOfCallUp 1); once
            // ordered, CallUp selects them by that value.
            foreach (SettleOfProduct ele in this.Order.Products.Where(q => q.IsNew && q.Product.OnlineId != 0))
            {
                ele.StatusOfCallUp = 1;
            }
            // The label is replaced in place so the bound button flips to cancel without a status
            // change rebuilding the list.
            for (int i = 0; i < this.Operations.Count(); i++)
            {
                if (this.Operations[i] == "等叫")
                    this.Operations[i] = "取消等叫";
            }

        }
        /// <summary>
        /// 取消等叫
        /// </summary>
        private void CancelWaitForCallUp()
        {
            // This reverses the wait: new online items go back to StatusOfCallUp 0.
            foreach (SettleOfProduct ele in this.Order.Products.Where(q => q.IsNew && q.Product.OnlineId != 0))
            {
                ele.StatusOfCallUp = 0;
            }
            // The label is swapped back in place, mirroring ConfirmedOfWaitForCallUp.
            for (int i = 0; i < this.Operations.Count(); i++)
            {
                if (this.Operations[i] == "取消等叫")
                    this.Operations[i] = "等叫";
            }
        }

        /// <summary>
        /// 下单
        /// </summary>
        private void PlaceOrder()
        {
            // The salesclerk's order permission is checked before any confirmation is shown.
            if (!Global.Setting.Salesclerk.CanPlaceOrder)
            {
                TextPrompt.Show("没有点单权限", 1000);
                return;
            }
            // Anti-settlement orders are refused here, before the confirmation.
            if (this.Order.IsAntiSettlement)
            {
                TextPrompt.Show("反结算订单不能下单", 1000);
                return;
            }
            new Confirm { Msg = "是否确认下单？", Confirmed = this.ConfirmedOfPlaceOrder }.Show();
        }

        /// <summary>
        /// 确认下单
        /// </summary>
        private void ConfirmedOfPlaceOrder()
        {
            // The shop name is set on the UI thread before the worker starts.
            this.Order.ShopName = Global.Setting.UserInfo.sv_us_name;
            Loading loading = new Loading("正在下单...");
            loading.Show();
            ThreadHelper.CreateThread(new Action(() =>
            {
                ResultInfo<string> result = null;
                // A serial number is fetched first; the order cannot be placed without one.
                ResultInfo<string> rt_no = ProductService.GetSerialNo(Global.Setting.Token);
                // If the user cancelled while the number was being fetched, the worker stops
                // before changing the order.
                if (loading.IsCancel)
                    return;
                if (!rt_no.IsSucc)
                {
                    DispatcherHelper.Invoke(new Action(() =>
                    {
                        loading.Close();
                        TextPrompt.Show(rt_no.Msg, 1000);
                    }));
                    return;
                }
                // The fetched number is stored on the live order and also stamped on each new item
                // below.
                this.Order.SerialNo = rt_no.Data;
                if (!this.Order.IsAntiSettlement)
                    this.Order.OrderTime = DateTime.Now;
                // In add-food mode a copy is sent instead, and only the new items are appended to
                // it, so the request centres on the added items; otherwise the live order is sent
                // as it is.
                SettleOfOrder order_place = this.Order;
                if (this.Order.IsAddNew)
                    order_place = this.Order.Copy();
                // Items that were already ordered keep their original time and serial number.
                foreach (SettleOfProduct ele in this.Order.Products)
                {
                    if (!ele.IsNew)
                        continue;
                    ele.OrderTime = DateTime.Now;
                    ele.SerialNo = this.Order.SerialNo;
                    if (order_place.IsAddNew)
                        order_place.Products.Add(ele);
                }

                // The order is converted to the service's request shape only after all stamps are
                // applied.
                without_list table_order = order_place.ToDataOfPlaceOrder();
                result = ProductService.PlaceOrder(Global.Setting.Token, table_order);
                DispatcherHelper.Invoke(new Action(() =>
                {
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        if (!loading.IsCancel)
                            TextPrompt.Show(result.Msg, 1000);
                    }
                    else
                    {
                        TextPrompt.Show("订单下单完成", 1000);
                        // The number returned by the service replaces the serial number on the
                        // placed order before printing.
                        order_place.SerialNo = result.Data;
                        this.CompletedOfPlaceOrder(order_place);
                    }
                }));
            }));
        }
        /// <summary>
        /// 完成下单
        /// </summary>
        private void CompletedOfPlaceOrder(SettleOfOrder order_place)
        {
            // Every product of the live order, not just the new ones, gets SetSoldOut(false,
            // false) before printing.
            foreach (SettleOfProduct ele in this.Order.Products)
            {
                ele.SetSoldOut(false, false);
            }

            // Printing uses the placed order, so in add-food mode the slips are built from the
            // copy.
            this.Print(order_place);
            CounterMain.Instance.Reset();
            PublicResources.SendSocket("common_by_shop_refresh_desk_server");
            DiningTable.Instance.ReLoad();
            MainWindow.Instance.Select("餐台");
        }

        /// <summary>
        /// 下单打印
        /// </summary>
        /// <param name="order_place">下单订单</param>
        private void Print(SettleOfOrder order_place)
        {
            // The guest slip, the kitchen summary and the per-printer kitchen slips are printed in
            // that order, each title marked 加菜 when the placed order is in add-food mode.
            PrinterTemplateData printer_data_blade = order_place.ToPrinterTemplateDataFromWithoutList(Global.Setting.UserInfo);
            printer_data_blade.Title = order_place.IsAddNew ? "宾客单(加菜)" : "宾客单";
            new PrintBuilder
            {
                PrinterTemplateData = printer_data_blade,
                PrinterTemplateType = PrinterTemplateType.Custome_Blade_CheckingListTemplate
            }.Print();
            // The summary slip is built with the flag set to true.
            PrinterTemplateData printer_data_kitchen = order_place.ToPrinterTemplateDataOfKitchen(true);
            printer_data_kitchen.Title = order_place.IsAddNew ? "厨打总单(加菜)" : "厨打总单";
            new PrintBuilder
            {
                PrinterTemplateData = printer_data_kitchen,
                PrinterTemplateType = PrinterTemplateType.Custome_Kitchen_All_MakeOrder
            }.Print();
            // Kitchen slips are grouped by printer id and each one is sent to its printer by IP.
            List<PrinterTemplateData> printers_data_kitchens = order_place.ToPrinterTemplateDataGroupByPrintId(true);
            foreach (PrinterTemplateData ele in printers_data_kitchens)
            {
                ele.Title = order_place.IsAddNew ? "厨打分单(加菜)" : "厨打分单";
                new PrintBuilder
                {
                    PrinterTemplateData = ele,
                    PrinterTemplateType = PrinterTemplateType.Custome_Kitchen_MakeOrder,
                    ByIp = true
                }.Print();
            }
        }
        #endregion
    }
}
