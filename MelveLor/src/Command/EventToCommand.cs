/*
 * A trigger action that runs a bound ICommand when its trigger fires on a FrameworkElement. It
 * passes either the trigger's argument or CommandParameter. Changing Command, CommandParameter,
 * PassEventArgsToCommand or CommandTarget calls UpdateIsEnabled. A new Command also has its
 * CanExecuteChanged subscription moved from the old command, so the element's IsEnabled follows
 * CanExecute(CommandParameter). IgnoreEnable and PassEventArgsToCommand both turn that sync off.
 * The element is first updated only when one of these callbacks or CanExecuteChanged runs after it
 * is attached.
 */
namespace MelveLor.Command
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using Selvania.Common;

    /// <summary>
    /// 事件绑定命令
    /// </summary>
    public sealed class EventToCommand : TriggerAction<FrameworkElement>, ICommandSource
    {
        /// <summary>
        /// 执行行为
        /// </summary>
        /// <param name="parameter"></param>
        protected override void Invoke(object parameter)
        {
            // A disabled element stops the call here. When sync is on, a disabled element usually
            // means CanExecute(CommandParameter) returned false.
            if (AssociatedObject == null || !AssociatedObject.IsEnabled || Command == null) return;
            // In this mode the trigger's argument is passed on and CanExecute is asked on every
            // event. In the other mode CommandParameter is used; UpdateIsEnabled keeps the element's
            // IsEnabled in step, but with IgnoreEnable it does not, so CanExecute is asked here too.
            if (PassEventArgsToCommand)
            {
                if (Command.CanExecute(parameter)) Command.Execute(parameter);
            }
            else
            {
                if (Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
            }
        }

        #region Property

        #region Command

        /// <summary>
        /// Registered with a change callback that rewires CanExecuteChanged.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand),
                new PropertyMetadata(OnCommandChanged));
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventToCommand command = d as EventToCommand;
            if (command == null) return;
            // The handler is removed from the old command so that a command that has been replaced
            // can no longer change the element.
            if (e.OldValue != null)((ICommand)e.OldValue).CanExecuteChanged -= command.OnCommandCanExecuteChanged;
            if (e.NewValue != null)((ICommand)e.NewValue).CanExecuteChanged += command.OnCommandCanExecuteChanged;
            // The new command's state is applied right away, without waiting for its
            // CanExecuteChanged.
            command.UpdateIsEnabled();
        }
        /// <summary>
        /// 命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        #endregion

        #region CommandParameter

        /// <summary>
        /// CanExecute is evaluated with this value, so a new parameter can change whether the
        /// element is enabled.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand),
                new PropertyMetadata(OnCommandParameterChanged));
        private static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventToCommand command = d as EventToCommand;
            command.UpdateIsEnabled();
        }
        /// <summary>
        /// 命令参数
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion

        #region PassEventArgsToCommand

        /// <summary>
        /// Turning this on stops the IsEnabled sync but does not enable the element again.
        /// </summary>
        public static readonly DependencyProperty PassEventArgsToCommandProperty =
            DependencyProperty.Register("PassEventArgsToCommand", typeof(bool), typeof(EventToCommand),
                new PropertyMetadata(OnPassEventArgsToCommand));
        private static void OnPassEventArgsToCommand(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventToCommand command = d as EventToCommand;
            command.UpdateIsEnabled();
        }

        /// <summary>
        /// 传递事件给命令
        /// </summary>
        public bool PassEventArgsToCommand
        {
            get { return (bool)GetValue(PassEventArgsToCommandProperty); }
            set { SetValue(PassEventArgsToCommandProperty, value); }
        }

        #endregion

        #region CommandTarget

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(EventToCommand),
                new PropertyMetadata(OnCommandTargetChanged));
        private static void OnCommandTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventToCommand command = d as EventToCommand;
            command.UpdateIsEnabled();
        }

        /// <summary>
        /// 命令目标
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        #endregion

        /// <summary>
        /// 忽略使能
        /// </summary>
        public bool IgnoreEnable { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// 能否执行命令
        /// </summary>
        private void UpdateIsEnabled()
        {
            var associatedObject = AssociatedObject;
            // With PassEventArgsToCommand the argument is known only when the event fires, so
            // IsEnabled is left alone. IgnoreEnable is a plain property, so changing it does not
            // start an update.
            if (IgnoreEnable || associatedObject == null || Command == null || PassEventArgsToCommand)
                return;
            // Example: CanExecute returns false, so IsEnabled becomes false, and Invoke then
            // returns early.
            associatedObject.IsEnabled = Command.CanExecute(CommandParameter);
        }
        /// <summary>
        /// 命令能否执行发生改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            // Runs whenever the command raises CanExecuteChanged; for DelegateCommand with a
            // predicate that is CommandManager.RequerySuggested.
            UpdateIsEnabled();
        }

        #endregion
    }
}
