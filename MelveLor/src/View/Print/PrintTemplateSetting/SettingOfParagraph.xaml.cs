/*
 * Settings panel for a paragraph block, bound directly to the given BlockInfo so edits apply in
 * place.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 段落的设置
    /// </summary>
    public partial class SettingOfParagraph : UserControl
    {
        public SettingOfParagraph(BlockInfo value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
