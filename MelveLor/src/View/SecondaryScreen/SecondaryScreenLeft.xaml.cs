/*
 * Order panel on the secondary screen that forwards LoadOrder, LoadTable and Reset to its
 * controller. Instance holds this panel only between Loaded and Unloaded, so other code reaches
 * the shown panel through a null check.
 */
using MelveLor.ViewModel.SecondaryScreen;
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.SecondaryScreen
{
    /// <summary>
    /// SecondaryScreenLeft.xaml 的交互逻辑：副屏订单
    /// </summary>
    public partial class SecondaryScreenLeft : UserControl
    {
        SecondaryScreenLeftController controller;

        public SecondaryScreenLeft()
        {
            InitializeComponent();
            controller = new SecondaryScreenLeftController();
            this.DataContext = controller;
            this.Loaded += (s, e) => Instance = this;
            this.Unloaded += (s, e) => Instance = null;
        }

        /// <summary>
        /// 副屏打开时的实例，否则为 null
        /// </summary>
        public static SecondaryScreenLeft Instance { get; private set; }

        public void LoadOrder(SettleOfOrder order) => controller.LoadOrder(order);

        public void LoadTable(CateringTableModel table, SettleOfOrder order) => controller.LoadTable(table, order);

        public void Reset() => controller.Reset();
    }
}
