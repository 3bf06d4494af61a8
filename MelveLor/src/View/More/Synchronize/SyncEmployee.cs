/*
 * Keeps the employee list in step with the server. Sync fetches on a pool thread, merges the
 * result into this user's local database rows by OnlineId, and reschedules itself after Interval
 * seconds with the same token. Begin cancels any earlier chain, starts a new token and passes each
 * result through DispatcherHelper.Invoke, where success replaces Global.Setting.Employees and sets
 * hasSync. GetOrSync serves the in-memory list once hasSync is set. Otherwise it reads the local
 * rows if an "Employee" SyncRecord exists, and falls back to Begin if not.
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
  /// 职员资料同步  
  /// </summary>  
  public sealed class SyncEmployee : ISynchronize<List<Employee>>
  {
    /// <summary>
    /// Seconds between repeated syncs; any negative value, the default -1 included, means a single
    /// fetch.
    /// </summary>
    public int Interval { get; set; } = -1;
    private DispatcherTimer timer;
    /// <summary>
    /// Replaced on each Begin; every rescheduled Sync reuses its token, so cancelling it ends the
    /// whole chain.
    /// </summary>
    private CancellationTokenSource cts = new CancellationTokenSource();
    /// <summary>
    /// Set after a successful fetch or after a sync record is found, so GetOrSync skips both
    /// database and server afterwards.
    /// </summary>
    private bool hasSync = false;

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">ui主线程回调</param>  
    public void Begin(Action<ResultInfo<List<Employee>>> callback = null)
    {
      // Stopping first cancels the previous chain's token and its pending timer before the new
      // chain starts.
      Stop();
      cts = new CancellationTokenSource();
      Sync(cts.Token, state =>
      {
        DispatcherHelper.Invoke(result =>
        {
          if (result.IsSucc)
          {
            //更新本地缓存
            hasSync = true;
            // Only on success; a failed fetch keeps the old list and flag, while the callback gets
            // the result either way.
            Global.Setting.Employees = result.Data;
          }
          callback?.Invoke(result);
        }, state);
      });
    }

    /// <summary>  
    /// 开始同步  
    /// </summary>  
    /// <param name="callback">后台线程回调</param>  
    public void Sync(CancellationToken token, Action<ResultInfo<List<Employee>>> callback = null)
    {
      ThreadHelper.QueueUserWorkItem(() =>
      {
        var result = new ResultInfo<List<Employee>>();
        try
        {
          // Returning here still runs the finally block, so the callback receives the default
          // empty result, and nothing is rescheduled.
          if (token.IsCancellationRequested) return;
          // If this call or UpdateDataBase throws, the finally block still schedules the next run
          // and reports result; that result stays empty if the service call threw.
          result = EmployeeService.GetEmployeePageList(Global.Setting.Token);
          if (result.IsSucc) UpdateDataBase(result.Data);
        }
        finally
        {
          // This means Interval >= 0. With Interval = 30 the next Sync runs 30 s later, and with 0
          // it runs at once. The timer field keeps only the latest timer, which is the one Stop
          // stops.
          if (!token.IsCancellationRequested && !(Interval < 0))
          {
            timer = TimerHelper.SetTimeOut(() =>
            {
              Sync(token, callback);
            }, TimeSpan.FromSeconds(Interval));
          }
          // Runs on the worker thread after the next run is scheduled.
          callback?.Invoke(result);
        }
      });
    }

    /// <summary>
    /// 优先本地获取缓存，若未获取到则从服务器获取并更新缓存
    /// </summary>
    /// <param name="callback">异步回调</param>
    public void GetOrSync(Action<ResultInfo<List<Employee>>> callback)
    {
      if (hasSync)
      {
        callback?.Invoke(new ResultInfo<List<Employee>> { Data = Global.Setting.Employees, IsSucc = true });
      }
      else
        ThreadHelper.CreateThread(() =>
        {
          // A SyncRecord for this user and "Employee" shows that an earlier UpdateDataBase
          // finished, so the stored rows are used instead of the server.
          using (var db = new DataBase())
          {
            var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "Employee").ToList();
            if (syncRecords.Count > 0)//有同步记录
            {
              hasSync = true;
              var list = db.Set<Employee>().Where(q => q.UserId == Global.Setting.UserInfo.user_id).ToList();
              DispatcherHelper.Invoke(() =>
              {
                Global.Setting.Employees = list;
                callback?.Invoke(new ResultInfo<List<Employee>> { Data = list, IsSucc = true });
              });
            }
            else//无同步记录
              Begin(callback);
          }
        });
    }

    /// <summary>
    /// Merges the server list into this user's local rows, keyed by OnlineId. For local {A,B} and
    /// server {B,C}: B is updated, A is deleted and C is added. Then the Employee sync record is
    /// created or touched.
    /// </summary>
    private void UpdateDataBase(List<Employee> employees)
    {
      using (var db = new DataBase())
      {
        var query = db.Set<Employee>().Where(a => a.UserId == Global.Setting.UserInfo.user_id);
        //update
        var dbEmployees = query.ToList();
        foreach (var dbEmployee in dbEmployees)
        {
          var index = employees.FindIndex(q => q.OnlineId == dbEmployee.OnlineId);
          if (index >= 0)
          {
            var employee = employees[index];
            // Carries the local OfflineId onto the server object, which is the object passed to
            // db.Update.
            employee.OfflineId = dbEmployee.OfflineId;
            employee.UserId = Global.Setting.UserInfo.user_id;
            // Audit fields are filled only where the server left them empty or at
            // DateTime.MinValue.
            if (string.IsNullOrEmpty(employee.Modifier)) employee.Modifier = Global.Setting.UserInfo.user_id;
            if (employee.ModifyDate == DateTime.MinValue) employee.ModifyDate = DateTime.Now;
            db.Update(employee);
          }
          else
          {
            db.Delete(dbEmployee);
          }
        }
        //insert
        foreach (var employee in employees)
        {
          // Checks against the snapshot loaded before the update loop, so rows already matched
          // there are not added a second time.
          var dbEmployee = dbEmployees.FirstOrDefault(q => q.OnlineId == employee.OnlineId);
          if (dbEmployee == null)
          {
            employee.UserId = Global.Setting.UserInfo.user_id;
            if (string.IsNullOrEmpty(employee.Creator)) employee.Creator = Global.Setting.UserInfo.user_id;
            if (employee.CreatedDate == DateTime.MinValue) employee.CreatedDate = DateTime.Now;
            if (string.IsNullOrEmpty(employee.Modifier)) employee.Modifier = Global.Setting.UserInfo.user_id;
            if (employee.ModifyDate == DateTime.MinValue) employee.ModifyDate = DateTime.Now;
            db.Add(employee);
          }
        }
        //syncRecord
        var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "Employee").ToList();
        // Only the first matching record is touched if several exist.
        if (syncRecords.Count == 0)
        {
          var syncRecord = new SyncRecord()
          {
            Creator = Global.Setting.UserInfo.user_id,
            CreatedDate = DateTime.Now,
            Modifier = Global.Setting.UserInfo.user_id,
            ModifyDate = DateTime.Now,
            UserId = Global.Setting.UserInfo.user_id,
            TableName = "Employee"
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
  }
}
