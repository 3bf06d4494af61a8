/*
 * Fetches kitchen printer models from the server without touching the local database. Sync
 * reschedules itself every Interval seconds while its token is live. Begin cancels any earlier run
 * and stores successful results in Global.Setting.PrinterModels through DispatcherHelper.
 * GetOrSync uses that list when it is non-empty and otherwise calls Begin.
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
  /// 打印机配置同步  
  /// </summary>  
  public sealed class SyncPrintConfig : ISynchronize<List<CateringKitchenPrinterModel>>
  {
    /// <summary>
    /// A negative value, including the default -1, means one fetch with no repeat.
    /// </summary>
    public int Interval { get; set; } = -1;
    private DispatcherTimer timer;
    private CancellationTokenSource cts = new CancellationTokenSource();

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">ui主线程回调</param>  
    public void Begin(Action<ResultInfo<List<CateringKitchenPrinterModel>>> callback = null)
    {
      Stop();
      cts = new CancellationTokenSource();
      Sync(cts.Token, state =>
      {
        DispatcherHelper.Invoke(result =>
        {
          if (result.IsSucc) Global.Setting.PrinterModels = result.Data;
          callback?.Invoke(result);
        }, state);
      });
    }

    /// <summary>
    /// 优先本地获取缓存，若未获取到则从服务器获取并更新缓存
    /// </summary>
    /// <param name="callback">异步回调</param>
    public void GetOrSync(Action<ResultInfo<List<CateringKitchenPrinterModel>>> callback)
    {
      // An empty list counts as not loaded, so a server that returns no printers is asked again on
      // every call.
      if (Global.Setting.PrinterModels.Count > 0)
        callback?.Invoke(new ResultInfo<List<CateringKitchenPrinterModel>> { Data = Global.Setting.PrinterModels, IsSucc = true });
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
    public void Sync(CancellationToken token, Action<ResultInfo<List<CateringKitchenPrinterModel>>> callback = null)
    {
      ThreadHelper.QueueUserWorkItem(() =>
      {
        var result = new ResultInfo<List<CateringKitchenPrinterModel>>();
        try
        {
          // Returning still runs the finally block, so the callback gets an empty default result
          // and nothing is rescheduled.
          if (token.IsCancellationRequested) return;
          result = PrintService.GetPrinterModels(Global.Setting.Token);
        }
        finally
        {
          // Holds when Interval >= 0: Interval = 60 repeats every 60 s with the same token until
          // Stop cancels it.
          if (!token.IsCancellationRequested && !(Interval < 0))
          {
            timer = TimerHelper.SetTimeOut(() =>
            {
              Sync(token, callback);
            }, TimeSpan.FromSeconds(Interval));
          }
          callback?.Invoke(result);
        }
      });
    }
  }
}
