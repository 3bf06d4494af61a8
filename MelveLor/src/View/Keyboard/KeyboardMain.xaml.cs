/*
 * Routes on-screen key commands to the focused input. Character keys go through SendInputHelper
 * and are upper-cased while the controller's Shift is on, while function keys go through Windows
 * Forms SendKeys.
 */
using MelveLor.ViewModel.Keyboard;
using Selvania.Common;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelveLor.View.Keyboard
{
    /// <summary>
    /// KeyboardMain.xaml 的交互逻辑：键盘容器，按键发送到获得焦点的输入框
    /// </summary>
    public partial class KeyboardMain : UserControl
    {
        KeyboardMainController controller = new KeyboardMainController();

        public KeyboardMain()
        {
            InitializeComponent();
            this.DataContext = controller;
        }

        /// <summary>
        /// 字符键：大写时发送大写字母
        /// </summary>
        private void UnicodeKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var key = e.Parameter as string;
            SendInputHelper.SendKeys(controller.IsShift ? key.ToUpper() : key);
        }

        /// <summary>
        /// 功能键（SendKeys 的写法，如 {BACKSPACE}、{ENTER}）
        /// </summary>
        private void Keys_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is read as SendKeys syntax, so braces and symbols such as + or ^ carry
            // their SendKeys meaning; SendWait waits until the keys are processed.
            System.Windows.Forms.SendKeys.SendWait(e.Parameter as string);
        }
    }
}
