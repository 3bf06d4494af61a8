using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// 长轮询获取挂单信息
    /// </summary>
    public sealed class WithoutReader
    {
        /// <summary>
        /// 轮询间隔
        /// </summary>
        public int Interval { get; set; } = 5;
        /// <summary>
        /// Stop clears this field, so the next Instance access builds a new reader with an empty id
        /// list and no callback.
        /// </summary>
        private static WithoutReader instance;
        private List<long> withoutIds = new List<long>();
        private CancellationTokenSource cts;
        private WithoutReader()
        {

        }

        /// <summary>
        /// 开始轮询
        /// </summary>
        public void Start()
        {
            // Cancel the previous token before replacing it, so an older poll chain stops at its
            // next cancellation check instead of running alongside the new one.
            cts?.Cancel();
            cts = new CancellationTokenSource();
            Run(cts.Token);
        }

        /// <summary>
        /// 停止轮询
        /// </summary>
        public void Stop()
        {
            cts?.Cancel();
            timer?.Stop();
            instance = null;
        }

        private void Run(CancellationToken token)
        {
            ThreadHelper.CreateThread(ThreadStart, token, ThreadPriority.BelowNormal);
        }

        private void ThreadStart(CancellationToken token)
        {
            if (token.IsCancellationRequested)
                return;
            List<without_list> list = new List<without_list>();
            bool done = false;
            try
            {
                //获取挂单列表
                int i = 1;
                // Pages are numbered from 1. Item1 of each response is used as the last page
                // number: with max = 3 the loop fetches pages 1, 2 and 3, and with max 0 or 1 it
                // fetches only page 1.
                int size = 1000;
                int max = 1000;
                do
                {
                    ResultInfo<Tuple<int, List<without_list>>> result = OrderService.GetWithoutList(Global.Setting.Token, false, size,
                        i, 0, 0);
                    // A return inside try still runs the finally block, so the rescheduling below
                    // still runs, but done stays false and the partial list is not compared.
                    if (token.IsCancellationRequested)
                        return;
                    if (result.IsSucc == false)
                        return;
                    max = result.Data.Item1;
                    list.AddRange(result.Data.Item2);
                } while (i++ < max);
                done = true;
            }
            finally
            {
                DispatcherHelper.Invoke(() =>
                {
                    // A Stop or a new Start during the fetch ends the chain before any comparison,
                    // sound, socket message, prompt or callback.
                    if (token.IsCancellationRequested)
                        return;
                    // Only ids not seen in the previous poll trigger the sound, socket message and
                    // prompt. The stored ids are then replaced, so removed orders drop out.
                    if (done && list.Any(q => withoutIds.Contains(q.sv_without_list_id) == false)) //新增的单
                    {
                        withoutIds = list.Select(q => q.sv_without_list_id).ToList();
                        new Player.Mp3Player().Play("jiedan_old.mp3");
                        PublicResources.SendSocket("common_by_shop_refresh_desk_server");
                        //弹框提示
                        TextPrompt.Show("有新的挂单数据，等待接单！", 1000);
                        ReceivedCallback?.Invoke(list, true);
                    }
                    else
                    {
                        // When there are no new ids but the count differs, the stored ids are
                        // replaced and the callback runs with false and without sound or prompt.
                        if (done && list.Count != withoutIds.Count) //数据长度有变化
                        {
                            withoutIds = list.Select(q => q.sv_without_list_id).ToList();
                            ReceivedCallback?.Invoke(list, false);
                        }
                    }
                    // An Interval of 0 reschedules at once; a negative one stops polling.
                    //启动定时器
                    if (Interval >= 0)
                        timer = TimerHelper.SetTimeOut(n =>
                        {
                            Run(n);
                        }, token, TimeSpan.FromSeconds(Interval));
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Kept so Stop can halt a pending timeout.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// 单例
        /// </summary>
        public static WithoutReader Instance => instance ?? (instance = new WithoutReader());

        /// <summary>
        /// 收到新挂单回调
        /// </summary>
        public Action<List<without_list>, bool> ReceivedCallback { get; set; }
    }
}
