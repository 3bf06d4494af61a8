/*
 * Keeps product categories in step with the server, both in Global.Setting.ProductCategories and
 * in a local table scoped to the current user. Sync fetches the first-level categories and then
 * the second-level ones under each, on a ThreadHelper work item, and can re-run itself by timer.
 * Begin wraps Sync: it cancels any earlier run and, on success, replaces the in-memory list and
 * starts a database update on its own thread. GetOrSync answers from memory once HasSync is set,
 * otherwise from the local table when a ProductCategory sync record exists, otherwise by calling
 * Begin.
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
    /// 产品分类同步
    /// </summary>
    public sealed class SyncProductCategory : ISynchronize<List<ProductCategory>>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Each Begin swaps in a new source, and its token is shared by the whole chain of timed
        /// Sync calls.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Only the latest scheduled re-sync is kept, so Stop can halt it.
        /// </summary>
        private DispatcherTimer timer;

        #endregion

        #region Properties

        /// <summary>
        /// 是否已经被同步过
        /// </summary>
        public bool HasSync { get; private set; }

        /// <summary>
        /// 同步间隔时间（单位：秒），小于 0 时，同步一次
        /// </summary>
        public int Interval { get; set; } = -1;

        #endregion

        #region Method

        /// <summary>
        /// The database is written here in the success branch, not inside Sync, so calling Sync
        /// directly never touches the table. Timed re-syncs reuse this wrapper, so each successful
        /// repeat replaces the list and rewrites the table.
        /// </summary>
        public void Begin(Action<ResultInfo<List<ProductCategory>>> callback = null)
        {
            Stop();
            cts = new CancellationTokenSource();
            Sync(cts.Token, state =>
            {
                DispatcherHelper.Invoke(result =>
                {
                    if (result.IsSucc)
                    {
                        HasSync = true;
                        // The list is replaced rather than merged into, so anyone holding the old
                        // reference keeps the old list.
                        Global.Setting.ProductCategories = result.Data;
                        UpdateDataBase(result.Data);
                    }
                    callback?.Invoke(result);
                }, state);
            });
        }

        public void Dispose()
        {
            Stop();
            cts?.Dispose();
        }

        public void Stop()
        {
            cts?.Cancel();
            timer?.Stop();
        }

        public void Sync(CancellationToken token, Action<ResultInfo<List<ProductCategory>>> callback = null)
        {
            ThreadHelper.QueueUserWorkItem(() =>
            {
                var result = new ResultInfo<List<ProductCategory>>();
                try
                {
                    if (token.IsCancellationRequested) return;

                    // One request fetches the first-level categories, then one more is made per
                    // first-level item. A failure or cancellation at any step drops everything
                    // fetched so far, and the finally block still reports the unsuccessful result.
                    var firstResult = ProductService.GetFirstCategory(Global.Setting.Token, true);
                    if (token.IsCancellationRequested) return;
                    if (!firstResult.IsSucc)
                    {
                        result.Msg = firstResult.Msg;
                        return;
                    }
                    var data = new List<ProductCategory>();
                    data.AddRange(firstResult.Data);
                    foreach (var item in firstResult.Data)
                    {
                        // OnlineId is cast to int, and only page 1 with size 1000 is requested, so
                        // at most 1000 second-level categories per parent are taken.
                        var secondResult = ProductService.GetCategoryById(Global.Setting.Token, (int)item.OnlineId, 1, 1000);
                        if (token.IsCancellationRequested) return;
                        if (!secondResult.IsSucc)
                        {
                            result.Msg = secondResult.Msg;
                            return;
                        }
                        data.AddRange(secondResult.Data);
                    }

                    // Both levels share one list ordered by Sort, then Name, so children are not
                    // grouped under their parent; GetOrSync reads the local table in the same
                    // order.
                    result.Data = data.OrderBy(q => q.Sort).ThenBy(q => q.Name).ToList();
                    result.IsSucc = true;
                }
                finally
                {
                    // Re-scheduling also follows failed runs while the token is live, and Interval
                    // 0 means no delay. The same token and callback are passed on, which lets Stop
                    // or a new Begin end the repeats.
                    if (!token.IsCancellationRequested && !(Interval < 0))
                    {
                        timer = TimerHelper.SetTimeOut(() => Sync(token, callback), TimeSpan.FromSeconds(Interval));
                    }
                    callback?.Invoke(result);
                }
            });
        }


        /// <summary>
        /// 优先本地获取缓存，若未获取到则从服务器获取并更新缓存
        /// </summary>
        /// <param name="callback">异步回调</param>
        public void GetOrSync(Action<ResultInfo<List<ProductCategory>>> callback)
        {
            // On the cached path the callback runs at once on the caller's thread.
            if (HasSync)
            {
                var info = new ResultInfo<List<ProductCategory>> { Data = Global.Setting.ProductCategories, IsSucc = true };
                callback?.Invoke(info);
            }
            else
                ThreadHelper.CreateThread(() =>
                {
                    using (var db = new DataBase())
                    {
                        // A ProductCategory sync record, written by UpdateDataBase, is taken as
                        // proof that the stored rows can stand in for the server.
                        var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "ProductCategory").ToList();
                        if (syncRecords.Count > 0)//有同步记录
                        {
                            var list = db.Set<ProductCategory>().Where(q => q.UserId == Global.Setting.UserInfo.user_id).OrderBy(q => q.Sort).ThenBy(q => q.Name).ToList();
                            DispatcherHelper.Invoke(() =>
                            {
                                HasSync = true;
                                Global.Setting.ProductCategories = list;
                                var Info = new ResultInfo<List<ProductCategory>> { Data = Global.Setting.ProductCategories, IsSucc = true };
                                callback?.Invoke(Info);
                            });
                        }
                        else//无同步记录
                            Begin(callback);
                    }
                });
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="categorys"></param>
        private void UpdateDataBase(List<ProductCategory> categorys)
        {
            // The write runs on a separate thread, so Begin's callback can run before the rows or
            // the sync record are stored.
            ThreadHelper.CreateThread(() =>
            {
                using (var db = new DataBase())
                {
                    var query = db.Set<ProductCategory>().Where(a => a.UserId == Global.Setting.UserInfo.user_id);

                    var dbCategories = query.ToList();
                    foreach (var item in dbCategories)
                    {
                        // A stored row matching an incoming OnlineId is updated from the incoming
                        // object after that object takes the stored OfflineId. Unmatched stored
                        // rows of this user are deleted.
                        int index = categorys.FindIndex(q => q.OnlineId == item.OnlineId);
                        if (index >= 0)
                        {
                            var category = categorys[index];
                            category.OfflineId = item.OfflineId;
                            category.UserId = Global.Setting.UserInfo.user_id;
                            // Modifier and modify date are defaulted only when empty or
                            // DateTime.MinValue.
                            if (string.IsNullOrEmpty(category.Modifier))
                                category.Modifier = Global.Setting.UserInfo.user_id;
                            if (category.ModifyDate == DateTime.MinValue)
                                category.ModifyDate = DateTime.Now;
                            db.Update(category);
                        }
                        else
                        {
                            db.Delete(item);
                        }
                    }

                    foreach (var item in categorys)
                    {
                        // Incoming categories with no stored match are added, with user, creator
                        // and dates defaulted the same way.
                        if (dbCategories.All(q => q.OnlineId != item.OnlineId))
                        {
                            item.UserId = Global.Setting.UserInfo.user_id;
                            if (string.IsNullOrEmpty(item.Creator))
                                item.Creator = Global.Setting.UserInfo.user_id;
                            if (item.CreatedDate == DateTime.MinValue)
                                item.CreatedDate = DateTime.Now;
                            if (string.IsNullOrEmpty(item.Modifier))
                                item.Modifier = Global.Setting.UserInfo.user_id;
                            if (item.ModifyDate == DateTime.MinValue)
                                item.ModifyDate = DateTime.Now;
                            db.Add(item);
                        }
                    }

                    // One record is created on the first store; later stores refresh only the
                    // first matching record's modifier and date.
                    var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "ProductCategory").ToList();
                    if (syncRecords.Count == 0)
                    {
                        var syncRecord = new SyncRecord
                        {
                            Creator = Global.Setting.UserInfo.user_id,
                            CreatedDate = DateTime.Now,
                            Modifier = Global.Setting.UserInfo.user_id,
                            ModifyDate = DateTime.Now,
                            UserId = Global.Setting.UserInfo.user_id,
                            TableName = "ProductCategory"
                        };
                        db.Add(syncRecord);
                    }
                    else
                    {
                        var syncRecord = syncRecords.First();
                        syncRecord.Modifier = Global.Setting.UserInfo.user_id;
                        syncRecord.ModifyDate = DateTime.Now;
                        db.Update(syncRecord);
                    }
                }
            });
        }

        #endregion
    }
}
