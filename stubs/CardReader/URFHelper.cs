// Stand-in for the URF IC-4442 card reader/writer driver, which can't be had here: it always
// answers that no reader is found.
namespace Selvania.Common
{
    /// <summary>
    /// 读写卡结果
    /// </summary>
    public class IC4442Result
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// IC-4442 读写卡器
    /// </summary>
    public static class URFHelper
    {
        private const string NoReader = "未找到读卡器";

        /// <summary>
        /// 检查读卡器
        /// </summary>
        public static IC4442Result URFCheckICDevice(int port, int baud)
        {
            return new IC4442Result { Success = false, Message = NoReader };
        }

        /// <summary>
        /// 写入卡号
        /// </summary>
        public static IC4442Result URFWriteCardNo(string data, string password, int port, int baud)
        {
            return new IC4442Result { Success = false, Message = NoReader };
        }
    }
}
