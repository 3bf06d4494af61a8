/*
 * Backs the left panel of the sold-out screen: it exposes the sold-out products and the search
 * text for binding. Its commands forward the clicked product, a copy of the whole list or the
 * search text to callbacks set on the panel. It makes no changes itself. Each callback may be
 * unset, in which case that command does nothing.
 */
namespace MelveLor.ViewModel.SoldOut
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Selvania.Model;
    using MelveLor.Command;
    using MelveLor.View.SoldOut;

    /// <summary>
    /// 沽清左侧控制器：已沽清的商品，修改、取消、全部取消、搜索
    /// </summary>
    public sealed class SoldOutLeftController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SoldOutLeftController(SoldOutLeft element)
        {
            this.element = element;
        }

        private SoldOutLeft element;

        /// <summary>
        /// 已沽清的商品
        /// </summary>
        private ObservableCollection<Product> products = new ObservableCollection<Product>();
        public ObservableCollection<Product> Products
        {
            get { return products; }
            set { Set(ref products, value, q => q.Products); }
        }
        /// <summary>
        /// 搜索文本
        /// </summary>
        private string searchText;
        public string SearchText
        {
            get { return searchText; }
            set { Set(ref searchText, value, q => q.SearchText); }
        }

        /// <summary>
        /// 修改沽清数量命令
        /// </summary>
        public ICommand ModifyCommand { get; private set; }
        /// <summary>
        /// 取消沽清命令
        /// </summary>
        public ICommand ClearCommand { get; private set; }
        /// <summary>
        /// 全部取消沽清命令
        /// </summary>
        public ICommand ClearAllCommand { get; private set; }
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
            // Modify and Clear cast the parameter to Product, so the binding must pass the row's
            // Product; the list itself is not changed here.
            ModifyCommand = new DelegateCommand(obj => element.Modify?.Invoke((Product)obj));
            ClearCommand = new DelegateCommand(obj => element.Clear?.Invoke((Product)obj));
            // 传副本：取消在后台线程中枚举列表，成功后才从列表移除
            ClearAllCommand = new DelegateCommand(obj => element.ClearAll?.Invoke(Products.ToList()));
            // SearchText is passed as it stands, which may be null before anything is typed.
            SearchCommand = new DelegateCommand(obj => element.Search?.Invoke(SearchText));
        }
    }
}
