/*
 * Extends the order model with table, source, serial number and delivery fields from the back
 * office; the anti-settlement flag is read from is_anti_settlement through JsonProperty.
 */
using Newtonsoft.Json;

namespace Selvania.Model
{
    /// <summary>
    /// 订单
    /// </summary>
    public class order_list : OrderModel
    {
        public int sv_table_id { get; set; }

        public string sv_table_name { get; set; }

        public int sv_order_source { get; set; }

        /// <summary>
        /// Printed on labels as the serial number.
        /// </summary>
        public string everyday_serialnumber { get; set; }

        /// <summary>
        /// 收货人电话（外卖订单才有）
        /// </summary>
        public string recipient_phone { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string recipient_address { get; set; }

        /// <summary>
        /// 反结账
        /// </summary>
        [JsonProperty("is_anti_settlement")]
        public bool IsAntiSettlement { get; set; }
    }
}
