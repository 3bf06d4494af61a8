/*
 * Settings panel for a table block, bound directly to the given BlockInfo so edits change it in
 * place.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 表格的设置：文字与各列
    /// </summary>
    public partial class SettingOfTable : UserControl
    {
        public SettingOfTable(BlockInfo value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
