namespace MelveLor.Command
{
    using System.Windows.Input;
    using Selvania.Common;

    /// <summary>
    /// 应用程序路由命令
    /// </summary>
    public sealed class AppCommand
    {
        /// <summary>
        /// 回退
        /// </summary>
        public static RoutedCommand Back { get; } = new RoutedCommand(nameof(Back), typeof(AppCommand));
        /// <summary>
        /// 下一个
        /// </summary>
        public static RoutedCommand Next { get; } = new RoutedCommand(nameof(Next), typeof(AppCommand));
        /// <summary>
        /// 刷新
        /// </summary>
        public static RoutedCommand Refresh { get; } = new RoutedCommand(nameof(Refresh), typeof(AppCommand));
        /// <summary>
        /// 键盘键
        /// </summary>
        public static RoutedCommand Keys { get; } = new RoutedCommand(nameof(Keys),typeof(AppCommand));
        /// <summary>
        /// UNICODE键
        /// </summary>
        public static RoutedCommand UnicodeKey { get; } = new RoutedCommand(nameof(UnicodeKey), typeof(AppCommand));
        /// <summary>
        /// 选择操作
        /// </summary>
        public static RoutedCommand Selected { get; } = new RoutedCommand(nameof(Selected), typeof(AppCommand));
        /// <summary>
        /// 键盘
        /// </summary>
        public static RoutedCommand Keyboard { get; } = new RoutedCommand(nameof(Keyboard), typeof(AppCommand));
    }
}
