/*
 * Edits a kitchen printer's details in an overlay that Show adds to the app's layer stack. Exiting
 * closes it, and saving closes it and then raises Saved.
 */
using System;
using System.Windows.Controls;
using Selvania.Model;
using MelveLor.View.Login;
using MelveLor.ViewModel.Print;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 设置（厨房）打印机名称
    /// </summary>
    public partial class PrinterSettingDetail : UserControl
    {
        public PrinterSettingDetail(CateringKitchenPrinterModel printerModel)
        {
            InitializeComponent();
            DataContext = new PrinterSettingDetailController(printerModel)
            {
                Exiting = Close,
                Saved = () => { Close(); Saved?.Invoke(); },
            };
        }

        public Action Saved { get; set; }

        public void Show()
        {
            AppMain.Instance.AddLay(this);
        }

        private void Close()
        {
            AppMain.Instance.RemoveLay(this);
        }
    }
}
