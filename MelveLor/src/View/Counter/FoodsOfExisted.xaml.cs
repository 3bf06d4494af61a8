/*
 * Shows a user control whose bindings resolve against a FoodsOfExistedController built from the
 * passed SettleOfProduct.
 */
using MelveLor.ViewModel.Counter;
using Selvania.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelveLor.View.Counter
{
	/// <summary>
	/// FoodsOfExisted.xaml 的互動邏輯
	/// </summary>

	public partial class FoodsOfExisted : UserControl
	{
		private FoodsOfExistedController controller;
		public FoodsOfExisted(SettleOfProduct product)
		{
            InitializeComponent();
            // The field and DataContext hold the same controller instance, so bindings and
            // code-behind share it.
            this.DataContext = this.controller = new FoodsOfExistedController(product);

        }
	}
}
