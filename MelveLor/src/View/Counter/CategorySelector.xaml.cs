/*
 * Category bar: Init rebuilds the panel with a "全部" radio, one radio per entry in Categorys, and a
 * "+" button. The CategoryId dependency property decides which radio is checked. Changing it from
 * code re-syncs the radios through Check, and clicking a radio sets it and then raises Selected or
 * SelectedAll. The "+" button only raises Add.
 */
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// CategorySelector.xaml 的交互逻辑：“全部”、各分类与“+”（添加分类）
    /// </summary>
    public partial class CategorySelector : UserControl
    {
        /// <summary>
        /// 选中的分类，-1 为全部，-2 为没有选中（显示搜索结果时）
        /// </summary>
        public static readonly DependencyProperty CategoryIdProperty = DependencyProperty.Register("CategoryId", typeof(int), typeof(CategorySelector), new PropertyMetadata(-1, OnCategoryIdChanged));

        /// <summary>
        /// Starts empty, so the constructor's Init shows only "全部" and "+"; assigning Categorys
        /// rebuilds the panel.
        /// </summary>
        private List<ProductCategory> categorys = new List<ProductCategory>();
        private int mode;

        public CategorySelector()
        {
            InitializeComponent();
            Init();
        }

        public int CategoryId
        {
            get { return (int)GetValue(CategoryIdProperty); }
            set { SetValue(CategoryIdProperty, value); }
        }

        /// <summary>
        /// 0：单行（横向滚动）；1：多行
        /// </summary>
        public int Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                // Mode 1 disables horizontal scrolling; any other value lets the scroll bar appear
                // when needed.
                scroll.HorizontalScrollBarVisibility = value == 1 ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Auto;
            }
        }

        public List<ProductCategory> Categorys
        {
            get { return categorys; }
            set
            {
                categorys = value;
                Init();
            }
        }

        public event Action<ProductCategory> Selected;

        public event Action SelectedAll;

        public event Action Add;

        private static void OnCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CategorySelector).Check();
        }

        private void Init()
        {
            // Clearing first keeps a repeated Init from duplicating items.
            panel.Children.Clear();
            AddRadio("全部", null);
            foreach (var item in Categorys)
            {
                AddRadio(item.Name, item);
            }
            var add = new Button { Content = "+", Width = 36, Margin = new Thickness(2) };
            add.Click += (a, b) => { Add?.Invoke(); };
            panel.Children.Add(add);
        }

        private void AddRadio(string name, ProductCategory category)
        {
            // The initial check state follows the current CategoryId, so a rebuild keeps the
            // selection as long as that category is still in the list.
            var radio = new RadioButton { Content = name, Tag = category, IsChecked = Id(category) == CategoryId };
            radio.Click += Radio_Click;
            panel.Children.Add(radio);
        }

        private void Check()
        {
            foreach (var radio in panel.Children.OfType<RadioButton>())
            {
                // With CategoryId -2 no radio matches, so every radio becomes unchecked.
                radio.IsChecked = Id(radio.Tag as ProductCategory) == CategoryId;
            }
        }

        private static int Id(ProductCategory category)
        {
            // The "全部" radio carries a null Tag, which maps to -1 and so matches CategoryId -1.
            return category == null ? -1 : (int)category.OnlineId;
        }

        private void Radio_Click(object sender, RoutedEventArgs e)
        {
            var category = (sender as RadioButton).Tag as ProductCategory;
            // When the value changes, setting CategoryId first re-syncs the radios through
            // OnCategoryIdChanged before the listeners run.
            CategoryId = Id(category);
            if (category == null)
                SelectedAll?.Invoke();
            else
                Selected?.Invoke(category);
        }
    }
}
