/*
 * Fetches the shop's module configuration list from the server on a worker thread and stores
 * successful results in Global.Setting.UserInfo, optionally repeating every Interval seconds.
 * Begin cancels any earlier run, starts Sync with a new token and passes each result to the UI
 * thread. Sync calls its own callback on the background thread and reschedules itself through a
 * timer while its token is not cancelled. GetOrSync answers from the cached list when there is
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;

namespace MelveLor.View.More.Synchronize
{
  /// <summary>  
  /// 店铺模块配置同步  
  /// </summary>  
  public sealed class SyncUserConfig : ISynchronize<List<UserModuleConfigModel>>
  {
    /// <summary>
    /// 同步间隔时间（单位：秒），小于 0 时，同步一次
    /// </summary>
    public int Interval { get; set; } = -1;
    private DispatcherTimer timer;
    /// <summary>
    /// Each Begin replaces this source, and cancelling it ends the rescheduling chain of the run
    /// that holds its token.
    /// </summary>
    private CancellationTokenSource cts = new CancellationTokenSource();

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">ui主线程回调</param>  
    public void Begin(Action<ResultInfo<List<UserModuleConfigModel>>> callback = null)
    {
      // Stop runs before cts is replaced so the previous run's token is cancelled and its timer
      // stopped.
      Stop();
      cts = new CancellationTokenSource();
      Sync(cts.Token, state =>
      {
        DispatcherHelper.Invoke(result =>
        {
          // DataHelper.GetUserConfig* read this list.
          if (result.IsSucc) Global.Setting.UserInfo.UserModuleConfigList = result.Data;
          callback?.Invoke(result);
        }, state);
      });
    }

    /// <summary>
    /// 优先本地获取缓存（登录时已取得），若未获取到则从服务器获取并更新缓存
    /// </summary>
    /// <param name="callback">异步回调</param>
    public void GetOrSync(Action<ResultInfo<List<UserModuleConfigModel>>> callback)
    {
      // A cached empty list counts as present and only null triggers a fetch; the cached result is
      // delivered synchronously on the caller's thread.
      if (Global.Setting.UserInfo.UserModuleConfigList != null)
        callback?.Invoke(new ResultInfo<List<UserModuleConfigModel>> { Data = Global.Setting.UserInfo.UserModuleConfigList, IsSucc = true });
      else
        Begin(callback);
    }

    public void Dispose()
    {
      Stop();
      cts?.Dispose();
    }

    /// <summary>  
    /// 停止同步  
    /// </summary>  
    public void Stop()
    {
      cts?.Cancel();
      timer?.Stop();
    }

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">后台线程回调</param>  
    public void Sync(CancellationToken token, Action<ResultInfo<List<UserModuleConfigModel>>> callback = null)
    {
      ThreadHelper.QueueUserWorkItem(() =>
      {
        var result = new ResultInfo<List<UserModuleConfigModel>>();
        try
        {
          // A cancelled token skips the request and leaves result as a new ResultInfo, and the
          // finally block still hands that result to the callback.
          if (token.IsCancellationRequested) return;
          result = LoginService.GetUserModuleConfigList(Global.Setting.Token);
        }
        finally
        {
          // Rescheduling happens only when Interval is 0 or more and the token is not cancelled;
          // e.g. Interval 30 queues another Sync 30 seconds later, which reuses the same token and
          // callback.
          if (!token.IsCancellationRequested && !(Interval < 0))
          {
            timer = TimerHelper.SetTimeOut(() =>
            {
              Sync(token, callback);
            }, TimeSpan.FromSeconds(Interval));
          }
          // The callback also runs when the request throws, receiving the empty result before the
          // exception leaves the work item.
          callback?.Invoke(result);
        }
      });
    }
  }
}
