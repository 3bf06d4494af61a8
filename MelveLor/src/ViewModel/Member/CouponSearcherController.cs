/*
 * Backs a coupon search window: it keeps the window it was built with and exposes one command that
 * closes it, created in the InitCommand override.
 */
namespace MelveLor.ViewModel.Member
{
    using System.Windows.Input;
    using MelveLor.Command;
    using MelveLor.View.Member;

    /// <summary>
    /// 优惠券搜索控制器
    /// </summary>
    public sealed class CouponSearcherController : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CouponSearcherController(CouponSearcher element)
        {
            this.element = element;
        }

        private CouponSearcher element;

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// 命令绑定
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            // Nothing else runs on close, so the caller gets no result from this window.
            CloseCommand = new DelegateCommand(obj => element.Close());
        }
    }
}
