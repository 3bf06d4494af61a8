using System.Windows.Controls;

namespace MelveLor.View.Keyboard
{
    /// <summary>
    /// NumberKeyboard.xaml 的交互逻辑：数字键盘
    /// </summary>
    public partial class NumberKeyboard : UserControl
    {
        /// <summary>
        /// Keys and layout come entirely from the XAML, and this class adds no logic of its own.
        /// </summary>
        public NumberKeyboard()
        {
            InitializeComponent();
        }
    }
}
