/*
 * Lets the user drag a ScrollViewer's content with the left mouse button and, on release, keeps it
 * gliding with a slowing animation. A press on the attached control hooks move, leave and release
 * handlers for that one drag. Each move scrolls by the pointer's change and records a timed
 * sample. Release or leave unhooks them and turns the last 30 ms of samples into a glide speed.
 * The shared Global.LockerOfDrag flag is set for the whole press so that only one drag behavior
 * reacts at a time; it is cleared on release, or at once when the press lands on a ScrollBar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using MelveLor.Animation;
using Selvania.Common;
using System.Windows.Input;

namespace MelveLor.View.Behaviors
{
    /// <summary>
    /// 滚动条拖动的行为的类
    /// </summary>
    public sealed class DragOnScrollViewer : Behavior<ScrollViewer>
    {
        /// <summary>
        /// scroll is the viewer whose offsets change; attachCtrl is where the mouse handlers live,
        /// which is either the viewer itself or the FlowDocumentScrollViewer whose template holds
        /// it.
        /// </summary>
        ScrollViewer scroll;
        Control attachCtrl;
        /// <summary>
        /// The delegates are kept in fields so the same instances can later be passed to
        /// RemoveHandler.
        /// </summary>
        private RoutedEventHandler HandlerOfMouseDown;
        private RoutedEventHandler HandlerOfPreviewMouseMove;
        private RoutedEventHandler HandlerOfPreviewMouseLeftButtonUp;
        //标注，是否该控件可以进行纵向拖动
        public bool CanVerticalDrag { get; set; }

        //标注，是否该控件可以进行横向拖动
        public bool CanHorizontalDrag { get; set; }

        /// <summary>
        /// Acceleration is the deceleration for the glide after release, in pixels per second
        /// squared. Glide time is |speed| / Acceleration, so a larger value gives a shorter glide.
        /// </summary>
        public double Acceleration { get; set; } = 600;
        /// <summary>
        /// 构造函数
        /// </summary>
        public DragOnScrollViewer()
        {
        }

        /// <summary>
        /// 附加到事件时
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.attachCtrl = this.scroll = this.AssociatedObject;
            // The press handler is hooked only when at least one axis has drag enabled and a
            // scroll bar that is not Disabled. The flags are read once here, so changing them
            // later neither adds nor removes it.
            if (scroll.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled && CanHorizontalDrag || scroll.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled && CanVerticalDrag)
            {
                //解决，FlowDocumentScrollViewer模板中的 Hyperlink 无法进行Click拖动问题
                if (scroll.TemplatedParent is FlowDocumentScrollViewer fs) this.attachCtrl = fs;

                this.HandlerOfMouseDown = new RoutedEventHandler(OnMouseDown);
                this.HandlerOfPreviewMouseMove = new RoutedEventHandler(OnPreviewMouseMove);
                this.HandlerOfPreviewMouseLeftButtonUp = new RoutedEventHandler(OnPreviewMouseLeftButtonUp);

                // Passing true also delivers presses that child controls have already marked
                // handled, so a drag can start over them too.
                this.attachCtrl.AddHandler(UIElement.MouseLeftButtonDownEvent, this.HandlerOfMouseDown, true);
            }
        }
        /// <summary>
        /// 分离事件时
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            // The handler exists only when a drag axis was enabled at attach.
            if (this.HandlerOfMouseDown != null) this.attachCtrl.RemoveHandler(UIElement.MouseLeftButtonDownEvent, this.HandlerOfMouseDown);
        }

        /// <summary>
        /// animation is the glide now running, if any. points holds the pointer positions of the
        /// current press, each with the time it was recorded.
        /// </summary>
        FrameStoryboard animation;
        List<KeyValuePair<Point, DateTime>> points;

        /// <summary>
        /// 按下鼠标左键时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseDown(object sender, RoutedEventArgs e)
        {
            if (Global.LockerOfDrag) return;//有其他滚动正在进行，立刻阻止。
            Global.LockerOfDrag = true;

            //如果是对ScrollBar添加MouseDown事件，阻止这个事件，让ScrollBar自己处理。
            if (e.Source is FrameworkElement fe)
            {
                // Presses inside a ScrollBar's template are left to the bar itself. No release
                // handler is hooked for them, so the lock is cleared here.
                var t = TreeHelper.FindTemplatedParent<ScrollBar>(fe);
                if (t != null) { Global.LockerOfDrag = false; return; }
            }

            // These handlers last only for this press. They are removed together in
            // OnPreviewMouseLeftButtonUp, which leaving the control also runs.
            this.attachCtrl.AddHandler(UIElement.PreviewMouseMoveEvent, this.HandlerOfPreviewMouseMove, true);
            this.attachCtrl.MouseLeave += this.OnMouseLeave;
            this.attachCtrl.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, this.HandlerOfPreviewMouseLeftButtonUp, true);
            attachCtrl.ManipulationBoundaryFeedback += OnManipulationBoundaryFeedback;

            // Each press starts a fresh sample list, dropping the previous drag's samples.
            Point point = (e as MouseEventArgs).GetPosition(this.scroll);
            points =
            [
                new(point, DateTime.Now),
            ];

            // Stopping a running glide lets the new drag start from the offset the glide had
            // reached.
            animation?.Stop();
        }
        /// <summary>
        /// 滚动条进行拖动时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewMouseMove(object sender, RoutedEventArgs e)
        {
            // Each move is measured from the last recorded sample. An unchanged position is
            // skipped, so no duplicate samples are stored.
            var prevPos = points.Last();
            Point p = (e as MouseEventArgs).GetPosition(this.scroll);
            if (p == prevPos.Key) return;
            points.Add(new(p, DateTime.Now));

            //这里要注意，拖动要分开横纵坐标，不能随意更改。
            if (this.CanHorizontalDrag)
            {
                // The offset grows by previous minus current position, so the content follows the
                // pointer: moving the pointer 10 px left raises HorizontalOffset by 10.
                double x = prevPos.Key.X - p.X;
                if (x != 0)
                {
                    // Handled is set only when an enabled axis actually moved.
                    e.Handled = true;
                    this.scroll.ScrollToHorizontalOffset(this.scroll.HorizontalOffset + x);
                }
            }

            if (this.CanVerticalDrag)
            {
                double y = prevPos.Key.Y - p.Y;
                if (y != 0)
                {
                    e.Handled = true;
                    this.scroll.ScrollToVerticalOffset(this.scroll.VerticalOffset + y);
                }
            }
        }

        private void OnMouseLeave(object sender, RoutedEventArgs e)
        {
            OnPreviewMouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// 滚动条进行拖动开始惯性滑动时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            attachCtrl.RemoveHandler(UIElement.PreviewMouseMoveEvent, this.HandlerOfPreviewMouseMove);
            attachCtrl.MouseLeave -= OnMouseLeave;
            attachCtrl.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, this.HandlerOfPreviewMouseLeftButtonUp);
            attachCtrl.ManipulationBoundaryFeedback -= OnManipulationBoundaryFeedback;

            Global.LockerOfDrag = false;

            // A single sample means the pointer never moved, so the release is left unhandled and
            // acts as a plain click.
            if (points.Count == 1) return;
            e.Handled = true;

            if (Mouse.Captured != null) Mouse.Capture(null);

            var last = points.Last();
            // Release speed uses only samples from the last 30 ms. With fewer than two such
            // samples, or all on one clock tick (no time span), there is no glide.
            var temp = points.Where(q => q.Value > last.Value.AddMilliseconds(-30)).ToList();
            if (temp.Count < 2 || temp.First().Value == last.Value) return;

            var first = temp.First();

            // t is the span of the recent samples in seconds. x and y are first minus last
            // position, the same sign rule as in the move handler.
            double t = (last.Value - first.Value).TotalSeconds;
            double x = first.Key.X - last.Key.X;
            double y = first.Key.Y - last.Key.Y;

            animation = new FrameStoryboard();
            if (x != 0 && this.CanHorizontalDrag)
            {
                // Example: 30 px in 0.03 s gives v = 1000 px/s. With Acceleration = 600 the glide
                // lasts about 1.67 s and travels v·|v|/(2·Acceleration) ≈ 833 px, at an average speed
                // of v/2.
                double v = x / t;
                double time = Math.Abs(v / Acceleration);
                double path = v / 2;
                double len = path * time;
                // If the glide would pass an end of the range, it is cut to stop there, and time
                // is recomputed at the same average speed path. At offset 900 with ScrollableWidth
                // 1000 and v = 1000, len 833 becomes 100 and time becomes 100 / 500 = 0.2 s.
                if (len + scroll.HorizontalOffset > scroll.ScrollableWidth)
                {
                    len = scroll.ScrollableWidth - scroll.HorizontalOffset;
                    time = len / path;
                }
                else if (len + scroll.HorizontalOffset < 0)
                {
                    len = -scroll.HorizontalOffset;
                    time = len / path;
                }
                // The power-3 ease-out starts fast and slows to a stop at To.
                FrameAnimation frame = new ()
                {
                    From = scroll.HorizontalOffset,
                    To = scroll.HorizontalOffset + len,
                    Duration = TimeSpan.FromSeconds(time),
                    EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseOut, Power = 3 },
                    NewFrame = (value) =>
                    {
                        scroll.ScrollToHorizontalOffset(value);
                    }
                };
                animation.Children.Add(frame);
            }
            // The vertical glide repeats the horizontal steps using VerticalOffset and
            // ScrollableHeight. When both axes moved, both glides run in the same storyboard.
            if (y != 0 && this.CanVerticalDrag)
            {
                double v = y / t;
                double time = Math.Abs(v / Acceleration);
                double path = v / 2;
                double len = path * time;
                if (len + scroll.VerticalOffset > scroll.ScrollableHeight)
                {
                    len = scroll.ScrollableHeight - scroll.VerticalOffset;
                    time = len / path;
                }
                else if (len + scroll.VerticalOffset < 0)
                {
                    len = -scroll.VerticalOffset;
                    time = len / path;
                }
                FrameAnimation frame = new()
                {
                    From = scroll.VerticalOffset,
                    To = scroll.VerticalOffset + len,
                    Duration = TimeSpan.FromSeconds(time),
                    EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseOut, Power = 3 },
                    NewFrame = (value) =>
                    {
                        scroll.ScrollToVerticalOffset(value);
                    }
                };
                animation.Children.Add(frame);
            }
            animation.Start();
        }
        /// <summary>
        /// Marking boundary feedback handled keeps a touch manipulation that reaches the end of the
        /// range from moving the window.
        /// </summary>
        private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
