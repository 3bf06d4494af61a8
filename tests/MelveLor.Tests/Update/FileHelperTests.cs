/*
 * Tests FileHelper from the updater assembly, referenced through the UpdateExe alias. It covers
 * file hashing, asynchronous copying with progress reports, and emptying a folder. Each test gets
 * its own temp folder, deleted in Dispose, and Write puts sample files in it. Copy collects the
 * (success, fraction) reports of one CopyToAsync call and waits until the copy reports failure or
 * completion.
 */
extern alias UpdateExe;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UpdateExe::Update;
using Xunit;

namespace MelveLor.Tests.Update {
    public class FileHelperTests : IDisposable {
        private readonly DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fh_" + Guid.NewGuid().ToString("N")));

        public void Dispose() {
            if (this.dir.Exists) { this.dir.Delete(true); }
        }

        private FileInfo Write(string name, byte[] bytes) {
            var path = Path.Combine(this.dir.FullName, name);
            File.WriteAllBytes(path, bytes);
            return new FileInfo(path);
        }

        private static List<Tuple<bool, double>> Copy(FileInfo source, FileInfo target) {
            var reports = new List<Tuple<bool, double>>();
            using (var done = new ManualResetEventSlim()) {
                FileHelper.CopyToAsync(source, target, r => {
                    // Reports may arrive on another thread, so the list is locked.
                    lock (reports) { reports.Add(r); }
                    if (!r.Item1 || r.Item2 >= 1) { done.Set(); }
                });
                // A copy that never finishes or fails trips this 10 second limit instead of
                // hanging the test.
                Assert.True(done.Wait(10000));
            }
            return reports;
        }

        [Fact]
        public void GetFileHash_equal_files_equal_hashes_in_dashed_hex_and_different_files_differ() {
            var a = this.Write("a.bin", new byte[] { 1, 2, 3 });
            var b = this.Write("b.bin", new byte[] { 1, 2, 3 });
            var c = this.Write("c.bin", new byte[] { 1, 2, 4 });

            var hash = FileHelper.GetFileHash(a);
            // Expects uppercase hex byte pairs joined by dashes, at least two bytes long.
            Assert.Matches(new Regex("^[0-9A-F]{2}(-[0-9A-F]{2})+$"), hash);
            Assert.Equal(hash, FileHelper.GetFileHash(b));
            Assert.NotEqual(hash, FileHelper.GetFileHash(c));
        }

        [Fact]
        public void CopyToAsync_copies_the_bytes_and_progress_reaches_exactly_one_on_the_last_chunk() {
            // Bytes run 0 to 250 and repeat, so no two 4096-byte chunks are alike and a misplaced
            // chunk changes the file.
            var bytes = Enumerable.Range(0, 10000).Select(i => (byte)(i % 251)).ToArray();
            var source = this.Write("src.bin", bytes);
            var target = new FileInfo(Path.Combine(this.dir.FullName, "dst.bin"));

            var reports = Copy(source, target);

            Assert.All(reports, r => Assert.True(r.Item1));
            // 10000 bytes in 4096-byte chunks give 4096/10000 = 0.4096, then 8192/10000 = 0.8192,
            // and the last 1808 bytes make 1.0.
            Assert.Equal(new[] { 0.4096, 0.8192, 1.0 }, reports.Select(r => r.Item2).ToArray());
            Assert.Equal(bytes, File.ReadAllBytes(target.FullName));
        }

        [Fact]
        public void CopyToAsync_has_written_and_closed_the_whole_target_when_it_reports_one() {
            var bytes = Enumerable.Range(0, 10000).Select(i => (byte)(i % 251)).ToArray();
            var target = new FileInfo(Path.Combine(this.dir.FullName, "dst.bin"));
            byte[] seen = null;
            using (var done = new ManualResetEventSlim()) {
                FileHelper.CopyToAsync(this.Write("src.bin", bytes), target, r => {
                    if (r.Item2 < 1) { return; }
                    // If the target is still locked, the IOException leaves seen null and the
                    // assertion below fails.
                    try { seen = File.ReadAllBytes(target.FullName); } catch (IOException) { }
                    done.Set();
                });
                Assert.True(done.Wait(10000));
            }
            Assert.Equal(bytes, seen);
        }

        [Fact]
        public void CopyToAsync_reports_an_empty_file_once_and_a_missing_source_as_failed() {
            var empty = this.Write("empty.bin", new byte[0]);
            var reports = Copy(empty, new FileInfo(Path.Combine(this.dir.FullName, "empty_copy.bin")));
            // An empty source gives a single report of success at 1.0, with no earlier progress.
            Assert.Equal(new[] { Tuple.Create(true, 1.0) }, reports);

            var missing = new FileInfo(Path.Combine(this.dir.FullName, "missing.bin"));
            reports = Copy(missing, new FileInfo(Path.Combine(this.dir.FullName, "never.bin")));
            // A missing source gives a single failed report at 0.
            Assert.Equal(new[] { Tuple.Create(false, 0.0) }, reports);
        }

        [Fact]
        public void DeleteFolderFiles_empties_the_folder_keeps_it_and_ignores_a_missing_one() {
            this.Write("x.txt", new byte[] { 1 });
            Directory.CreateDirectory(Path.Combine(this.dir.FullName, "sub", "deeper"));
            File.WriteAllText(Path.Combine(this.dir.FullName, "sub", "deeper", "y.txt"), "y");

            FileHelper.DeleteFolderFiles(this.dir.FullName);

            Assert.True(Directory.Exists(this.dir.FullName));
            Assert.Empty(Directory.GetFileSystemEntries(this.dir.FullName));
            // A folder that does not exist must not throw.
            FileHelper.DeleteFolderFiles(Path.Combine(this.dir.FullName, "missing"));
        }
    }
}
