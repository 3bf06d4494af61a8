/*
 * Weighing panel on the secondary screen that forwards weight, price and auto-read calls to its
 * controller. Auto reading starts as soon as the panel is constructed, and Instance points to this
 * panel only between Loaded and Unloaded.
 */
using MelveLor.ViewModel.SecondaryScreen;
using System.Windows.Controls;

namespace MelveLor.View.SecondaryScreen
{
    /// <summary>
    /// SecondaryScreenWeight.xaml 的交互逻辑：副屏称重
    /// </summary>
    public partial class SecondaryScreenWeight : UserControl
    {
        SecondaryScreenWeightControler controller;

        public SecondaryScreenWeight()
        {
            InitializeComponent();
            controller = new SecondaryScreenWeightControler();
            this.DataContext = controller;
            // 空闲时显示秤的实时读数，与称重界面关闭时一致
            controller.AutoRead();
            // Clearing Instance on Unloaded keeps calls made through it from reaching a panel that
            // is no longer shown.
            this.Loaded += (s, e) => Instance = this;
            this.Unloaded += (s, e) => Instance = null;
        }

        /// <summary>
        /// 副屏打开时的实例，否则为 null
        /// </summary>
        public static SecondaryScreenWeight Instance { get; private set; }

        public void ModifyWeight(decimal weight) => controller.ModifyWeight(weight);

        public void ChangePrice(decimal price) => controller.ChangePrice(price);

        public void AutoRead() => controller.AutoRead();
    }
}
