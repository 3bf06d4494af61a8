using System;
using System.Threading;

namespace Selvania.Common
{
    /// <summary>
    /// 后台线程
    /// </summary>
    public static class ThreadHelper
    {
        /// <summary>
        /// 在新的后台线程上执行
        /// </summary>
        public static void CreateThread(Action action, ThreadPriority priority = ThreadPriority.Normal)
        {
            new Thread(new ThreadStart(action)) { IsBackground = true, Priority = priority }.Start();
        }

        /// <summary>
        /// 带一个参数在新的后台线程上执行
        /// </summary>
        public static void CreateThread<T>(Action<T> action, T arg, ThreadPriority priority = ThreadPriority.Normal)
        {
            CreateThread(() => action(arg), priority);
        }

        /// <summary>
        /// 在线程池上执行
        /// </summary>
        public static void QueueUserWorkItem(Action action)
        {
            ThreadPool.QueueUserWorkItem(state => action());
        }
    }
}
