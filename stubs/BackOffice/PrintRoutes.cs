// Stand-in for the shop's back-office server: the routes of Selvania.DAL.PrintService (the printers
// with their bound templates, saving a printer, the product categories each printer prints).
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        [Route("api/Printer/GetPrinterModels")]
        private object GetPrinterModels(Request request)
        {
            return this.Table("sv_catering_printer").DeepClone();
        }

        [Route("api/Printer/GetPrinterAssociated")]
        private object GetPrinterAssociated(Request request)
        {
            return this.Table("printer_association").DeepClone();
        }

        /// <summary>
        /// The printer takes the posted name, address, port and bound templates.
        /// </summary>
        [Route("api/Printer/UpdatePrinterModel")]
        private object UpdatePrinterModel(Request request)
        {
            var model = request.Json;
            var printer = this.Find("sv_catering_printer", "sv_printer_id", (long)model["sv_printer_id"], "打印机不存在");
            foreach (var field in new[] { "sv_printer_name", "sv_printer_ip", "sv_printer_port", "sv_binding_template" }) printer[field] = model[field];
            return null;
        }

        /// <summary>
        /// The printer prints the posted categories from now on.
        /// </summary>
        [Route("api/Printer/RapidSetProcut")]
        private object RapidSetProcut(Request request)
        {
            var model = request.Json;
            var printerId = (long)model["sv_printer_id"];
            this.Find("sv_catering_printer", "sv_printer_id", printerId, "打印机不存在");
            var association = this.Table("printer_association").Children<JObject>().FirstOrDefault(q => (long)q["PrinterId"] == printerId);
            if (association == null)
            {
                association = new JObject { { "OnlineId", this.NextId("printer_association", "OnlineId") }, { "UserId", model["user_id"] }, { "PrinterId", printerId } };
                this.Table("printer_association").Add(association);
            }
            association["CategoryIdJson"] = string.Join(",", model["ProcutCategoryList"].Select(q => (int)q["ProcutCategoryId"]));
            return null;
        }
    }
}
