/*
 * Date-picker overlay: Show adds it to AppMain's layer, and Confirm runs only after the optional
 * Verify check passes, with the overlay closed first.
 */
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// Calendar.xaml 的交互逻辑：选择日期的弹出层
    /// </summary>
    public partial class Calendar : UserControl
    {
        public Calendar(DateTime? selectedDate)
        {
            InitializeComponent();
            this.calendar.SelectedDate = selectedDate;
            // With no date given, the calendar opens on today's month and nothing is selected.
            this.calendar.DisplayDate = selectedDate ?? DateTime.Today;
        }

        /// <summary>
        /// 验证委托
        /// </summary>
        public Func<DateTime?, ResultInfo<bool>> Verify { get; set; }

        /// <summary>
        /// 确认委托
        /// </summary>
        public Action<DateTime?> Confirm { get; set; }

        public void Show()
        {
            Login.AppMain.Instance.AddLay(this);
        }

        private void Close()
        {
            Login.AppMain.Instance.RemoveLay(this);
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 验证失败时提示，日历不关闭
        /// </summary>
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // This may be null when the user picked nothing; it is passed unchanged to both Verify
            // and Confirm.
            var date = this.calendar.SelectedDate;
            if (Verify != null)
            {
                var result = Verify(date);
                if (!result.IsSucc)
                {
                    TextPrompt.Show(result.Msg);
                    return;
                }
            }
            // The overlay is closed before Confirm is invoked. When Verify is null, any date is
            // accepted, including none.
            Close();
            Confirm?.Invoke(date);
        }
    }
}
