/*
 * Lets the user drag an element sideways inside its parent Canvas by changing Canvas.Left, then
 * glides it after release and keeps it within bounds. Mouse down hooks move, release and leave
 * handlers and starts a list of timed samples. Moves shift Left by the pointer's change, and the
 * release turns the last 30 ms of samples into a glide distance. Every glide, resize and MoveTo
 * call ends in Move, which clamps the target to the edges and, when Columns is set, snaps it to
 * the nearest column. Global.LockerOfDrag keeps other drag behaviors out while a press is active.
 */
using Selvania.Common;
using MelveLor.Animation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace MelveLor.View.Behaviors
{
    /// <summary>
    /// 画布滚动的行为的类
    /// </summary>
    public sealed class HorizontalScrollInCanvas : Behavior<FrameworkElement>
    {
        Canvas Canvas;
        RoutedEventHandler MouseDownHandler;
        RoutedEventHandler MouseMoveHandler;
        RoutedEventHandler PreviewMouseUpHandler;
        List<KeyValuePair<Point, DateTime>> points;
        FrameAnimation ani;

        /// <summary>
        /// Deceleration in pixels per second squared for the glide, used as Acceleration is in
        /// DragOnScrollViewer.
        /// </summary>
        double acceleration = 600;
        /// <summary>
        /// The handlers are created once, so the same delegates can later be removed.
        /// </summary>
        public HorizontalScrollInCanvas()
        {
            MouseDownHandler = new RoutedEventHandler(OnMouseDown);
            MouseMoveHandler = new RoutedEventHandler(OnMouseMove);
            PreviewMouseUpHandler = new RoutedEventHandler(OnPreviewMouseUp);
        }
        protected override void OnAttached()
        {
            base.OnAttached();

            // Only an element whose logical parent is a Canvas is handled. Otherwise nothing is
            // hooked and detaching does nothing.
            Canvas = LogicalTreeHelper.GetParent(AssociatedObject) as Canvas;
            if (Canvas == null) return;

            //如果Canvas.Left的值是NaN,需要先随便赋个值，否则拖动不能计算增减。
            if (double.IsNaN(Canvas.GetLeft(AssociatedObject))) Canvas.SetLeft(AssociatedObject, 0);

            // Passing true also delivers presses that child controls have already marked handled.
            AssociatedObject.AddHandler(UIElement.MouseDownEvent, MouseDownHandler, true);
            AssociatedObject.SizeChanged += OnSizeChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (Canvas == null) return;

            AssociatedObject.RemoveHandler(UIElement.MouseDownEvent, MouseDownHandler);
            AssociatedObject.RemoveHandler(UIElement.MouseMoveEvent, MouseMoveHandler);
            AssociatedObject.MouseLeave -= OnMouseLeave;
            AssociatedObject.RemoveHandler(UIElement.PreviewMouseUpEvent, PreviewMouseUpHandler);
            AssociatedObject.RemoveHandler(UIElement.MouseLeaveEvent, PreviewMouseUpHandler);
            AssociatedObject.SizeChanged -= OnSizeChanged;
        }

        void OnMouseDown(object sender, RoutedEventArgs e)
        {
            if (Global.LockerOfDrag) return;//有其他滚动正在进行，立刻阻止。
            Global.LockerOfDrag = true;

            AssociatedObject.AddHandler(UIElement.MouseMoveEvent, MouseMoveHandler, true);
            AssociatedObject.MouseLeave += OnMouseLeave;
            AssociatedObject.AddHandler(UIElement.PreviewMouseUpEvent, PreviewMouseUpHandler, true);
            AssociatedObject.AddHandler(UIElement.MouseLeaveEvent, PreviewMouseUpHandler);

            // Positions are taken relative to the Canvas, which itself does not move, so they stay
            // comparable while the element shifts.
            Point p = (e as MouseEventArgs).GetPosition(Canvas);
            points =
            [
                new KeyValuePair<Point, DateTime>(p, DateTime.Now)
            ];

            ani?.Stop();
        }

        void OnMouseMove(object sender, RoutedEventArgs e)
        {
            var prev = points.Last();
            var p = (e as MouseEventArgs).GetPosition(Canvas);
            double x;
            // Only horizontal change counts; a move with the same X is neither recorded nor
            // handled.
            if ((x = p.X - prev.Key.X) == 0) return;
            e.Handled = true;

            points.Add(new KeyValuePair<Point, DateTime>(p, DateTime.Now));
            // The press and the next two samples only record. The element starts moving with the
            // fourth sample, so a press with up to two small moves does not shift it.
            if (points.Count <= 3) return;

            double left = Canvas.GetLeft(AssociatedObject);
            Canvas.SetLeft(AssociatedObject, left + x);
        }
        /// <summary>
        /// Each entry c in Columns is a resting point where Left = -c. IndexOfColumn is the column
        /// that Move last snapped to, and it is set only there.
        /// </summary>
        public List<double> Columns { get; set; }
        public int IndexOfColumn { get; set; }

        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            OnPreviewMouseUp(sender, e);
        }

        void OnPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            AssociatedObject.RemoveHandler(UIElement.MouseMoveEvent, MouseMoveHandler);
            AssociatedObject.MouseLeave -= OnMouseLeave;
            AssociatedObject.RemoveHandler(UIElement.PreviewMouseUpEvent, PreviewMouseUpHandler);
            AssociatedObject.RemoveHandler(UIElement.MouseLeaveEvent, PreviewMouseUpHandler);

            Global.LockerOfDrag = false;

            // With three or fewer samples the element never moved, so the release is left
            // unhandled, like a click.
            if (points.Count <= 3) return;
            e.Handled = true;

            if (Mouse.Captured != null) Mouse.Capture(null);

            var last = points.Last();
            var temp = points.Where(q => q.Value > last.Value.AddMilliseconds(-30)).ToList();
            if (temp.Count < 2 || temp.First().Value == last.Value)
            {
                // No recent samples means the pointer had stopped; samples all on one clock tick
                // give no time span. A zero move still clamps to the bounds and snaps to the
                // nearest column.
                Move(0, 0.3);
                return;
            }

            var first = temp.First();
            double t = (last.Value - first.Value).TotalSeconds;
            // x is last minus first, the pointer's own direction, because Left moves with the
            // pointer rather than against it as a scroll offset does.
            double x = last.Key.X - first.Key.X;

            double v = x / t; //变速度

            //正常计算需要的时间和路程
            double time = Math.Abs(v / acceleration);
            double path = v / 2;
            double len = path * time;

            //实际的时间
            Move(len, time);
        }

        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.WidthChanged) return;
            // A shrink in width gives a positive len that moves the element right by the lost
            // width. For example, going from 800 to 600 adds 200 to Left, and Move then clamps the
            // result into range.
            double len = e.PreviousSize.Width - e.NewSize.Width;
            Move(len, 0.3);
        }
        /// <summary>
        /// len is relative to the current Left. The target is clamped to the range from -(element
        /// width - canvas width) to 0, with a BackEase overshoot when clamping happened and a
        /// CubicEase otherwise. An element no wider than the canvas always goes to 0.
        /// </summary>
        public void Move(double len, double dueTime = 0.3)
        {
            ani?.Stop();
            double from = Canvas.GetLeft(AssociatedObject);
            ani = new FrameAnimation()
            {
                Duration = TimeSpan.FromSeconds(Math.Min(0.6, dueTime)),
                From = from,
                To = from + len,
                NewFrame = (value) =>
                {
                    Canvas.SetLeft(AssociatedObject, value);
                },
            };

            if (ani.To > 0)
            {
                ani.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut };
                ani.To = 0;
            }
            else if (AssociatedObject.RenderSize.Width > Canvas.ActualWidth && ani.To < -(AssociatedObject.RenderSize.Width - Canvas.ActualWidth))
            {
                ani.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut };
                ani.To = -(AssociatedObject.RenderSize.Width - Canvas.ActualWidth);
            }
            else ani.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut };

            if (AssociatedObject.RenderSize.Width <= Canvas.ActualWidth) ani.To = 0;

            // Snapping picks the column whose negated offset is closest to the target. With
            // Columns [0, 200, 400] and To = -250, the distances are 250, 50 and 150, so To
            // becomes -200 and IndexOfColumn becomes 1.
            if (Columns != null && Columns.Count > 0)
            {
                int index = 0;
                double min = Math.Abs(-Columns[0] - ani.To);
                for (int i = 1; i < Columns.Count; i++)
                {
                    double v = Math.Abs(-Columns[i] - ani.To);
                    if (v < min)
                    {
                        min = v;
                        index = i;
                    }
                }
                ani.To = -Columns[index];
                IndexOfColumn = index;
            }
            ani.Start();
        }
        public void Next()
        {
            MoveTo(IndexOfColumn + 1, 0.3);
        }
        public void Prev()
        {
            MoveTo(IndexOfColumn - 1, 0.3);
        }
        public void MoveTo(int index, double dueTime = 0.3)
        {
            // Indices outside Columns, and the current index, are ignored, so Next and Prev stop
            // at the ends instead of wrapping.
            if (index < 0 || IndexOfColumn == index || Columns == null || Columns.Count - 1 < index) return;
            double value = -Columns[index];
            double current = Canvas.GetLeft(AssociatedObject);
            // d is the distance from the current Left to the column, so Move's snapping lands
            // exactly on it.
            double d = value - current;
            Move(d, dueTime);
        }
    }
}
