/*
 * Login window. A successful LoginService.Login stores the returned data as Global.Setting, opens
 * MainWindow and closes itself, while a failure shows the message in txt_msg.
 */
using Selvania.Common;
using Selvania.DAL;
using System.Windows;

namespace MelveLor.View.Login
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑：登录后台，成功后打开主窗口
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private void Btn_Login_Click(object sender, RoutedEventArgs e)
        {
            var result = LoginService.Login(txt_account.Text, pwd.Password);
            if (!result.IsSucc)
            {
                txt_msg.Text = result.Msg;
                return;
            }
            Global.Setting = result.Data;
            var main = new MainWindow();
            // The new window becomes the application's main window before this one closes, so the
            // login window is no longer the main window when it goes away.
            Application.Current.MainWindow = main;
            main.Show();
            this.Close();
        }
    }
}
