// Stand-in for the shop's back-office server: the routes of Selvania.DAL.CateringService (regions and
// tables, clearing, changing and merging tables).
using Newtonsoft.Json.Linq;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        private JObject[] HeldOrdersOn(long tableId)
        {
            return this.Table("without_list").Children<JObject>().Where(q => (long)q["sv_table_id"] == tableId).ToArray();
        }

        /// <summary>
        /// The regions and the tables, each with its spending and its first held order.
        /// </summary>
        [Route("Catering/GetCashierRegionTableInfo")]
        private object GetCashierRegionTableInfo(Request request)
        {
            var tables = this.Table("sv_catering_table").Select(q =>
            {
                var table = (JObject)q.DeepClone();
                var orders = this.HeldOrdersOn((long)q["sv_table_id"]);
                table["total_money"] = orders.Sum(o => (decimal)o["sv_order_total_money"]);
                table["without_list"] = (JToken)orders.Select(this.WithDishes).FirstOrDefault() ?? JValue.CreateNull();
                return table;
            });
            return new JObject { { "CateringRegionList", this.Table("sv_catering_region").DeepClone() }, { "CateringTablePageList", new JArray(tables) } };
        }

        /// <summary>
        /// 清台 (1) removes the table's held orders; 换台 (2) moves them to a free table.
        /// </summary>
        [Route("Catering/OperateCateringTableByOperateType")]
        private object OperateCateringTableByOperateType(Request request)
        {
            var operate = request.Json;
            var table = this.Find("sv_catering_table", "sv_table_id", (long)operate["OperateTableId"], "餐台不存在");
            var orders = this.HeldOrdersOn((long)table["sv_table_id"]);
            switch ((int)operate["OperateType"])
            {
                case 1:
                    foreach (var order in orders) this.RemoveHeldOrder((long)order["sv_without_list_id"]);
                    break;
                case 2:
                    var target = this.Find("sv_catering_table", "sv_table_id", (long)operate["ChangeOrFightCateringTableId"], "目标餐台不存在");
                    if (this.HeldOrdersOn((long)target["sv_table_id"]).Length > 0) throw new RefusedException("目标餐台正在使用");
                    foreach (var order in orders)
                    {
                        order["sv_table_id"] = target["sv_table_id"];
                        order["sv_table_name"] = target["sv_table_name"];
                    }
                    target["sv_table_use_number"] = table["sv_table_use_number"];
                    this.RefreshTableState((long)target["sv_table_id"]);
                    break;
                default:
                    throw new RefusedException("操作类型无效");
            }
            this.RefreshTableState((long)table["sv_table_id"]);
            return null;
        }

        /// <summary>
        /// Merges a held order into the held order on the target table.
        /// </summary>
        [Route("Catering/AndCateringTable")]
        private object AndCateringTable(Request request)
        {
            var order = this.Find("without_list", "sv_without_list_id", request.Long("withoutListId"), "挂单不存在");
            var target = this.HeldOrdersOn(request.Long("tableId")).FirstOrDefault(q => q != order) ?? throw new RefusedException("目标餐台没有挂单");
            foreach (var dish in this.Table("without_product").Where(q => (long)q["sv_without_list_id"] == (long)order["sv_without_list_id"]))
            {
                dish["sv_without_list_id"] = target["sv_without_list_id"];
            }
            target["sv_order_total_money"] = (decimal)target["sv_order_total_money"] + (decimal)order["sv_order_total_money"];
            target["sv_person_num"] = (int)target["sv_person_num"] + (int)order["sv_person_num"];
            this.RemoveHeldOrder((long)order["sv_without_list_id"]);
            return null;
        }
    }
}
