/*
 * Shows a printer-association overlay for one printer id. Show adds it to the app's layer stack,
 * and the controller's Exiting callback removes it again.
 */
using System.Windows.Controls;
using MelveLor.View.Login;
using MelveLor.ViewModel.Print;

namespace MelveLor.View.Print
{
    /// <summary>
    /// 关联打印机
    /// </summary>
    public partial class PrinterAssociation : UserControl
    {
        public PrinterAssociation(int printerId)
        {
            InitializeComponent();
            DataContext = new PrinterAssociationController(printerId)
            {
                Exiting = Close
            };
        }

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
