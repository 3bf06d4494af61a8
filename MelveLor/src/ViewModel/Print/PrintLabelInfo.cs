/*
 * Pairs a product with the number of label copies to print; only Copies raises change
 * notification, so replacing Product after binding does not refresh the view.
 */
using Selvania.Common;
using Selvania.Model;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 要打印标签的商品与份数
    /// </summary>
    public sealed class PrintLabelInfo : PropertyChangedBase
    {
        // 份数
        private int copies;

        /// <summary>
        /// 商品
        /// </summary>
        public Product Product
        { get; set; }

        /// <summary>
        /// 份数
        /// </summary>
        public int Copies
        {
            get { return copies; }
            set { this.Set(ref copies, value, q => q.Copies); }
        }
    }
}
