/*
 * Loads members from the server a page at a time and merges each page into the in-memory
 * Global.Setting.Members list; nothing is written to the local database. Begin fetches the first
 * page on a pool thread and hands that page's members to the callback through DispatcherHelper. A
 * successful fetch also sets hasSync, after which GetOrSync returns the whole cached list instead
 * of fetching.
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
  public sealed class SyncMember : ISynchronize<List<Selvania.Model.Member>>
  {
    public int Interval { get; set; } = -1;
    private DispatcherTimer timer;
    private CancellationTokenSource cts = new CancellationTokenSource();
    private bool hasSync;

    /// <summary>
    /// 同步第一页并更新缓存
    /// </summary>
    /// <param name="callback">ui主线程回调</param>
    public void Begin(Action<ResultInfo<List<Selvania.Model.Member>>> callback = null)
    {
      Stop();
      cts = new CancellationTokenSource();
      var token = cts.Token;
      ThreadHelper.QueueUserWorkItem(() =>
      {
        // Uses the defaults: page 1, 300 members, no search text, birthday 0.
        var page = GetAndUpdate();
        // When cancelled, the callback is never called.
        if (token.IsCancellationRequested) return;
        // Item2 holds the page's members; the ?. gives null Data when a result has no payload.
        var result = new ResultInfo<List<Selvania.Model.Member>> { IsSucc = page.IsSucc, Msg = page.Msg, Data = page.Data?.Item2 };
        DispatcherHelper.Invoke(() =>
        {
          if (result.IsSucc) hasSync = true;
          callback?.Invoke(result);
        });
      });
    }

    /// <summary>
    /// 优先本地获取缓存，若未获取到则从服务器获取并更新缓存
    /// </summary>
    /// <param name="callback">异步回调</param>
    public void GetOrSync(Action<ResultInfo<List<Selvania.Model.Member>>> callback)
    {
      if (hasSync)
        callback?.Invoke(new ResultInfo<List<Selvania.Model.Member>> { Data = Global.Setting.Members, IsSucc = true });
      else
        Begin(callback);
    }

    /// <summary>  
    /// 同步并返回结果  
    /// </summary>  
    public ResultInfo<Tuple<int/*total*/,List<Selvania.Model.Member>/*members*/>> GetAndUpdate(int pageIndex = 1,int pageSize = 300, string search=null, int birthday = 0)
    {
      ResultInfo<Tuple<int, List<Selvania.Model.Member>>> result = MemberService.GetMemberList(Global.Setting.Token, pageIndex, pageSize,search,birthday);
      if (result.IsSucc)
      {
        // The merge goes through DispatcherHelper.Invoke, and the caller receives the page list
        // that UpdateGlobal rewrites in place.
        DispatcherHelper.Invoke(() =>
        {
          //更新本地缓存
          UpdateGlobal(result.Data.Item2);
        });
      }
      return result;
    }

    private void UpdateGlobal(List<Selvania.Model.Member> members)
    {
      // An empty page leaves the cache as it is.
      if (members.Count == 0) return;
      for (int i = 0; i < members.Count; i++)
      {
        var member = members[i];
        // Matching is by OnlineId. A known member is copied into the cached object, and that
        // object replaces the page entry so both lists share it. New members are appended to the
        // cache.
        var index = Global.Setting.Members.FindIndex(q => q.OnlineId == member.OnlineId);
        if (index >= 0)
        {
          member.CopyTo(Global.Setting.Members[index]);
          members[i] = Global.Setting.Members[index];
        }
        else
        {
          Global.Setting.Members.Add(member);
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
