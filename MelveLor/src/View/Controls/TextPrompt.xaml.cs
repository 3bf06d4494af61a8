/*
 * Short-lived toast: Show ignores null or empty text and adds a new TextPrompt through AddLay.
 * Once loaded, it scales up over 0.2 s, waits timeout milliseconds (1000 by default), fades its
 * opacity from 1 to 0, and removes itself with RemoveLay when the fade completes.
 */
using MelveLor.Animation;
using Selvania.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// TextPrompt.xaml 的交互逻辑
    /// </summary>
    public partial class TextPrompt : UserControl
    {
        private int timeout;
        private FrameAnimation showAni;
        private FrameAnimation hideAni;
        public TextPrompt(string text, int timeout = 1000)
        {
            InitializeComponent();
            this.label.Text = text;
            this.timeout = timeout;
            Loaded += TextPrompt_Loaded;
            showAni = new FrameAnimation()
            {
                To = 1,
                Duration = TimeSpan.FromSeconds(0.2),
                EasingFunction = new System.Windows.Media.Animation.CircleEase() { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut },
                NewFrame = (val) => { this.RenderTransform = new System.Windows.Media.ScaleTransform(val, val); }
            };
            hideAni = new FrameAnimation()
            {
                From=1,
                To = 0,
                EasingFunction = new System.Windows.Media.Animation.CircleEase() { EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut },
                NewFrame = (val) => { this.Opacity = val; }
            };
            hideAni.Completed = () => { Login.AppMain.Instance.RemoveLay(this); };
        }

        private void TextPrompt_Loaded(object sender, RoutedEventArgs e)
        {
            // Assigned on load, so the timeout counts from the end of the scale-in, not from
            // construction.
            showAni.Completed = () =>
            {
                TimerHelper.SetTimeOut(() => { hideAni.Start(); }, TimeSpan.FromMilliseconds(timeout));
            };
            showAni.Start();

        }

        /// <summary>
        /// timeout is the pause in milliseconds between the end of the scale-in and the start of
        /// the fade.
        /// </summary>
        public static void Show(string text, int timeout = 1000)
        {
            if (string.IsNullOrEmpty(text)) return;
            Login.AppMain.Instance.AddLay(new TextPrompt(text, timeout));
        }
    }
}
