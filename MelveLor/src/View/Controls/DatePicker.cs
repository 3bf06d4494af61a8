/*
 * A templated date field that opens a Calendar for picking a date when its text box is clicked or
 * its button is pressed. The Calendar's Verify callback checks the picked date against the
 * optional MinDate and MaxDate bounds, and its Confirm callback writes the date into SelectedDate.
 * SelectedDate binds two-way by default, so a bound source receives the date.
 */
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// 日期选择器
    /// </summary>
    [TemplatePart(Name = "Part_DateTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "Part_DateButton", Type = typeof(Button))]
    public sealed class DatePicker : Control
    {
        static DatePicker()
        {
            // BindsTwoWayByDefault lets a plain binding on SelectedDate carry the picked date back
            // to its source without Mode=TwoWay.
            SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DatePicker), new FrameworkPropertyMetadata()
            {
                BindsTwoWayByDefault = true
            });
            MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime?), typeof(DatePicker));
            MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime?), typeof(DatePicker));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DatePicker), new FrameworkPropertyMetadata(typeof(DatePicker)));
        }

        public static DependencyProperty SelectedDateProperty, MinDateProperty, MaxDateProperty;
        /// <summary>
        /// 选中日期
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        /// <summary>
        /// 最小日期
        /// </summary>
        public DateTime? MinDate
        {
            get { return (DateTime?)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        /// <summary>
        /// 最大日期
        /// </summary>
        public DateTime? MaxDate
        {
            get { return (DateTime?)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both parts are looked up by the names declared in the TemplatePart attributes, so a
            // custom template must use those names.
            var txt = Template.FindName("Part_DateTextBox", this) as TextBox;
            var btn = Template.FindName("Part_DateButton", this) as Button;
            // Registered with handledEventsToo true, because a TextBox handles mouse button events
            // itself and a normal handler would not see the release.
            txt.AddHandler(MouseLeftButtonUpEvent, new RoutedEventHandler((a, b) =>
            {
                ShowCalendar();
            }), true);
            btn.Click += new RoutedEventHandler((a, b) =>
            {
                ShowCalendar();
            });
        }

        /// <summary>
        /// 显示日历
        /// </summary>
        private void ShowCalendar()
        {
            new Calendar(SelectedDate)
            {
                Confirm = (date) =>
                {
                    SelectedDate = date;
                },
                Verify = (date) =>
                {
                    ResultInfo<bool> result = new ResultInfo<bool>();
                    // A null bound skips its check, and the tests are strict, so a date equal to
                    // MinDate or MaxDate passes.
                    if (MinDate != null && date < MinDate)
                    {
                        // Returns before IsSucc is set, with Msg naming the bound that was
                        // crossed.
                        result.Msg = "日期不能小于" + MinDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        return result;
                    }
                    if (MaxDate != null && date > MaxDate)
                    {
                        result.Msg = "日期不能大于" + MaxDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                        return result;
                    }
                    result.IsSucc = true;
                    return result;
                }
            }.Show();
        }
    }
}
