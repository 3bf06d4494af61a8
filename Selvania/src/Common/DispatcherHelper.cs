/*
 * Runs code on the application's UI dispatcher from any thread. RunWhenApplicationIdle merges
 * named delegates in delayQueue so that only the latest delegate for each name runs once the
 * dispatcher is idle. The Invoke and BeginInvoke overloads pass actions and their arguments on at
 * a chosen priority, either blocking or not. The dispatcher is read from Application.Current when
 * the class is first used, so an Application must exist by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Selvania.Model;

namespace Selvania.Common {
    public static class DispatcherHelper {
        /// <summary>
        /// Pending idle work, keyed by the hash code of each name. It is guarded by locking the
        /// dictionary itself, since worker threads add to it and the UI thread drains it.
        /// </summary>
        private static Dictionary<int, DelegateInfo> delayQueue = new Dictionary<int, DelegateInfo>();
        private static Dispatcher dispatcher = Application.Current.Dispatcher;

        #region RunWhenApplicationIdle （ApplicationIdle模式）
        /// <summary>
        /// 当应用程序处于空闲状态时（在向UI线程发送消息的队列为空时）执行函数或方法
        /// </summary>
        /// <param name="run">要执行的函数及其参数与命名, 命名为空时不添加, 添加同名函数时将会替换上一个</param>
        /// <returns>无法添加时返回false</returns>
        public static Boolean RunWhenApplicationIdle(DelegateInfo run) {
            if (run == null || run.Name == null || run.Task == null) { return false; }

            // A second call with the same name before the drain runs overwrites the first. For
            // example, three progress updates leave only the last one queued.
            int hashCode = run.Name.GetHashCode();
            lock (delayQueue) { delayQueue.Set(hashCode, run); }

            // Every call queues its own drain. The first drain to run executes all pending
            // entries, and later drains find the queue empty.
            dispatcher.BeginInvoke(new Action(() => {
                lock (delayQueue) {
                    while (delayQueue.Count > 0) {
                        var item = delayQueue.First();
                        // This runs on the dispatcher thread, so Invoke executes the task at once
                        // with Args, which must match the task's parameters. The lock is held
                        // meanwhile, so any caller adding work waits until the drain ends.
                        dispatcher.Invoke(item.Value.Task, item.Value.Args);
                        delayQueue.Remove(item.Key);
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            return true;
        }

        /// <summary>
        /// 根据函数名称来取消 RunWhenApplicationIdle 的执行
        /// </summary>
        /// <param name="name">函数名</param>
        /// <returns>当无法取消时返回 false</returns>
        public static Boolean RemoveRunWhenApplicationIdle(String name) {
            int hashCode = name.GetHashCode();
            // Returns false when no entry with that name is still pending, for example because it
            // has already run.
            lock (delayQueue) { return delayQueue.Remove(hashCode); }
        }
        #endregion

        #region Invoke 同步
        public static void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal) {
            dispatcher.Invoke(action, priority);
        }

        public static void Invoke<T1>(Action<T1> action, T1 arg1, DispatcherPriority priority = DispatcherPriority.Normal) {
            // The action is wrapped so that its argument and the priority can be passed to the
            // dispatcher. Invoke blocks the caller until the action has run on the UI thread.
            dispatcher.Invoke(new Action<T1>((t1) => { action(t1); }), priority, arg1);
        }

        public static void Invoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, DispatcherPriority priority = DispatcherPriority.Normal) {
            dispatcher.Invoke(new Action<T1, T2>((t1, t2) => { action(t1, t2); }), priority, arg1, arg2);
        }
        #endregion

        #region BeginInvoke 异步
        public static void BeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal) {
            // Returns at once, and the action runs later in priority order on the UI thread.
            dispatcher.BeginInvoke(action, priority);
        }

        public static void BeginInvoke<T1>(Action<T1> action, T1 arg1, DispatcherPriority priority = DispatcherPriority.Normal) {
            dispatcher.BeginInvoke(new Action<T1>((t1) => { action(t1); }), priority, arg1);
        }

        public static void BeginInvoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, DispatcherPriority priority = DispatcherPriority.Normal) {
            dispatcher.BeginInvoke(new Action<T1, T2>((t1, t2) => { action(t1, t2); }), priority, arg1, arg2);
        }
        #endregion

    }
}
