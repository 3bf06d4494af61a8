namespace Selvania.Model
{
    /// <summary>
    /// 打印记录（用于重打）：每台打印机一行
    /// </summary>
    public class PrintRecord : EntityBase
    {
        /// <summary>
        /// 模板的显示名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 模板（PrinterTemplateType 的名称）
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 1：PrintData 为排好的页面；2：为模板数据
        /// </summary>
        public int DataType { get; set; }

        /// <summary>
        /// 打印的数据（JSON）
        /// </summary>
        public string PrintData { get; set; }

        /// <summary>
        /// 0：标签；1：会员、入场、出场；2：其他
        /// </summary>
        public int PrintMode { get; set; }

        public int PrintId { get; set; }

        public string PrinterIp { get; set; }

        public int PrinterPort { get; set; }

        /// <summary>
        /// 要打印的份数
        /// </summary>
        public int Copies { get; set; }

        /// <summary>
        /// 已打印成功的份数
        /// </summary>
        public int Success { get; set; }
    }
}
