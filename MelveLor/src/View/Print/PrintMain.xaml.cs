/*
 * Hosts the print section with a controller as its data context. At construction it checks the
 * front-desk radio button and runs the display command once with a fixed key, so a section is
 * shown before any click.
 */
using MelveLor.ViewModel.Print;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace MelveLor.View.Print
{
    /// <summary>
    /// 标签打印
    /// </summary>
    public partial class PrintMain : UserControl
    {
        private PrintMainController controller;

        public PrintMain()
        {
            InitializeComponent();
            DataContext = controller = new PrintMainController();

            radio_front_desk.IsChecked = true;
            controller.DisplayCommand.Execute("前台设置");
        }
    }
}
