/*
 * Pop-up layer for entering a decimal number. Digit buttons append their caption text to the box.
 * Confirm parses the text with invariant culture, runs the optional Verify delegate, then closes
 * the layer before calling Confirm. A failed parse or a failed verification only shows a prompt
 * and keeps the keypad open.
 */
using MelveLor.View.Controls;
using MelveLor.View.Login;
using Selvania.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Keyboard
{
    /// <summary>
    /// KeypadOfNumber.xaml 的交互逻辑：输入数字的弹出层
    /// </summary>
    public partial class KeypadOfNumber : UserControl
    {
        public KeypadOfNumber(decimal value)
        {
            InitializeComponent();
            // Invariant culture gives the dot separator that Btn_Confirm_Click parses back, e.g.
            // 12.5 shows as "12.5".
            this.txt.Text = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 验证委托
        /// </summary>
        public Func<decimal, ResultInfo<bool>> Verify { get; set; }

        /// <summary>
        /// 确认委托
        /// </summary>
        public Action<decimal> Confirm { get; set; }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        private void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            // Each key button's Content is its text, and the arrow key removes one character
            // instead of appending.
            var key = (string)((Button)e.OriginalSource).Content;
            if (key == "←")
            {
                // Backspace on an empty box does nothing.
                if (this.txt.Text.Length > 0) this.txt.Text = this.txt.Text.Substring(0, this.txt.Text.Length - 1);
            }
            else this.txt.Text += key;
        }

        private void Btn_Clear_Click(object sender, RoutedEventArgs e)
        {
            this.txt.Text = "";
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 不是数字或验证失败时提示，键盘不关闭
        /// </summary>
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // NumberStyles.Number allows a sign, thousands separators and a decimal point, so
            // "1,234.5" parses to 1234.5; an empty box fails and shows the prompt.
            if (!decimal.TryParse(this.txt.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value))
            {
                TextPrompt.Show("请输入数字");
                return;
            }
            // Without Verify, any parsed value is accepted.
            if (Verify != null)
            {
                var result = Verify(value);
                if (!result.IsSucc)
                {
                    TextPrompt.Show(result.Msg);
                    return;
                }
            }
            // The layer is removed before Confirm runs, so a callback that opens another layer
            // puts it on a panel without this keypad.
            Close();
            Confirm?.Invoke(value);
        }
    }
}
