/*
 * Label template editor that creates a PrintTemplateOfLabelController for the given template type
 * as its data context and has no other code-behind.
 */
using MelveLor.ViewModel.Print;
using Selvania.Model;
using System.Windows.Controls;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 标签模板编辑：点选标签中的块，在右侧设置
    /// </summary>
    public partial class PrintTemplateOfLabel : UserControl
    {
        public PrintTemplateOfLabel(PrinterTemplateType type)
        {
            InitializeComponent();
            DataContext = new PrintTemplateOfLabelController(type);
        }
    }
}
