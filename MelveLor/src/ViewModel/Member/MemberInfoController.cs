/*
 * Backs the detail window for the one member passed in by the caller. The tab command swaps
 * Display to the window resource whose key is the tab parameter. The edit command hands the
 * current Member to a NewMember window whose Completed callback replaces Member with the returned
 * object. The print command sends one stored bill's template data to the printer. The three record
 * collections start empty and are only exposed for binding here.
 */
namespace MelveLor.ViewModel.Member
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Selvania.Model;
    using MelveLor.Command;
    using MelveLor.View.Member;
    using MelveLor.View.Print;

    /// <summary>
    /// 会员详情控制器
    /// </summary>
    public sealed class MemberInfoController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MemberInfoController(MemberInfo element, Selvania.Model.Member member)
        {
            this.element = element;
            // The field is written directly, bypassing the Member setter, so no change
            // notification is raised for the initial member.
            this.member = member;
        }

        private MemberInfo element;

        /// <summary>
        /// 会员
        /// </summary>
        private Selvania.Model.Member member;
        public Selvania.Model.Member Member
        {
            get { return member; }
            private set { Set(ref member, value, q => q.Member, true); }
        }
        /// <summary>
        /// 当前选项卡的内容：详情资源中以选项卡名称为键的元素
        /// </summary>
        private object display;
        public object Display
        {
            get { return display; }
            set { Set(ref display, value, q => q.Display); }
        }
        /// <summary>
        /// 充值记录
        /// </summary>
        private ObservableCollection<intellitop_up> recordsOfIntegral = new ObservableCollection<intellitop_up>();
        public ObservableCollection<intellitop_up> RecordsOfIntegral
        {
            get { return recordsOfIntegral; }
            set { Set(ref recordsOfIntegral, value, q => q.RecordsOfIntegral); }
        }
        /// <summary>
        /// 短信记录
        /// </summary>
        private ObservableCollection<sms_smslist> recordsOfSMS = new ObservableCollection<sms_smslist>();
        public ObservableCollection<sms_smslist> RecordsOfSMS
        {
            get { return recordsOfSMS; }
            set { Set(ref recordsOfSMS, value, q => q.RecordsOfSMS); }
        }
        /// <summary>
        /// 消费记录及其补打数据
        /// </summary>
        private ObservableCollection<Tuple<OrderModel, PrinterTemplateData>> recordsOfShopping = new ObservableCollection<Tuple<OrderModel, PrinterTemplateData>>();
        /// <summary>
        /// Each entry pairs an order with the template data that PrintCommand needs to reprint that
        /// order's bill.
        /// </summary>
        public ObservableCollection<Tuple<OrderModel, PrinterTemplateData>> RecordsOfShopping
        {
            get { return recordsOfShopping; }
            set { Set(ref recordsOfShopping, value, q => q.RecordsOfShopping); }
        }

        /// <summary>
        /// 选项卡命令
        /// </summary>
        public ICommand DisplayCommand { get; private set; }
        /// <summary>
        /// 修改(1)或补卡(2)命令
        /// </summary>
        public ICommand EditCommand { get; private set; }
        /// <summary>
        /// 补打结账单命令
        /// </summary>
        public ICommand PrintCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// 命令绑定
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            // FindResource searches the window and its resource chain and throws if no resource
            // matches, so every tab's command parameter must be an existing resource key.
            DisplayCommand = new DelegateCommand(obj => Display = element.FindResource(obj));
            // Convert.ToInt32 accepts the string parameter from XAML, so "2" becomes 2 and
            // non-numeric text throws FormatException; Completed replaces Member with whatever
            // object the editor returns.
            EditCommand = new DelegateCommand(obj => new NewMember(Convert.ToInt32(obj), Member) { Completed = q => Member = q }.Show());
            // The parameter must be the PrinterTemplateData half of a RecordsOfShopping tuple; it
            // is printed with the 账单 template type.
            PrintCommand = new DelegateCommand(obj => new PrintBuilder() { PrinterTemplateData = (PrinterTemplateData)obj, PrinterTemplateType = PrinterTemplateType.账单 }.Print());
            CloseCommand = new DelegateCommand(obj => element.Close());
        }
    }
}
