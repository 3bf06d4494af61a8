/*
 * Builds the main navigation: each AddMenu call stores a screen factory under a name and adds a
 * button for it to app_main.nav, and Select puts the named screen into app_main.main, taking it
 * from screens through GetOrAdd with the factory as the fallback. The constructor also starts the
 * background services (data synchronisation, the socket and WithoutReader) and stops them when the
 * window closes. The two sound methods queue playback through DispatcherHelper.BeginInvoke.
 */
using MelveLor.View.Controls;
using MelveLor.View.More.Synchronize;
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：导航菜单，按名称创建并显示各界面
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 菜单：名称 → 第一次选中时创建界面
        /// </summary>
        private readonly Dictionary<string, Func<FrameworkElement>> menus = new Dictionary<string, Func<FrameworkElement>>();
        /// <summary>
        /// Filled by Select through GetOrAdd, so a screen already stored here is shown again
        /// instead of a new one from the factory.
        /// </summary>
        private readonly Dictionary<string, FrameworkElement> screens = new Dictionary<string, FrameworkElement>();

        public MainWindow()
        {
            InitializeComponent();
            // Instance is set before the services start and before any menu screen is created.
            Instance = this;
            DataSynchronize.Instance.BeginAll();
            PublicResources.InitSocket();
            // Each batch from WithoutReader reloads the dining-table screen; the null-conditional
            // skips the reload while no DiningTable has been created, since DiningTable.Instance
            // stays null until then.
            WithoutReader.Instance.ReceivedCallback = (list, isNew) => View.Counter.DiningTable.Instance?.ReLoad();
            WithoutReader.Instance.Start();
            // Closing the window stops what the constructor started: synchronisation, the reader
            // and the socket, if one exists.
            Closed += (s, e) =>
            {
                DataSynchronize.Instance.StopAll();
                WithoutReader.Instance.Stop();
                PublicResources.socket?.Close();
            };
            View.SecondaryScreen.SecondaryScreenWindow.Open(this);
            // 菜单项按添加的顺序排列，启动时显示第一项：this.AddMenu("名称", () => 创建界面);
            this.AddMenu("餐台", () => new View.Counter.DiningTable());
            // In dinner mode the ordering menu is left out; its factory returns the shared
            // CounterMain.Instance rather than a new screen.
            if (!Global.Setting.IsDinner) this.AddMenu("点单", () => View.Counter.CounterMain.Instance);
            this.AddMenu("沽清", () => new View.SoldOut.SoldOutMain());
            this.AddMenu("会员", () => new View.Member.MemberMain());
            this.AddMenu("打印设置", () => new View.Print.PrintMain());
            this.AddMenu("标签打印", () => new View.Print.PrintLabel());
            // Shows the first registered menu; the count check keeps Select from running when no
            // menu was added.
            if (menus.Count > 0) Select(menus.Keys.First());
        }

        public static MainWindow Instance { get; private set; }

        /// <summary>
        /// 添加菜单项
        /// </summary>
        /// <param name="name">菜单名称</param>
        /// <param name="create">创建界面</param>
        private void AddMenu(string name, Func<FrameworkElement> create)
        {
            // Dictionary.Add throws on a duplicate key, so each menu name can be registered only
            // once.
            menus.Add(name, create);
            var btn = new Button() { Content = name, Focusable = false };
            // The lambda captures name, so each button selects its own menu.
            btn.Click += (s, e) => Select(name);
            DockPanel.SetDock(btn, Dock.Top);
            this.app_main.nav.Children.Add(btn);
        }

        /// <summary>
        /// 选中菜单：显示该界面
        /// </summary>
        /// <param name="name">菜单名称</param>
        public void Select(string name)
        {
            // menus[q] throws KeyNotFoundException for a name that was never passed to AddMenu.
            this.app_main.main.Content = screens.GetOrAdd(name, q => menus[q]());
        }

        /// <summary>
        /// 展开收缩导航栏：移到 offset，已在该处时移回
        /// </summary>
        public void SetNavPosition(double offset)
        {
            var nav = this.app_main.nav;
            // Toggle example: with offset 200, a left margin of 0 becomes 200 and a second call
            // with 200 puts it back to 0; a call with a different offset moves the bar to that
            // offset.
            nav.Margin = new Thickness(nav.Margin.Left == offset ? 0 : offset, 0, 0, 0);
        }

        /// <summary>
        /// 新订单提示音
        /// </summary>
        public void PlayNewOrderSound()
        {
            // Queued with BeginInvoke, so the caller does not wait for the player to be created.
            DispatcherHelper.BeginInvoke(() => new Player.Mp3Player().Play("neworder.mp3"));
        }

        /// <summary>
        /// 接单提示音
        /// </summary>
        public void PlayJiedanSound()
        {
            DispatcherHelper.BeginInvoke(() => new Player.Mp3Player().Play("jiedan.mp3"));
        }
    }
}
