/*
 * Hosts content in a canvas that the user drags vertically with inertia, and turns an overdrag
 * past the top or bottom into a pull-to-refresh or load-more request. A press on the display
 * attaches move and release handlers for one drag. The moves record samples and shift the content
 * with edge resistance, and the release either starts Refresh or LoadMore on an asynchronous
 * delegate call or just animates back. Move picks every animation target, clamping to the bounds
 * and, while status is 1 or 2, holding the top or bottom bar open; the callbacks reset status and
 * call Move again to spring back.
 */
using MelveLor.Animation;
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// DragAndRefresh.xaml 的交互逻辑
    /// </summary>
    [ContentProperty("Display")]
    public partial class DragAndRefresh : UserControl
    {
        public DragAndRefresh()
        {
            InitializeComponent();
            // The handlers are kept in fields so the same delegate instances can later be passed
            // to RemoveHandler.
            MouseDownHandler = new RoutedEventHandler(OnMouseDown);
            MouseMoveHandler = new RoutedEventHandler(OnMouseMove);
            PreviewMouseUpHandler = new RoutedEventHandler(OnPreviewMouseUp);
            // handledEventsToo is true so a press that a child control already handled still
            // starts a drag.
            display.AddHandler(MouseDownEvent, MouseDownHandler, true);
            display.SizeChanged += OnSizeChanged;
        }

        #region 变量

        /// <summary>
        /// 判断变化阈值的具体高度
        /// </summary>
        public double Threshold { get; set; } = 80;

        private bool isEnd = false; // 是否到达底部（不能继续加载）
        private bool canLoadMore = true; // 是否允许加载更多

        private RoutedEventHandler MouseDownHandler;
        private RoutedEventHandler MouseMoveHandler;
        private RoutedEventHandler PreviewMouseUpHandler;
        private FrameAnimation ani;
        /// <summary>
        /// In pixels per second squared: inertia lasts |v| / acceleration seconds, and BeginRefresh
        /// times its animation from it too.
        /// </summary>
        private double acceleration = 600; // 运动加速度（用于拖动结束后的惯性运动）
        /// <summary>
        /// Past either edge each mouse step is scaled by this, e.g. 10 px of travel moves the
        /// content 4 px; the BackEase amplitude is k * 1.5.
        /// </summary>
        private double k = 0.4; // 摩擦力系数（用于边缘阻力系数）
        #endregion

        #region 方法
        public static DependencyProperty DisplayProperty = DependencyProperty.Register("Display", typeof(FrameworkElement), typeof(DragAndRefresh),
            new PropertyMetadata(OnDisplayChanged));

        /// <summary>
        /// 实现ContentProperty
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DragAndRefresh;
            //把内容放入display即可
            control.display.Content = e.NewValue;
        }

        public FrameworkElement Display
        {
            get { return (FrameworkElement)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        /// <summary>
        /// Move reads this to choose where the content rests, and SetTop reads it to keep the
        /// loading text instead of the drag hint.
        /// </summary>
        private int status = 0;//0-空闲 1-刷新状态 2-加载状态
        /// <summary>
        /// One source is shared by refresh and load-more, so starting either cancels the token
        /// passed to the one before.
        /// </summary>
        private CancellationTokenSource cts;

        #endregion

        #region 拖拽

        private List<Tuple<Point, DateTime, double>> points;
        private void OnMouseDown(object sender, RoutedEventArgs e)
        {
            // A shared flag, set here and cleared on release, so while one drag is in progress
            // another press reaching this handler is ignored.
            if (Global.LockerOfDrag)
                return;
            Global.LockerOfDrag = true;
            // Move, release and leave handlers exist only for the length of one drag; leaving the
            // display ends the drag like a release.
            display.AddHandler(MouseMoveEvent, MouseMoveHandler, true);
            display.MouseLeave += OnMouseLeave;
            display.AddHandler(PreviewMouseUpEvent, PreviewMouseUpHandler, true);
            display.AddHandler(MouseLeaveEvent, PreviewMouseUpHandler);

            // Measured against canvas_main, which stays put; against display the pointer would
            // seem to move along with the content.
            Point p = (e as MouseEventArgs).GetPosition(canvas_main); // 相对于panel的偏移量
            double top = Canvas.GetTop(display);

            points = new List<Tuple<Point, DateTime, double>>();
            points.Add(new Tuple<Point, DateTime, double>(p, DateTime.Now, top));

            ani?.Stop(); // 如果正在惯性运动，强行停止运动
        }

        private void OnMouseMove(object sender, RoutedEventArgs e)
        {
            Tuple<Point, DateTime, double> bak = points.Last();
            Point pt = (e as MouseEventArgs).GetPosition(canvas_main); // 注意相对于检测鼠标悬停范围的画布的位置，目的不是为了计算画布上的运动轨迹，而是valueY是相对获取的，不是相对参照物的
            double valueY = 0;
            if ((valueY = pt.Y - bak.Item1.Y) == 0)
                return;
            e.Handled = true;

            //处理边缘阻力
            double top = Canvas.GetTop(display);

            double valueReal = top;
            // Above the top (top > 0) or below the lowest allowed top, minus the height by which
            // the content exceeds canvas_main, the step is scaled by k.
            if (top > 0)
                valueY *= k; // 顶部阻力
            else if (valueReal < -(display.ActualHeight - canvas_main.ActualHeight))
                valueY *= k; // 底部阻力
            valueReal += valueY;

            points.Add(new Tuple<Point, DateTime, double>(pt, DateTime.Now, valueReal));
            // With the press sample counted, the first two moves are recorded without moving the
            // content, and their distance is never applied later.
            if (points.Count <= 3) // 点击后超过3次移动记录才视为拖动行为
                return;
            SetTop(valueReal);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            OnPreviewMouseUp(sender, e);
        }

        private void OnPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            display.RemoveHandler(MouseMoveEvent, MouseMoveHandler);
            display.MouseLeave -= OnMouseLeave;
            display.RemoveHandler(PreviewMouseUpEvent, PreviewMouseUpHandler);
            display.RemoveHandler(MouseLeaveEvent, PreviewMouseUpHandler);
            Global.LockerOfDrag = false;

            // A release after at most two moves leaves the content in place and the event
            // unhandled, so the click goes through.
            if (points.Count <= 3) // 点击后小于3次移动记录，视为单击
                return;

            // Handling the tunnelling preview event keeps children from treating the end of a drag
            // as a click.
            e.Handled = true;

            if (Mouse.Captured != null)
            {
                Mouse.Capture(null);
            }

            // The bar heights come from SetTop, so an overdrag of at least Threshold pixels at
            // either end starts the matching load.
            if (border_top.Height >= Threshold)
                BeginRefreshAuto();
            else if (border_bottom.Height >= Threshold)
                BeginLoadMore();
            else
            {
                // A release short of both thresholds cancels any running load's token and returns
                // to idle.
                cts?.Cancel();
                status = 0;
            }

            #region 计算惯性运动

            Tuple<Point, DateTime, double> lastPoint = points.Last(); // 最后移动时刻记录
            List<Tuple<Point, DateTime, double>> frpoints =
                points
                .Where(q => q.Item2 > lastPoint.Item2.AddMilliseconds(-30))
                .ToList(); // 至移动结束的30毫秒内的移动记录（将采用此刻数据在惯性运动中持续运动）
            if (frpoints.Count == 1 || frpoints.First().Item2 == lastPoint.Item2) //没有惯性，直接微调
            {
                // Even without inertia (also when all samples share one clock tick, so no time
                // passed), Move still runs so the content springs back inside its bounds or to the
                // refresh position.
                Move(0, 0.3);
                return;
            }
            Tuple<Point, DateTime, double> firstPoint = frpoints.First(); // 最早移动时刻记录

            double dbSecond = (lastPoint.Item2 - firstPoint.Item2).TotalSeconds; // 时间间隔（秒）
            double dbYOffset = lastPoint.Item3 - firstPoint.Item3; // 移动偏移量

            // Example: the top moved from -100 to -130 in 0.02 s, so v = -1500 px/s, t = 2.5 s and
            // the coast v / 2 * t = -1875 px; Move caps the duration at 0.6 s and clamps the
            // target.
            double v = dbYOffset / dbSecond; // 移动速度
            double t = Math.Abs(v / acceleration); // 惯性方向移动时间（秒）
            double dbYOffsetReal = v / 2 * t; // 惯性方向的偏移量
            #endregion

            Move(dbYOffsetReal, t);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //剩余的空间大于0的时候需要移动（向上）
            if (e.HeightChanged == false || (ani != null && ani.IsCompleted == false))
                return;
            double h = e.PreviousSize.Height - e.NewSize.Height;
            if (h < 0)
                return;
            // h is the height lost; e.g. a 50 px shrink with top -200 targets -150, which Move
            // clamps to the new bounds. Growth and running animations are skipped.
            Move(h, 0.3);
        }

        /// <summary>
        /// 开始刷新
        /// </summary>
        private void BeginRefreshAuto()
        {
            // Starts no animation: the release handler calls Move next, and Move sees status 1 and
            // holds the top bar at Threshold.
            if (Refresh == null)
                return;
            //正在加载
            status = 1;
            txt_top.Text = "正在加载...";
            cts?.Cancel();
            cts = new CancellationTokenSource();
            // Delegate BeginInvoke runs Refresh asynchronously, and RefreshCallback runs when it
            // ends, off the UI thread.
            Refresh.BeginInvoke(cts.Token, RefreshCallback, null);
        }

        public void BeginRefresh()
        {
            if (Refresh == null)
                return;
            //正在加载
            status = 1;
            txt_top.Text = "正在加载...";
            //设置加载动画
            double top = Canvas.GetTop(display);
            // Refresh without a drag; the travel time from rest is sqrt(2 * |offset| /
            // acceleration), e.g. from top 0 with Threshold 80, sqrt(160 / 600) ≈ 0.52 s. Move
            // still targets Threshold because status is 1.
            double offset = Threshold - top;
            double dueTime = Math.Sqrt(Math.Abs(offset * 2 / acceleration));
            Move(offset, dueTime);
            //加载数据
            cts?.Cancel();
            cts = new CancellationTokenSource();
            Refresh.BeginInvoke(cts.Token, RefreshCallback, null);
        }

        public void BeginLoadMore()
        {
            if (CanLoadMore == false || IsEnd == true || LoadMore == null)
                return;
            status = 2;
            txt_bottom.Text = "正在加载...";
            cts?.Cancel();
            cts = new CancellationTokenSource();
            LoadMore.BeginInvoke(cts.Token, LoadMoreCallback, null);
        }

        public void Move(double len, double dueTime = 0.3)
        {
            // The target is top + len, then adjusted by the steps below, where later steps
            // override earlier ones.
            ani?.Stop();
            double top = Canvas.GetTop(display);
            ani = new FrameAnimation()
            {
                Duration = TimeSpan.FromSeconds(Math.Min(0.6, dueTime)),
                From = top,
                To = top + len,
                NewFrame = value =>
                {
                    SetTop(value);
                }
            };
            //当触碰边界时，用BackEase实现回弹波动效果
            if (ani.To > 0) //回弹至0
            {
                ani.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = k * 1.5 };
                ani.To = 0;
            }
            else if (display.ActualHeight > canvas_main.ActualHeight && ani.To < -(display.ActualHeight - canvas_main.ActualHeight)) //回弹至当前底部最大偏移位置
            {
                ani.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = k * 1.5 };
                ani.To = -(display.ActualHeight - canvas_main.ActualHeight);
            }
            else
                ani.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }; //修改缓动函数
            // Content no taller than canvas_main has nothing to scroll and rests at 0 unless a
            // load is running.
            if (display.ActualHeight <= canvas_main.ActualHeight) //内容高度不超过画布高度
                ani.To = 0;
            // Checked last so a running refresh or load keeps its bar open over any clamp above.
            if (status == 1) //当正在刷新时,设置动画位移
            {
                ani.To = Threshold;
            }
            else if (status == 2) //当正在加载时设置动画位移
            {
                // Rests Threshold pixels below the bottom bound, leaving the bottom bar visible at
                // full height.
                ani.To = -(display.ActualHeight - canvas_main.ActualHeight) - Threshold;
            }
            ani.Start();
        }

        private void SetTop(double value)
        {

            Canvas.SetTop(display, value);
            if (value > 0)
            {
                border_top.Height = value; // 顶部刷新栏的高度
                if (status != 1)
                    txt_top.Text = border_top.Height >= Threshold ? "释放立即刷新" : "下拉刷新";
            }
            else if (value < -(display.ActualHeight - canvas_main.ActualHeight))
            {
                // Overshoot below the bottom bound, e.g. display 1000 px in a 600 px canvas gives
                // bound -400, so top -450 makes the bar 50 px.
                border_bottom.Height = -(value + (display.ActualHeight - canvas_main.ActualHeight));
                if (CanLoadMore && !IsEnd && status != 2)
                    txt_bottom.Text = border_bottom.Height >= Threshold ? "释放立即加载" : "上拉加载更多";
            }
            else
                border_top.Height = border_bottom.Height = 0;
        }
        #endregion

        #region 刷新
        /// <summary>
        /// 刷新
        /// </summary>
        public Func<CancellationToken, Tuple<bool, ResultInfo<Tuple<int, bool>>>> Refresh { get; set; }
        /// <summary>
        /// 刷新完成
        /// </summary>
        public Action<ResultInfo<Tuple<int, bool>>> RefreshCompleted { get; set; }
        private void RefreshCallback(IAsyncResult ar)
        {
            // Item1 of the delegate's result set to true makes the callback drop the result.
            var result = Refresh.EndInvoke(ar);
            DispatcherHelper.Invoke(() =>
            {
                if (result.Item1) //已取消
                    return;
                ResultInfo<Tuple<int, bool>> res = result.Item2;
                // A failed result sets IsEnd false; Data is read only when IsSucc is true.
                IsEnd = res.IsSucc && res.Data.Item2;

                //开始回弹
                status = 0;
                Move(-Canvas.GetTop(display), 0.3);

                RefreshCompleted?.Invoke(res);
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion

        #region 加载更多
        /// <summary>
        /// 加载更多
        /// </summary>
        public Func<CancellationToken, Tuple<bool, ResultInfo<Tuple<int, bool>>>> LoadMore { get; set; }
        /// <summary>
        /// 是否到达底部
        /// </summary>
        public bool IsEnd
        {
            get { return isEnd; }
            set
            {
                if (isEnd == value)
                    return;
                isEnd = value;
                OnIsEnd();
            }
        }
        /// <summary>
        /// 底部状态发生变化
        /// </summary>
        private void OnIsEnd()
        {
            txt_bottom.Text = IsEnd ? "已到底部" : "上拉加载更多";
        }
        /// <summary>
        /// 是否可以继续加载更多
        /// </summary>
        public bool CanLoadMore
        {
            get { return canLoadMore; }
            set
            {
                if (canLoadMore == value)
                    return;
                canLoadMore = value;
                txt_bottom.Text = value == true ? "下拉加载更多" : "已到底部";
            }
        }
        /// <summary>
        /// 加载完成
        /// </summary>
        public Action<ResultInfo<Tuple<int, bool>>> LoadMoreCompleted { get; set; }
        private void LoadMoreCallback(IAsyncResult ar)
        {
            var result = LoadMore.EndInvoke(ar);
            DispatcherHelper.Invoke(() =>
            {
                if (result.Item1) //已取消
                    return;
                ResultInfo<Tuple<int, bool>> res = result.Item2;
                IsEnd = res.IsSucc && res.Data.Item2;
                //回弹
                status = 0;
                // With status 0, a target below the bottom bound is clamped back to it; if the
                // loaded items grew the content enough, the position is kept instead.
                Move(0, 0.3);
                LoadMoreCompleted?.Invoke(res);
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        #endregion
    }
}
