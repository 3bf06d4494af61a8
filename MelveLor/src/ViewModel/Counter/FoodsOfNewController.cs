/*
 * View model for a newly added dish that only carries the given SettleOfProduct as a read-only
 * Product for the view to bind.
 */
namespace MelveLor.ViewModel.Counter
{
    using MelveLor.Command;
    using Selvania.Model;

    /// <summary>
    /// 新点的菜品视图控制器
    /// </summary>
    public sealed class FoodsOfNewController : ViewModelBase
    {
        public FoodsOfNewController(SettleOfProduct product)
        {
            this.Product = product;
        }

        /// <summary>
        /// 菜品
        /// </summary>
        public SettleOfProduct Product { get; }
    }
}
