/*
 * Settings panel for one text run, bound directly to the given InlineInfo so edits change it in
 * place.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 一段文字的设置
    /// </summary>
    public partial class SettingOfInline : UserControl
    {
        public SettingOfInline(InlineInfo value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
