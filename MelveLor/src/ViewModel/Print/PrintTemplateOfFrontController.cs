/*
 * Builds an editable preview of a front-desk print template for one template type, and prints or
 * saves it. The constructor stores the type and calls Init, which fills exactly one of four data
 * objects chosen by that type. LoadedExecute then converts that object into a PageInfo on a worker
 * thread. Back on the dispatcher it builds the FlowDocument and opens the page settings panel.
 * Print, save and refresh all work from the current PageInfo. SetDisplay picks a settings control
 * from the runtime type of whatever element it is given.
 */
using MelveLor.Command;
using MelveLor.View.Controls;
using MelveLor.View.Print;
using MelveLor.View.Print.PrintTemplateSetting;
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 前台打印模板控制器
    /// </summary>
    public sealed class PrintTemplateOfFrontController : ViewModelBase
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
        public PrintTemplateOfFrontController(PrinterTemplateType type)
        {
            // Must be assigned before Init runs, because Init branches on it to decide which data
            // object to create.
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
            // The load argument is read as a bool and passed unchanged to whichever converter is
            // chosen below.
            bool is_default = obj.ToObject<bool>();
            Loading loading = new Loading();
            loading.Show();
            // The conversion runs off the UI thread while the Loading dialog shown above stays
            // open.
            ThreadHelper.CreateThread(() =>
            {
                try
                {
                    // These branches mirror the ones in Init, so each reads the one data field
                    // Init created for this type. The connect converter also receives the negation
                    // of Global.Setting.IsCatering.
                    if (type == PrinterTemplateType.连接单)
                        PageInfo = ctd.ToConnectTemplete(is_default, !Global.Setting.IsCatering);
                    else if (type == PrinterTemplateType.充值打印单)
                        PageInfo = mtd.ToTopUpTemplete(is_default);
                    else if (type == PrinterTemplateType.换台单)
                        PageInfo = cttd.ToChangeTableTemplete(is_default);
                    else
                    {
                        // Only reached for types that use ptd. The title set here replaces the one
                        // Init gave it before ToTemplate runs. For example, 宾客单 renders with
                        // "宾客单", all nine kitchen types share "厨打单", and types that only break
                        // keep the title from Init.
                        switch (type)
                        {
                            case PrinterTemplateType.账单: ptd.Title = "结账单"; break;
                            case PrinterTemplateType.账单A4: ptd.Title = "结账单"; break;
                            case PrinterTemplateType.宾客单: ptd.Title = "宾客单"; break;
                            case PrinterTemplateType.小票打印单: ptd.Title = "小票总单"; break;
                            case PrinterTemplateType.外卖单: ptd.Title = "外卖单"; break;
                            case PrinterTemplateType.配送单: ptd.Title = "配送单"; break;
                            case PrinterTemplateType.热食厨打:
                            case PrinterTemplateType.五金厨打:
                            case PrinterTemplateType.冷食厨打:
                            case PrinterTemplateType.凉菜厨打:
                            case PrinterTemplateType.退菜厨打:
                            case PrinterTemplateType.数码厨打:
                            case PrinterTemplateType.海鲜厨打:
                            case PrinterTemplateType.烧腊厨打:
                            case PrinterTemplateType.小食厨打: ptd.Title = "厨打单"; break;
                            case PrinterTemplateType.酒水前台: break;
                            case PrinterTemplateType.库存调拨单: break;
                            case PrinterTemplateType.VIP: break;
                            case PrinterTemplateType.换台单: break;
                            case PrinterTemplateType.默认: break;
                            case PrinterTemplateType.退货打印单: break;
                            case PrinterTemplateType.移位单: break;
                            case PrinterTemplateType.连接单: break;
                        }
                        PageInfo = ptd.ToTemplate(type, is_default);
                    }
                }
                finally
                {
                    // Being in finally, the UI step runs after the worker finishes. It is
                    // marshalled to the dispatcher because Document and Display are WPF objects.
                    DispatcherHelper.Invoke(() =>
                    {
                        // If the user cancelled the Loading dialog, nothing is built or shown, and
                        // the dialog is not closed here.
                        if (loading.IsCancel) return;
                        loading.Close();
                        // The preview document and the page-level settings panel are both derived
                        // from the PageInfo just produced.
                        Document = PageInfo.ToFlowDocument();
                        SetDisplay(PageInfo);
                    }, DispatcherPriority.Normal);
                }
            }, ThreadPriority.Normal);
        }

        #endregion

        #region  打印模板

        // 打印
        private void PrintExecute()
        {
            // Without a loaded PageInfo there is nothing to print, so the user gets the TipNull
            // prompt instead.
            if (PageInfo == null)
            {
                TextPrompt.Show(TipNull, 1000);
                return;
            }
            new PrintBuilder
            {
                // CanRecord is false, so this print goes through PrintBuilder with recording
                // turned off.
                PageInfo = PageInfo,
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
            // Saving follows the same pattern as loading: Loading dialog, worker thread, then the
            // result is reported on the dispatcher.
            Loading loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                // The template is saved under this controller's type, and the returned IsSucc and
                // Msg decide the prompt below.
                var result = PageInfo.SaveTemplate(type);
                DispatcherHelper.Invoke(() =>
                {
                    if (loading.IsCancel) return;
                    loading.Close();
                    // A failure shows the returned message and a success shows TipSucc; both are
                    // skipped when the dialog was cancelled.
                    if (!result.IsSucc) { TextPrompt.Show(result.Msg, 1000); return; }
                    TextPrompt.Show(TipSucc, 1000);
                }, DispatcherPriority.Normal);
            }, ThreadPriority.Normal);
        }
        // 刷新
        private void RefreshExecute()
        {
            // Regenerates the document from the current PageInfo, so edits made to it through the
            // settings panels appear in the preview. Display is left untouched.
            if (PageInfo == null) return;
            this.Document = PageInfo.ToFlowDocument();
        }

        #endregion

        #region  文档

        // 文档
        private FlowDocument document;

        /// <summary>
        /// 文档
        /// </summary>
        public FlowDocument Document
        {
            get { return document; }
            set { this.Set(ref document, value, q => q.Document, true); }
        }

        #endregion

        #region  页面信息

        // 页面信息
        private PageInfo pageInfo;

        /// <summary>
        /// 页面信息
        /// </summary>
        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { this.Set(ref pageInfo, value, q => q.PageInfo, true); }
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

        /// <summary>
        /// 设置显示
        /// </summary>
        /// <param name="value"></param>
        public void SetDisplay(object value)
        {
            // Passing null clears the settings panel. Otherwise the checks run in order: PageInfo,
            // InlineInfo, then BlockInfo.
            if (value == null) { Display = null; return; }
            var pi = value as PageInfo;
            if (pi != null) { Display = new SettingOfPageInfo(pi); return; }
            var il = value as InlineInfo;
            if (il != null) { Display = new SettingOfInline(il); return; }
            var bi = value as BlockInfo;
            if (bi != null)
            {
                // The panel is chosen by BlockType. For example, a BlockInfo whose Type is Table
                // gets SettingOfTable. A BlockInfo of any other type leaves Display as it was.
                switch (bi.Type)
                {
                    case BlockType.Line:
                        Display = new SettingOfLine(bi);
                        break;
                    case BlockType.Paragraph:
                        Display = new SettingOfParagraph(bi);
                        break;
                    case BlockType.Table:
                        Display = new SettingOfTable(bi);
                        break;
                }
            }
        }

        #endregion

        #region  数据


        /// <summary>
        /// Init assigns exactly one of these four fields, according to type. The others stay null,
        /// and LoadedExecute only reads the one that matches.
        /// </summary>
        private ConnectTemplateData ctd;
        private PrinterTemplateData ptd;
        private MemberTemplateData mtd;
        private ChangeTableTemplateData cttd;

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            if (type == PrinterTemplateType.连接单)
            {
                // The period runs from midnight today (Date) to now. The cashier falls back to the
                // user's sv_code_Name when the salesclerk name is null.
                ctd = new ConnectTemplateData
                {
                    Title = "交接班小结",
                    BeginTime = DateTime.Now.Date,
                    EndTime = DateTime.Now,
                    Cashier = Global.Setting.Salesclerk.SalesclerkName ?? Global.Setting.UserInfo.sv_code_Name,
                    ShopName = Global.Setting.UserInfo.sv_us_name,
                    Turnover = 12345,
                    CountOfPay = 123
                };
                // Each per-method dictionary is paired with a total that is assigned directly, not
                // summed from the dictionary.
                ctd.AmountByPaymentMethod = new Dictionary<string, decimal>
                {
                    { "现金", 10 }
                };
                ctd.TotalOfAmountByPaymentMethod = 60;
                ctd.AmountByCoupon = new Dictionary<string, decimal>
                {
                    { "积分抵扣", 10 }
                };
                ctd.TotalOfAmountByCoupon = 60;
                // Each recharge entry pairs an int with a decimal under one key; here that is 1
                // and 10.
                ctd.AmountByRecharge = new Dictionary<string, Tuple<int, decimal>>
                {
                    { "现金", new Tuple<int, decimal>(1, 10) }
                };
                ctd.TotalOfAmountByRecharge = 140;
                ctd.AmountByRefund = new Dictionary<string, decimal>
                {
                    { "现金", 10 }
                };
                ctd.TotalOfAmountByRefund = 60;
                ctd.CategoryList = new List<CategoryInfo>
                {
                    new CategoryInfo
                    {
                        TotalPrice = 99,
                        Name = "蔬菜",
                        GoodsList=new List<GoodsInfo>
                        {
                            new GoodsInfo
                            {
                                Name="青瓜",
                                Count=2,
                                UnitPrice=9,
                                TotalPrice=18
                            }
                        }
                    }
                };
                ctd.TotalOfCategory = 48;
            }
            else if (type == PrinterTemplateType.充值打印单)
            {
                mtd = new MemberTemplateData
                {
                    ShopName = "大小超市",
                    Name = "王晓",
                    LevelName = "黄金",
                    CardNo = "123456",
                    DealType = "充值",
                    AmountOfBefore = 300,
                    AmountOfAfter = 900,
                    Amount = 300,
                    AmountOfGive = 300,
                    PaymentMethod = "微信支付",
                    OperateTime = DateTime.Now,
                    Note = "充值备注"
                };
            }
            else if (type == PrinterTemplateType.换台单)
            {
                cttd = new ChangeTableTemplateData()
                {
                    Title = "换台单",
                    ChangedTime = DateTime.Now,
                    OriginalTableName = "A1",
                    TargetTableName = "A2",
                    Note = "少油少辣"
                };
            }
            else
            {
                // Every type not handled above uses this object. Its Title is only the starting
                // value, since LoadedExecute overwrites it for most types.
                ptd = new PrinterTemplateData
                {
                    ShopName = "大小超市",
                    Title = "欢迎光临",
                    TableNo = "A1",
                    OrderNo = "0000000021",
                    OrderTime = DateTime.Now,
                    SettleTime = DateTime.Now,
                    Cashier = "小龙",
                    PersonNum = 2,
                    GoodsList = new List<GoodsInfo>
                    {
                        new GoodsInfo
                        {
                            // The M suffix keeps the prices and totals decimal, which matches the
                            // decimal properties they are assigned to.
                            Name="青椒牛肉炒火腿[大份]",
                            Count=14,
                            UnitPrice=6.18M,
                            TotalPrice=78.998M
                        }
                    },
                    GoodsTatolCount = 14,
                    OriginalPrice = 78.998M,
                    Coupon = 10,
                    PaymentMethod = "微信支付",
                    Change = 5.125M,
                    PaidIn = 68.998M,
                    MemberName = "王晓",
                    MemberCardNo = "123456",
                    AvailableAmount = 300,
                    MemberConsumption = 65,
                    Integral = 30,
                    IntegralSum = 300,
                    Phone = "13000000000",
                    Note = "不加辣",
                    Address = "示例市示例路1号",
                    Freight = 8,
                    PhoneOfMember = "13000000001",
                    AddressOfMember = "示例市示例路1号",
                    NumberOfDishes = "合计：1份"
                };
            }
        }

        #endregion
    }
}
