using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Update {
    public static class FileHelper {

        /// <summary>
        /// Empties the folder but keeps the folder itself. A missing folder is a no-op. Entries
        /// that throw IOException are skipped and left in place; other exceptions propagate.
        /// </summary>
        public static void DeleteFolderFiles(string path) {
            if (!Directory.Exists(path)) { return; }

            var dir = new DirectoryInfo(path);
            var fileinfos = dir.GetFileSystemInfos();
            foreach (var info in fileinfos) {
                try {
                    if (info is FileInfo) {
                        (info as FileInfo).Delete();
                    } else if (info is DirectoryInfo) {
                        (info as DirectoryInfo).Delete(true);
                    }
                } catch (IOException) { }
            }
        }

        /// <summary>
        /// 获取文件的哈希值
        /// </summary>
        /// <param name="file">要获取文件</param>
        /// <returns>文件哈希值</returns>
        public static string GetFileHash(FileInfo file) {
            // The parameterless Create() returns the configured default algorithm. Hashes only
            // compare equal when both were made with the same setup.
            var hash = HashAlgorithm.Create();
            using (var stream = file.OpenRead()) {
                return BitConverter.ToString(hash.ComputeHash(stream));    //哈希字符串1A-B2-34-9F
            }
        }

        /// <summary>
        /// 对比文件的哈希值
        /// </summary>
        /// <param name="s_file">对比文件的地址</param>
        /// <param name="t_file">对比文件的地址</param>
        /// <returns>true/false</returns>
        public static bool CompareFile(FileInfo s_file, FileInfo t_file) {
            // Reads both files in full. Both files must exist.
            return GetFileHash(s_file) == GetFileHash(t_file);
        }


        /// <summary>
        /// Returns before the copy finishes. Each chunk is read with BeginRead, and the next read
        /// starts from the completion of the previous one. callback gets (true, fraction copied)
        /// after each chunk, or (false, 0) once the copy fails. Both streams are closed before the
        /// last report.
        /// </summary>
        public static void CopyToAsync(FileInfo s_file, FileInfo t_file, Action<Tuple<bool, double>> callback) {
            FileStream s_stream = null;
            FileStream t_stream = null;
            try {
                int buff_size = 4096;
                s_stream = s_file.OpenRead();
                t_stream = t_file.Create();
                int total_length = (int)s_stream.Length;
                int read_length = 0;

                // An empty file never enters the read loop, so completion (true, 1) is reported
                // here once.
                if (total_length == 0) {
                    s_stream.Close();
                    t_stream.Close();
                    callback(new Tuple<bool, double>(true, 1));
                    return;
                }

                Action cycle = null;
                cycle = () => {
                    // The loop ends when every byte has been read. The final chunk has already
                    // closed the streams and reported progress 1 by this point.
                    int m_count = total_length - read_length;
                    if (m_count == 0) {
                        return;
                    }
                    // The last chunk is sized to the remainder. For example, 10000 bytes are read
                    // as 4096, 4096 and 1808, reporting 0.4096, 0.8192 and 1.
                    byte[] buff = new byte[Math.Min(buff_size, m_count)];
                    s_stream.BeginRead(buff, 0, buff.Length, new AsyncCallback((ar) => {
                        try {
                            int count = s_stream.EndRead(ar);
                            read_length += count;
                            t_stream.Write(buff, 0, count);
                            if (read_length == total_length) {
                                s_stream.Close();
                                t_stream.Close();
                            }
                        } catch {
                            s_stream.Close();
                            t_stream.Close();
                            callback(new Tuple<bool, double>(false, 0));
                            return;
                        }
                        var progress = (double)read_length / total_length;
                        callback(new Tuple<bool, double>(true, progress));
                        cycle();
                    }), null);
                };
                cycle();
            } catch {
                s_stream?.Close();
                t_stream?.Close();
                callback(new Tuple<bool, double>(false, 0));
            }
        }

    }
}
