namespace Selvania.Model
{
    /// <summary>
    /// 外卖平台（值与订单来源 sv_order_source 相同）
    /// </summary>
    public enum EnumTakeOutFoodConfig
    {
        /// <summary>
        /// 美团
        /// </summary>
        Meituan = 2,
        /// <summary>
        /// 饿了么
        /// </summary>
        Eleme = 3
    }
}
