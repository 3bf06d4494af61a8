/*
 * Converts any value to T using the invariant culture, so "3.5" becomes 3.5 whatever the machine's
 * locale. For Nullable<T>, it converts to the underlying type, so "12" becomes an int? of 12;
 * failures return default(T).
 */
using System;
using System.Globalization;

namespace Selvania.Common
{
    /// <summary>
    /// 对象扩展
    /// </summary>
    public static class ObjectEx
    {
        /// <summary>
        /// 转换为 T；null 或无法转换（如非数字的文本）时返回 T 的默认值
        /// </summary>
        public static T ToObject<T>(this object obj)
        {
            if (obj == null) return default(T);
            if (obj is T) return (T)obj;
            try
            {
                return (T)Convert.ChangeType(obj, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
