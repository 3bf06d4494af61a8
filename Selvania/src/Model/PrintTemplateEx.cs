/*
 * Builds printable layouts for receipts and labels from print data, and swaps in a saved template
 * when one exists. Each public builder chains small steps (Text, Field, Line, Table) that add a
 * block only when its value is non-empty. The result then goes to a template step that loads JSON
 * from AppData\Template and fills its keyed blocks from the freshly built ones. Templates are
 * written and read under the display name from GetName, so saving and loading always agree on the
 * file. Zero amounts, zero counts and default dates become null, so their lines are dropped.
 */
using Newtonsoft.Json;
using Selvania.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Selvania.Model
{
    /// <summary>
    /// 打印的数据转为版面：先按数据排出默认的版面；该类型存有模板（且 isDefault 为 false）时，
    /// 改用模板的版面，其中 Key 不为空的块与文字换成这次的数据，数据中没有的块不打印
    /// </summary>
    public static class PrintTemplateEx
    {
        /// <summary>
        /// SaveTemplate creates this folder when needed; LoadTemplate only reads from it.
        /// </summary>
        private static readonly string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "Template");

        #region 小票

        /// <summary>
        /// 结账单、宾客单、外卖单、厨打单等：厨打单（类型名含 Kitchen 或以“厨打”结尾）只有菜品与数量，字体倍大
        /// </summary>
        public static PageInfo ToTemplate(this PrinterTemplateData data, PrinterTemplateType type, bool isDefault = false)
        {
            var name = type.ToString();
            // The kitchen layout depends on the enum member's name, not on a flag, so renaming a
            // member can switch a ticket between layouts.
            bool kitchen = name.Contains("Kitchen") || name.EndsWith("厨打");
            // Only 账单A4 gets the 210 mm width; every other type, kitchen tickets included, is 80
            // mm wide.
            var page = NewPage(type == PrinterTemplateType.账单A4 ? 210 : 80)
                .Text("ShopName", data.ShopName, true)
                .Text("Title", data.Title, true, true)
                .Field("TableNo", "桌号：", data.TableNo)
                .Field("OrderNo", "单号：", data.OrderNo)
                .Field("PersonNum", "人数：", data.PersonNum == 0 ? null : data.PersonNum.ToString())
                .Field("OrderTime", "下单时间：", Time(data.OrderTime));
            // Kitchen tickets leave out settlement time and cashier. On other tickets those lines
            // still vanish when the time is default or the cashier is empty.
            if (!kitchen)
                page.Field("SettleTime", "结账时间：", Time(data.SettleTime)).Field("Cashier", "收银员：", data.Cashier);
            page.Line();
            // A null goods list counts as empty, and Table then adds no block, so the two
            // separators follow each other with nothing between them.
            var goods = data.GoodsList ?? new List<GoodsInfo>();
            // Column widths are shares of the printable width. Kitchen tables split 3:1. Other
            // tables split 4:1:2:2, so the name column gets 4/9 of the width and a zero quantity
            // or price leaves a null cell.
            if (kitchen)
                page.Table("GoodsList", goods.Select(q => new List<string> { q.Name, Count(q.Count) }), Column("品名", 3), Column("数量", 1, TextAlign.Right));
            else
                page.Table("GoodsList", goods.Select(q => new List<string> { q.Name, Count(q.Count), Money(q.UnitPrice), Money(q.TotalPrice) }),
                    Column("品名", 4), Column("数量", 1, TextAlign.Right), Column("单价", 2, TextAlign.Right), Column("金额", 2, TextAlign.Right));
            // Assigns rather than only setting true: every block added so far gets DoubleSize only
            // if this is a kitchen ticket and the block is a table. Text blocks keep their
            // enlargement, because that flag sits on their inlines. Blocks added after this line
            // keep the default false.
            page.Blocks.ForEach(q => q.DoubleSize = kitchen && q.Type == BlockType.Table);
            // The caption is empty, so the line prints the value alone. This line is added to
            // kitchen tickets too.
            page.Line().Field("NumberOfDishes", string.Empty, data.NumberOfDishes);
            // Each Money line drops out at zero, so a bill with no discount or delivery fee prints
            // no line for it.
            if (!kitchen)
                page.Field("GoodsTatolCount", "总数量：", Count(data.GoodsTatolCount))
                    .Field("OriginalPrice", "原价合计：", Money(data.OriginalPrice))
                    .Field("Coupon", "优惠：", Money(data.Coupon))
                    .Field("Freight", "配送费：", Money(data.Freight))
                    .Field("PaidIn", "实收：", Money(data.PaidIn))
                    .Field("PaymentMethod", "支付方式：", data.PaymentMethod)
                    .Field("Change", "找零：", Money(data.Change))
                    .Field("MemberName", "会员：", data.MemberName)
                    .Field("MemberCardNo", "卡号：", data.MemberCardNo)
                    .Field("AvailableAmount", "可用余额：", Money(data.AvailableAmount))
                    .Field("MemberConsumption", "会员消费：", Money(data.MemberConsumption))
                    .Field("Integral", "本次积分：", Count(data.Integral))
                    .Field("IntegralSum", "累计积分：", Count(data.IntegralSum))
                    .Field("Phone", "电话：", data.Phone)
                    .Field("Address", "地址：", data.Address)
                    .Field("PhoneOfMember", "会员电话：", data.PhoneOfMember)
                    .Field("AddressOfMember", "会员地址：", data.AddressOfMember);
            // The note always comes last. Apply may then replace the whole generated layout with
            // the template stored for this type.
            return page.Field("Note", "备注：", data.Note).Apply(type, isDefault);
        }

        /// <summary>
        /// 换台、并台单（模板存于“换台单”）
        /// </summary>
        public static PageInfo ToChangeTableTemplete(this ChangeTableTemplateData data, bool isDefault = false)
        {
            // No shop name or order data, only the title above a separator and the two table names
            // with time and note.
            return NewPage(80)
                .Text("Title", data.Title, true, true)
                .Line()
                .Field("OriginalTableName", "原桌台：", data.OriginalTableName)
                .Field("TargetTableName", "新桌台：", data.TargetTableName)
                .Field("ChangedTime", "时间：", Time(data.ChangedTime))
                .Field("Note", "备注：", data.Note)
                .Apply(PrinterTemplateType.换台单, isDefault);
        }

        /// <summary>
        /// 会员充值单（模板存于“充值打印单”）：金额为 0 也打印
        /// </summary>
        public static PageInfo ToTopUpTemplete(this MemberTemplateData data, bool isDefault = false)
        {
            // Amounts use ToString directly instead of Money, so zero values still print: a first
            // top-up shows a before-balance of 0.00. The title is "会员" followed by DealType, so it
            // still prints when DealType is null.
            return NewPage(80)
                .Text("ShopName", data.ShopName, true)
                .Text("Title", "会员" + data.DealType, true, true)
                .Line()
                .Field("Name", "会员：", data.Name)
                .Field("LevelName", "等级：", data.LevelName)
                .Field("CardNo", "卡号：", data.CardNo)
                .Field("DealType", "交易类型：", data.DealType)
                .Field("AmountOfBefore", "充值前余额：", data.AmountOfBefore.ToString("0.00"))
                .Field("Amount", "充值金额：", data.Amount.ToString("0.00"))
                .Field("AmountOfGive", "赠送金额：", data.AmountOfGive.ToString("0.00"))
                .Field("AmountOfAfter", "充值后余额：", data.AmountOfAfter.ToString("0.00"))
                .Field("PaymentMethod", "支付方式：", data.PaymentMethod)
                .Field("OperateTime", "时间：", Time(data.OperateTime))
                .Field("Note", "备注：", data.Note)
                .Apply(PrinterTemplateType.充值打印单, isDefault);
        }

        /// <summary>
        /// 交接班小结（模板存于“连接单”）：按支付方式、优惠、充值、退款、分类的金额；withGoods 时分类下列出其商品
        /// </summary>
        public static PageInfo ToConnectTemplete(this ConnectTemplateData data, bool isDefault, bool withGoods)
        {
            // Turnover and the count of payments always print, even at zero, because they skip
            // Money. Each breakdown table disappears when its dictionary is null or empty, but its
            // total line still prints.
            var page = NewPage(80)
                .Text("Title", data.Title, true, true)
                .Field("ShopName", "门店：", data.ShopName)
                .Field("Cashier", "收银员：", data.Cashier)
                .Field("BeginTime", "开始时间：", Time(data.BeginTime))
                .Field("EndTime", "结束时间：", Time(data.EndTime))
                .Line()
                .Field("Turnover", "营业额：", data.Turnover.ToString("0.00"))
                .Field("CountOfPay", "结账笔数：", data.CountOfPay.ToString())
                .Line()
                .Table("AmountByPaymentMethod", Rows(data.AmountByPaymentMethod), Column("支付方式", 2), Column("金额", 1, TextAlign.Right))
                .Field("TotalOfAmountByPaymentMethod", "合计：", data.TotalOfAmountByPaymentMethod.ToString("0.00"))
                .Table("AmountByCoupon", Rows(data.AmountByCoupon), Column("优惠", 2), Column("金额", 1, TextAlign.Right))
                .Field("TotalOfAmountByCoupon", "合计：", data.TotalOfAmountByCoupon.ToString("0.00"))
                .Table("AmountByRecharge", (data.AmountByRecharge ?? new Dictionary<string, Tuple<int, decimal>>()).Select(q => new List<string> { q.Key, q.Value.Item1.ToString(), q.Value.Item2.ToString("0.00") }),
                    Column("充值方式", 2), Column("笔数", 1, TextAlign.Right), Column("金额", 1, TextAlign.Right))
                .Field("TotalOfAmountByRecharge", "合计：", data.TotalOfAmountByRecharge.ToString("0.00"))
                .Table("AmountByRefund", Rows(data.AmountByRefund), Column("退款", 2), Column("金额", 1, TextAlign.Right))
                .Field("TotalOfAmountByRefund", "合计：", data.TotalOfAmountByRefund.ToString("0.00"));
            // Flattens the categories into one table. Each category becomes a row with name, blank
            // count and total, followed, when withGoods is set, by its goods indented by two
            // spaces. For example, a category at 30 holding Tea ×2 for 20 and Coffee ×1 for 10
            // yields three rows.
            var categories = (data.CategoryList ?? new List<CategoryInfo>()).SelectMany(c => new[] { new List<string> { c.Name, string.Empty, c.TotalPrice.ToString("0.00") } }
                .Concat(withGoods ? (c.GoodsList ?? new List<GoodsInfo>()).Select(q => new List<string> { "  " + q.Name, Count(q.Count), q.TotalPrice.ToString("0.00") }) : new List<string>[0]));
            // With no categories the table is dropped, but the category total still prints, as
            // 0.00 if it is zero.
            return page.Table("CategoryList", categories, Column("分类", 2), Column("数量", 1, TextAlign.Right), Column("金额", 1, TextAlign.Right))
                .Field("TotalOfCategory", "合计：", data.TotalOfCategory.ToString("0.00"))
                .Apply(PrinterTemplateType.连接单, isDefault);
        }

        private static PageInfo NewPage(double width)
        {
            // Every generated page starts with 2 mm padding, 宋体 and 9 pt. A stored template brings
            // its own values, and Apply keeps those.
            return new PageInfo { Width = width, Padding = 2, FontFamily = "宋体", FontSize = 9 };
        }

        /// <summary>
        /// 居中的一段文字；为空时不加
        /// </summary>
        private static PageInfo Text(this PageInfo page, string key, string text, bool bold, bool doubleSize = false)
        {
            // The block and its inline share the key, which lets Apply refill the inline's text
            // from fresh data.
            if (!string.IsNullOrEmpty(text))
                page.Blocks.Add(new BlockInfo { Type = BlockType.Paragraph, Key = key, Align = TextAlign.Center, Inlines = { new InlineInfo { Key = key, Text = text, IsBold = bold, DoubleSize = doubleSize } } });
            return page;
        }

        /// <summary>
        /// 说明加数据的一行；数据为空时不加
        /// </summary>
        private static PageInfo Field(this PageInfo page, string key, string caption, string value)
        {
            // Only the value inline carries the key. Apply therefore keeps the template's caption
            // text and replaces only the value.
            if (!string.IsNullOrEmpty(value))
                page.Blocks.Add(new BlockInfo { Type = BlockType.Paragraph, Key = key, Inlines = { new InlineInfo { Text = caption }, new InlineInfo { Key = key, Text = value } } });
            return page;
        }

        private static PageInfo Line(this PageInfo page)
        {
            // Separators have no key, so Apply always keeps the separators in a template.
            page.Blocks.Add(new BlockInfo { Type = BlockType.Line });
            return page;
        }

        /// <summary>
        /// 表格；没有行时不加
        /// </summary>
        private static PageInfo Table(this PageInfo page, string key, IEnumerable<List<string>> rows, params ColumnInfo[] columns)
        {
            // Rows are materialised once, so the emptiness check and the stored Rows see the same
            // items.
            var list = rows.ToList();
            if (list.Count > 0)
                page.Blocks.Add(new BlockInfo { Type = BlockType.Table, Key = key, Columns = columns.ToList(), Rows = list });
            return page;
        }

        private static ColumnInfo Column(string header, int width, TextAlign align = TextAlign.Left)
        {
            return new ColumnInfo { Header = header, Width = width, Align = align };
        }

        private static IEnumerable<List<string>> Rows(Dictionary<string, decimal> amounts)
        {
            // Each pair becomes a row of key and amount to two decimals, in the dictionary's
            // enumeration order; a null dictionary yields no rows.
            return (amounts ?? new Dictionary<string, decimal>()).Select(q => new List<string> { q.Key, q.Value.ToString("0.00") });
        }

        private static string Money(decimal value)
        {
            // Zero maps to null so the line is dropped; 12.5 gives 12.50.
            return value == 0 ? null : value.ToString("0.00");
        }

        private static string Count(decimal value)
        {
            // Up to two decimals without trailing zeros: 2 gives 2, 1.50 gives 1.5, 1.256 gives
            // 1.26.
            return value == 0 ? null : value.ToString("0.##");
        }

        private static string Time(DateTime time, string format = "yyyy-MM-dd HH:mm:ss")
        {
            // default(DateTime) marks an unset time and yields null, which drops the line.
            return time == default(DateTime) ? null : time.ToString(format);
        }

        /// <summary>
        /// 换用存的模板
        /// </summary>
        private static PageInfo Apply(this PageInfo page, PrinterTemplateType type, bool isDefault)
        {
            // isDefault true forces the generated layout even when a template is stored.
            var stored = isDefault ? null : LoadTemplate<PageInfo>(type);
            if (stored == null)
                return page;
            // Keyless blocks, meaning fixed text and separators, stay as designed. A keyed block
            // whose key is missing from the fresh page is removed, which is how empty data also
            // hides a line in a template. Matching blocks take the fresh rows, and their keyed
            // inlines take the fresh text; an inline with no fresh counterpart gets null text.
            // Columns, alignment and bold all come from the template.
            stored.Blocks = stored.Blocks.Where(block =>
            {
                if (block.Key == null) return true;
                // If two fresh blocks shared a key, only the first would feed the template.
                var fresh = page.Blocks.FirstOrDefault(q => q.Key == block.Key);
                if (fresh == null) return false;
                block.Rows = fresh.Rows;
                foreach (var inline in block.Inlines.Where(q => q.Key != null))
                    inline.Text = fresh.Inlines.FirstOrDefault(q => q.Key == inline.Key)?.Text;
                return true;
            }).ToList();
            return stored;
        }

        #endregion

        #region 标签

        /// <summary>
        /// 标签：外卖、菜品标签（FoodLabel、DishLabel）为订单的菜品，其他为商品的价签；数据为空的项不加，各项自上而下排列
        /// </summary>
        public static PageInfoOfLabel ToTemplate(this LabelTemplateData data, PrinterTemplateType type, bool isDefault = false)
        {
            // The default size is 40×30 mm. The switch overrides it for the named sizes, and every
            // other type keeps the default.
            var page = new PageInfoOfLabel { Width = 40, Height = 30, FontFamily = "宋体" };
            switch (type)
            {
                case PrinterTemplateType.BQ36_50: page.Width = 36; page.Height = 50; break;
                // Only the width changes; the height stays at the default 30 mm.
                case PrinterTemplateType.BQ35_30: page.Width = 35; break;
                case PrinterTemplateType.BQ35_100:
                // LabelDemo falls through to the same 35×100 mm size.
                case PrinterTemplateType.LabelDemo: page.Width = 35; page.Height = 100; break;
            }
            // Each tuple is key, caption and text, and the array order is the top-to-bottom order
            // on the label. A null or empty taste list joins to an empty string and is then
            // filtered out.
            var fields = type == PrinterTemplateType.FoodLabel || type == PrinterTemplateType.DishLabel
                ? new[]
                {
                    Tuple.Create("ShopName", string.Empty, data.ShopName), Tuple.Create("NumberOfDishes", string.Empty, data.NumberOfDishes),
                    Tuple.Create("Title", string.Empty, data.Title), Tuple.Create("Taste", string.Empty, string.Join(",", data.Taste ?? new List<string>())),
                    Tuple.Create("TotalPrice", "金额：", Money(data.TotalPrice)), Tuple.Create("SerialNo", "流水号：", data.SerialNo),
                    Tuple.Create("TableNo", "桌号：", data.TableNo), Tuple.Create("OrderNo", "单号：", data.OrderNo), Tuple.Create("OrderTime", string.Empty, Time(data.OrderTime)),
                    Tuple.Create("Phone", "电话：", data.Phone), Tuple.Create("Address", "地址：", data.Address)
                }
                : new[]
                {
                    Tuple.Create("ShopName", string.Empty, data.ShopName), Tuple.Create("Title", string.Empty, data.Title), Tuple.Create("Specs", "规格：", data.Specs),
                    Tuple.Create("UnitPrice", "单价：", Money(data.UnitPrice)), Tuple.Create("UnitPriceOfMember", "会员价：", Money(data.UnitPriceOfMember)),
                    Tuple.Create("ProductionDate", "生产日期：", Time(data.ProductionDate, "yyyy-MM-dd")), Tuple.Create("ShelfLife", "保质期：", data.ShelfLife),
                    Tuple.Create("ProductionAddress", "产地：", data.ProductionAddress), Tuple.Create("Barcode", "条码：", data.Barcode)
                };
            // y starts 1 mm from the top, and each block moves it down by one line height. For
            // example, a title followed by a 7 pt line sit at y = 1 and y = 5.236 mm.
            double y = 1;
            // Empty texts are skipped before layout, so they leave no gap.
            foreach (var field in fields.Where(q => !string.IsNullOrEmpty(q.Item3)))
            {
                bool title = field.Item1 == "Title";
                // Every block starts at x = 1 mm and spans the width less 2 mm, which is 38 mm on
                // a 40 mm label. The title is 10 pt bold; the rest are 7 pt.
                var block = new BlockInfoOfLabel { Key = field.Item1, Caption = field.Item2, Text = field.Item3, X = 1, Y = y, Width = page.Width - 2, FontSize = title ? 10 : 7, IsBold = title };
                page.Blocks.Add(block);
                // 行高：字号（磅）的 1.2 倍，1 磅 ≈ 0.353 毫米
                y += block.FontSize * 0.353 * 1.2;
            }
            // A stored label template is refreshed by key, but only Text is replaced. Position,
            // size, caption and bold all come from the template.
            var stored = isDefault ? null : LoadTemplate<PageInfoOfLabel>(type);
            if (stored == null)
                return page;
            stored.Blocks = stored.Blocks.Where(block =>
            {
                if (block.Key == null) return true;
                block.Text = page.Blocks.FirstOrDefault(q => q.Key == block.Key)?.Text;
                // A keyed block survives only if the fresh page has a block with its key. Fresh
                // blocks never carry null text, because empty ones were filtered out.
                return block.Text != null;
            }).ToList();
            return stored;
        }

        #endregion

        #region 模板的存取

        /// <summary>
        /// 模板存为程序目录 AppData\Template 下的“名称.json”：名称为 GetName 的显示名称，同名的类型（同一种单）共用一个模板
        /// </summary>
        internal static ResultInfo<bool> SaveTemplate(object page, PrinterTemplateType type)
        {
            try
            {
                // Creates the folder if needed; a template with the same name is overwritten.
                Directory.CreateDirectory(folder);
                // The page is serialised as passed. LoadTemplate later deserialises the file into
                // whichever layout type its caller asks for.
                File.WriteAllText(Path.Combine(folder, type.GetName() + ".json"), JsonConvert.SerializeObject(page));
                return new ResultInfo<bool> { IsSucc = true, Data = true };
            }
            catch (Exception ex)
            {
                // Any IO or serialisation error is logged and returned as a failed result carrying
                // the exception message, rather than thrown.
                AppLogger.Error(ex.Message, ex);
                return new ResultInfo<bool> { Msg = "保存模板失败：" + ex.Message };
            }
        }

        private static T LoadTemplate<T>(PrinterTemplateType type) where T : class
        {
            var path = Path.Combine(folder, type.GetName() + ".json");
            // A missing file returns null, so the builders fall back to the generated layout; a
            // file with invalid JSON throws to the caller.
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        #endregion
    }
}
