/*
 * View model for the settlement page, holding the amount due, a list of payment methods and the
 * size of each method tile. LoadOrder recomputes the amount from the order's products, and Reset
 * sets it back to zero. The payment list and tile sizes are only held here and are not filled by
 * this class.
 */
namespace MelveLor.ViewModel.Counter
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using MelveLor.Command;
    using Selvania.Model;

    /// <summary>
    /// 结算页控制器：订单的应收金额与支付方式
    /// </summary>
    public sealed class SettlementPageController : ViewModelBase
    {
        private decimal amount;
        private double itemWidth;
        private double itemHeight;

        /// <summary>
        /// 应收金额：未退的菜品
        /// </summary>
        public decimal Amount
        {
            get { return this.amount; }
            set { this.Set(ref this.amount, value, q => q.Amount); }
        }

        /// <summary>
        /// 支付方式
        /// </summary>
        public ObservableCollection<PaymentInfo> PaymentMethods { get; } = new ObservableCollection<PaymentInfo>();

        /// <summary>
        /// 支付方式的宽度
        /// </summary>
        public double ItemWidth
        {
            get { return this.itemWidth; }
            set { this.Set(ref this.itemWidth, value, q => q.ItemWidth); }
        }

        /// <summary>
        /// 支付方式的高度
        /// </summary>
        public double ItemHeight
        {
            get { return this.itemHeight; }
            set { this.Set(ref this.itemHeight, value, q => q.ItemHeight); }
        }

        /// <summary>
        /// 加载订单
        /// </summary>
        public void LoadOrder(SettleOfOrder order)
        {
            // Lines with StatusOfReturn 2 are left out and all other lines are summed by
            // TotalOfSales; e.g. lines of 30 and 12 with the 12 returned give 30. An order with no
            // products gives 0.
            this.Amount = order.Products.Where(q => q.StatusOfReturn != 2).Sum(q => q.TotalOfSales);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            this.Amount = 0;
        }
    }

    /// <summary>
    /// 支付方式
    /// </summary>
    public class PaymentInfo
    {
        /// <summary>
        /// Plain data for one payment tile with no change notification, so changes made after
        /// binding are not shown.
        /// </summary>
        public string Name { get; set; }

        public BitmapImage Image { get; set; }

        /// <summary>
        /// 图片的边距
        /// </summary>
        public Thickness MarginOfImage { get; set; }
    }
}
