/*
 * Base class for view models that raise PropertyChanged. Two Set overloads store a field and
 * notify only when the value changes. One takes the property name from the caller's member name.
 * The other takes a lambda such as q => q.Total, which is run against a MemberName object that
 * returns the name of whatever member is read, so the name is found without reflection over the
 * real type. Passing always forces the notification even when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace Selvania.Common
{
    /// <summary>
    /// 属性变更通知基类：属性名由 q => q.属性 选出
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 提示：保存成功
        /// </summary>
        protected const string TipSucc = "保存成功";

        /// <summary>
        /// 提示：没有可打印或保存的内容
        /// </summary>
        protected const string TipNull = "没有可打印或保存的内容";

        /// <summary>
        /// 提示：请先选择分类
        /// </summary>
        protected const string TipSelectCategory = "请先选择分类";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 设置字段并通知；always 为 true 时值相同也通知
        /// </summary>
        /// <returns>已通知时为 true</returns>
        protected bool Set<T>(ref T field, T value, Func<dynamic, object> property, bool always = false)
        {
            // Values are compared with the default equality comparer for T; always skips the
            // comparison.
            if (!always && EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(property);
            return true;
        }

        /// <summary>
        /// 设置字段并以调用的属性名通知
        /// </summary>
        /// <returns>值有变化时为 true</returns>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(Func<dynamic, object> property)
        {
            // The lambda receives a MemberName, so q.Total yields "Total"; only a single member
            // read on the parameter gives a usable name.
            this.OnPropertyChanged((string)property(new MemberName()));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means raising the event with no subscribers does nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 读取任何成员时都返回该成员的名称
        /// </summary>
        private sealed class MemberName : DynamicObject
        {
            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = binder.Name;
                return true;
            }
        }
    }
}
