/*
 * Shows printer settings for the given printer type, which is handed to a new controller used as
 * the data context.
 */
using MelveLor.ViewModel.Print;
using System.Windows.Controls;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 打印机设置
    /// </summary>
    public partial class PrinterSetting : UserControl
    {
        public PrinterSetting(int printerType)
        {
            InitializeComponent();
            DataContext = new PrinterSettingController() { PrinterType = printerType };
        }
    }
}
