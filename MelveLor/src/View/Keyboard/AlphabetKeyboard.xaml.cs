/*
 * Code-behind for the letter keyboard, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace MelveLor.View.Keyboard
{
    /// <summary>
    /// AlphabetKeyboard.xaml 的交互逻辑：英文键盘
    /// </summary>
    public partial class AlphabetKeyboard : UserControl
    {
        public AlphabetKeyboard()
        {
            InitializeComponent();
        }
    }
}
