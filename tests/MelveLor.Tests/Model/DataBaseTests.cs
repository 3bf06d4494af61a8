/*
 * Checks that DataBase keeps Employee rows in AppData/Employee.json across instances. Rows added,
 * updated and deleted in one instance are seen by the next, and each instance is disposed before
 * the next one opens. Added rows get OfflineId numbers starting at 1.
 */
using Selvania.Model;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.Model
{
    public class DataBaseTests
    {
        [Fact]
        public void Rows_added_updated_and_deleted_are_seen_by_a_new_instance()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "Employee.json");
            // Removing the file starts from an empty table, so the OfflineIds begin at 1.
            if (File.Exists(path)) File.Delete(path);
            var first = new Employee { OnlineId = 7, Name = "张三" };
            var second = new Employee { OnlineId = 8, Name = "李四" };
            using (var db = new DataBase())
            {
                db.Add(first);
                db.Add(second);
            }
            // Add fills OfflineId on the objects passed in, numbering them 1 and 2 in the order
            // they were added.
            Assert.Equal(new long[] { 1, 2 }, new[] { first.OfflineId, second.OfflineId });

            using (var db = new DataBase())
            {
                var stored = db.Set<Employee>().Single(q => q.OnlineId == 7);
                stored.Name = "王五";
                db.Update(stored);
                // Delete is handed the object added by the first instance, which still carries
                // OfflineId 2, and that row is gone afterwards.
                db.Delete(second);
            }

            using (var db = new DataBase())
            {
                var row = Assert.Single(db.Set<Employee>());
                Assert.Equal(new object[] { 1L, 7L, "王五" }, new object[] { row.OfflineId, row.OnlineId, row.Name });
            }
        }
    }
}
