/*
 * Lets the user drag an element vertically inside its parent Canvas by changing Canvas.Top, then
 * keeps it gliding for a moment after the button is released. A press records timestamped
 * positions and hooks move, release and leave handlers. Moves shift Top by each vertical step.
 * Release derives a speed from the last 30 ms of points and passes a distance and duration to
 * Move. Move animates Top, keeps the element inside the Canvas and, when Rows is set, snaps to the
 * nearest row. The shared Global.LockerOfDrag flag makes a press ignored while another drag holds
 * it, and Next, Prev and MoveTo reuse Move.
 */
using MelveLor.Animation;
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace MelveLor.View.Behaviors
{
    /// <summary>
    /// 支持在Canvas中纵向的鼠标拖动式滚动. 并且支持惯性，行滑动边界检测
    /// </summary>
    public sealed class VerticalScrollInCanvas : System.Windows.Interactivity.Behavior<FrameworkElement>
    {
        /// <summary>
        /// Row positions as positive distances from the top; scrolling to row i sets Top to
        /// -Rows[i].
        /// </summary>
        public List<double> Rows { set; get; }
        /// <summary>
        /// Written by Move after row snapping and read by Next, Prev and MoveTo.
        /// </summary>
        public int IndexOfRow { set; get; }

        /// <summary>
        /// The direct logical parent, found at attach time; when it is not a Canvas, no handlers
        /// are hooked.
        /// </summary>
        private Canvas Canvas;
        /// <summary>
        /// Handlers are kept as fields so RemoveHandler can detach the same delegate instances
        /// later.
        /// </summary>
        private RoutedEventHandler MouseDownHandler;
        private RoutedEventHandler MouseMoveHandler;
        private RoutedEventHandler PreviewMouseUpHandler;

        /// <summary>
        /// Positions relative to the Canvas, each with its time, recreated on every press.
        /// </summary>
        private List<KeyValuePair<Point, DateTime>> points;

        /// <summary>
        /// 目标滚动加速度
        /// </summary>
        private double acceleration = 600;


        /// <summary>
        /// The running glide animation, stopped before a new one starts so two animations never
        /// write Top at once.
        /// </summary>
        MelveLor.Animation.FrameAnimation ani;

        public VerticalScrollInCanvas()
        {
            MouseDownHandler = new RoutedEventHandler(OnMouseDown);
            MouseMoveHandler = new RoutedEventHandler(OnMouseMove);
            PreviewMouseUpHandler = new RoutedEventHandler(OnPreviewMouseUp);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            Canvas = LogicalTreeHelper.GetParent(AssociatedObject) as Canvas;

            if (Canvas == null) return;
            // An unset Top reads as NaN and would make every later Top + len sum NaN, so it starts
            // at 0.
            if (double.IsNaN(Canvas.GetTop(AssociatedObject))) Canvas.SetTop(AssociatedObject, 0);

            // Passing true means presses already handled by child controls still start a drag.
            AssociatedObject.AddHandler(UIElement.MouseDownEvent, MouseDownHandler, true);
            AssociatedObject.SizeChanged += OnSizeChanged;
        }




        #region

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


        #region 鼠标按下

        /// <summary>
        /// 鼠标按下时, 记录一次坐标[位置][时间]
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseDown(object sender, RoutedEventArgs e)
        {
            // The flag is global, so a press here is ignored while any drag holds it, and it is
            // cleared on release.
            if (Global.LockerOfDrag)
                return;
            else
                Global.LockerOfDrag = true;

            // Move, release and leave handlers live only for one drag; leaving the element ends
            // the drag just as a release would.
            AssociatedObject.AddHandler(UIElement.MouseMoveEvent, MouseMoveHandler, true);
            AssociatedObject.MouseLeave += OnMouseLeave;
            AssociatedObject.AddHandler(UIElement.PreviewMouseUpEvent, PreviewMouseUpHandler, true);
            AssociatedObject.AddHandler(UIElement.MouseLeaveEvent, PreviewMouseUpHandler);

            MouseEventArgs input = e as MouseEventArgs;
            Point pos = input.GetPosition(Canvas);

            points = new List<KeyValuePair<Point, DateTime>>();
            points.Add(new KeyValuePair<Point, DateTime>(pos, DateTime.Now));

            //如果正在盘动，强行结束
            ani?.Stop();
        }

        
        #endregion

        #region 鼠标移动
        /// <summary>
        /// 鼠标移动时，改变一次Canvas.Top坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseMove(object sender, RoutedEventArgs e)
        {
            // The last stored point is the previous move, so len below is the step since that
            // event.
            var last = points.Last();
            MouseEventArgs input = e as MouseEventArgs;
            Point pos = input.GetPosition(Canvas);
            double len = 0;
            //垂直移动的距离
            if ((len = pos.Y - last.Key.Y) == 0)
                return;

            //设置，阻止冒泡，在ListBox中不会滚动DataTemplate，由于Behavior依附于DataTemplate，如果放任冒泡事件，会导致滚轮不仅仅滚动List本身，还会叠加滚轮滚动DataTemplate
            e.Handled = true;


            points.Add(new KeyValuePair<Point, DateTime>(pos, DateTime.Now));

            //给移动手势一点点的小犹豫
            if (points.Count <= 3)
                return;

            // Only from the fourth point on is the step applied. For a press at Y=100 and moves to
            // 102, 104 and 110, Top first changes by 6, and the earlier steps are dropped, not
            // added up.
            var top = Canvas.GetTop(AssociatedObject);

            Canvas.SetTop(AssociatedObject, top + len);
        }
        #endregion

        #region 鼠标离开
        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            OnPreviewMouseUp(sender, e);
        }
        #endregion

        #region 鼠标抬起
        /// <summary>
        /// 鼠标抬起时(松开时)， 
        /// 
        /// 修改取值范围，
        /// 
        /// 并且计算出当前的瞬间目标加速度，启动惯性滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            // Handlers are removed and the lock released before the threshold check, so even a
            // plain click ends the drag.
            AssociatedObject.RemoveHandler(UIElement.MouseMoveEvent, MouseMoveHandler);
            AssociatedObject.MouseLeave -= OnMouseLeave;
            AssociatedObject.RemoveHandler(UIElement.PreviewMouseUpEvent, PreviewMouseUpHandler);
            AssociatedObject.RemoveHandler(UIElement.MouseLeaveEvent, PreviewMouseUpHandler);
            Global.LockerOfDrag = false;



            //给移动手势一点点的小犹豫
            if (points.Count <= 3)
                return;

            // Only a real drag marks the release handled, leaving short clicks for other handlers.
            e.Handled = true;

            if (Mouse.Captured != null)
                Mouse.Capture(null);

            var last = points.Last();

            //之前的距离集合，仅限于30毫秒之内的移动. [感觉之前的距离没有太多的意义.只要一直保持移动性，就可以继续加速，由于针对的是瞬间速度，那么很少的移动距离也应该就足够了,针对100个像素的错误稳差]
            var recent = points.Where(q => q.Value > last.Value.AddMilliseconds(-30)).ToList();

            //点数不足时无法计算加速度；所有点在同一时钟刻度内时，时间差为0，同样无法计算
            if (recent.Count < 2 || recent.First().Value == last.Value)
            {
                //给了极短的惯性效果
                Move(0, 0.3);
                return;
            }

            // For 12 px down in 20 ms, v = 600 px/s, t = 600/600 = 1 s and len = 300 * 1 = 300 px;
            // Move then caps the duration at 0.6 s.
            var first = recent.First();

            //[获得 目标位置到现在移动结束的 时间差]
            var ds = (last.Value - first.Value).TotalSeconds;
            var y = last.Key.Y - first.Key.Y;
            // Pixels per second, with the sign giving the direction of the glide.
            var v = y / ds;

            //求 加速度
            var t = Math.Abs(v / acceleration);

            //使用 Vt=Y/t=v0+1/2*a*t

            var path = v / 2;//因为减速到0

            

            // Distance for an even slowdown to zero is the average speed (half of v) times t.
            var len = path * t;

            Move(len, t);
        }
        #endregion







        #endregion



        /// <summary>
        /// 如果大小发生了改变，计算修改量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.HeightChanged)
                return;

            // Shrinking by 50 px gives +50, moving the element down, and Move's bounds then decide
            // the final Top.
            var len = e.PreviousSize.Height - e.NewSize.Height;

            Move(len, 0.3);
        }


        /// <summary>
        /// 垂直偏移一段坐标
        /// </summary>
        /// <param name="len">坐标偏移量，区域值</param>
        /// <param name="dueTime">时间</param>
        public void Move(double len, double dueTime = 0.3)
        {
            //先停止手上正在盘动的行为
            ani?.Stop();

            // The animation always starts from the current Top, so an interrupted glide continues
            // smoothly.
            var top = Canvas.GetTop(AssociatedObject);

            // Duration is capped at 0.6 s, whatever dueTime is passed.
            ani = new Animation.FrameAnimation()
            {
                Duration = TimeSpan.FromSeconds(Math.Min(0.6, dueTime)),
                From = top,
                To = top + len,
                NewFrame = value =>
                {
                    Canvas.SetTop(AssociatedObject, value);
                }
            };
            
            //边界计算
            if (ani.To > 0)
            {
                // BackEase overshoots and settles back, giving a bounce at the top edge.
                ani.EasingFunction = new BackEase {  EasingMode = EasingMode.EaseOut };
                ani.To = 0;
            }
            //Canvas.ActualHeight即为Canvas的大小范围
            else if (AssociatedObject.RenderSize.Height > Canvas.ActualHeight && ani.To < -(AssociatedObject.RenderSize.Height - Canvas.ActualHeight))
            {
                ani.EasingFunction = new BackEase { EasingMode = EasingMode.EaseOut };
                // For an element 1000 px high in a 400 px Canvas the lowest Top is -600, so a
                // target of -700 becomes -600.
                ani.To = -(AssociatedObject.RenderSize.Height - Canvas.ActualHeight);
            }
            else
                ani.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut };

            // An element that fits in the Canvas always returns to Top 0.
            if (AssociatedObject.RenderSize.Height <= Canvas.ActualHeight)
                ani.To = 0;

            //需要滑向某行，附加滑行动画值
            if (Rows != null && Rows.Count > 0)
            {
                // Row snapping runs after the bounds, so a row position outside them is used as
                // is.
                int idx = 0;
                var pixMin = Math.Abs(-Rows[0] - ani.To);

                for (int i = 1; i < Rows.Count; i++)
                {
                    var pix = Math.Abs(-Rows[i] - ani.To);
                    // A strict comparison keeps the earlier row on ties. For Rows {0, 200, 400}
                    // and To -260, distances are 260, 60 and 140, so row 1 and To -200.
                    if (pix < pixMin)
                    {
                        pixMin = pix;
                        idx = i;
                    }
                }

                ani.To = -Rows[idx];
                IndexOfRow = idx;
            }

            ani.Start();
        }



        /// <summary>
        /// 滚动到下一"行"
        /// </summary>
        public void Next()
        {
            MoveTo(IndexOfRow + 1);
        }
        /// <summary>
        /// 滚动到上一"行"
        /// </summary>
        public void Prev()
        {
            MoveTo(IndexOfRow - 1);
        }

        public void MoveTo(int index, double dueTime = 0.3)
        {
            // Negative indexes, the current row and a null Rows are ignored.
            if (!(index >= 0 && IndexOfRow != index && Rows != null))
                return;
            // Indexes past the last row are ignored, so Next on the last row does nothing.
            if (Rows.Count - 1 < index)
                return;

            var next = -Rows[index];

            var top = Canvas.GetTop(AssociatedObject);

            // The offset is relative to the current Top; Move snaps again, so IndexOfRow ends on
            // the row nearest the target.
            var len = next - top;

            Move(len, dueTime);
        }
    }
}
