/*
 * Keeps the product list in step with the server, both in the in-memory list
 * Global.Setting.Products and in a local table scoped to the current user. Sync pages through
 * ProductService on a ThreadHelper work item, sorts the result, writes it to the database and can
 * schedule itself again by timer. Begin wraps Sync: it cancels any earlier run and, on success,
 * merges the data into the in-memory list through DispatcherHelper. GetOrSync answers from memory
 * after a successful sync, otherwise from the local table when a Product sync record exists,
 * otherwise by calling Begin.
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
    /// 产品同步
    /// </summary>
    public sealed class SyncProduct : ISynchronize<List<Product>>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Replaced by each Begin; its token is shared by a whole chain of timed Sync calls, so
        /// cancelling it ends the chain.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Holds only the most recently scheduled re-sync, so Stop can halt a pending one.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Set once a successful result has been merged into Global.Setting.Products; after that,
        /// GetOrSync skips both the server and the database.
        /// </summary>
        private bool hasSync;

        #endregion

        #region Properties

        /// <summary>
        /// 同步间隔时间（单位：秒），小于 0 时，同步一次
        /// </summary>
        public int Interval { get; set; } = -1;

        #endregion

        #region Method

        /// <summary>
        /// Cancels any running chain before starting a new one with a fresh token. The wrapper
        /// receives every result, including the empty unsuccessful one a cancelled run produces,
        /// but merges only successful data, and it runs again after each timed re-sync.
        /// </summary>
        public void Begin(Action<ResultInfo<List<Product>>> callback = null)
        {
            Stop();
            cts = new CancellationTokenSource();
            Sync(cts.Token, state =>
            {
                DispatcherHelper.Invoke(result => 
                {
                    if (result.IsSucc)
                    {
                        hasSync = true;
                        UpdateGlobal(result.Data);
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

        /// <summary>
        /// Pages of 1000 are requested until pageIndex times pageSize reaches the server total, and
        /// all pages are collected before anything is stored. A failed page or a cancellation
        /// abandons the whole run without a database write, but the finally block still reports the
        /// unsuccessful result.
        /// </summary>
        public void Sync(CancellationToken token, Action<ResultInfo<List<Product>>> callback = null)
        {
            ThreadHelper.QueueUserWorkItem(() =>
            {
                var result = new ResultInfo<List<Product>>();
                try
                {
                    if (token.IsCancellationRequested) return;

                    var list = new List<Product>();
                    int pageIndex = 1;
                    int pageSize = 1000;
                    // Only a seed: the first reply overwrites it with the server total.
                    int totalCount = 1000;
                    do
                    {
                        var info = ProductService.GetProductList(Global.Setting.Token, pageIndex, pageSize);
                        if (token.IsCancellationRequested) return;
                        if (!info.IsSucc)
                        {
                            result.Msg = info.Msg;
                            return;
                        }

                        // The post-increment compares the page just fetched. With a total of 2500,
                        // pages 1, 2 and 3 are fetched: 1000 < 2500, 2000 < 2500, then 3000 is not
                        // below 2500. A total of 0 still costs one request.
                        totalCount = info.Data.Item1;
                        list.AddRange(info.Data.Item2);
                    } while (pageIndex++ * pageSize < totalCount);

                    // This is the same order GetOrSync uses when reading the local table, so both
                    // paths give the same sequence.
                    List<Product> data = list.OrderBy(q => q.CategoryIdOfFirst).ThenBy(q => q.CategoryIdOfSecond).ThenBy(q => q.Name).ToList();

                    // Runs on this worker before the callback, so the local table and its
                    // SyncRecord are written even if the caller never merges the result.
                    UpdateDataBase(data);

                    result.Data = data;
                    result.IsSucc = true;
                }
                finally
                {
                    // Re-scheduling also follows failed runs as long as the token is not
                    // cancelled, and Interval 0 re-syncs without delay. The timer passes on the
                    // same token and callback, which is how Stop or a new Begin ends the repeats.
                    if (!token.IsCancellationRequested && !(Interval < 0))
                    {
                        timer = TimerHelper.SetTimeOut(() => { Sync(token, callback); }, TimeSpan.FromSeconds(Interval));
                    }
                    callback?.Invoke(result);
                }
            });
        }


        /// <summary>
        /// 优先本地获取缓存，若未获取到则从服务器获取并更新缓存
        /// </summary>
        /// <param name="callback">异步回调</param>
        public void GetOrSync(Action<ResultInfo<List<Product>>> callback)
        {
            // When already synced, the callback runs at once on the calling thread with the shared
            // in-memory list.
            if (hasSync)
            {
                var info = new ResultInfo<List<Product>> { Data = Global.Setting.Products, IsSucc = true };
                callback?.Invoke(info);
            }
            else
                ThreadHelper.CreateThread(() =>
                {
                    using (var db = new DataBase())
                    {
                        // The SyncRecord written by UpdateDataBase is the only sign that the
                        // stored Product rows can be used instead of the server.
                        var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "Product").ToList();
                        if (syncRecords.Count > 0)//有同步记录
                        {
                            var list = db.Set<Product>().Where(q => q.UserId == Global.Setting.UserInfo.user_id).OrderBy(q => q.CategoryIdOfFirst).ThenBy(q => q.CategoryIdOfSecond).ThenBy(q => q.Name).ToList();
                            DispatcherHelper.Invoke(() =>
                            {
                                hasSync = true;
                                UpdateGlobal(list);
                                var Info = new ResultInfo<List<Product>> { Data = Global.Setting.Products, IsSucc = true };
                                callback?.Invoke(Info);
                            });
                        }
                        else//无同步记录
                        { Begin(callback); }
                    }
                });
        }

        /// <summary>
        /// 获取产品列表并更新缓存（分页获取）
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="categoryIdOfFirst"></param>
        /// <param name="categoryIdOfSecond"></param>
        /// <param name="search">自定义查询（以";"进行分隔）</param>
        /// <returns>Tuple<int, List<Product>>。Item1：总数量；Item2：当前页产品详情</returns>
        public ResultInfo<Tuple<int, List<Product>>> GetAndUpdate(int pageIndex = 1, int pageSize = 300, long categoryIdOfFirst = -1, long categoryIdOfSecond = -1, string search = null)
        {
            // A 13-character search also sends its characters at index 2 through 6 as code, so
            // "1234567890123" gives "34567"; any other length sends null.
            string code = null;
            if (search != null && search.Length == 13)
                code = search.Substring(2, 5);

            // Fetches and merges a single page into memory only. Unlike Sync, it writes nothing to
            // the database and removes nothing from the cache.
            var result = ProductService.GetProductList(Global.Setting.Token, pageIndex, pageSize, categoryIdOfFirst, categoryIdOfSecond, search, code);
            if (result.IsSucc)
            {
                DispatcherHelper.Invoke(() =>
                {
                    UpdateGlobal(result.Data.Item2);
                });
            }
            return result;
        }

        /// <summary>
        /// 获取产品列表并更新缓存
        /// </summary>
        /// <returns></returns>
        public ResultInfo<List<Product>> GetSoldOutAndUpdate()
        {
            var result = ProductService.GetSelectList(Global.Setting.Token);
            if (result.IsSucc)
            {
                DispatcherHelper.Invoke(() =>
                {
                    UpdateGlobal(result.Data);
                });
            }
            return result;
        }

        /// <summary>
        /// 更新内存缓存
        /// </summary>
        /// <param name="products"></param>
        private void UpdateGlobal(List<Product> products)
        {
            // An empty list changes nothing, and this method only adds or updates, so a reply with
            // no products never clears the cache.
            if (products.Count == 0)
                return;

            // Incoming products with zero stock that match by OnlineId a cached one with positive
            // stock take the cached quantity; the others keep their fresh stock.
            if (products.Any(q => q.TotalQuantityOfSoldOut == 0))//存在库存数量为 0 的产品
            {
                // Taken before the merge loop, so positive quantities are read before incoming
                // zeros are copied over them. For example, if cached OnlineId 7 has quantity 5 and
                // incoming OnlineId 7 has 0, the incoming item gets 5 before it is merged.
                var list = Global.Setting.Products.Where(q => q.TotalQuantityOfSoldOut > 0).ToList();//已有库存(数量大于0)
                if (list.Count > 0)
                {
                    foreach (var item in products)
                    {
                        var temp = list.FirstOrDefault(q => q.OnlineId == item.OnlineId);
                        if (temp != null && item.TotalQuantityOfSoldOut == 0)
                            item.TotalQuantityOfSoldOut = temp.TotalQuantityOfSoldOut;
                    }
                }
            }
            for (int i = 0; i < products.Count; i++)
            {
                var item = products[i];
                // A match is copied onto the cached instance with CopyTo, and the caller's slot is
                // replaced by that instance so existing references stay in use. Unmatched items
                // are appended, and cached products missing from the input are kept.
                int index = Global.Setting.Products.FindIndex(q => q.OnlineId == item.OnlineId);
                if (index >= 0)
                {
                    item.CopyTo(Global.Setting.Products[index]);
                    products[i] = Global.Setting.Products[index];
                }
                else
                {
                    Global.Setting.Products.Add(item);
                }
            }
        }

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="products"></param>
        private void UpdateDataBase(List<Product> products, bool canDelete = true)
        {
            using (var db = new DataBase())
            {
                // Only the current user's rows are reconciled; other users' rows are left
                // untouched.
                var p = db.Set<Product>().Where(a => a.UserId == Global.Setting.UserInfo.user_id);

                var dbProducts = p.ToList();
                foreach (var item in dbProducts)
                {
                    // A stored row whose OnlineId is in the new list is updated from the new
                    // object, which first takes over the stored OfflineId. A stored row with no
                    // match is deleted.
                    int index = products.FindIndex(q => q.OnlineId == item.OnlineId);
                    if (index >= 0)
                    {
                        var newProduct = products[index];
                        newProduct.OfflineId = item.OfflineId;
                        newProduct.UserId = Global.Setting.UserInfo.user_id;
                        // Server-supplied modifier and modify date are kept; defaults apply only
                        // when the value is empty or DateTime.MinValue.
                        if (string.IsNullOrEmpty(newProduct.Modifier))
                            newProduct.Modifier = Global.Setting.UserInfo.user_id;
                        if (newProduct.ModifyDate == DateTime.MinValue)
                            newProduct.ModifyDate = DateTime.Now;
                        db.Update(newProduct);
                    }
                    else
                    {
                        db.Delete(item);
                    }
                }

                foreach (var item in products)
                {
                    // New items are those whose OnlineId matched no row in the snapshot taken
                    // above.
                    if (dbProducts.All(q => q.OnlineId != item.OnlineId))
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
              
                // There is one SyncRecord per user and table name: it is created on the first
                // store, and afterwards only the first match gets a new modifier and date.
                var syncRecords = db.Set<SyncRecord>().Where(q => q.UserId == Global.Setting.UserInfo.user_id && q.TableName == "Product").ToList();
                if (syncRecords.Count == 0)
                {
                    var syncRecord = new SyncRecord
                    {
                        Creator = Global.Setting.UserInfo.user_id,
                        CreatedDate = DateTime.Now,
                        Modifier = Global.Setting.UserInfo.user_id,
                        ModifyDate = DateTime.Now,
                        UserId = Global.Setting.UserInfo.user_id,
                        TableName = "Product"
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
        }

        #endregion
    }
}
