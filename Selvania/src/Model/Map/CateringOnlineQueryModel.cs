namespace Selvania.Model.Map
{
    /// <summary>
    /// 网店订单查询条件
    /// </summary>
    public class CateringOnlineQueryModel
    {
        public int pageIndex { get; set; } = 1;

        public int pageSize { get; set; } = 20;

        /// <summary>
        /// 桌台名称或单号
        /// </summary>
        public string seachStr { get; set; }

        /// <summary>
        /// 接单状态，-1：全部
        /// </summary>
        public int acceptState { get; set; } = -1;
    }
}
