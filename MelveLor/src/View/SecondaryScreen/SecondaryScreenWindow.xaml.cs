/*
 * Customer-facing window placed on the first non-primary monitor and maximized there. Open creates
 * it only when two or more screens exist and closes it together with the main window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen;

namespace MelveLor.View.SecondaryScreen
{
    /// <summary>
    /// SecondaryScreenWindow.xaml 的交互逻辑：第二块屏上的副屏（顾客显示）
    /// </summary>
    public partial class SecondaryScreenWindow : Window
    {
        private SecondaryScreenWindow()
        {
            InitializeComponent();
            var bounds = Screen.AllScreens.First(q => !q.Primary).Bounds;
            var dpi = VisualTreeHelper.GetDpi(this);
            // Screen bounds are in device pixels while WPF positions are device-independent, so
            // the pixel offset is divided by the DPI scale; e.g. 1920 px at scale 1.5 gives 1280.
            this.Left = bounds.Left / dpi.DpiScaleX;
            this.Top = bounds.Top / dpi.DpiScaleY;
            // Maximizing on Loaded, after Left and Top are set, makes the window fill the monitor
            // at that position.
            this.Loaded += (s, e) => this.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 有第二块屏时打开副屏，随主窗口关闭
        /// </summary>
        public static void Open(Window main)
        {
            // With fewer than two screens Open returns without creating a window, so the
            // constructor's First call only runs when a non-primary screen exists.
            if (Screen.AllScreens.Length < 2) return;
            var window = new SecondaryScreenWindow();
            main.Closed += (s, e) => window.Close();
            window.Show();
        }
    }
}
