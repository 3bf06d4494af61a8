/*
 * Moves a double from From to To over Duration milliseconds and hands each value to NewFrame. A
 * DispatcherTimer ticks every 1000/Rate ms, or an outside timeline sets the position with
 * TimeLineTo. Each step adds elapsed time to curTime, caps it at dueTime, applies EasingFunction
 * if one is set, and interpolates. The tick after the end stops the timer and calls Completed.
 * Stop sets the position back to 0, so a later Start, which reuses the same timer, plays again
 * from From.
 */
namespace MelveLor.Animation
{
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// 幀动画
    /// </summary>
    public sealed class FrameAnimation : IAnimation
    {
        /// <summary>
        /// Duration in milliseconds; it is the denominator of the time fraction in NextFrame.
        /// </summary>
        private double dueTime = 300;
        double curValue;
        /// <summary>
        /// Elapsed milliseconds. NextFrame keeps it at or below dueTime, and Stop sets it back to
        /// 0.
        /// </summary>
        double curTime;
        /// <summary>
        /// Milliseconds between timer ticks. The Rate setter sets it, and it is also the time added
        /// on each tick.
        /// </summary>
        uint interval;
        DispatcherTimer timer;
        uint rate;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FrameAnimation()
        {
            // With Rate 64 the interval is 1000 / 64 = 15 ms in uint division, so the default 300
            // ms runs in 20 steps.
            Rate = 64;
        }

        /// <summary>
        /// 起始值
        /// </summary>
        public double From { get; set; }
        /// <summary>
        /// 结束值
        /// </summary>
        public double To { get; set; }
        /// <summary>
        /// 动画时长
        /// </summary>
        public Duration Duration
        {
            get { return TimeSpan.FromMilliseconds(dueTime); }
            // Only a Duration that has a TimeSpan is accepted; for Automatic or Forever,
            // Duration.TimeSpan throws.
            set { dueTime = value.TimeSpan.TotalMilliseconds; }
        }
        /// <summary>
        /// 缓动函数
        /// </summary>
        public IEasingFunction EasingFunction { get; set; }
        /// <summary>
        /// 新帧
        /// </summary>
        public Action<double> NewFrame { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsCompleted { get { return curTime >= dueTime; } }
        /// <summary>
        /// 完成时执行
        /// </summary>
        public Action Completed { get; set; }
        /// <summary>
        /// 频率
        /// </summary>
        public uint Rate
        {
            get { return rate; }
            set
            {
                rate = value;
                // Integer division drops the fraction: 64 gives 15 ms and 100 gives 10 ms. A new
                // Rate does not change a timer that already exists.
                interval = 1000 / value;
            }
        }


        /// <summary>
        /// 计算下一帧
        /// </summary>
        /// <param name="interval">间隔</param>
        public void NextFrame(double interval)
        {
            curTime += interval;
            // The cap keeps the fraction at 1 or below, so the last frame lands exactly on To.
            if (curTime > dueTime)
                curTime = dueTime;
            // Example: curTime 150 of 300 gives 0.5, so with From 0 and To 200 and no easing the
            // frame value is 100.
            var timepercentage = curTime / dueTime;
            if (EasingFunction != null)
                timepercentage = EasingFunction.Ease(timepercentage);
            curValue = timepercentage * (To - From) + From;
            NewFrame(curValue);
        }
        /// <summary>
        /// 开始动画
        /// </summary>
        public void Start()
        {
            // A timer from an earlier Start is resumed and goes on from the current curTime.
            if (timer != null)
            {
                timer.Start();
                return;
            }
            timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(interval)
            };
            // Completion is checked before the next step. The tick that stops the timer sends no
            // frame, because the final value went out on the tick before it.
            timer.Tick += (a, b) =>
            {
                if (IsCompleted)
                {
                    timer.Stop();
                    if (Completed != null)
                        Completed();
                    return;
                }
                // Each tick counts the nominal interval as the time that has passed, not the real
                // time between ticks.
                NextFrame(interval);
            };
            timer.Start();
        }
        /// <summary>
        /// 停止动画
        /// </summary>
        public void Stop()
        {
            if (timer != null)
                timer.Stop();
            curTime = 0;
        }
        /// <summary>
        /// 通过第三方时间轴控制帧
        /// </summary>
        /// <param name="tick">时间</param>
        public void TimeLineTo(double tick)
        {
            // tick is a fraction of the duration, so 0.5 puts the position at the midpoint. No
            // frame is sent here; the next NextFrame adds its interval on top of this position.
            this.curTime = dueTime * tick;
        }
    }
}
