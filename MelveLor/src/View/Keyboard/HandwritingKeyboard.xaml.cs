/*
 * Hosts a handwriting ink area whose strokes are passed to HandwritingKeyboardController for
 * recognition, with the controller's Words list as the candidate words; Reset clears both.
 */
using MelveLor.ViewModel.Keyboard;
using System.Windows.Controls;

namespace MelveLor.View.Keyboard
{
    /// <summary>
    /// HandwritingKeyboard.xaml 的交互逻辑：手写键盘
    /// </summary>
    public partial class HandwritingKeyboard : UserControl
    {
        HandwritingKeyboardController controller;

        public HandwritingKeyboard()
        {
            InitializeComponent();
            controller = new HandwritingKeyboardController(this);
            this.DataContext = controller;
            // 每收一笔就重新识别全部笔画
            this.ink.StrokeCollected += (a, b) => controller.Recognize(this.ink.Strokes);
        }

        /// <summary>
        /// 清空手写和候选词
        /// </summary>
        public void Reset()
        {
            // Clearing strokes in code does not raise StrokeCollected, so the candidate words are
            // cleared explicitly afterward.
            this.ink.Strokes.Clear();
            controller.Words.Clear();
        }
    }
}
