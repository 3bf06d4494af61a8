/*
 * Lists the printable template kinds and gives each one a display name through GetName, which
 * reads the Description attribute and falls back to the member name when there is none. Several
 * members share one description; for example, three are marked 会员充值单. So a display name cannot be
 * mapped back to a single member, and the member name remains the identifier.
 */
using System;
using System.ComponentModel;

namespace Selvania.Model
{
    /// <summary>
    /// 打印模板：名称与打印机绑定的模板（sv_binding_template）及打印记录的 Code 相同，不可改名
    /// </summary>
    public enum PrinterTemplateType
    {
        /// <summary>
        /// Values are implicit and numbered from 0 in declaration order, so inserting a member
        /// before another shifts the number of every later member.
        /// </summary>
        [Description("外卖单")]
        FoodRP80,
        [Description("配送单")]
        PeiSong,
        [Description("厨打总单")]
        KitchenAll,
        [Description("退菜单")]
        KitchenReturn,
        [Description("厨打分单")]
        KitchenRP80,
        [Description("外卖标签")]
        FoodLabel,
        [Description("菜品标签")]
        DishLabel,
        [Description("宾客单")]
        Guest,
        [Description("结账单")]
        RP80,
        [Description("标签(36×50)")]
        BQ36_50,
        [Description("标签")]
        Template_Label,
        [Description("标签(35×100)")]
        BQ35_100,
        [Description("标签(35×30)")]
        BQ35_30,
        [Description("交接班单")]
        Template_Connect,
        [Description("会员充值单")]
        Template_Member_Identification,
        [Description("换台单")]
        Template_Changetable,
        [Description("会员开卡单")]
        Template_Member_OpenCard,
        [Description("入场单")]
        Template_Enter,
        [Description("出场单")]
        Template_Exit,
        [Description("会员消费单")]
        Template_Member_Consumption,
        [Description("会员退款单")]
        Template_Member_Refund,
        [Description("会员积分单")]
        Template_Member_Point,
        [Description("会员充值单")]
        Template_Member_TopUp,
        [Description("会员当日信息")]
        Template_Member_ToDay_Info,
        [Description("会员日结")]
        Template_Member_Day_Result,
        [Description("服装标签")]
        LabelDemo,
        [Description("催菜总单")]
        Kitchen_Push,
        [Description("催菜单")]
        Custome_Kitchen_Push,
        [Description("退菜总单")]
        Kitchen_Return,
        [Description("退菜单")]
        Custome_Kitchen_Return,
        [Description("叫起总单")]
        Kitchen_CallUp,
        [Description("叫起单")]
        Custome_Kitchen_CallUp,
        [Description("换台单")]
        CashierDesk_ChangeTable,
        [Description("宾客单")]
        Custome_Blade_CheckingListTemplate,
        [Description("厨打总单")]
        Custome_Kitchen_All_MakeOrder,
        [Description("厨打分单")]
        Custome_Kitchen_MakeOrder,
        [Description("换台单")]
        ChangeTable,
        [Description("会员充值单")]
        RechargeGive,
        [Description("商品标签")]
        Label,
        /// <summary>
        /// From here on, members have no Description except 账单, so GetName returns their own names;
        /// for example, 换台单 gives "换台单".
        /// </summary>
        换台单,
        [Description("结账单")]
        账单,
        账单A4,
        宾客单,
        小票打印单,
        外卖单,
        配送单,
        热食厨打,
        五金厨打,
        冷食厨打,
        凉菜厨打,
        退菜厨打,
        数码厨打,
        海鲜厨打,
        烧腊厨打,
        小食厨打,
        酒水前台,
        库存调拨单,
        VIP,
        默认,
        退货打印单,
        移位单,
        连接单,
        充值打印单
    }

    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumEx
    {
        /// <summary>
        /// 显示名称：有 Description 时为其文字，否则为成员名
        /// </summary>
        public static string GetName(this Enum value)
        {
            // GetField finds a field only for the name of a defined member. For an undefined value
            // such as (PrinterTemplateType)999, ToString gives "999" and field is null.
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            // With no attribute, the ToString text is returned, so the 999 case yields "999".
            // Calling GetName on a null reference throws at GetType.
            return description == null ? value.ToString() : description.Description;
        }
    }
}
