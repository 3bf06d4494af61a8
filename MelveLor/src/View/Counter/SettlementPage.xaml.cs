/*
 * Checkout page that builds the payment-method tiles and measures them for layout. The constructor
 * creates a SettlementPageController as DataContext, then fills its PaymentMethods: cash and
 * stored-value card first, then the built-in methods enabled by the stored user config, then the
 * enabled custom methods. On load and whenever the cash button resizes, an idle-time task copies
 * that button's size into the controller and rebuilds the row offsets of behavior_vsic. Loading an
 * order and resetting are passed straight to the controller.
 */
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using MelveLor.View.Controls;
using MelveLor.View.Login;
using MelveLor.ViewModel.Counter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// SettlementPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettlementPage : UserControl
    {
        /// <summary>
        /// Also the DataContext; it holds the PaymentMethods list this page fills and the item size
        /// this page measures.
        /// </summary>
        private SettlementPageController controller;

        public SettlementPage()
        {
            InitializeComponent();
            // The controller must exist before Init, since LoadPaymentMethods writes into
            // controller.PaymentMethods.
            this.DataContext = controller = new SettlementPageController();
            Init();
            this.Loaded += OnLoaded;
            // The cash button is the measured sample: its size becomes the controller's ItemWidth
            // and ItemHeight.
            btn_cash_box.SizeChanged += OnItemSizeChanged;
        }

        public void LoadOrder(SettleOfOrder order)
        {
            controller.LoadOrder(order);
        }

        public void Reset()
        {
            controller.Reset();
        }

        private void Init()
        {
            LoadPaymentMethods();
        }

        //加载计算属性
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;
            // Runs the layout pass once after load; the handler ignores its arguments, so passing
            // nulls is fine.
            OnItemSizeChanged(null, null);
        }

        private void OnItemSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The work is queued through DispatcherHelper under a name that includes this
            // instance's hash code, so each page's task carries its own name.
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo
            {
                Name = "计算布局" + this.GetHashCode(),
                Task = new Action(() =>
                {
                    controller.ItemWidth = btn_cash_box.ActualWidth;
                    controller.ItemHeight = btn_cash_box.ActualHeight;
                    // Tiles are counted three per row: 11 payment methods give ceil(11 / 3.0) = 4
                    // rows, and with ItemHeight 60 the row offsets become 0, 60, 120, 180.
                    int row_count = (int)Math.Ceiling(controller.PaymentMethods.Count / 3.0);
                    // A new list replaces the old one so offsets from an earlier size or method
                    // count do not linger.
                    behavior_vsic.Rows = new List<double>();
                    for (int i = 0; i < row_count; i++)
                    {
                        behavior_vsic.Rows.Add(i * controller.ItemHeight);
                    }
                })
            });
        }

        /// <summary>
        /// Clears and refills controller.PaymentMethods; list order is tile order, so cash and
        /// stored-value card always come first and custom methods last.
        /// </summary>
        private void LoadPaymentMethods()
        {
            var data = controller.PaymentMethods;
            data.Clear();
            // Image and margin pairs are looked up for every built-in method up front, whether or
            // not each ends up enabled.
            var cash = GetImageAndMargin("现金");
            var stadcard = GetImageAndMargin("储值卡");
            var saoma = GetImageAndMargin("扫码支付");
            var weixin = GetImageAndMargin("微信");
            var zhifubao = GetImageAndMargin("支付宝");
            var bank = GetImageAndMargin("银行卡");
            var koubei = GetImageAndMargin("口碑");
            var shanhui = GetImageAndMargin("闪惠");
            var meituan = GetImageAndMargin("美团");
            var youhuiquan = GetImageAndMargin("优惠券");
            var shezhang = GetImageAndMargin("赊账");
            data.Add(new PaymentInfo { Name = "现金", Image = cash.Item1, MarginOfImage = cash.Item2 });
            data.Add(new PaymentInfo { Name = "储值卡", Image = stadcard.Item1, MarginOfImage = stadcard.Item2 });
            Model.PaymentPattern enable = null;
            // The enabled set is read as JSON from the CashPaymentMethodConfig detail of the
            // CashPaymentMethod user config.
            var userConfig = DataHelper.GetUserConfigDetail("CashPaymentMethod", "CashPaymentMethodConfig");

            // A missing or disabled config, or an empty value, falls back to every optional
            // built-in method enabled, with c_custorm_payment left unset.
            if (userConfig == null || !userConfig.sv_detail_is_enable || string.IsNullOrEmpty(userConfig.sv_detail_value))
            {
                enable = new Model.PaymentPattern { p_scanpay = true, p_alipay = true, p_weChatpay = true, p_bank = true, p_coupon = true, p_meituan = true, p_koubei = true, p_meituan55 = true, p_shezhang = true };
            }
            else enable = JsonConvert.DeserializeObject<Model.PaymentPattern>(userConfig.sv_detail_value);

            if (enable.p_scanpay)
            {
                data.Add(new PaymentInfo { Name = "扫码支付", Image = saoma.Item1, MarginOfImage = saoma.Item2 });
            }
            if (enable.p_weChatpay)
            {
                // The entry is named "微信" when sv_enable_wechatpay is on and "微信记账" otherwise;
                // either way it uses the WeChat image.
                data.Add(new PaymentInfo { Name = Global.Setting.UserInfo.userconfig.sv_enable_wechatpay ? "微信" : "微信记账", Image = weixin.Item1, MarginOfImage = weixin.Item2 });
            }
            if (enable.p_alipay)
            {
                // Same naming rule for Alipay, driven by sv_enable_alipay.
                data.Add(new PaymentInfo { Name = Global.Setting.UserInfo.userconfig.sv_enable_alipay ? "支付宝" : "支付宝记账", Image = zhifubao.Item1, MarginOfImage = zhifubao.Item2 });
            }
            if (enable.p_bank)
            {
                data.Add(new PaymentInfo { Name = "银行卡", Image = bank.Item1, MarginOfImage = bank.Item2 });
            }
            if (enable.p_koubei)
            {
                data.Add(new PaymentInfo { Name = "口碑", Image = koubei.Item1, MarginOfImage = koubei.Item2 });
            }
            if (enable.p_meituan55)
            {
                data.Add(new PaymentInfo { Name = "闪惠", Image = shanhui.Item1, MarginOfImage = shanhui.Item2 });
            }
            if (enable.p_meituan)
            {
                data.Add(new PaymentInfo { Name = "美团", Image = meituan.Item1, MarginOfImage = meituan.Item2 });
            }
            if (enable.p_coupon)
            {
                data.Add(new PaymentInfo { Name = "优惠券", Image = youhuiquan.Item1, MarginOfImage = youhuiquan.Item2 });
            }
            if (enable.p_shezhang)
            {
                data.Add(new PaymentInfo { Name = "赊账", Image = shezhang.Item1, MarginOfImage = shezhang.Item2 });
            }
            // Custom methods can only come from a deserialized config; each enabled one is added
            // under its own name.
            if (enable.c_custorm_payment != null)
            {
                foreach (var p in enable.c_custorm_payment)
                {
                    if (!p.enable)
                    {
                        continue;
                    }
                    Tuple<BitmapImage, Thickness> add = null;
                    // Known icon codes borrow the image and margin of a built-in method; any other
                    // code goes to GetImageAndMargin(null), giving a tile with no image and zero
                    // margin.
                    switch (p.icon)
                    {
                        case "xe636;":
                            add = GetImageAndMargin("扫码支付");
                            break;
                        case "xe607;":
                            add = GetImageAndMargin("优惠券");
                            break;
                        case "xe61a;":
                            add = GetImageAndMargin("美团");
                            break;
                        case "xe65f;":
                            add = GetImageAndMargin("口碑");
                            break;
                        case "xe600;":
                            add = GetImageAndMargin("闪惠");
                            break;
                        case "xe627;":
                            add = GetImageAndMargin("银行卡");
                            break;
                        default:
                            add = GetImageAndMargin(null);
                            break;
                    }
                    data.Add(new PaymentInfo { Name = p.name, Image = add.Item1, MarginOfImage = add.Item2 });
                }
            }
        }

        /// <summary>
        /// Returns the image and the left and right margin for a built-in payment name; the top and
        /// bottom margins are always 0.
        /// </summary>
        private Tuple<BitmapImage, Thickness> GetImageAndMargin(string name)
        {
            switch (name)
            {
                case "现金":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfCash, new Thickness(8, 0, 8, 0));
                case "储值卡":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfStatedCard, new Thickness(5, 0, 5, 0));
                case "扫码支付":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfScanCode, new Thickness(4, 0, 4, 0));
                case "微信":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfWeChat, new Thickness(4, 0, 4, 0));
                case "支付宝":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfAlipay, new Thickness(4, 0, 4, 0));
                case "银行卡":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfBankCard, new Thickness(4, 0, 4, 0));
                case "口碑":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfKouBei, new Thickness(2, 0, 2, 0));
                case "闪惠":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfShanHui, new Thickness(2, 0, 2, 0));
                case "美团":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfMeiTuan, new Thickness(2, 0, 2, 0));
                case "优惠券":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfCoupon, new Thickness(4, 0, 4, 0));
                case "赊账":
                    return new Tuple<BitmapImage, Thickness>(PublicResources.ImageOfCredit, new Thickness(3, 0, 3, 0));
                default:
                    // Null or unknown names return a null image with default(Thickness), which is
                    // all zeros.
                    return new Tuple<BitmapImage, Thickness>(null, default(Thickness));
            }
        }

        //返回按钮
        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the settlement view by switching CounterMain's settle state off.
            CounterMain.Instance.SetSettle(false);
        }
    }
}
