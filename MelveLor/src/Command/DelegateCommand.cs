/*
 * Wraps an execute delegate and an optional predicate as an ICommand. CanExecute returns true when
 * there is no predicate, and otherwise returns what the predicate gives. CanExecuteChanged
 * handlers are forwarded to CommandManager.RequerySuggested only when a predicate is set, so a
 * command without one is never asked again.
 */
namespace MelveLor.Command
{
    using System;
    using System.Windows.Input;
    using Selvania.Common;

    /// <summary>
    /// 委托命令
    /// </summary>
    public sealed class DelegateCommand : ICommand
    {
        private Action<object> action;
        private Func<object, bool> canAction;

        /// <summary>
        /// 行为动作
        /// </summary>
        public Action<object> Action
        {
            get { return action; }
            set { action = value; }
        }
        /// <summary>
        /// 能否执行
        /// </summary>
        public Func<object, bool> CanAction
        {
            get { return canAction; }
            set { canAction = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DelegateCommand(Action<object> act)
        {
            action = act;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public DelegateCommand(Action<object> act, Func<object, bool> canAct)
        {
            // Only the two-argument constructor rejects a null action.
            if (act == null) throw new ArgumentNullException();
            action = act;
            canAction = canAct;
        }

        /// <summary>
        /// 是否可执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter) { return canAction == null || canAction(parameter); }
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter) { Action.Invoke(parameter); }

        public event EventHandler CanExecuteChanged
        {
            // canAction is checked when the handler is added. A handler added while there is no
            // predicate is not attached, even if CanAction is assigned later.
            add { if (canAction != null) CommandManager.RequerySuggested += value; }
            remove { if (canAction != null) CommandManager.RequerySuggested -= value; }
        }
    }
}
