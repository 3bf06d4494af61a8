/*
 * Builds a label print template preview as a clickable control whose selected element drives a
 * settings panel, and prints or saves it. Init fills a LabelTemplateData. On load, a worker thread
 * converts it into a PageInfoOfLabel, and the dispatcher wraps that in a TemplateOfLabel with a
 * MouseDown handler. Setting DisplayDataContext to the PageInfo opens the page settings first.
 * Each click on the template swaps the DisplayDataContext to the clicked element's data context.
 * The DisplayDataContext setter then calls OnDisplayDataContextChanged, which switches between
 * page settings and block settings. Print and save use the current PageInfo, and refresh rebuilds
 * the control.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MelveLor.Command;
using MelveLor.View.Controls;
using MelveLor.View.Print;
using MelveLor.View.Print.PrintTemplateSetting;
using MelveLor.View.Print.Templates;
using Selvania.Common;
using Selvania.Model;
using System.Collections.Generic;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 标签打印模板控制器
    /// </summary>
    public sealed class PrintTemplateOfLabelController : ViewModelBase
    {
        #region  变量

        // 打印模板类型
        private PrinterTemplateType type;

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type">打印模板类型</param>
        public PrintTemplateOfLabelController(PrinterTemplateType type)
        {
            // Stored before Init and reused by the load, print and save steps as the template
            // type.
            this.type = type;
            Init();
        }

        #endregion

        #region  命令

        /// <summary>
        /// 打印命令
        /// </summary>
        public ICommand PrintCommand
        { get; private set; }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        { get; private set; }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        { get; private set; }

        #endregion

        #region  初始化

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            PrintCommand = new DelegateCommand(obj => PrintExecute());
            SaveCommand = new DelegateCommand(obj => SaveExecute());
            RefreshCommand = new DelegateCommand(obj => RefreshExecute());
        }

        #endregion

        #region  加载

        /// <summary>
        /// 当窗口加载时
        /// </summary>
        protected override void LoadedExecute(object obj)
        {
            base.LoadedExecute(obj);
            bool is_default = obj.ToObject<bool>();
            Loading loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                try
                {
                    // The label converter receives the template type and the load argument read as
                    // a bool.
                    PageInfo = ltd.ToTemplate(type, is_default);
                }
                finally
                {
                    DispatcherHelper.Invoke(() =>
                    {
                        if (loading.IsCancel) return;
                        loading.Close();
                        // This runs on the dispatcher because TemplateOfLabel is a UI element.
                        Template = new TemplateOfLabel(PageInfo);
                        //鼠标按下时，取得鼠标的数据上下文
                        Template.MouseDown += Template_MouseDown;
                        //界面没有绑定值，要进行数据绑定
                        DisplayDataContext = PageInfo;
                    }, DispatcherPriority.Normal);
                }
            }, ThreadPriority.Normal);
        }

        #endregion

        #region  打印模板

        // 打印
        private void PrintExecute()
        {
            if (PageInfo == null)
            {
                TextPrompt.Show(TipNull, 1000);
                return;
            }
            new PrintBuilder
            {
                // Labels go through PrintBuilder's PageInfoOfLabel property rather than PageInfo,
                // with recording turned off.
                PageInfoOfLabel = PageInfo,
                PrinterTemplateType = type,
                CanRecord = false
            }.Print();
        }
        // 保存
        private void SaveExecute()
        {
            if (PageInfo == null)
            {
                TextPrompt.Show(TipNull, 1000);
                return;
            }
            Loading loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                // The label page is saved under the controller's type, and the result is reported
                // on the dispatcher unless the dialog was cancelled.
                var result = PageInfo.SaveTemplate(type);
                DispatcherHelper.Invoke(() =>
                {
                    if (loading.IsCancel) return;
                    loading.Close();
                    if (!result.IsSucc) { TextPrompt.Show(result.Msg, 1000); return; }
                    TextPrompt.Show(TipSucc, 1000);
                }, DispatcherPriority.Normal);
            }, ThreadPriority.Normal);
        }
        // 刷新
        private void RefreshExecute()
        {
            // Each rebuilt control needs its own MouseDown subscription to keep selection working.
            // Unlike loading, DisplayDataContext is not reset here, so the settings panel keeps
            // showing the last selected item.
            Template = new TemplateOfLabel(PageInfo);
            Template.MouseDown += Template_MouseDown;
        }
        #endregion

        #region  显示

        // 显示
        private FrameworkElement display;

        /// <summary>
        /// 显示
        /// </summary>
        public FrameworkElement Display
        {
            get { return display; }
            set { this.Set(ref display, value, q => q.Display, true); }
        }

        #endregion

        #region  模板

        // 模板
        private TemplateOfLabel template;

        /// <summary>
        /// 模板
        /// </summary>
        public TemplateOfLabel Template
        {
            get { return template; }
            set { this.Set(ref template, value, q => q.Template, true); }
        }

        #endregion

        #region  页面信息

        // 页面信息
        private PageInfoOfLabel pageInfo;

        /// <summary>
        /// 页面信息
        /// </summary>
        public PageInfoOfLabel PageInfo
        {
            get { return pageInfo; }
            set { this.Set(ref pageInfo, value, q => q.PageInfo, true); }
        }

        #endregion

        #region  显示数据的DataContext

        // 显示数据的DataContext
        private object displayDataContext;

        /// <summary>
        /// 显示数据的DataContext
        /// </summary>
        public object DisplayDataContext
        {
            get { return displayDataContext; }
            // OnDisplayDataContextChanged runs only when Set returns true. That call is what turns
            // a new data context into a new settings panel.
            set { if (this.Set(ref displayDataContext, value, q => q.DisplayDataContext, true)) OnDisplayDataContextChanged(); }
        }

        #endregion

        #region  数据

        // 标签模板数据
        private LabelTemplateData ltd;

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            // These fixed values are what ltd.ToTemplate renders into the preview on load. Taste
            // holds three entries.
            ltd = new LabelTemplateData
            {
                ShopName = "店铺名称（广州店）",
                NumberOfDishes = "1/1",//第1份，共1份
                Title = "原味奶茶",//商品名称
                Taste = new List<string> { "大杯", "少冰", "微糖" },
                UnitPrice = 18,
                UnitPriceOfMember = 12,
                TotalPrice = 18,
                SerialNo = "A019",//流水号
                OrderNo = "0143",//账单号
                TableNo = "2",//桌号
                Phone = "020-0000000",//门店电话
                OrderTime = DateTime.Now,
                Address = "示例市示例路2号",
                ShelfLife = "12小时",//保质期
                ProductionDate = DateTime.Now,//生产日期
                ProductionAddress = "示例市示例路2号",//生产地址,
                Barcode = "1234567890123",//条码
                Specs = "红色,XL",//规格,

            };
        }
        // 当鼠标按下时
        private void Template_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element under the pointer. Its DataContext tells the
            // controller which page or block was clicked.
            DisplayDataContext = (e.OriginalSource as FrameworkElement).DataContext;
        }
        // 显示数据的DataContext改变时
        private void OnDisplayDataContextChanged()
        {
            // A page context gets the page settings panel and a block context gets the block
            // panel. Any other context, including null, leaves Display unchanged.
            var pageInfo = DisplayDataContext as PageInfoOfLabel;
            if (pageInfo != null) { Display = new SettingOfPageInfoOfLabel(pageInfo); return; }
            var block = DisplayDataContext as BlockInfoOfLabel;
            if (block != null) { Display = new SettingOfBlockInfoOfLabel(block); return; }
        }
        #endregion
    }
}
