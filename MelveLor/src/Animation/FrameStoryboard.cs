/*
 * Plays a list of FrameAnimation children on one DispatcherTimer. Each tick advances every
 * unfinished child by the frame interval in milliseconds. Once all children are complete, the
 * timer stops and Completed fires. Stop halts the timer and rewinds every child to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace MelveLor.Animation
{

    public sealed class FrameStoryboard : IAnimation
    {

        private uint interval;
        private DispatcherTimer timer;
        private uint rate;

        public List<FrameAnimation> Children
        {
            get;
            set;
        } = new List<FrameAnimation>();

        /// <summary>
        /// 默认64帧
        /// </summary>
        public FrameStoryboard() => Rate = 64;

        /// <summary>
        /// This is true for an empty Children list, so an empty storyboard completes on its first
        /// tick.
        /// </summary>
        public bool IsCompleted => Children.All(q => q.IsCompleted);

        public Action Completed
        {
            get;
            set;
        }

        /// <summary>
        /// 帧率
        /// </summary>
        public uint Rate
        {
            get => rate;
            set
            {
                rate = value;
                // Integer division: a rate of 64 gives 15 ms, and a rate of 0 throws
                // DivideByZeroException.
                interval = 1000 / value;
            }
        }

        public void Start()
        {
            // An existing timer is resumed unchanged, so changing Rate after the first Start
            // changes the NextFrame step but not the tick interval.
            if (timer != null)
            {
                timer.Start();
                return;
            }
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(interval) };
            timer.Tick += (a, b) =>
            {
                if (IsCompleted)
                {
                    timer.Stop();
                    Completed?.Invoke();
                    return;
                }
                foreach (var c in Children.Where(q => !q.IsCompleted))
                {
                    c.NextFrame(interval);
                }
            };
            timer.Start();
        }

        public void Stop()
        {
            timer?.Stop();
            Children.ForEach(q => q.TimeLineTo(0));
        }

        public void TimeLineTo(double tick) => Children.ForEach(q => q.TimeLineTo(tick));

    }
}
