namespace Selvania.Model
{
    /// <summary>
    /// 挂单的支付状态
    /// </summary>
    public enum EnumWithOrderPaymentType
    {
        /// <summary>
        /// 未支付
        /// </summary>
        NoPay = 0,
        /// <summary>
        /// 已支付
        /// </summary>
        Paid = 1
    }

    /// <summary>
    /// 手机订单的接单状态
    /// </summary>
    public enum EnumMobileOrderIsAccept
    {
        /// <summary>
        /// 未接单
        /// </summary>
        NoAccpect = 0,
        /// <summary>
        /// 已接单
        /// </summary>
        Accept = 1,
        /// <summary>
        /// 已拒单
        /// </summary>
        Reject = 2
    }
}
