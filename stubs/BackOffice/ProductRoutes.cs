// Stand-in for the shop's back-office server: the routes of Selvania.DAL.ProductService (products,
// categories, adding either, sold-out marks, order serials, placing an order on a table).
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace BackOffice
{
    public sealed partial class BackOfficeServer
    {
        [Route("api/Product/GetProductList")]
        private object GetProductList(Request request)
        {
            var first = request.Long("categoryIdOfFirst");
            var second = request.Long("categoryIdOfSecond");
            // Any of the ';'-separated terms matches a name, a product number or a barcode; code
            // is the product number inside a weighing barcode.
            var terms = (request["search"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var code = request["code"];
            var rows = this.Table("sv_product").Where(q => (first <= 0 || (long)q["CategoryIdOfFirst"] == first)
                && (second <= 0 || (long)q["CategoryIdOfSecond"] == second)
                && (terms.Length == 0 || terms.Any(t => ((string)q["Name"]).Contains(t) || (string)q["ProductNo"] == t || (string)q["BarCode"] == t)
                    || !string.IsNullOrEmpty(code) && (string)q["ProductNo"] == code));
            var page = Page(rows, request.Int("pageIndex"), request.Int("pageSize"));
            // A dish found by a store code comes back with the scanned code as its barcode, which
            // carries the weight.
            foreach (var row in ((JArray)page.Item1).Where(q => !string.IsNullOrEmpty(code) && (string)q["ProductNo"] == code))
                row["BarCode"] = request["search"];
            return page;
        }

        [Route("api/Product/GetSelectList")]
        private object GetSelectList(Request request)
        {
            return new JArray(this.Table("sv_product").Where(q => (bool)q["IsSoldOut"]).Select(q => q.DeepClone()));
        }

        [Route("api/Product/OperateProductExtend")]
        private object OperateProductExtend(Request request)
        {
            var extend = request.Json;
            var product = this.Find("sv_product", "OnlineId", (long)extend["product_id"], "商品不存在");
            product["IsSoldOut"] = extend["sv_is_select"];
            product["TotalQuantityOfSoldOut"] = extend["sv_select_count"];
            product["QuantityOfSoldOut"] = extend["sv_select_remaining"];
            return null;
        }

        [Route("api/ProductCategory/GetFirstCategory")]
        private object GetFirstCategory(Request request)
        {
            var onlyEnabled = request.Bool("onlyEnabled");
            return new JArray(this.Table("sv_product_category").Where(q => (long)q["ParentId"] == 0 && (!onlyEnabled || (bool)q["IsEnabled"]))
                .OrderBy(q => (int)q["Sort"]).Select(q => q.DeepClone()));
        }

        [Route("api/ProductCategory/GetCategoryById")]
        private object GetCategoryById(Request request)
        {
            var rows = this.Table("sv_product_category").Where(q => (long)q["ParentId"] == request.Long("categoryId")).OrderBy(q => (int)q["Sort"]);
            return Page(rows, request.Int("pageIndex"), request.Int("pageSize"));
        }

        /// <summary>
        /// Adds a category (under an existing first-level one when ParentId is set); answers it
        /// with its new id.
        /// </summary>
        [Route("api/ProductCategory/AddCategory")]
        private object AddCategory(Request request)
        {
            var category = request.Json;
            var parentId = (long?)category["ParentId"] ?? 0;
            if (parentId != 0) this.Find("sv_product_category", "OnlineId", parentId, "上级分类不存在");
            return this.AddRow("sv_product_category", category).DeepClone();
        }

        /// <summary>
        /// Adds a product, numbered after its id as the others are; answers it with its new id.
        /// </summary>
        [Route("api/Product/AddProduct")]
        private object AddProduct(Request request)
        {
            var product = this.AddRow("sv_product", request.Json);
            product["ProductNo"] = (10000 + (long)product["OnlineId"]).ToString();
            return product.DeepClone();
        }

        private JObject AddRow(string table, JObject row)
        {
            row["OnlineId"] = this.NextId(table, "OnlineId");
            row["UserId"] = this.Data["account"]["UserInfo"]["user_id"];
            this.Table(table).Add(row);
            return row;
        }

        [Route("api/Order/GetSerialNo")]
        private object GetSerialNo(Request request)
        {
            var serial = (int)this.Data["serial_no"] + 1;
            this.Data["serial_no"] = serial;
            return serial.ToString("D4");
        }

        /// <summary>
        /// Stores the posted held order on its table as posted, or adds its dishes to the order
        /// already on the table; answers the order's serial.
        /// </summary>
        [Route("Catering/PlaceOrder")]
        private object PlaceOrder(Request request)
        {
            var posted = request.Json;
            var table = this.Find("sv_catering_table", "sv_table_id", (long)posted["sv_table_id"], "餐台不存在");
            var dishes = posted["prlist"] as JArray ?? new JArray();
            posted.Remove("prlist");
            var id = (long?)posted["sv_without_list_id"] ?? 0;
            var order = this.Table("without_list").Children<JObject>().FirstOrDefault(q => id != 0 ? (long)q["sv_without_list_id"] == id : (long)q["sv_table_id"] == (long)table["sv_table_id"]);
            if (order == null)
            {
                order = posted;
                // Held-order ids come from a counter that never goes down, so a deleted order's
                // id is not used again.
                var nextId = (long)this.Data["without_list_id"] + 1;
                this.Data["without_list_id"] = nextId;
                order["sv_without_list_id"] = nextId;
                order["sv_table_name"] = table["sv_table_name"];
                table["sv_table_use_number"] = order["sv_person_num"];
                this.Table("without_list").Add(order);
            }
            else
            {
                order["sv_order_total_money"] = (decimal)order["sv_order_total_money"] + ((decimal?)posted["sv_order_total_money"] ?? 0);
            }
            foreach (var dish in dishes.Children<JObject>().ToList())
            {
                dish["sv_without_product_id"] = this.NextId("without_product", "sv_without_product_id");
                dish["sv_without_list_id"] = order["sv_without_list_id"];
                this.Table("without_product").Add(dish.DeepClone());
                // A dish marked sold-out has its remaining count lowered by the quantity ordered.
                var product = this.Table("sv_product").Children<JObject>().FirstOrDefault(q => (long)q["OnlineId"] == (long)dish["product_id"]);
                if (product != null && (bool)product["IsSoldOut"])
                    product["QuantityOfSoldOut"] = (decimal)product["QuantityOfSoldOut"] - (decimal)dish["product_num"];
            }
            this.RefreshTableState((long)table["sv_table_id"]);
            return (string)posted["everyday_serialnumber"] ?? (string)order["everyday_serialnumber"];
        }
    }
}
