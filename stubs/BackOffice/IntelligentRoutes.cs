// Stand-in for the shop's back-office server: the route of Selvania.DAL.IntelligentService (a
// member's purchases, the orders in order_list that carry the member's id).
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        [Route("api/Intelligent/GetIntelligentSalesList")]
        private object GetIntelligentSalesList(Request request)
        {
            var member = request["m_SearchMemberid"];
            var rows = this.Table("order_list").Where(q => q["member_id"] != null && (string.IsNullOrEmpty(member) || (string)q["member_id"] == member))
                .OrderByDescending(q => (DateTime)q["order_datetime"]);
            var page = Page(rows, request.Int("PageIndex"), request.Int("PageSize"));
            return new JObject { { "OrderList", (JArray)page.Item1 }, { "RowCount", int.Parse(page.Item2) } };
        }
    }
}
