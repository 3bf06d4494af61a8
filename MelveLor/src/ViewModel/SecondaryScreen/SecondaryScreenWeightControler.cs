/*
 * Shows a scale reading on the secondary screen: weight, status, unit price and total. AutoRead
 * subscribes to ScalesReader.Instance.ReceivedCallback and copies the reader's current status.
 * Each reading then updates the weight, the status and the total as unit price times weight.
 * ModifyWeight stops the live readings and sets a weight by hand with status 4. ChangePrice
 * recomputes the total from the current weight. Example: 0.5 at 24 gives 12.
 */
namespace MelveLor.ViewModel.SecondaryScreen
{
    using System.Linq.Expressions;
    using Selvania.Common;
    using MelveLor.Command;
    using MelveLor.View.Controls;

    /// <summary>
    /// 副屏秤控制器
    /// </summary>
    public sealed class SecondaryScreenWeightControler : ViewModelBase
    {
        private int status;
        private decimal weight;
        private decimal unitPrice;
        private decimal totalPrice;

        #region Property

        /// <summary>
        /// 秤的状态
        /// </summary>
        public int Status
        {
            get { return status; }
            set { Set(ref status, value, q => q.Status); }
        }
        /// <summary>
        /// 重量
        /// </summary>
        public decimal Weight
        {
            get { return weight; }
            set { Set(ref weight, value, q => q.Weight); }
        }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice
        {
            get { return unitPrice; }
            set { Set(ref unitPrice, value, q => q.UnitPrice); }
        }
        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set { Set(ref totalPrice, value, q => q.TotalPrice); }
        }

        #endregion

        /// <summary>
        /// 自动读取秤
        /// </summary>
        public void AutoRead()
        {
            // The handler is removed before it is added, so calling AutoRead again keeps one
            // subscription.
            ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoRead;
            ScalesReader.Instance.ReceivedCallback += OnReceivedCallbackAutoRead;
            // The current status is shown at once, before the first reading arrives.
            Status = ScalesReader.Instance.Status;
        }
        /// <summary>
        /// 修改重量
        /// </summary>
        public void ModifyWeight(decimal weight)
        {
            // Unsubscribing keeps later readings from overwriting the weight entered by hand,
            // until AutoRead is called again.
            ScalesReader.Instance.ReceivedCallback -= OnReceivedCallbackAutoRead;
            this.Weight = weight;
            this.Status = 4;
            TotalPrice = UnitPrice * Weight;
        }
        /// <summary>
        /// 改价
        /// </summary>
        /// <param name="price"></param>
        public void ChangePrice(decimal price)
        {
            UnitPrice = price;
            // Uses the weight already held, whether it came from the scale or was entered by hand.
            TotalPrice = UnitPrice * Weight;
        }

        #region Event

        /// <summary>
        /// 收到秤端信息时
        /// </summary>
        /// <param name="weight">重量</param>
        /// <param name="status">状态</param>
        private void OnReceivedCallbackAutoRead(decimal weight, int status)
        {
            // Weight and status are copied as given, and the total is recomputed with the current
            // unit price.
            this.Weight = weight;
            this.Status = status;
            TotalPrice = UnitPrice * Weight;
        }

        #endregion
    }
}
