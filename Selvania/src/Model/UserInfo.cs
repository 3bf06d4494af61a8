using System.Collections.Generic;

namespace Selvania.Model
{
    /// <summary>
    /// 店铺
    /// </summary>
    public class sv_usershop
    {
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string sv_us_name { get; set; }
    }

    /// <summary>
    /// 登录的店铺账号
    /// </summary>
    public class UserInfo : sv_usershop
    {
        public string user_id { get; set; }

        /// <summary>
        /// 账号名称
        /// </summary>
        public string sv_code_Name { get; set; }

        public sv_userconfig userconfig { get; set; }

        /// <summary>
        /// 各模块的配置
        /// </summary>
        public List<UserModuleConfigModel> UserModuleConfigList { get; set; }
    }

    /// <summary>
    /// 店铺的收款配置
    /// </summary>
    public class sv_userconfig
    {
        /// <summary>
        /// 已开通微信支付
        /// </summary>
        public bool sv_enable_wechatpay { get; set; }

        /// <summary>
        /// 已开通支付宝
        /// </summary>
        public bool sv_enable_alipay { get; set; }
    }

    /// <summary>
    /// 一个模块的配置
    /// </summary>
    public class UserModuleConfigModel
    {
        /// <summary>
        /// 模块
        /// </summary>
        public string sv_user_module_code { get; set; }

        public List<UserModuleConfigdetailModel> details { get; set; }
    }

    /// <summary>
    /// 模块的一项配置（同一项可有多行，如每个会员等级一行）
    /// </summary>
    public class UserModuleConfigdetailModel
    {
        /// <summary>
        /// 配置项
        /// </summary>
        public string sv_user_config_code { get; set; }

        public bool sv_detail_is_enable { get; set; }

        public string sv_detail_value { get; set; }

        /// <summary>
        /// 门槛（如充值满多少）
        /// </summary>
        public double sv_detali_proportionalue { get; set; }

        /// <summary>
        /// 1：按百分比
        /// </summary>
        public int sv_p_commissiontype { get; set; }

        /// <summary>
        /// 赠送方式，0：余额；1：积分
        /// </summary>
        public int sv_user_givingtype { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public long sv_user_leveltype_id { get; set; }
    }
}
