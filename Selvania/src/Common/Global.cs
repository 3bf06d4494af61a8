using Selvania.Model;
using System.Configuration;

namespace Selvania.Common
{
    /// <summary>
    /// 全局数据：各地址读自程序配置文件的 appSettings
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// 后台接口地址（配置 ApiUrl）
        /// </summary>
        public static string ApiUrl { get; set; } = ConfigurationManager.AppSettings["ApiUrl"];

        /// <summary>
        /// 推送地址（配置 SocketUrl）
        /// </summary>
        public static string SocketUrl { get; set; } = ConfigurationManager.AppSettings["SocketUrl"];

        /// <summary>
        /// 图片服务地址（配置 ImagesUrl）
        /// </summary>
        public static string ImagesUrl { get; set; } = ConfigurationManager.AppSettings["ImagesUrl"];

        /// <summary>
        /// 登录的店铺
        /// </summary>
        public static Setting Setting { get; set; }

        /// <summary>
        /// 拖动锁：同一时间只有一个拖动
        /// </summary>
        public static bool LockerOfDrag { get; set; }
    }
}
