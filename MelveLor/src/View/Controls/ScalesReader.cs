/*
 * Polls a scale through YouAnScalesBase on a below-normal-priority thread that starts the first
 * time Instance is read. Each pass zeroes a native buffer, reads a Standard record into it and
 * decodes the net weight and status. On the UI thread it then updates Weight and Status and raises
 * ReceivedCallback, and it repeats every 200 ms. If the driver library or an entry point is
 * missing, the loop ends and both values stay 0.
 */
using Selvania.Common;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace MelveLor.View.Controls
{
    /// <summary>
    /// 电子秤读取：第一次使用时开始在后台轮询友安电子秤
    /// </summary>
    public sealed class ScalesReader
    {
        /// <summary>
        /// 轮询间隔（毫秒）
        /// </summary>
        private const int Interval = 200;
        /// <summary>
        /// Created lazily by Instance; the constructor starts the polling thread.
        /// </summary>
        private static ScalesReader instance;
        private ScalesReader()
        {
            ThreadHelper.CreateThread(Read, ThreadPriority.BelowNormal);
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static ScalesReader Instance => instance ?? (instance = new ScalesReader());

        /// <summary>
        /// 状态：0 无秤或读数无效，1 稳定，2 不稳定
        /// </summary>
        public int Status { get; private set; }

        /// <summary>
        /// 净重
        /// </summary>
        public decimal Weight { get; private set; }

        /// <summary>
        /// 收到读数回调（重量，状态），在界面线程上
        /// </summary>
        public event Action<decimal, int> ReceivedCallback;

        private void Read()
        {
            // The buffer is sized from the marshalled Standard layout and reused on every pass;
            // the finally block frees it when the loop ends.
            int size = Marshal.SizeOf(typeof(YouAnScalesBase.Standard));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                YouAnScalesBase.OpenPrinter();
                while (true)
                {
                    // 先清零：读取失败时净重为空，解析为无效读数
                    for (int i = 0; i < size; i++) Marshal.WriteByte(buffer, i, 0);
                    YouAnScalesBase.read_standard(buffer);
                    var standard = (YouAnScalesBase.Standard)Marshal.PtrToStructure(buffer, typeof(YouAnScalesBase.Standard));
                    decimal? weight = Decode(standard);
                    // No decoded weight gives status 0. Otherwise, bit 0 of standard.status set
                    // gives 1 (stable) and bit 0 clear gives 2.
                    int status = weight == null ? 0 : (standard.status & 1) == 1 ? 1 : 2;
                    // Invoke waits for the UI thread, so Weight and Status change there and the
                    // callback runs there.
                    DispatcherHelper.Invoke(() =>
                    {
                        Weight = weight ?? 0;
                        Status = status;
                        ReceivedCallback?.Invoke(Weight, Status);
                    });
                    Thread.Sleep(Interval);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // 没有秤的驱动：不再轮询，Status 与 Weight 保持 0，称重改为手动输入
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// 解析净重：符号 :;&lt;=&gt;? 表示数字 0-5；FixSeparator 0h 无小数点，1h 3 位、2h 2 位、3h 1 位小数
        /// </summary>
        private static decimal? Decode(YouAnScalesBase.Standard standard)
        {
            var digits = new StringBuilder();
            foreach (char c in standard.net_weight ?? "")
            {
                // Each of the six symbols maps to its index in the string, e.g. '<' gives 2.
                // Ordinary digits are appended as they are, and any other character makes the
                // whole reading invalid.
                int symbol = ":;<=>?".IndexOf(c);
                if (symbol >= 0) digits.Append(symbol);
                else if (c >= '0' && c <= '9') digits.Append(c);
                else return null;
            }
            // An empty or null net_weight leaves no digits and yields null, which Read turns into
            // status 0.
            if (digits.Length == 0) return null;
            int separator = standard.FixSeparator & 0x0F;
            // Only the low four bits of FixSeparator are used. Example: digits 12345 with
            // separator 2 give 12345 / 10^(4-2) = 123.45; separator 1 gives 12.345; separator 0
            // gives 12345.
            return long.Parse(digits.ToString()) / (decimal)Math.Pow(10, separator == 0 ? 0 : 4 - separator);
        }
    }
}
