/*
 * Settings panel for the receipt page, bound directly to the given PageInfo so edits apply in
 * place.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 小票版面的设置：纸宽、边距、字体，各块是否隐藏
    /// </summary>
    public partial class SettingOfPageInfo : UserControl
    {
        public SettingOfPageInfo(PageInfo value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
