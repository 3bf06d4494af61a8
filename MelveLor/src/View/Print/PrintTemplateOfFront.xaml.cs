/*
 * Receipt template editor for one PrinterTemplateType. A left click anywhere in the document
 * reports the data context of the clicked element to the controller, which decides what the
 * settings side shows.
 */
using MelveLor.ViewModel.Print;
using Selvania.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 小票模板编辑：点选小票中的元素，在右侧设置
    /// </summary>
    public partial class PrintTemplateOfFront : UserControl
    {
        private PrintTemplateOfFrontController controller;

        public PrintTemplateOfFront(PrinterTemplateType type)
        {
            InitializeComponent();
            DataContext = controller = new PrintTemplateOfFrontController(type);
        }

        private void Document_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            // Clicks on text runs come from a FrameworkContentElement, not a FrameworkElement, so
            // both kinds are checked; any other source passes null.
            controller.SetDisplay(element != null ? element.DataContext : (e.OriginalSource as FrameworkContentElement)?.DataContext);
        }
    }
}
