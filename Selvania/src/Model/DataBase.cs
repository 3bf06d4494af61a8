/*
 * Stores each entity type as a JSON array in its own file, named after the type, under AppData
 * beside the executable. Every call runs under one static lock, reads the whole file, changes the
 * list in memory and writes the whole file back, so each call costs in proportion to the table
 * size. Set hands out detached copies. Changes to a queried entity reach disk only through Update,
 * which matches rows by OfflineId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 本地数据库：每种实体一个 JSON 文件，存于程序目录的 AppData 下，以 OfflineId 为主键；每次增删改立即保存
    /// </summary>
    public class DataBase : IDisposable
    {
        /// <summary>
        /// Static, so all DataBase instances share one lock and never interleave a
        /// read-modify-write on the same file.
        /// </summary>
        private static readonly object locker = new object();

        private static readonly string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");

        /// <summary>
        /// 查询（读取时的副本，修改后须 Update）
        /// </summary>
        public IQueryable<T> Set<T>() where T : EntityBase
        {
            lock (locker)
            {
                return Read<T>().AsQueryable();
            }
        }

        /// <summary>
        /// 添加；OfflineId 为 0 时取下一个编号
        /// </summary>
        public void Add<T>(T entity) where T : EntityBase
        {
            lock (locker)
            {
                var rows = Read<T>();
                // Rows with OfflineId 1 and 4 give the new row 5, and an empty table starts at 1.
                // A non-zero id set by the caller is kept as is, even if it repeats an existing
                // one.
                if (entity.OfflineId == 0) entity.OfflineId = rows.Count == 0 ? 1 : rows.Max(q => q.OfflineId) + 1;
                rows.Add(entity);
                Write(rows);
            }
        }

        /// <summary>
        /// 以 OfflineId 相同的行替换
        /// </summary>
        public void Update<T>(T entity) where T : EntityBase
        {
            lock (locker)
            {
                var rows = Read<T>();
                var index = rows.FindIndex(q => q.OfflineId == entity.OfflineId);
                // No row with that OfflineId: nothing is written and the call returns without
                // error.
                if (index < 0) return;
                rows[index] = entity;
                Write(rows);
            }
        }

        /// <summary>
        /// 删除 OfflineId 相同的行
        /// </summary>
        public void Delete<T>(T entity) where T : EntityBase
        {
            lock (locker)
            {
                var rows = Read<T>();
                // Every row with the id is removed, and the file is rewritten even when nothing
                // matched.
                rows.RemoveAll(q => q.OfflineId == entity.OfflineId);
                Write(rows);
            }
        }

        /// <summary>
        /// Holds no resources, so disposing has no effect.
        /// </summary>
        public void Dispose()
        {
        }

        private static string PathOf<T>()
        {
            return Path.Combine(folder, typeof(T).Name + ".json");
        }

        private static List<T> Read<T>()
        {
            var path = PathOf<T>();
            if (!File.Exists(path)) return new List<T>();
            // A file holding the JSON literal null reads as an empty list.
            return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
        }

        private static void Write<T>(List<T> rows)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf<T>(), JsonConvert.SerializeObject(rows));
        }
    }
}
