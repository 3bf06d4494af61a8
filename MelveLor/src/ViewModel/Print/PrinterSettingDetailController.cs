/*
 * Edits one printer. The constructor copies its name, address, port and comma-separated bound
 * template codes into editable properties, and lists every template type as a Name, Code and
 * IsSelected dictionary. Save builds a new model, sends it to the print service on a background
 * thread, and only on success writes the values back into the original printer and raises Saved.
 * Test sends a test print to the entered address on a background thread. Both show a Loading
 * window and drop the result if it was cancelled.
 */
using MelveLor.Command;
using MelveLor.View.Controls;
using MelveLor.View.Print;
using Selvania.Common;
using Selvania.DAL;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;

namespace MelveLor.ViewModel.Print
{
    /// <summary>
    /// 打印机详情控制器：名称、地址、端口与绑定的模板；保存到后台与本机的打印机，测试打印
    /// </summary>
    public sealed class PrinterSettingDetailController : ViewModelBase
    {
        #region  变量

        // 打印机
        private CateringKitchenPrinterModel printer;

        #endregion

        #region  构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="printer">打印机</param>
        public PrinterSettingDetailController(CateringKitchenPrinterModel printer)
        {
            this.printer = printer;
            Name = printer.sv_printer_name;
            Ip = printer.sv_printer_ip;
            Port = printer.sv_printer_port;
            // A null binding is treated as empty so Split does not throw; codes must match enum
            // names exactly, so "Label,BQ35_30" selects those two and " BQ35_30" selects nothing.
            var bound = (printer.sv_binding_template ?? string.Empty).Split(',');
            // Each entry is a dictionary so the view can bind Name, Code and IsSelected by key;
            // SaveExecute casts IsSelected back to bool, so the view must store a bool there.
            Templates = Enum.GetValues(typeof(PrinterTemplateType)).Cast<PrinterTemplateType>().Select(q => new Dictionary<string, object>
            {
                { "Name", q.GetName() },
                { "Code", q.ToString() },
                { "IsSelected", bound.Contains(q.ToString()) }
            }).ToList();
        }

        #endregion

        #region  命令

        /// <summary>
        /// 测试命令
        /// </summary>
        public ICommand TestCommand
        { get; private set; }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        { get; private set; }

        /// <summary>
        /// 退出命令
        /// </summary>
        public ICommand ExitCommand
        { get; private set; }

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void InitCommand()
        {
            base.InitCommand();
            TestCommand = new DelegateCommand(obj => TestExecute());
            SaveCommand = new DelegateCommand(obj => SaveExecute());
            // Exit only raises Exiting; any unsaved edits simply stay in this object.
            ExitCommand = new DelegateCommand(obj => Exiting?.Invoke());
        }

        #endregion

        #region  打印机

        // 测试打印
        private void TestExecute()
        {
            // Inputs are copied before the thread starts so the worker never reads properties that
            // are still being edited.
            string ip = Ip, text = "测试打印：" + Name;
            int port = Port.ToObject<int>();
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                bool flag = new PrintBuilder().Test(ip, port, text);
                DispatcherHelper.Invoke(() =>
                {
                    // If the user cancelled the Loading window, the result is dropped without a
                    // prompt.
                    if (loading.IsCancel) return;
                    loading.Close();
                    TextPrompt.Show(flag ? "测试打印已发送" : "测试打印失败", 1000);
                }, DispatcherPriority.Normal);
            }, ThreadPriority.Normal);
        }
        // 保存到后台，成功后改本机的打印机
        private void SaveExecute()
        {
            // A separate model is sent so the original printer stays unchanged if the call fails;
            // the selected codes are joined with commas in Templates order, e.g. Label and BQ35_30
            // give "Label,BQ35_30".
            var model = new CateringKitchenPrinterModel
            {
                sv_printer_id = printer.sv_printer_id,
                sv_printer_name = Name,
                sv_printer_ip = Ip,
                sv_printer_port = Port,
                sv_binding_template = string.Join(",", Templates.Where(q => (bool)q["IsSelected"]).Select(q => q["Code"]))
            };
            var loading = new Loading();
            loading.Show();
            ThreadHelper.CreateThread(() =>
            {
                var result = PrintService.UpdatePrinterModel(Global.Setting.Token, model);
                DispatcherHelper.Invoke(() =>
                {
                    // A cancelled wait drops the result, so a save that succeeded on the server
                    // neither updates the local printer nor raises Saved.
                    if (loading.IsCancel) return;
                    loading.Close();
                    if (!result.IsSucc)
                    {
                        TextPrompt.Show(result.Msg, 1000);
                        return;
                    }
                    printer.sv_printer_name = model.sv_printer_name;
                    printer.sv_printer_ip = model.sv_printer_ip;
                    printer.sv_printer_port = model.sv_printer_port;
                    printer.sv_binding_template = model.sv_binding_template;
                    TextPrompt.Show(TipSucc, 1000);
                    // Saved lets the owner refresh; PrinterSettingController uses it to reload its
                    // list.
                    Saved?.Invoke();
                }, DispatcherPriority.Normal);
            }, ThreadPriority.Normal);
        }

        #endregion

        #region  属性

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        { get; set; }

        /// <summary>
        /// 网络打印机的 IP 或本机打印机的名称
        /// </summary>
        public string Ip
        { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public string Port
        { get; set; }

        /// <summary>
        /// 模板列表
        /// </summary>
        public List<Dictionary<string, object>> Templates
        { get; private set; }

        #endregion

        #region  事件

        /// <summary>
        /// 退出
        /// </summary>
        public Action Exiting
        { get; set; }

        /// <summary>
        /// 已保存
        /// </summary>
        public Action Saved
        { get; set; }

        #endregion
    }
}
