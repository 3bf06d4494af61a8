/*
 * Backs a list of printers of one type. On load it takes the printer configuration from the print
 * config sync object, cached or fetched, and keeps only entries whose type equals PrinterType.
 * Editing opens a detail window whose Saved callback reruns the load. Associating opens a window
 * for the printer's id.
 */
using MelveLor.Command;
using MelveLor.View.Controls;
using MelveLor.View.More.Synchronize;
using MelveLor.View.Print;
using Selvania.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 打印机设置控制器：列出该类型的打印机
    /// </summary>
    public sealed class PrinterSettingController : ViewModelBase
    {
        #region  变量

        // 打印机列表
        private List<CateringKitchenPrinterModel> printers = new List<CateringKitchenPrinterModel>();

        #endregion

        #region  命令

        /// <summary>
        /// 编辑命令：参数为打印机
        /// </summary>
        public ICommand EditCommand
        { get; private set; }

        /// <summary>
        /// 关联分类命令：参数为打印机
        /// </summary>
        public ICommand AssociateCommand
        { get; private set; }

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            // Saved calls LoadedExecute with null, so after a save the list is fetched and
            // filtered again, and the base load logic also runs again.
            EditCommand = new DelegateCommand(obj => new PrinterSettingDetail((CateringKitchenPrinterModel)obj) { Saved = () => LoadedExecute(null) }.Show());
            AssociateCommand = new DelegateCommand(obj => new View.Print.PrinterAssociation(((CateringKitchenPrinterModel)obj).sv_printer_id).Show());
        }

        #endregion

        #region  加载

        /// <summary>
        /// 当窗口加载时
        /// </summary>
        protected override void LoadedExecute(object obj)
        {
            base.LoadedExecute(obj);
            DataSynchronize.Instance.SyncPrintConfig.GetOrSync(result =>
            {
                if (!result.IsSucc) { TextPrompt.Show(result.Msg, 1000); return; }
                // PrinterType must be set before the load runs; left at its default of 0, the list
                // holds type 0 printers. On failure the message is shown and the old list stays.
                Printers = result.Data.Where(q => q.sv_printer_type == PrinterType).ToList();
            });
        }

        #endregion

        #region  属性

        /// <summary>
        /// 打印机类型
        /// </summary>
        public int PrinterType
        { get; set; }

        /// <summary>
        /// 打印机列表
        /// </summary>
        public List<CateringKitchenPrinterModel> Printers
        {
            get { return printers; }
            set { this.Set(ref printers, value, q => q.Printers, true); }
        }

        #endregion
    }
}
