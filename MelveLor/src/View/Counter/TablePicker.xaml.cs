/*
 * Overlay that lists dining tables so the user can pick one. Construction wires dr's refresh to
 * BeginRefresh, which fetches regions and tables from CateringService and hands them to the
 * controller through the dispatcher. Filter rebuilds the WrapPanel from AllTables by region,
 * search text, UsingState and ExcludeIds, and resizes of dr recompute the tile width. Choosing a
 * table asks for confirmation, then closes the overlay and raises Picked.
 */
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using MelveLor.View.Controls;
using MelveLor.View.Login;
using MelveLor.ViewModel.Counter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// TablePicker.xaml 的交互逻辑
    /// </summary>
    public partial class TablePicker : UserControl
    {
        /// <summary>
        /// The WrapPanel that dr displays; Filter and SetTableWidth work on its children directly.
        /// </summary>
        private WrapPanel panel;
        /// <summary>
        /// Tile width last computed by CalculatePageSize; tiles created by Filter take this value.
        /// </summary>
        private double width_table_item;

        /// <summary>
        /// Table ids listed here are never shown, whatever their region, name or state.
        /// </summary>
        public List<int> ExcludeIds { get; set; } = new List<int>();

        public TablePicker()
        {
            InitializeComponent();
            this.DataContext = Controller = new TablePickerController(this);
            dr.Refresh = BeginRefresh;
            panel = dr.Display as WrapPanel;
            dr.SizeChanged += (a, b) => { CalculatePageSize(); };
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        public void ReLoad()
        {
            dr.BeginRefresh();
        }

        public void Filter()
        {
            // A table shows only if it passes every test. RegionId -1 matches any region. An empty
            // Search matches anything; otherwise the name must contain it or the region id must
            // equal Search converted to int. The using state must equal UsingState, and the id
            // must not be in ExcludeIds.
            var list = Controller.AllTables
                .Where(q => (Controller.RegionId == -1 || q.sv_region_id == Controller.RegionId) &&(string.IsNullOrEmpty(Controller.Search)|| q.sv_table_name.Contains(Controller.Search) || q.sv_region_id==Controller.Search.ToObject<int>())&& q.sv_table_using_state == this.UsingState && !ExcludeIds.Contains(q.sv_table_id)).ToList();
            panel.Children.Clear();
            foreach (var item in list)
            {
                panel.Children.Add(new DiningTableItem(item) { Width = width_table_item });
            }
        }

        private void CalculatePageSize()
        {
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo
            {
                Name = "计算布局" + this.GetHashCode(),
                Task = new Action(() =>
                {
                    // Each tile is 140 wide plus a gap of 4. For example, width 600 gives 600 /
                    // 144 = 4 per row, and each tile becomes 600 / 4 - 4 = 146. A row holds at
                    // least one tile, so a width under 144 gives one tile of width - 4.
                    double item_width = 140;
                    int item_count_every_row = Math.Max(1, (int)(dr.ActualWidth / (item_width + 4)));
                    width_table_item = (dr.ActualWidth) / item_count_every_row - 4;
                    // With no tables loaded yet, a resize triggers a full reload instead of just
                    // resizing the tiles.
                    if (Controller.AllTables.Count == 0) ReLoad();
                    else SetTableWidth();
                })
            });
        }

        private void SetTableWidth()
        {
            foreach (DiningTableItem item in panel.Children)
            {
                item.Width = width_table_item;
            }
        }

        /// <summary>
        /// Returns whether the token was cancelled, together with a result whose Data is (table
        /// count, true); ret stays (false, failed result) if the service reports failure.
        /// </summary>
        private Tuple<bool, ResultInfo<Tuple<int, bool>>> BeginRefresh(CancellationToken token)
        {
            var succ_end = new ResultInfo<Tuple<int, bool>>();
            Tuple<bool, ResultInfo<Tuple<int, bool>>> ret = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(false, succ_end);
            CashierRegionTableInfoModel result_data = new CashierRegionTableInfoModel();
            try
            {
                var result = CateringService.GetCashierRegionTableInfo(Global.Setting.Token);
                if (!result.IsSucc)
                {
                    succ_end.Msg = result.Msg;
                    return ret;
                }
                result_data = result.Data;
                // A region with id -1 is put first, giving an all-regions choice that Filter
                // treats as no region filter.
                result_data.CateringRegionList.Insert(0, new CateringRegionModel { sv_region_id = -1, sv_region_name = "全部" });
                succ_end.Data = new Tuple<int, bool>(result_data.CateringTablePageList.Count, true);
                succ_end.IsSucc = true;
                ret = new Tuple<bool, ResultInfo<Tuple<int, bool>>>(token.IsCancellationRequested, succ_end);
            }
            finally
            {
                // The finally block posts to the dispatcher after success, failure or an
                // exception: a failure shows its message, success replaces Regions and AllTables,
                // and a cancelled token skips both.
                DispatcherHelper.Invoke(new Action<ResultInfo<Tuple<int, bool>>, CashierRegionTableInfoModel>((a, b) =>
                {
                    if (token.IsCancellationRequested) return;
                    if (!a.IsSucc)
                    {
                        TextPrompt.Show(a.Msg, 1000);
                        return;
                    }
                    Controller.Regions = b.CateringRegionList;
                    Controller.AllTables = b.CateringTablePageList;
                }), succ_end, result_data, DispatcherPriority.Normal);
            }
            return ret;
        }

        private void Selected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CateringTableModel table = e.Parameter as CateringTableModel;
            new Confirm
            {
                Msg = $"选择桌台{table.sv_table_name}，是否确定？",
                Confirmed = () => { PickedConfirm(table); }
            }.Show();
        }
        private void PickedConfirm(CateringTableModel table)
        {
            // Closing before Picked runs means the overlay is already removed when the callback
            // acts.
            Close();
            Picked?.Invoke(table);
        }

        public TablePickerController Controller { get; }

        public Action<CateringTableModel> Picked { get; set; }

        public EnumTableUsingState UsingState { get; set; }
    }
}
