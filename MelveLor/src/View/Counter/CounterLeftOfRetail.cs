namespace MelveLor.View.Counter
{
    /// <summary>
    /// 零售的左侧面板：与快餐的相同（同一商品由 CounterMain 合并数量）
    /// </summary>
    public sealed class CounterLeftOfRetail : CounterLeftOfCatering
    {
    }
}
