/*
 * Settings panel for a separator line, bound directly to the given BlockInfo object.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 分隔线的设置
    /// </summary>
    public partial class SettingOfLine : UserControl
    {
        public SettingOfLine(BlockInfo value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
