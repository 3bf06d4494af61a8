/*
 * Shows one radio button for each item in Regions, checking the one whose sv_region_id equals
 * RegionId, and reports clicks through Selected. The first Loaded and each change to Regions or
 * RegionId rebuild the buttons when the application is idle. When the panel resizes, it measures
 * the cumulative horizontal offsets of the buttons and gives them to scroll_region, which the
 * previous and next buttons step through.
 */
using Selvania.Common;
using Selvania.Model;
using MelveLor.View.Behaviors;
using MelveLor.View.More;
using MelveLor.View.More.Synchronize;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// RegionCategorySelector.xaml 的交互逻辑
    /// </summary>
    public partial class RegionCategorySelector : UserControl
    {
        /// <summary>
        /// Only assigning a different list triggers Init; adding items to the same list does not
        /// rebuild the buttons.
        /// </summary>
        public static DependencyProperty RegionsProperty = DependencyProperty.Register("Regions", typeof(List<CateringRegionModel>), typeof(RegionCategorySelector), new PropertyMetadata(new List<CateringRegionModel>(), OnRegionsChanged));
        private Style style;

        private static void OnRegionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as RegionCategorySelector;

            control.Init();
        }

        public List<CateringRegionModel> Regions
        {
            get { return (List<CateringRegionModel>)GetValue(RegionsProperty); }
            set { SetValue(RegionsProperty, value); }
        }

        /// <summary>
        /// With the default -1, no button is checked unless a region has id -1.
        /// </summary>
        public static DependencyProperty RegionIdProperty = DependencyProperty.Register("RegionId", typeof(int), typeof(RegionCategorySelector), new PropertyMetadata(-1, OnRegionIdChanged));

        private static void OnRegionIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as RegionCategorySelector;

            control.Init();
        }

        public int RegionId
        {
            get { return (int)GetValue(RegionIdProperty); }
            set { SetValue(RegionIdProperty, value); }
        }

        public RegionCategorySelector()
        {
            this.InitializeComponent();

            style = this.Resources["RadioButtonStyle"] as Style;
            this.Loaded += OnLoaded;
            panel.SizeChanged += Panel_SizeChanged;
        }

        private void Panel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo { Name = "计算分类栏大小" + GetHashCode(), Task = (System.Action)(() =>
            {
                double len = 0;
                var columns = new List<double>();

                // Starts at offset 0 with no preceding width; an empty panel leaves the list
                // empty.
                CalculateColumns(panel, ref len, 0, ref columns);

                scroll_region.Columns = columns;
            })});
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;

            Init();
        }

        /// <summary>
        /// 初始化显示最外层分类或区域
        /// </summary>
        public void Init()
        {
            DispatcherHelper.RunWhenApplicationIdle(new DelegateInfo { Name = "初始化区域" + GetHashCode(), Task = (System.Action)(() =>
            {
                InitOne();
            })});
        }

        private void InitOne()
        {
            // Cleared before the null check, so null Regions leaves no buttons.
            panel_regions.Children.Clear();

            if (Regions == null) return;

            foreach (var item in Regions)
            {
                var radio = new RadioButton { Style = style, IsChecked = item.sv_region_id == RegionId, DataContext = item };
                radio.Click += Radio_Click;
                panel_regions.Children.Add(radio);
            }
        }

        /// <summary>
        /// Adds one cumulative offset for each non-panel element. Example with panel margin 10 and
        /// items 80 wide with margins 4 and 4: the first gives 0 + 4 + 10 = 14, then width is 84,
        /// so the second gives 14 + 84 + 4 + 10 = 112.
        /// </summary>
        private void CalculateColumns(Panel panel, ref double len, double width, ref List<double> columns)
        {
            if (panel.Children.Count == 0) return;

            double margin = panel.Margin.Left;
            foreach (FrameworkElement item in panel.Children)
            {
                Panel p;
                if ((p = item as Panel) != null)
                {
                    // Nested panels are walked with their own left margin; width is passed by
                    // value, so widths inside the nested panel don't carry back out.
                    this.CalculateColumns(p, ref len, width, ref columns);
                }
                else
                {
                    len += (width + item.Margin.Left + margin);
                    columns.Add(len);
                    width = item.ActualWidth + item.Margin.Right;
                }
            }
        }

        private void btn_prev_Click(object sender, RoutedEventArgs e)
        {
            scroll_region.Prev();
        }

        private void btn_next_Click(object sender, RoutedEventArgs e)
        {
            scroll_region.Next();
        }

        private void Radio_Click(object sender, RoutedEventArgs e)
        {
            var region = (sender as RadioButton).DataContext as CateringRegionModel;

            // Setting RegionId queues a rebuild through OnRegionIdChanged; Selected runs at once,
            // before that rebuild.
            RegionId = region.sv_region_id;

            if (Selected != null)
                Selected(region);
        }

        public Action<CateringRegionModel> Selected { get; set; }
    }
}
