using Newtonsoft.Json;
using System;

namespace Selvania.Model
{
    /// <summary>
    /// 会员
    /// </summary>
    public class Member : EntityBase
    {
        public string CardNo { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 头像（图片的相对路径）
        /// </summary>
        public string Avatar { get; set; }

        public DateTime? Birthday { get; set; }

        public DateTime? ExpiredDate { get; set; }

        /// <summary>
        /// 状态，0：正常
        /// </summary>
        public int Status { get; set; }

        public long MemberLevelId { get; set; }

        public string MemberLevelName { get; set; }

        public long MemberGroupId { get; set; }

        public string MemberGroupName { get; set; }

        /// <summary>
        /// 办卡的员工
        /// </summary>
        public int? EmployeeId { get; set; }

        /// <summary>
        /// 推荐人（会员的 OnlineId）
        /// </summary>
        public long? ReferrerId { get; set; }

        public string ReferrerName { get; set; }

        public string ShopName { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// 余额
        /// </summary>
        public decimal Balance { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public int IntegralSum { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal AmountOfRecharge { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal AmountOfGive { get; set; }

        /// <summary>
        /// 充值活动赠送的数值
        /// </summary>
        public int AmountOfActivity { get; set; }

        /// <summary>
        /// 赠送方式，0：余额；1：积分
        /// </summary>
        public int GivingType { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string PaymentMethod { get; set; }

        /// <summary>
        /// 把各项数据复制到 target（缓存中的同一会员）
        /// </summary>
        public void CopyTo(Member target)
        {
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(this), target);
        }
    }

    /// <summary>
    /// 会员扩展
    /// </summary>
    public static class MemberEx
    {
        /// <summary>
        /// 独立的副本；member 为 null（新增会员）时为 null
        /// </summary>
        public static Member Copy(this Member member)
        {
            return member == null ? null : JsonConvert.DeserializeObject<Member>(JsonConvert.SerializeObject(member));
        }
    }

    /// <summary>
    /// 会员等级
    /// </summary>
    public class sv_memberlevel
    {
        public long memberlevel_id { get; set; }

        public string sv_ml_name { get; set; }
    }

    /// <summary>
    /// 会员分组
    /// </summary>
    public class sv_membergroup
    {
        public long membergroup_id { get; set; }

        public string sv_mg_name { get; set; }
    }

    /// <summary>
    /// 会员充值记录
    /// </summary>
    public class sv_memberrechargerecord
    {
        public string memberuserName { get; set; }

        /// <summary>
        /// 记录类型，见 RechargeType
        /// </summary>
        public int sv_mrr_type { get; set; }

        public DateTime sv_mrr_date { get; set; }

        public string sv_mrr_desc { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string sv_mrr_payment { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal sv_mrr_money { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal sv_mrr_present { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        public int sv_detail_value { get; set; }
    }

    /// <summary>
    /// 充值记录类型
    /// </summary>
    public enum RechargeType
    {
        /// <summary>
        /// 充值赠送
        /// </summary>
        Present = 1
    }

    /// <summary>
    /// 会员充值记录（一行）
    /// </summary>
    public class intellitop_up
    {
        public DateTime sv_mrr_date { get; set; }

        public decimal sv_mrr_money { get; set; }

        public decimal sv_mrr_present { get; set; }

        public string sv_mrr_payment { get; set; }
    }

    /// <summary>
    /// 会员短信记录
    /// </summary>
    public class sms_smslist
    {
        public string sms_phone { get; set; }

        public string sms_content { get; set; }

        public DateTime sms_date { get; set; }
    }

    /// <summary>
    /// 优惠券
    /// </summary>
    public class CouponModel
    {
    }
}
