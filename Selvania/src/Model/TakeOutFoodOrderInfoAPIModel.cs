/*
 * Carries one takeaway-platform order as received, including recipient, fees and the dish list;
 * TemplateDataEx turns it into a receipt by parsing detail.
 */
using System;

namespace Selvania.Model
{
    /// <summary>
    /// 外卖平台订单详情
    /// </summary>
    public class TakeOutFoodOrderInfoAPIModel
    {
        public long order_id { get; set; }

        public string takeout_order_id { get; set; }

        public int sv_order_source { get; set; }

        public string everyday_serialnumber { get; set; }

        public string recipient_name { get; set; }

        public string recipient_phone { get; set; }

        public string recipient_address { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string caution { get; set; }

        /// <summary>
        /// Printed as freight, while order_money is printed as the amount paid.
        /// </summary>
        public decimal shipping_fee { get; set; }

        public decimal order_money { get; set; }

        public DateTime order_datetime { get; set; }

        /// <summary>
        /// 菜品明细（JSON 数组：food_name、quantity、price）
        /// </summary>
        public string detail { get; set; }
    }
}
