/*
 * Password prompt hosted through Login.AppMain.Instance.AddLay. Confirm passes the typed password
 * to the optional Verify delegate. If the returned ResultInfo fails, its Msg is shown in a
 * TextPrompt and the prompt stays open for another try; otherwise the prompt is removed and
 * Confirmed receives the password. Cancel removes the prompt without calling either delegate.
 */
using MelveLor.Animation;
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// InputPwd.xaml 的交互逻辑
    /// </summary>
    public partial class InputPwd : UserControl
    {
        public InputPwd()
        {
            InitializeComponent();
        }
        public string Lable
        {
            get { return txt_label.Text; }
            set { txt_label.Text = value; }
        }
        /// <summary>
        /// 验证委托
        /// </summary>
        public Func<string, ResultInfo<bool>> Verify { get; set; }
        /// <summary>
        /// 确认委托
        /// </summary>
        public Action<string> Confirmed { get; set; }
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
        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            var input = pwd.Password;

            //验证
            if (Verify != null)
            {
                var result = Verify(input);
                if (!result.IsSucc)
                {
                    TextPrompt.Show(result.Msg);
                    return;
                }
            }
            // Removed before Confirmed runs, so the handler runs with this prompt already taken
            // off the layer.
            Close();
            Confirmed?.Invoke(input);
        }
    }
}
