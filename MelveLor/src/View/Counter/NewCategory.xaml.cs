/*
 * Overlay form that creates a product category through ProductService.AddCategory on a worker
 * thread. On success the returned category is appended to Global.Setting.ProductCategories, the
 * overlay closes and Completed receives the category. A failed call shows the message and keeps
 * the form open for another try.
 */
using MelveLor.View.Controls;
using MelveLor.View.Login;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelveLor.View.Counter
{
    /// <summary>
    /// NewCategory.xaml 的交互逻辑：新增一级分类或 parentId 下的二级分类
    /// </summary>
    public partial class NewCategory : UserControl
    {
        private readonly long parentId;

        public NewCategory(int level, int parentId = 0)
        {
            InitializeComponent();
            // Level 1 always gets parent 0 and ignores parentId. Any other level uses parentId as
            // given, so a level-2 call left at the default parentId also gets parent 0.
            this.parentId = level == 1 ? 0 : parentId;
            txt_title.Text = level == 1 ? "新增一级分类" : "新增二级分类";
        }

        /// <summary>
        /// 新增完成（新分类已加入 Global.Setting.ProductCategories）
        /// </summary>
        public Action<ProductCategory> Completed { get; set; }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        private void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only names are rejected before any service call; the stored name
            // is trimmed.
            if (string.IsNullOrWhiteSpace(txt_name.Text))
            {
                TextPrompt.Show("请输入分类名称");
                return;
            }
            var category = new ProductCategory { Name = txt_name.Text.Trim(), ParentId = parentId, IsEnabled = true };
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                var result = ProductService.AddCategory(Global.Setting.Token, category);
                DispatcherHelper.Invoke(() =>
                {
                    loading.Close();
                    // A cancelled Loading discards the result: the global list is not updated and
                    // the form stays open.
                    if (loading.IsCancel) return;
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg, 1000);
                        return;
                    }
                    // The global list is updated before Completed runs, so the handler already
                    // sees the new category in it.
                    Global.Setting.ProductCategories.Add(result.Data);
                    Close();
                    Completed?.Invoke(result.Data);
                });
            });
        }
    }
}
