/*
 * Holds, in one shared instance, the order detail for a flyout and whether that flyout is open.
 * Both are plain notifying properties; nothing here fills the data or opens the flyout.
 */
namespace MelveLor.ViewModel.Order
{
    using MelveLor.Command;
    using Selvania.Model;

    /// <summary>
    /// 订单详情浮层控制器
    /// </summary>
    public sealed class OrderFlyoutController : ViewModelBase
    {
        private PrinterTemplateData data;
        private bool isOpen;

        /// <summary>
        /// The private constructor makes Instance, created once when the type initializes, the only
        /// object of this class.
        /// </summary>
        private OrderFlyoutController()
        {
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static OrderFlyoutController Instance { get; } = new OrderFlyoutController();

        /// <summary>
        /// 订单详情
        /// </summary>
        public PrinterTemplateData Data
        {
            get { return this.data; }
            set { this.Set(ref this.data, value, q => q.Data); }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsOpen
        {
            get { return this.isOpen; }
            set { this.Set(ref this.isOpen, value, q => q.IsOpen); }
        }
    }
}
