/*
 * Binds a user control to a FoodsOfNewController created from the passed SettleOfProduct.
 */
using MelveLor.ViewModel.Counter;
using System.Windows;
using System.Windows.Controls;
using Selvania.Model;

namespace MelveLor.View.Counter
{
	/// <summary>
	/// FoodsOfNew.xaml 的互動邏輯
	/// </summary>
	public partial class FoodsOfNew : UserControl
	{
		public FoodsOfNew(SettleOfProduct product)
		{
			InitializeComponent();
            this.DataContext = this.controller = new FoodsOfNewController(product);
		}
        /// <summary>
        /// Get-only, so only the constructor assigns it; it holds the same instance as DataContext.
        /// </summary>
        FoodsOfNewController controller { get; }
	}
}
