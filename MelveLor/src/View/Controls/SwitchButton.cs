/*
 * Toggle button whose IsChecked flips on each click, unless OnIsCheckChanging returns a failed
 * result; in that case the result's message is shown and the value is kept.
 */
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// 开关：点击时切换，OnIsCheckChanging 失败时不切换并提示
    /// </summary>
    public sealed class SwitchButton : ButtonBase
    {
        static SwitchButton()
        {
            // Makes the control look up its template in a style keyed by the SwitchButton type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SwitchButton), new FrameworkPropertyMetadata(typeof(SwitchButton)));
        }

        /// <summary>
        /// Registered without metadata, so IsChecked defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(SwitchButton));

        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// 切换前调用，参数为切换后的值
        /// </summary>
        public Func<bool, ResultInfo<bool>> OnIsCheckChanging { get; set; }

        protected override void OnClick()
        {
            // base.OnClick raises Click first, so Click handlers still see the old IsChecked
            // value.
            base.OnClick();
            var result = OnIsCheckChanging?.Invoke(!IsChecked);
            // A missing handler, or a handler that returns null, counts as approval.
            if (result != null && !result.IsSucc)
            {
                TextPrompt.Show(result.Msg);
                return;
            }
            IsChecked = !IsChecked;
        }
    }
}
