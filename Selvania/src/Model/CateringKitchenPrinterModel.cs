using System.Collections.Generic;

namespace Selvania.Model
{
    /// <summary>
    /// 打印机
    /// </summary>
    public class CateringKitchenPrinterModel
    {
        public int sv_printer_id { get; set; }

        public string sv_printer_name { get; set; }

        /// <summary>
        /// 打印机类型
        /// </summary>
        public int sv_printer_type { get; set; }

        /// <summary>
        /// 网络打印机的 IP，或本机打印机的名称
        /// </summary>
        public string sv_printer_ip { get; set; }

        public string sv_printer_port { get; set; }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int sv_print_count { get; set; }

        public bool sv_enabled { get; set; }

        /// <summary>
        /// 为 true 时不参与打印
        /// </summary>
        public bool sv_is_active { get; set; }

        /// <summary>
        /// 绑定的模板（PrinterTemplateType 的名称，以逗号分隔）
        /// </summary>
        public string sv_binding_template { get; set; }
    }

    /// <summary>
    /// 一次打印选中的打印机（取自 CateringKitchenPrinterModel）：ip 为网络打印机的 IP 或本机打印机的名称
    /// </summary>
    public class PrinterInfo
    {
        public int id { get; set; }

        public string ip { get; set; }

        public string port { get; set; }

        /// <summary>
        /// 打印份数
        /// </summary>
        public int printCount { get; set; }
    }

    /// <summary>
    /// 打印机与商品分类的关联
    /// </summary>
    public class PrinterAssociation : EntityBase
    {
        public int PrinterId { get; set; }

        /// <summary>
        /// 分类的 OnlineId，以逗号分隔
        /// </summary>
        public string CategoryIdJson { get; set; }
    }

    /// <summary>
    /// 为打印机快速关联商品分类
    /// </summary>
    public class RapidSetProcutModel
    {
        public int sv_printer_id { get; set; }

        public string user_id { get; set; }

        public List<RapidSetProcutCategoryModel> ProcutCategoryList { get; set; }
    }

    /// <summary>
    /// 关联的一个商品分类
    /// </summary>
    public class RapidSetProcutCategoryModel
    {
        public int ProcutCategoryId { get; set; }

        public string user_id { get; set; }

        public int sv_printer_id { get; set; }
    }
}
