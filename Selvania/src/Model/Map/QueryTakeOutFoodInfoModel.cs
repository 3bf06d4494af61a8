/*
 * Filter for querying takeout orders. The defaults are page 1 of 20, status -1 and platform 0.
 * Since 0 is not a named EnumTakeOutFoodConfig member, these defaults select every platform and
 * status.
 */
namespace Selvania.Model.Map
{
    /// <summary>
    /// 外卖订单查询条件
    /// </summary>
    public class QueryTakeOutFoodInfoModel
    {
        /// <summary>
        /// 外卖平台，0：全部
        /// </summary>
        public EnumTakeOutFoodConfig TakeOutFoodType { get; set; }

        /// <summary>
        /// 订单状态，-1：全部
        /// </summary>
        public int MeiTuanStatus { get; set; } = -1;

        public int pageIndex { get; set; } = 1;

        public int pageSize { get; set; } = 20;

        public string seachStr { get; set; }

        /// <summary>
        /// 0：按 beginDate、endDate；1：今天
        /// </summary>
        public int queryDayType { get; set; }

        public string beginDate { get; set; }

        public string endDate { get; set; }
    }
}
