/*
 * Backs the left panel of label printing. It holds the products with their copy counts and the
 * search text. Its commands hand these to callbacks on the panel instead of searching or printing
 * themselves. Search passes the current text, and print turns the list into product and copy
 * pairs.
 */
using MelveLor.Command;
using MelveLor.View.Print;
using Selvania.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 打印标签左侧控制器：要打印的商品，搜索商品，打印所选
    /// </summary>
    public sealed class PrintLabelLeftContrller : ViewModelBase
    {
        #region  变量

        // 打印标签左侧
        private PrintLabelLeft element;

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public PrintLabelLeftContrller(PrintLabelLeft element)
        {
            this.element = element;
        }

        #endregion

        #region  命令

        /// <summary>
        /// 搜索命令
        /// </summary>
        public ICommand SearchCommand
        { get; private set; }

        /// <summary>
        /// 打印命令
        /// </summary>
        public ICommand PrintCommand
        { get; private set; }

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            // SearchText raises no change notification and is passed as it stands, which may be
            // null before anything is typed.
            SearchCommand = new DelegateCommand(obj => element.Search?.Invoke(SearchText));
            // A new list of pairs is built each time the command runs, so the receiver gets a
            // snapshot; a product listed twice gives two pairs, and zero copies are passed on
            // unchanged.
            PrintCommand = new DelegateCommand(obj => element.Print?.Invoke(Products.Select(q => new KeyValuePair<Product, int>(q.Product, q.Copies)).ToList()));
        }

        #endregion

        #region  属性

        /// <summary>
        /// 搜索的文字
        /// </summary>
        public string SearchText
        { get; set; }

        /// <summary>
        /// 要打印的商品
        /// </summary>
        public ObservableCollection<PrintLabelInfo> Products
        { get; } = new ObservableCollection<PrintLabelInfo>();

        #endregion
    }
}
