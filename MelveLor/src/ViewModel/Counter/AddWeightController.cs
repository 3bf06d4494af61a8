/*
 * Keeps unit price, weight and total price in step. Assigning a new UnitPrice or Weight recomputes
 * TotalPrice as their product, with the double weight converted to decimal by ToObject. The
 * recompute happens only when Set reports a real change. Example: unit price 12.5 and weight 0.4
 * give a total of 5.0.
 */
namespace MelveLor.ViewModel.Counter
{
    using System.Linq.Expressions;
    using System.Windows.Threading;
    using Selvania.Common;
    using Selvania.Model;
    using MelveLor.Command;

    public sealed class AddWeightController : ViewModelBase
    {
        private decimal unitPrice;
        private decimal totalPrice;
        private double weight;

        #region Property

        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice
        {
            get { return unitPrice; }
            // The new unit price is multiplied by the current weight; assigning the same value
            // leaves TotalPrice unchanged.
            set { if (Set(ref unitPrice, value, q => q.UnitPrice))
                    TotalPrice = value * Weight.ToObject<decimal>(); }
        }
        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set { Set(ref totalPrice, value, q => q.TotalPrice); }
        }
        /// <summary>
        /// 重量值
        /// </summary>
        public double Weight
        {
            get { return weight; }
            // The new weight goes through ToObject<decimal> because decimal and double arithmetic
            // cannot be mixed.
            set { if (Set(ref weight, value, q => q.Weight))
                    TotalPrice = value.ToObject<decimal>() * UnitPrice;
            }
        }

        #endregion
    }
}
