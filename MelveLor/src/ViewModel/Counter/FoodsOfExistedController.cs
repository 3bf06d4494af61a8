/*
 * View model for a dish already sent with the order, exposing the given SettleOfProduct as a
 * read-only Product for binding.
 */
namespace MelveLor.ViewModel.Counter
{
    using MelveLor.Command;
    using Selvania.Model;

    /// <summary>
    /// 已下单的菜品视图控制器
    /// </summary>
    public sealed class FoodsOfExistedController : ViewModelBase
    {
        public FoodsOfExistedController(SettleOfProduct product)
        {
            this.Product = product;
        }

        /// <summary>
        /// 菜品
        /// </summary>
        public SettleOfProduct Product { get; }
    }
}
