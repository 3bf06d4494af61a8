using Newtonsoft.Json.Linq;

namespace Selvania.Common
{
    /// <summary>
    /// JToken 扩展
    /// </summary>
    public static class JTokenEx
    {
        /// <summary>
        /// 按路径（如 "[0].code"）取值；路径不存在时返回 T 的默认值
        /// </summary>
        public static T GetValue<T>(this JToken token, string path)
        {
            var value = token.SelectToken(path);
            return value == null ? default(T) : value.ToObject<T>();
        }
    }
}
