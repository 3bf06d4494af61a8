/*
 * Loading overlay that callers add and remove with Show and Close; its button closes it and sets
 * IsCancel so the caller can tell the user cancelled.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : UserControl
    {
        public Loading()
        {
            InitializeComponent();
            this.border.Opacity = 0;
        }
        public Loading(string txt):this()
        {
            // Null or empty text keeps the caption already set in the XAML.
            if (!string.IsNullOrEmpty(txt)) this.txt.Text = txt;
        }
        public bool IsCancel { get; private set; }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
            this.IsCancel = true;
        }
        public void Show()
        {
            Login.AppMain.Instance.AddLay(this);
        }
        public void Close()
        {
            Login.AppMain.Instance.RemoveLay(this);
        }
    }
}
