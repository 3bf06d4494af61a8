/*
 * Checks printer settings on the test back office. Printers come with their bound templates, and a
 * quick setting replaces the categories linked to a printer. A saved printer's name, port and
 * template are read back, and saving an unknown printer fails. A second test lists the shop's
 * employees.
 */
using Selvania.DAL;
using Selvania.Model;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.DAL
{
    public class PrintServiceTests : BackOfficeTest
    {
        [Fact]
        public void Printers_come_with_their_templates_a_quick_setting_changes_their_categories_and_a_saved_printer_is_kept()
        {
            var printers = PrintService.GetPrinterModels(Key).Data;
            Assert.All(printers, q => Assert.Equal("127.0.0.1", q.sv_printer_ip));
            // sv_binding_template holds template names separated by commas.
            Assert.Contains("Custome_Kitchen_MakeOrder", printers.Single(q => q.sv_printer_id == 2).sv_binding_template.Split(','));
            // CategoryIdJson holds category ids as comma-separated text; the one seeded
            // association links category 1.
            Assert.Equal("1", PrintService.GetPrinterAssociated(Key).Data.Single().CategoryIdJson);

            var categories = new List<RapidSetProcutCategoryModel> { new RapidSetProcutCategoryModel { ProcutCategoryId = 21 }, new RapidSetProcutCategoryModel { ProcutCategoryId = 31 } };
            // The quick setting replaces printer 1's categories with 21 and 31, which read back as
            // "21,31" in list order.
            Assert.True(PrintService.RapidSetProcut(Key, new RapidSetProcutModel { sv_printer_id = 1, user_id = "10001", ProcutCategoryList = categories }).IsSucc);
            Assert.Equal("21,31", PrintService.GetPrinterAssociated(Key).Data.Single(q => q.PrinterId == 1).CategoryIdJson);

            var saved = new CateringKitchenPrinterModel { sv_printer_id = 2, sv_printer_name = "后厨", sv_printer_ip = "127.0.0.1", sv_printer_port = "9200", sv_binding_template = "KitchenAll" };
            Assert.True(PrintService.UpdatePrinterModel(Key, saved).IsSucc);
            var printer = PrintService.GetPrinterModels(Key).Data.Single(q => q.sv_printer_id == 2);
            Assert.Equal(new[] { "后厨", "9200", "KitchenAll" }, new[] { printer.sv_printer_name, printer.sv_printer_port, printer.sv_binding_template });
            // Printer id 99 doesn't exist on the server, so saving it fails.
            Assert.False(PrintService.UpdatePrinterModel(Key, new CateringKitchenPrinterModel { sv_printer_id = 99 }).IsSucc);
        }

        [Fact]
        public void The_shops_employees_are_listed()
        {
            // Employees come in the order the server returns them.
            Assert.Equal(new[] { "张三", "李四" }, EmployeeService.GetEmployeePageList(Key).Data.Select(q => q.Name));
        }
    }
}
