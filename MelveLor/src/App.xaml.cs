/*
 * On startup the base application startup runs first, then a new login window is created and
 * shown; no main window is opened here.
 */
using MelveLor.View.Login;
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MelveLor
{
    /// <summary>
    /// App.xaml 的交互逻辑：启动时打开登录窗口
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new LoginWindow().Show();
        }
    }
}
