/*
 * Caches remote images as files under AppData\Images beside the executable, each named by the MD5
 * hex of its URL, so later calls for the same URL reuse the file instead of downloading it again.
 * The optional process stream, such as ResizeImage, transforms the downloaded bytes before they
 * are stored, so the cache holds the processed form. The cache key is the URL alone, so a second
 * call with different processing gets whatever was stored first. Failures are logged and returned
 * in ResultInfo.
 */
using Selvania.Model;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media.Imaging;

namespace Selvania.Common
{
    /// <summary>
    /// 图片：下载一次后缓存在程序目录的 AppData\Images 下
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The lock covers only the final check-and-move of the temp file, not the download.
        /// </summary>
        private static readonly object locker = new object();

        private static readonly string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "Images");

        /// <summary>
        /// 取得图片的本地文件；未缓存时下载，经 process 处理后存入缓存
        /// </summary>
        public static ResultInfo<Uri> LoadImage(string url, Func<Stream, Stream> process = null)
        {
            var result = new ResultInfo<Uri>();
            try
            {
                // The file name depends only on the URL, so the same URL always maps to the same
                // cache file.
                var path = Path.Combine(folder, ToFileName(url));
                if (!File.Exists(path))
                {
                    byte[] data;
                    using (var client = new WebClient())
                    {
                        data = client.DownloadData(url);
                    }
                    Directory.CreateDirectory(folder);
                    // 先写入临时文件，同一图片同时下载时只留一份
                    var temp = path + "." + Guid.NewGuid().ToString("N");
                    using (Stream source = new MemoryStream(data))
                    using (var image = process == null ? source : process(source))
                    using (var file = File.Create(temp))
                    {
                        // When process returns a new stream, the outer using still disposes source
                        // as well.
                        image.CopyTo(file);
                    }
                    lock (locker)
                    {
                        // If another call has already stored this image, the temp copy is
                        // discarded and the first file stays; the lock coordinates only threads
                        // within this process.
                        if (File.Exists(path)) File.Delete(temp);
                        else File.Move(temp, path);
                    }
                }
                result.Data = new Uri(path);
                result.IsSucc = true;
            }
            catch (Exception ex)
            {
                AppLogger.Error("加载图片失败：" + url, ex);
                result.Msg = "加载图片失败：" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 缩放为指定宽高的 PNG
        /// </summary>
        public static Stream ResizeImage(Stream stream, int width, int height)
        {
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the caller can dispose the input
            // stream after this method returns.
            image.CacheOption = BitmapCacheOption.OnLoad;
            // Setting both DecodePixelWidth and DecodePixelHeight scales to exactly that size,
            // without keeping the aspect ratio.
            image.DecodePixelWidth = width;
            image.DecodePixelHeight = height;
            image.StreamSource = stream;
            image.EndInit();

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            var result = new MemoryStream();
            encoder.Save(result);
            // The stream is rewound so the caller reads the PNG from its start, as LoadImage's
            // CopyTo does.
            result.Position = 0;
            return result;
        }

        private static string ToFileName(string url)
        {
            using (var md5 = MD5.Create())
            {
                // The result is 32 uppercase hex characters.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", string.Empty);
            }
        }
    }
}
