/*
 * Root content of the main window. Other views reach it through the static Instance to push pop-up
 * layers onto the lays panel and to show or hide the on-screen keyboard element. Instance is set
 * in the constructor, so it refers to the most recently created AppMain.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelveLor.View.Login
{
    /// <summary>
    /// AppMain.xaml 的交互逻辑：主窗口的内容，承载导航菜单与界面、弹出层和屏幕键盘
    /// </summary>
    public partial class AppMain : UserControl
    {
        public AppMain()
        {
            InitializeComponent();
            Instance = this;
        }

        public static AppMain Instance { get; private set; }

        /// <summary>
        /// 添加弹出层（后加的在上面）
        /// </summary>
        public void AddLay(FrameworkElement element)
        {
            this.lays.Children.Add(element);
        }

        /// <summary>
        /// 移除弹出层
        /// </summary>
        public void RemoveLay(FrameworkElement element)
        {
            // Removing an element that is not in the panel does nothing.
            this.lays.Children.Remove(element);
        }

        /// <summary>
        /// 显示屏幕键盘
        /// </summary>
        public void ShowKeyboard()
        {
            this.keyboard.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏屏幕键盘
        /// </summary>
        public void HideKeyboard()
        {
            this.keyboard.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The keyboard command only shows the keyboard; hiding goes through HideKeyboard.
        /// </summary>
        private void Keyboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ShowKeyboard();
        }
    }
}
