/*
 * Stretches the children of a WrapPanel so that each full row spans the panel's width, and redoes
 * this on every size change. Rows are found by adding up the children's desired widths until one
 * would overflow. The finished row's widths are then scaled by panel width over row width and
 * arranged directly. Each row is placed below the tallest child of the row above it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace MelveLor.View.Behaviors;
public sealed class FillBehaviorOnWrapPanel : Behavior<WrapPanel>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SizeChanged += OnSizeChanged;
    }
    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.SizeChanged -= OnSizeChanged;
    }
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var panel = AssociatedObject;
        double x = 0;
        double y = 0;
        for (int i = 0, j = 0; i < panel.Children.Count; i++)
        {
            x += panel.Children[i].DesiredSize.Width;
            if (x > panel.ActualWidth)
            {
                x -= panel.Children[i].DesiredSize.Width;
                // Example: with width 300 and children 100, 120 and 150, the third overflows and o
                // = 300 / 220, so the first two become about 136 and 164 wide.
                double o = panel.ActualWidth / x;
                double xx = 0;
                // The row is as tall as its tallest child.
                double h = 0;
                for (; j < i; j++)
                {
                    double width = panel.Children[j].DesiredSize.Width * o;
                    panel.Children[j].Arrange(new Rect(xx, y, width, panel.Children[j].DesiredSize.Height));
                    xx += width;
                    h = System.Math.Max(h, panel.Children[j].DesiredSize.Height);
                }
                y += h;
                x = panel.Children[i].DesiredSize.Width;
            }
        }
    }
}
