/*
 * Keeps printer association records in the local database in step with the server. Sync fetches on
 * a pool thread, merges the data into this user's rows by OnlineId and reschedules itself every
 * Interval seconds while the token is live. Begin cancels any earlier run and forwards each result
 * through DispatcherHelper without storing it anywhere in memory. GetOrSync reads from the
 * database on a new thread each time. If no "PrinterAssociation" sync record exists yet, it calls
 * Begin instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using Selvania.Model.Map;

namespace MelveLor.View.More.Synchronize
{
  /// <summary>  
  /// 打印机关联资料同步  
  /// </summary>  
  public sealed class SyncPrinterAssociation : ISynchronize<List<PrinterAssociation>>
  {
    /// <summary>
    /// Seconds between repeats; negative values such as the default -1 give a single fetch.
    /// </summary>
    public int Interval { get; set; } = -1;
    private DispatcherTimer timer;
    private CancellationTokenSource cts = new CancellationTokenSource();

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">ui主线程回调</param>  
    public void Begin(Action<ResultInfo<List<PrinterAssociation>>> callback = null)
    {
      Stop();
      cts = new CancellationTokenSource();
      // Unlike the printer config and employee versions, success updates no global list; the
      // database write in Sync is the only stored effect.
      Sync(cts.Token, state =>
      {
        DispatcherHelper.Invoke(result =>
        {
          callback?.Invoke(result);
        }, state);
      });
    }

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">后台线程回调</param>  
    public void Sync(CancellationToken token, Action<ResultInfo<List<PrinterAssociation>>> callback = null)
    {
      ThreadHelper.QueueUserWorkItem(() =>
      {
        var result = new ResultInfo<List<PrinterAssociation>>();
        try
        {
          // Returning still reaches finally, so a cancelled run reports an empty result and does
          // not reschedule.
          if (token.IsCancellationRequested) return;
          result = PrintService.GetPrinterAssociated(Global.Setting.Token);
          // The database is updated only on success; a failed fetch leaves the stored rows and
          // sync record unchanged.
          if (result.IsSucc) UpdateDataBase(result.Data);

        }
        finally
        {
          // The next run is scheduled only while the token is live and Interval >= 0; the timer
          // field keeps just the newest timer for Stop.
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

    /// <summary>
    /// 优先本地数据库获取，若无同步记录则从服务器获取并更新数据库
    /// </summary>
    /// <param name="callback">异步回调</param>
    public void GetOrSync(Action<ResultInfo<List<PrinterAssociation>>> callback)
    {
      // No in-memory flag exists here, so every call opens the database on a separate thread.
      ThreadHelper.CreateThread(() =>
      {
        using (var db = new DataBase())
        {
          var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "PrinterAssociation").ToList();
          // The record is written by UpdateDataBase, so its presence means a successful fetch was
          // stored earlier.
          if (syncRecords.Count > 0)//有同步记录
          {
            var list = db.Set<PrinterAssociation>().Where(q => q.UserId == Global.Setting.UserInfo.user_id).ToList();
            // The rows loaded on the worker thread are handed to the callback through
            // DispatcherHelper.
            DispatcherHelper.Invoke(() => callback?.Invoke(new ResultInfo<List<PrinterAssociation>> { Data = list, IsSucc = true }));
          }
          else//无同步记录
            Begin(callback);
        }
      });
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
    /// Merges by OnlineId against this user's rows. With local {X,Y} and server {Y,Z}: Y is updated
    /// with the local OfflineId, X is deleted and Z is added. Then the sync record is created or
    /// its modifier and date are refreshed.
    /// </summary>
    private void UpdateDataBase(List<PrinterAssociation> printerAssociations, bool canDelete = true)
    {
      using (var db = new DataBase())
      {
        var query = db.Set<PrinterAssociation>().Where(a => a.UserId == Global.Setting.UserInfo.user_id);
        //update
        var dbPrinterAssociations = query.ToList();
        foreach (var dbPrinterAssociation in dbPrinterAssociations)
        {
          var index = printerAssociations.FindIndex(q => q.OnlineId == dbPrinterAssociation.OnlineId);
          if (index >= 0)
          {
            var printerAssociation = printerAssociations[index];
            printerAssociation.OfflineId = dbPrinterAssociation.OfflineId;
            printerAssociation.UserId = Global.Setting.UserInfo.user_id;
            // Modifier and date are filled in only where the server left them empty or at
            // DateTime.MinValue.
            if (string.IsNullOrEmpty(printerAssociation.Modifier)) printerAssociation.Modifier = Global.Setting.UserInfo.user_id;
            if (printerAssociation.ModifyDate == DateTime.MinValue) printerAssociation.ModifyDate = DateTime.Now;
            db.Update(printerAssociation);
          }
          else
          {
            db.Delete(dbPrinterAssociation);
          }
        }
        //insert
        foreach (var printerAssociation in printerAssociations)
        {
          // True when no row loaded before the update loop has this OnlineId, which includes every
          // item when the user has no rows yet.
          if (dbPrinterAssociations.All(q => q.OnlineId != printerAssociation.OnlineId))
          {
            printerAssociation.UserId = Global.Setting.UserInfo.user_id;
            if (string.IsNullOrEmpty(printerAssociation.Creator)) printerAssociation.Creator = Global.Setting.UserInfo.user_id;
            if (printerAssociation.CreatedDate == DateTime.MinValue) printerAssociation.CreatedDate = DateTime.Now;
            if (string.IsNullOrEmpty(printerAssociation.Modifier)) printerAssociation.Modifier = Global.Setting.UserInfo.user_id;
            if (printerAssociation.ModifyDate == DateTime.MinValue) printerAssociation.ModifyDate = DateTime.Now;
            db.Add(printerAssociation);
          }
        }
        //syncRecord
        var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "PrinterAssociation").ToList();
        // When several records match, only the first is refreshed.
        if (syncRecords.Count == 0)
        {
          var syncRecord = new SyncRecord()
          {
            Creator = Global.Setting.UserInfo.user_id,
            CreatedDate = DateTime.Now,
            Modifier = Global.Setting.UserInfo.user_id,
            ModifyDate = DateTime.Now,
            UserId = Global.Setting.UserInfo.user_id,
            TableName = "PrinterAssociation"
          };
          db.Add(syncRecord);
        }
        else
        {
          var syncRecord = syncRecords[0];
          syncRecord.Modifier = Global.Setting.UserInfo.user_id;
          syncRecord.ModifyDate = DateTime.Now;
          db.Update(syncRecord);
        }
      }
    }
  }
}
