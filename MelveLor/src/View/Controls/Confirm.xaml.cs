/*
 * Shows a message as an overlay with cancel and confirm buttons: Show adds the control as a layer
 * of AppMain.Instance, and either button removes that layer and then runs the matching Canceled or
 * Confirmed action, if one is set.
 */
using MelveLor.View.Login;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// Confirm.xaml 的交互逻辑
    /// </summary>
    public partial class Confirm : UserControl
    {
        public Confirm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        public string Msg
        {
            get { return txt_msg.Text; }
            set { txt_msg.Text = value; }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public Action Canceled { get; set; }
        /// <summary>
        /// 确认
        /// </summary>
        public Action Confirmed { get; set; }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The layer is removed before the callback, so the callback runs with this prompt
            // already gone.
            Close();
            Canceled?.Invoke();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Confirmed?.Invoke();
        }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        private void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }
    }
}
