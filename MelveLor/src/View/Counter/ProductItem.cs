/*
 * Shows one product tile and swaps its content between an image variant and an image-free variant
 * according to the WithoutImage setting. The constructor makes a ProductItemController that serves
 * as the data context and starts with the image tile. It then binds WithoutImage one-way to
 * Global.Setting, and each change of the bound value makes OnWithoutImageChanged put a fresh tile
 * into Content. Setting Product hands the product to the controller and asks it to update, as the
 * constructor does.
 */
using MelveLor.ViewModel.Counter;
using Selvania.Common;
using Selvania.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// 商品：按是否隐藏图片显示有图或无图的商品块；没有商品时为“添加商品”
    /// </summary>
    public sealed class ProductItem : UserControl
    {
        /// <summary>
        /// 是否隐藏图片（随设置 WithoutImage）
        /// </summary>
        public static readonly DependencyProperty WithoutImageProperty = DependencyProperty.Register("WithoutImage", typeof(bool), typeof(ProductItem), new PropertyMetadata(OnWithoutImageChanged));

        private readonly ProductItemController controller;
        private double? designWidth;

        public ProductItem(bool onSoldOut)
        {
            // The controller receives this control and the onSoldOut flag, and it both serves as
            // the binding source for the tile and holds Product.
            this.DataContext = controller = new ProductItemController(this, onSoldOut);
            this.Content = new ProductWithImageItem();
            // The binding is set after Content, so if the setting is already true the change
            // callback replaces the image tile just created.
            this.SetBinding(WithoutImageProperty, new Binding("WithoutImage") { Source = Global.Setting, Mode = BindingMode.OneWay });
            controller.UpdateDelay();
            // 从面板中移除后不再随商品刷新
            this.Unloaded += (a, b) => { if (Parent == null) controller.Dispose(); };
        }

        public bool WithoutImage
        {
            get { return (bool)GetValue(WithoutImageProperty); }
            set { SetValue(WithoutImageProperty, value); }
        }

        /// <summary>
        /// 商品块的宽度（由面板按列数算出）
        /// </summary>
        public double? DesignWidth
        {
            get { return designWidth; }
            set
            {
                designWidth = value;
                // Only a non-null width is pushed to the tile, and only when Content is a
                // FrameworkElement; assigning null just stores null and leaves the tile's width as
                // it was.
                if (value.HasValue && Content is FrameworkElement tile) tile.Width = value.Value;
            }
        }

        public Product Product
        {
            get { return controller.Product; }
            set
            {
                controller.Product = value;
                // The controller is asked to update after each new product, the same call the
                // constructor makes.
                controller.UpdateDelay();
            }
        }

        /// <summary>
        /// Each change builds a new tile rather than toggling visibility; d can only be a
        /// ProductItem because the property is registered on this sealed type.
        /// </summary>
        private static void OnWithoutImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductItem).Content = (bool)e.NewValue ? (object)new ProductWithoutImageItem() : new ProductWithImageItem();
        }
    }
}
