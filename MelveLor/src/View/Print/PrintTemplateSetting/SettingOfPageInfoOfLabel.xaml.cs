/*
 * Settings panel for the label page, bound directly to the given PageInfoOfLabel so edits change
 * that object.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 标签版面的设置：大小、字体，各块是否隐藏
    /// </summary>
    public partial class SettingOfPageInfoOfLabel : UserControl
    {
        public SettingOfPageInfoOfLabel(PageInfoOfLabel value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
