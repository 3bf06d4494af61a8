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
        public void Printers_come_with_their_templates_and_a_quick_setting_changes_their_categories()
        {
            var printers = PrintService.GetPrinterModels(Key).Data;
            Assert.All(printers, q => Assert.Equal("127.0.0.1", q.sv_printer_ip));
            Assert.Contains("Custome_Kitchen_MakeOrder", printers.Single(q => q.sv_printer_id == 2).sv_binding_template.Split(','));
            Assert.Equal("11,12", PrintService.GetPrinterAssociated(Key).Data.Single().CategoryIdJson);

            var categories = new List<RapidSetProcutCategoryModel> { new RapidSetProcutCategoryModel { ProcutCategoryId = 21 }, new RapidSetProcutCategoryModel { ProcutCategoryId = 31 } };
            Assert.True(PrintService.RapidSetProcut(Key, new RapidSetProcutModel { sv_printer_id = 1, user_id = "10001", ProcutCategoryList = categories }).IsSucc);
            Assert.Equal("21,31", PrintService.GetPrinterAssociated(Key).Data.Single(q => q.PrinterId == 1).CategoryIdJson);
        }

        [Fact]
        public void The_shops_employees_are_listed()
        {
            Assert.Equal(new[] { "张三", "李四" }, EmployeeService.GetEmployeePageList(Key).Data.Select(q => q.Name));
        }
    }
}
