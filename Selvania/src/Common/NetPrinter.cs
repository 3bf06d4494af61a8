/*
 * Sends ESC/POS bytes to a network printer over TCP, writing them once per copy on a single
 * connection, and saves PrintRecord entries through DataBase. PrintThenRecord sends only the
 * copies still outstanding and advances Success when the send succeeds, so calling it again with
 * the same record reprints only what did not get through. Connecting and writing are bounded by a
 * 3 second timeout, and failures are logged and reported as false.
 */
using Selvania.Model;
using System;
using System.Net.Sockets;

namespace Selvania.Common
{
    /// <summary>
    /// 网络打印机：经 TCP 把 ESC/POS 指令发到打印机的 IP、端口，打印记录存入本地数据库以便重打
    /// </summary>
    public class NetPrinter
    {
        /// <summary>
        /// 连接与发送的超时（毫秒）
        /// </summary>
        private const int Timeout = 3000;

        private static NetPrinter instance;

        /// <summary>
        /// 单例
        /// </summary>
        public static NetPrinter Instance => instance ?? (instance = new NetPrinter());

        private NetPrinter()
        {
        }

        /// <summary>
        /// 打印一张测试页
        /// </summary>
        public bool Test(string ip, int port, string text)
        {
            // The test page is a single plain paragraph, sent as one copy.
            var page = new PageInfo { Blocks = { new BlockInfo { Type = BlockType.Paragraph, Inlines = { new InlineInfo { Text = text } } } } };
            return Send(ip, port, new NetPrintBuilder(page).ToByte(), 1);
        }

        /// <summary>
        /// 打印记录中未打印的份数（Copies - Success），成功时计入 Success；canRecord 时保存记录
        /// </summary>
        public void PrintThenRecord(PrintRecord record, byte[] bytes, bool canRecord)
        {
            // With Copies 3 and Success 1, two copies are sent and Success becomes 3. A failed
            // send leaves Success unchanged, even if some copies were already written.
            int copies = record.Copies - record.Success;
            if (Send(record.PrinterIp, record.PrinterPort, bytes, copies))
                record.Success += copies;
            // The record is saved whether or not printing succeeded, so failed jobs stay available
            // for reprinting.
            if (canRecord)
                AddOrUpdateRecord(record);
        }

        /// <summary>
        /// 保存打印记录：新记录添加，已保存的更新
        /// </summary>
        public void AddOrUpdateRecord(PrintRecord record)
        {
            using (var db = new DataBase())
            {
                // An OfflineId of 0 marks a record that has not yet been saved.
                if (record.OfflineId == 0)
                    db.Add(record);
                else
                    db.Update(record);
            }
        }

        private static bool Send(string ip, int port, byte[] bytes, int copies)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    // The connection attempt is waited on for up to 3 seconds; the thrown
                    // TimeoutException is caught below and logged like any other failure.
                    if (!client.ConnectAsync(ip, port).Wait(Timeout))
                        throw new TimeoutException("连接超时");
                    var stream = client.GetStream();
                    stream.WriteTimeout = Timeout;
                    // Copies are written back to back; with copies of 0 or less, the method
                    // connects, writes nothing, and still returns true.
                    for (int i = 0; i < copies; i++)
                        stream.Write(bytes, 0, bytes.Length);
                    // Shutting down the send side signals the end of data to the printer before
                    // the client is disposed.
                    client.Client.Shutdown(SocketShutdown.Send);
                    return true;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("网络打印机 " + ip + ":" + port + " 打印失败", ex);
                return false;
            }
        }
    }
}
