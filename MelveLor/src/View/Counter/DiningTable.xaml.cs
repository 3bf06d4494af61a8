/*
 * Table screen: BeginRefresh fetches regions and tables from CateringService and prepends a "全部"
 * region with id -1, and Filter shows the tables of the chosen region. Selecting a table either
 * opens it for ordering at once or first fetches its pending orders. A single order has its detail
 * loaded; several are shown in OrdersInTable, which can take, merge or move them. Service calls
 * run on threads from ThreadHelper. Their results are applied on the UI thread through
 * DispatcherHelper.Invoke, after a check for whether the Loading overlay was cancelled.
 */
using MelveLor.View.Controls;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// DiningTable.xaml 的交互逻辑：各区域的餐台，选中餐台后点单
    /// </summary>
    public partial class DiningTable : UserControl
    {
        private WrapPanel panel;
        private List<CateringTableModel> tables = new List<CateringTableModel>();

        public DiningTable()
        {
            InitializeComponent();
            // Instance points at the most recently created DiningTable, so the WithoutReader
            // callback in MainWindow reloads that one.
            Instance = this;

            panel = dr.Display as WrapPanel;
            // BeginRefresh is handed to dr as its refresh routine; ReLoad triggers it through
            // dr.BeginRefresh.
            dr.Refresh = BeginRefresh;
            // Changing the region only refilters the tables already loaded; it does not call the
            // service.
            region.Selected = (a) => { Filter(); };
            // 每次显示时刷新
            this.Loaded += (a, b) => { ReLoad(); };
        }

        /// <summary>
        /// 创建后的实例，创建前为 null
        /// </summary>
        public static DiningTable Instance { get; private set; }

        /// <summary>
        /// 重新加载餐台
        /// </summary>
        public void ReLoad()
        {
            dr.BeginRefresh();
        }

        /// <summary>
        /// 加载餐台上挂单的详情（菜品）到 table.without_list，成功后回调
        /// </summary>
        public void LoadWithoutListDetail(CateringTableModel table, Action completed)
        {
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                // A table without a pending order sends id 0.
                var result = OrderService.GetGuandanmModelByTableId(Global.Setting.Token, table.sv_table_id, table.without_list?.sv_without_list_id ?? 0);
                DispatcherHelper.Invoke(() =>
                {
                    loading.Close();
                    // Loading is closed in either case; if the user cancelled it, the result is
                    // discarded and completed is not called.
                    if (loading.IsCancel) return;
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg, 1000);
                        return;
                    }
                    // The fetched detail replaces the table's without_list before completed runs,
                    // so the callback sees the full order.
                    table.without_list = result.Data;
                    completed?.Invoke();
                });
            });
        }

        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            // The service call is made directly in this method; only the UI changes are marshalled
            // through DispatcherHelper.Invoke.
            var result = CateringService.GetCashierRegionTableInfo(Global.Setting.Token);
            DispatcherHelper.Invoke(() =>
            {
                // A cancelled refresh leaves the regions and tables as they were.
                if (token.IsCancellationRequested) return;
                if (!result.IsSucc)
                {
                    TextPrompt.Show(result.Msg, 1000);
                    return;
                }
                // Filter treats this synthetic region with id -1 as all regions; it is added to
                // the fresh list on every refresh.
                result.Data.CateringRegionList.Insert(0, new CateringRegionModel { sv_region_id = -1, sv_region_name = "全部" });
                region.Regions = result.Data.CateringRegionList;
                tables = result.Data.CateringTablePageList;
                Filter();
            });
            // The count is taken after the UI update, so after a failure it is the count of the
            // previously loaded tables. The first tuple item reports whether the token was
            // cancelled.
            var info = new ResultInfo<Tuple<int, bool>> { IsSucc = result.IsSucc, Msg = result.Msg, Data = new Tuple<int, bool>(tables.Count, true) };
            return new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, info);
        }

        /// <summary>
        /// 显示选中区域（-1 为全部）的餐台
        /// </summary>
        private void Filter()
        {
            panel.Children.Clear();
            // RegionId -1 keeps every table; any other value keeps only tables whose sv_region_id
            // matches.
            foreach (var table in tables.Where(q => region.RegionId == -1 || q.sv_region_id == region.RegionId))
            {
                panel.Children.Add(new DiningTableItem(table) { Width = 140 });
            }
        }

        /// <summary>
        /// 选中餐台：空台直接点单；有挂单时读取餐台上的订单，一个时加载详情后点单，多个时选择订单
        /// </summary>
        private void Selected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var table = e.Parameter as CateringTableModel;
            // A table with no pending order skips the service call.
            if (table.without_list == null)
            {
                Open(table);
                return;
            }
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                var result = OrderService.GetWithoutListByTableId(Global.Setting.Token, table.sv_table_id);
                DispatcherHelper.Invoke(() =>
                {
                    loading.Close();
                    if (loading.IsCancel) return;
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg, 1000);
                        return;
                    }
                    // Several orders open the chooser, with callbacks back into this screen; one
                    // order or none goes straight to loading the detail of table.without_list and
                    // opening it.
                    if (result.Data.Count > 1)
                        new OrdersInTable(result.Data)
                        {
                            Table = table,
                            Take = (order, onlyTakeFood) => Take(table, order, onlyTakeFood),
                            MergeTable = () => MergeOrders(table, result.Data),
                            ChangeTable = (a) => ReLoad()
                        }.Show();
                    else
                        LoadWithoutListDetail(table, () => Open(table));
                });
            });
        }

        /// <summary>
        /// 点单：加载餐台到点单界面
        /// </summary>
        private void Open(CateringTableModel table)
        {
            CounterMain.Instance.LoadTable(table);
            Login.AppMain.Instance.main.Content = CounterMain.Instance;
        }

        /// <summary>
        /// 取单：加载该订单后点单；只取菜时进入加菜
        /// </summary>
        private void Take(CateringTableModel table, without_list order, bool onlyTakeFood)
        {
            table.without_list = order;
            LoadWithoutListDetail(table, () =>
            {
                Open(table);
                // Only a CounterLeftOfDinner panel gets the "加菜" command; with any other left
                // panel the as-cast gives null and nothing runs.
                if (onlyTakeFood)
                    (CounterMain.Instance.CounterLeft as CounterLeftOfDinner)?.Controller.OperateCommand.Execute("加菜");
            });
        }

        /// <summary>
        /// 并台：餐台上的其他订单都并入第一个订单
        /// </summary>
        private void MergeOrders(CateringTableModel table, List<without_list> orders)
        {
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                var result = new ResultInfo<bool> { IsSucc = true };
                // Each order after the first is merged into the table one call at a time, stopping
                // at the first failure. With a single order the loop does nothing and the result
                // stays successful.
                foreach (var order in orders.Skip(1))
                {
                    result = CateringService.AndCateringTable(Global.Setting.Token, order.sv_without_list_id, table.sv_table_id);
                    if (!result.IsSucc) break;
                }
                DispatcherHelper.Invoke(() =>
                {
                    loading.Close();
                    // The message is skipped after a cancel, but the reload runs in every case,
                    // including after a failed merge.
                    if (!loading.IsCancel) TextPrompt.Show(result.IsSucc ? "操作成功" : result.Msg, 1000);
                    ReLoad();
                });
            });
        }
    }
}
