/*
 * Checks that PrintBuilder picks printers from Global.Setting. With the kitchen master switch on,
 * only the enabled, non-active printer bound to the KitchenAll template may receive the kitchen
 * slip, and exactly one PrintRecord may be saved for it. The test rebuilds the settings and
 * deletes the stored records first. It then waits for the bytes on a loopback PrinterSocket and
 * polls the database for the record.
 */
using MelveLor.View.Print;
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace MelveLor.Tests.Print
{
    /// <summary>
    /// Tests in the BackOffice collection do not run in parallel, which matters because
    /// Global.Setting and the AppData files are shared.
    /// </summary>
    [Collection("BackOffice")]
    public class PrintBuilderTests
    {
        [Fact]
        public async Task A_kitchen_slip_goes_to_the_enabled_network_printers_bound_to_its_template_and_is_recorded()
        {
            // Removing the stored records file lets Assert.Single below count only what this print
            // writes.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "PrintRecord.json"));
            var printer = new PrinterSocket();
            // refused is a port with no listener, so a wrongly chosen printer fails to connect
            // instead of printing.
            string port = printer.Port.ToString(), refused = BackOfficeTest.FreePort().ToString();
            var on = new UserModuleConfigdetailModel { sv_user_config_code = "PrintMasterSwitchInTheKitchen", sv_detail_is_enable = true };
            Global.Setting = new Setting
            {
                UserInfo = new UserInfo { user_id = "10001", UserModuleConfigList = new List<UserModuleConfigModel> { new UserModuleConfigModel { sv_user_module_code = on.sv_user_config_code, details = new List<UserModuleConfigdetailModel> { on } } } },
                // 不该打印的在前：若被选中，其记录先于 904 的写入
                PrinterModels = new List<CateringKitchenPrinterModel>
                {
                    Printer(901, "Guest", refused, true, false),
                    Printer(902, "KitchenAll", refused, false, false),
                    Printer(903, "KitchenAll", refused, true, true),
                    Printer(904, "Guest,KitchenAll", port, true, false)
                }
            };
            var order = new SettleOfOrder { TableName = "A01", SerialNo = "0003" };
            order.Products.Add(new Product { OnlineId = 1, Name = "宫保鸡丁", UnitPrice = 28 }.ToSettleOfProduct(2, 1));

            new PrintBuilder { PrinterTemplateData = order.ToPrinterTemplateDataOfKitchen(), PrinterTemplateType = PrinterTemplateType.KitchenAll }.Print();

            Assert.Same(printer.Received, await Task.WhenAny(printer.Received, Task.Delay(5000)));
            printer.Stop();
            Assert.Contains("宫保鸡丁", Encoding.GetEncoding("GB18030").GetString(await printer.Received));
            var records = Records();
            // Polls up to 50 times at 100 ms, about 5 seconds, because the record may be written
            // after the bytes arrive.
            for (int i = 0; i < 50 && !records.Any(q => q.PrintId == 904); i++, Thread.Sleep(100))
                records = Records();
            var record = records.Single(q => q.PrintId == 904);
            Assert.Equal(new object[] { "KitchenAll", 2, 1, 1 }, new object[] { record.Code, record.DataType, record.Copies, record.Success });
            // Printers 901 to 903 have the wrong template, are disabled, or are active, and must
            // not be chosen. Their records would be written before 904's, so waiting for 904 is
            // enough to catch them here.
            Assert.Single(records);
        }

        private static CateringKitchenPrinterModel Printer(int id, string templates, string port, bool enabled, bool active)
        {
            return new CateringKitchenPrinterModel { sv_printer_id = id, sv_binding_template = templates, sv_printer_ip = "127.0.0.1", sv_printer_port = port, sv_print_count = 1, sv_enabled = enabled, sv_is_active = active };
        }

        private static List<PrintRecord> Records()
        {
            using (var db = new DataBase())
            {
                return db.Set<PrintRecord>().ToList();
            }
        }
    }
}
