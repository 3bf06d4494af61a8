using System.Collections.Generic;

namespace MelveLor.Model
{
    /// <summary>
    /// 收银的支付方式配置（配置 CashPaymentMethod / CashPaymentMethodConfig 的 JSON 值）
    /// </summary>
    public class PaymentPattern
    {
        /// <summary>
        /// 扫码支付
        /// </summary>
        public bool p_scanpay { get; set; }

        public bool p_alipay { get; set; }

        public bool p_weChatpay { get; set; }

        /// <summary>
        /// 银行卡
        /// </summary>
        public bool p_bank { get; set; }

        /// <summary>
        /// 优惠券
        /// </summary>
        public bool p_coupon { get; set; }

        public bool p_meituan { get; set; }

        public bool p_koubei { get; set; }

        /// <summary>
        /// 闪惠
        /// </summary>
        public bool p_meituan55 { get; set; }

        /// <summary>
        /// 赊账
        /// </summary>
        public bool p_shezhang { get; set; }

        /// <summary>
        /// 自定义的支付方式
        /// </summary>
        public List<CustomPaymentPattern> c_custorm_payment { get; set; }
    }

    /// <summary>
    /// 自定义的支付方式：icon 为图标代码（如“xe636;”）
    /// </summary>
    public class CustomPaymentPattern
    {
        public bool enable { get; set; }

        public string icon { get; set; }

        public string name { get; set; }
    }
}
