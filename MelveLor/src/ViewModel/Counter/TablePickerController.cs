/*
 * View model for the table picker popup. It holds the regions, the selected region id, the full
 * table list and the search text. The filtering itself is done by the TablePicker view through
 * element.Filter(). It runs when RegionId changes, when AllTables gets a new list, or when
 * SearchCommand runs. CloseCommand closes the popup through the same view.
 */
namespace MelveLor.ViewModel.Counter
{
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;
    using Selvania.Common;
    using Selvania.Model;
    using MelveLor.Command;
    using MelveLor.View.Counter;

    /// <summary>
    /// 餐台选择控件控制器
    /// </summary>
    public sealed class TablePickerController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TablePickerController(TablePicker element)
        {
            // The base constructor has already run InitCommand at this point; the commands reach
            // element only when they execute.
            this.element = element;
        }

        /// <summary>
        /// 区域
        /// </summary>
        private List<CateringRegionModel> regions;
        public List<CateringRegionModel> Regions
        {
            get { return regions; }
            set { Set(ref regions, value, q => q.Regions); }
        }
        /// <summary>
        /// 区域id
        /// </summary>
        private int regionId = -1;
        /// <summary>
        /// Starts at -1. Each change to a different value filters again.
        /// </summary>
        public int RegionId
        {
            get { return regionId; }
            set
            {
                if (Set(ref regionId, value, q => q.RegionId))
                    Filter();
            }
        }
        /// <summary>
        /// 餐台
        /// </summary>
        private List<CateringTableModel> allTables = new List<CateringTableModel>();
        /// <summary>
        /// Compared by reference, and no property change is raised. Assigning a new list filters
        /// again, but changing the current list in place does not.
        /// </summary>
        public List<CateringTableModel> AllTables
        {
            get { return allTables; }
            set
            {
                if (allTables == value) return;
                allTables = value;
                Filter();
            }
        }
        /// <summary>
        /// 搜索文本
        /// </summary>
        private string search;
        /// <summary>
        /// Typing does not filter; only SearchCommand does.
        /// </summary>
        public string Search
        {
            get { return search; }
            set { Set(ref search, value, q => q.Search); }
        }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }
        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand { get; private set; }

        /// <summary>
        /// 命令绑定
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            CloseCommand = new DelegateCommand(obj => CloseExecute());
            SearchCommand = new DelegateCommand(obj => SearchExecute());
        }

        /// <summary>
        /// 关闭弹出框
        /// </summary>
        private void CloseExecute()
        {
            element.Close();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        private void SearchExecute()
        {
            // Filter runs while Search still holds the typed text. Clearing it afterwards raises a
            // change but does not filter again.
            Filter();
            Search = null;
        }

        /// <summary>
        /// 过滤
        /// </summary>
        private void Filter()
        {
            element.Filter();
        }

        private TablePicker element;
    }
}
