using System;
using System.Windows;
using System.Windows.Threading;

namespace Selvania.Common
{
    /// <summary>
    /// 定时器：建在程序的界面线程上，从任何线程调用都会触发，回调在界面线程上执行
    /// </summary>
    public static class TimerHelper
    {
        /// <summary>
        /// 延时执行一次
        /// </summary>
        public static DispatcherTimer SetTimeOut(Action action, TimeSpan delay)
        {
            return Start(delay, timer =>
            {
                timer.Stop();
                action();
            });
        }

        /// <summary>
        /// 带一个参数延时执行一次
        /// </summary>
        public static DispatcherTimer SetTimeOut<T>(Action<T> action, T arg, TimeSpan delay)
        {
            return SetTimeOut(() => action(arg), delay);
        }

        /// <summary>
        /// 按间隔重复执行，直到 Stop
        /// </summary>
        public static DispatcherTimer SetInterval(Action action, TimeSpan interval)
        {
            return Start(interval, timer => action());
        }

        private static DispatcherTimer Start(TimeSpan interval, Action<DispatcherTimer> tick)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
            return new DispatcherTimer(interval, DispatcherPriority.Normal, (sender, e) => tick((DispatcherTimer)sender), dispatcher);
        }
    }
}
