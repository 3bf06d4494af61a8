namespace Selvania.Model
{
    /// <summary>
    /// 调用结果：IsSucc 为 false 时 Msg 说明原因，成功时 Data 为结果数据
    /// </summary>
    public class ResultInfo<T>
    {
        public bool IsSucc { get; set; }

        public string Msg { get; set; }

        public T Data { get; set; }
    }
}
