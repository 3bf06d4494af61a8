/*
 * Checks a string against one of two built-in patterns chosen by RegularType; a null input always
 * fails.
 */
using System.Text.RegularExpressions;

namespace Selvania.Common
{
    /// <summary>
    /// 内置的校验规则
    /// </summary>
    public enum RegularType
    {
        /// <summary>
        /// 手机号码（中国大陆）
        /// </summary>
        Phone,
        /// <summary>
        /// 电子邮箱
        /// </summary>
        EMail
    }

    /// <summary>
    /// 正则校验
    /// </summary>
    public static class RegexHelper
    {
        public static bool IsMatch(string input, RegularType type, RegexOptions options)
        {
            // The Phone pattern needs 11 digits, starting with 1 and then a digit from 3 to 9; any
            // other RegularType value uses the email pattern.
            var pattern = type == RegularType.Phone ? @"^1[3-9]\d{9}$" : @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$";
            return input != null && Regex.IsMatch(input, pattern, options);
        }
    }
}
