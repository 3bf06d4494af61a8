/*
 * Shows a weighting popup as a layer on the main app window, bound to a controller that is built
 * from the product and an optional added product.
 */
using Selvania.Model;
using MelveLor.View.Login;
using MelveLor.ViewModel.Counter;
using System;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    public partial class ProductWeighting : UserControl
    {
        private ProductWeightingController controller;

        public ProductWeighting(SettleOfProduct product, SettleOfProduct addedProduct = null)
        {
            this.InitializeComponent();
            // The controller gets a reference to this view and is kept in a field while serving as
            // the binding source.
            this.DataContext = (controller = new ProductWeightingController(this, product, addedProduct));

        }

        /// <summary>
        /// 가중팝업 보여주기
        /// </summary>
        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        /// <summary>
        /// 가중팝업 닫기
        /// </summary>
        public void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        /// <summary>
        /// Callback that takes a SettleOfProduct; this class never raises it.
        /// </summary>
        public Action<SettleOfProduct> Confirmed { get; set; }
    }
}
