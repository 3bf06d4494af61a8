/*
 * Holds the bindable state of one page-number button; setting IsChecked to true notifies the
 * Checked callback, so the owner can react to the chosen page.
 */
using Selvania.Common;
using System;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// 分页的页码按钮
    /// </summary>
    public sealed class PageNumberButtonInfo : PropertyChangedBase
    {
        private bool isChecked;

        /// <summary>
        /// 页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 选中：变为选中时调用 Checked
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Set is evaluated first. Checked fires only when Set reports a change and the new
                // value is true, so unchecking never fires it.
                if (Set(ref isChecked, value) && value) Checked?.Invoke(this);
            }
        }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// 选中时调用
        /// </summary>
        public Action<PageNumberButtonInfo> Checked { get; set; }
    }
}
