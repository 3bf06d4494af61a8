/*
 * Image carousel on a canvas. Init rebuilds it whenever Images, DefaultImage, or the canvas's
 * visibility or size change, and does nothing while the canvas is hidden or has no size. With no
 * images it shows DefaultImage alone; with several, each sits in a white Border, the first on
 * screen and the rest parked one canvas-width to the right. Start waits StayTime, then slides
 * boxs[index] in over the current slide with a FrameAnimation. The animation's Completed parks the
 * others, advances index and calls Start again, so the cycle repeats until Stop.
 */
using MelveLor.Animation;
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// Slideshow.xaml 的交互逻辑
    /// </summary>
    public partial class Slideshow : UserControl
    {
        #region public
        public static DependencyProperty ImagesProperty = DependencyProperty.Register("Images", typeof(List<ImageSource>), typeof(Slideshow), new PropertyMetadata(new PropertyChangedCallback(OnImagesChanged)));
        private static void OnImagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Slideshow ss = d as Slideshow;
            ss.Init();
        }
        public List<ImageSource> Images
        {
            get { return (List<ImageSource>)this.GetValue(ImagesProperty); }
            set { this.SetValue(ImagesProperty, value); }
        }
        public static DependencyProperty DefaultImageProperty = DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(Slideshow), new PropertyMetadata(new PropertyChangedCallback(OnDefaultImageChanged)));
        private static void OnDefaultImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Slideshow ss = d as Slideshow;
            ss.Init();
        }
        public ImageSource DefaultImage
        {
            get { return (ImageSource)this.GetValue(DefaultImageProperty); }
            set { this.SetValue(DefaultImageProperty, value); }
        }
        /// <summary>
        /// Pause between slides; Start reads it each time it arms the timer.
        /// </summary>
        public TimeSpan StayTime { get; set; } = TimeSpan.FromSeconds(3);
        public double Speed { get; set; } = 2000;
        #endregion
        /// <summary>
        /// Position in boxs of the slide that moves in next; it is 1 after Init because slide 0 is
        /// already showing.
        /// </summary>
        private int index;
        private double width;
        private List<Border> boxs;
        private FrameAnimation frame;
        private DispatcherTimer timer;

        public Slideshow()
        {
            InitializeComponent();
            this.canvas.IsVisibleChanged += (a, b) => { Init(); };
            this.canvas.SizeChanged += (a, b) => { Init(); };
        }

        private void Init()
        {
            // Stops the running cycle first so the old timer and animation halt before their boxes
            // are cleared.
            Stop();
            if (!this.canvas.IsVisible || this.canvas.ActualHeight <= 0 || this.canvas.ActualWidth <= 0) return;

            this.canvas.Children.Clear();
            this.boxs = new List<Border>();
            this.width = canvas.ActualWidth;
            if (Images == null || Images.Count == 0)
            {
                if (DefaultImage != null)
                {
                    Image img = new Image()
                    {
                        Source = DefaultImage,
                        Stretch = Stretch.Fill
                    };
                    Border box = new Border()
                    {
                        Width = width,
                        Height = this.canvas.ActualHeight,
                        Background = new SolidColorBrush(Colors.White),
                        Child = img
                    };
                    this.canvas.Children.Add(box);
                }
            }
            else
            {
                foreach (var image in Images)
                {
                    Image img = new Image()
                    {
                        Source = image,
                        Stretch = Stretch.Fill
                    };
                    Border box = new Border()
                    {
                        Width = width,
                        Height = this.canvas.ActualHeight,
                        Background = new SolidColorBrush(Colors.White),
                        Child = img
                    };
                    Canvas.SetLeft(box, width);
                    this.canvas.Children.Add(box);

                    boxs.Add(box);
                }
                Canvas.SetLeft(boxs[0], 0);
                index = 1;
                // A single image stays put: no animation is created, and Start's own guard also
                // refuses fewer than two boxes.
                if (boxs.Count == 1) return;
                // Seconds for the slide, growing with the square root of the width: width 800 at
                // Speed 2000 gives sqrt(0.8), about 0.89 s.
                var duration = Math.Sqrt(2 * width / Speed);
                frame = new FrameAnimation()
                {
                    From = width,
                    Duration = TimeSpan.FromSeconds(duration),
                    EasingFunction = new System.Windows.Media.Animation.PowerEase() { EasingMode = System.Windows.Media.Animation.EasingMode.EaseInOut, Power = 2 },
                    NewFrame = (value) =>
                    {
                        Canvas.SetLeft(boxs[index], value);
                    },
                    Completed = () =>
                    {
                        frame.TimeLineTo(0);
                        // Once a slide has arrived, every other box goes back to the right edge at
                        // z-index 0 and the arrived one becomes z-index 1, so the next slide,
                        // raised to 2 in Start, passes over it.
                        for (int i = 0; i < boxs.Count; i++)
                        {
                            if (i != index)
                            {
                                Canvas.SetLeft(boxs[i], width);
                                Panel.SetZIndex(boxs[i], 0);
                            }
                        }
                        Panel.SetZIndex(boxs[index], 1);
                        // Wraps around: with three images, index runs 1, 2, 0, 1.
                        index = (index + 1) % boxs.Count;
                        Start();
                    }
                };
                Start();
            }


        }
        public void Start()
        {
            // boxs is null until Init has run on a visible, sized canvas; nothing slides then.
            if (boxs == null || boxs.Count <= 1) return;
            Stop();
            timer = TimerHelper.SetTimeOut(() =>
            {
                // Raised above the showing slide before moving, so it covers that slide while
                // sliding in.
                Panel.SetZIndex(boxs[index], 2);
                frame.Start();
            }, StayTime);
        }
        public void Stop()
        {
            frame?.Stop();
            timer?.Stop();
        }
    }
}
