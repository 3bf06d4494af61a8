/*
 * Hosts the on-screen keyboard panel and switches between its layouts. Setting Type, directly or
 * through TypeCommand, picks a layout by number (1 alphabet, 2 handwriting, 3 number) and puts it
 * in Keyboard for the view to show. Each layout is built by GetKeyboard the first time its number
 * is used and then reused from the ctrls cache, so its state survives switching away and back.
 * CloseCommand hides the whole keyboard through the application object.
 */
using Selvania.Common;
using MelveLor.Command;
using MelveLor.View.Keyboard;
using MelveLor.View.Login;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace MelveLor.ViewModel.Keyboard
{
    /// <summary>
    /// 键盘容器控制器
    /// </summary>
    public sealed class KeyboardMainController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public KeyboardMainController()
        {
            // Assigning through the property rather than the field runs OnTypeChanged, so the
            // alphabet layout is created and shown at construction.
            this.Type = 1;
        }
        #region 属性
        bool isShift;
        /// <summary>
        /// 是大写还是小写
        /// </summary>
        public bool IsShift
        {
            get { return isShift; }
            set { this.Set(ref isShift, value, q => q.IsShift); }
        }

        int type;
        /// <summary>
        /// 输入类型
        /// </summary>
        public int Type
        {
            get { return type; }
            set
            {
                // The layout is swapped only when Set reports a change; assigning the current
                // number again does nothing.
                if (this.Set(ref type, value, q => q.Type))
                    OnTypeChanged(value);
            }
        }

        FrameworkElement keyboard;
        /// <summary>
        /// 键盘
        /// </summary>
        public FrameworkElement Keyboard
        {
            get { return keyboard; }
            set { this.Set(ref keyboard, value, q => q.Keyboard); }
        }
        #endregion
        #region 命令
        /// <summary>
        /// 类型改变命令
        /// </summary>
        public ICommand TypeCommand { get; private set; }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        protected override void InitCommand()
        {
            base.InitCommand();
            TypeCommand = new DelegateCommand(obj => TypeExecute(obj));
            CloseCommand = new DelegateCommand(obj => CloseExecute());
        }

        private void TypeExecute(object obj)
        {
            // When the number changes, OnTypeChanged has already swapped the layout. The cache
            // lookup on the next line then yields that same instance.
            this.Type = obj.ToObject<int>();
            this.Keyboard = this.ctrls.GetOrAdd(Type, this.GetKeyboard);
        }

        private void CloseExecute()
        {
            AppMain.Instance.HideKeyboard();
        }
        #endregion
        /// <summary>
        /// Layouts keyed by type number, created on first use by GetKeyboard and kept for the
        /// controller's lifetime.
        /// </summary>
        Dictionary<int, FrameworkElement> ctrls = new Dictionary<int, FrameworkElement>();
        /// <summary>
        /// 改变了类型
        /// </summary>
        /// <param name="type">类型</param>
        private void OnTypeChanged(int type)
        {
            this.Keyboard = this.ctrls.GetOrAdd(type, this.GetKeyboard);
        }
        /// <summary>
        /// 获取键盘
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns></returns>
        private FrameworkElement GetKeyboard(int type)
        {
            switch (type)
            {
                case 1:
                    return new AlphabetKeyboard();
                case 2:
                    return new HandwritingKeyboard();
                case 3:
                    return new NumberKeyboard();
                default:
                    // An unknown number yields null, which leaves Keyboard empty.
                    return null;
            }
        }
    }
}
