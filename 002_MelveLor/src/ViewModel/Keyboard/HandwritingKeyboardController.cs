using Selvania.Common;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using MelveLor.Command;
using MelveLor.View.Keyboard;

namespace MelveLor.ViewModel.Keyboard
{
    /// <summary>
    /// 手写数字键盘
    /// </summary>
    public sealed class HandwritingKeyboardController : ViewModelBase
    {
        HandwritingKeyboard element;
        /// <summary>
        /// 初始化手写键盘
        /// </summary>
        /// <param name="element">UI元素</param>
        public HandwritingKeyboardController(HandwritingKeyboard element)
        {
            this.element = element;
        }
        /// <summary>
        /// 单词
        /// </summary>
        public ObservableCollection<string> Words { get; } = new ObservableCollection<string>();
        /// <summary>
        /// 单词命令
        /// </summary>
        public ICommand WordCommand { get; private set; }

        protected override void InitCommand()
        {
            base.InitCommand();
            WordCommand = new DelegateCommand(obj => WordExecute(obj));
        }
        /// <summary>
        /// 单词处理
        /// </summary>
        /// <param name="obj"></param>
        private void WordExecute(object obj)
        {
            this.element.Reset();
            SendInputHelper.SendKeys(obj as string);
        }
    }
}
