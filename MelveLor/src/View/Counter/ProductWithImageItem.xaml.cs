/*
 * Product tile user control that, on its first load, takes its Width from the DesignWidth of its
 * ProductItem parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// ProductWithImageItem.xaml 的交互逻辑
    /// </summary>
    public partial class ProductWithImageItem : UserControl
    {
        public ProductWithImageItem()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the width sync run only on the first Loaded event, so later
            // loads keep whatever width was set since.
            this.Loaded -= OnLoaded;
            var parent = this.Parent as ProductItem;
            if (parent.DesignWidth.HasValue && !double.IsNaN(parent.DesignWidth.Value)&& this.Width != parent.DesignWidth.Value) 
                this.Width = parent.DesignWidth.Value;
        }
    }
}
