using System.Windows;
using System.Windows.Media;

namespace Selvania.Common
{
    /// <summary>
    /// 元素树
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// 从元素自身起，沿模板父级（没有时沿可视父级）向上找第一个 T；找不到时为 null
        /// </summary>
        public static T FindTemplatedParent<T>(FrameworkElement element) where T : FrameworkElement
        {
            var current = element;
            while (current != null)
            {
                if (current is T) return (T)current;
                current = (current.TemplatedParent ?? VisualTreeHelper.GetParent(current)) as FrameworkElement;
            }
            return null;
        }
    }
}
