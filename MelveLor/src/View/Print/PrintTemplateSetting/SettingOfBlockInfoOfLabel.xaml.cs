/*
 * Settings panel for one label text block; it binds directly to the given BlockInfoOfLabel, so
 * edits change that object.
 */
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print.PrintTemplateSetting
{
    /// <summary>
    /// 标签上一块文字的设置
    /// </summary>
    public partial class SettingOfBlockInfoOfLabel : UserControl
    {
        public SettingOfBlockInfoOfLabel(BlockInfoOfLabel value)
        {
            InitializeComponent();
            DataContext = value;
        }
    }
}
