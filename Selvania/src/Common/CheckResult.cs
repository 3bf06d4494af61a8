namespace Selvania.Common
{
    /// <summary>
    /// 后台接口的应答外壳：{"succeed", "errmsg", "values"}
    /// </summary>
    public class CheckResult
    {
        public bool succeed { get; set; }

        /// <summary>
        /// 失败时为错误信息；分页接口成功时为总行数
        /// </summary>
        public string errmsg { get; set; }

        /// <summary>
        /// 数据：JObject、JArray 或 null
        /// </summary>
        public object values { get; set; }

        /// <summary>
        /// 接在固定提示之后的服务器错误信息
        /// </summary>
        public string ToErrorMsg()
        {
            return string.IsNullOrEmpty(errmsg) ? string.Empty : "：" + errmsg;
        }
    }
}
