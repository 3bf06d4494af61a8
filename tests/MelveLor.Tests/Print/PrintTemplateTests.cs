/*
 * Checks how order and label data become PageInfo layouts. It covers which blocks, columns, rows
 * and texts a guest, kitchen or label slip gets. It checks that a page edited and saved under a
 * template name replaces the default layout for later data. It also checks that a page survives a
 * JSON round trip that leaves out default values. Guest builds fresh sample data on each call, and
 * Texts reads the visible paragraph text.
 */
using Newtonsoft.Json;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MelveLor.Tests.Print
{
    public class PrintTemplateTests
    {
        [Fact]
        public void A_guest_slip_lists_dishes_and_totals_without_empty_fields_and_a_kitchen_slip_only_dishes_and_quantities()
        {
            var page = Guest().ToTemplate(PrinterTemplateType.Guest);
            var table = page.Blocks.Single(q => q.Type == BlockType.Table);
            Assert.Equal(new[] { "品名", "数量", "单价", "金额" }, table.Columns.Select(q => q.Header));
            Assert.Equal(new[] { "宫保鸡丁", "2", "28.00", "56.00" }, table.Rows.Single());
            // Amounts come out with two decimals, so 56 becomes 56.00.
            Assert.Equal(new[] { "小店", "宾客单", "桌号：A1", "单号：0021", "收银员：小龙", "原价合计：56.00", "优惠：6.00", "实收：50.00" }, Texts(page));

            var kitchen = Guest().ToTemplate(PrinterTemplateType.KitchenAll);
            table = kitchen.Blocks.Single(q => q.Type == BlockType.Table);
            Assert.Equal(new[] { "宫保鸡丁", "2" }, table.Rows.Single());
            Assert.True(table.DoubleSize);
            // The kitchen slip keeps only the header paragraphs, with no cashier or money lines.
            Assert.Equal(new[] { "小店", "宾客单", "桌号：A1", "单号：0021" }, Texts(kitchen));
        }

        [Fact]
        public void A_label_places_the_filled_fields_of_its_kind_top_down_in_the_size_of_its_type()
        {
            var data = new LabelTemplateData { ShopName = "小店", NumberOfDishes = "1/2", Title = "奶茶", Taste = new List<string> { "少冰", "微糖" }, TotalPrice = 12, TableNo = "A1", Barcode = "123" };

            var food = data.ToTemplate(PrinterTemplateType.FoodLabel);
            Assert.Equal(new[] { "小店", "1/2", "奶茶", "少冰,微糖", "金额：12.00", "桌号：A1" }, food.Blocks.Select(q => q.Caption + q.Text));
            // Each block must sit strictly below the one before it.
            Assert.True(food.Blocks.Zip(food.Blocks.Skip(1), (a, b) => a.Y < b.Y).All(q => q));
            Assert.Equal(new[] { 40d, 30d }, new[] { food.Width, food.Height });

            var goods = data.ToTemplate(PrinterTemplateType.BQ36_50);
            Assert.Equal(new[] { "小店", "奶茶", "条码：123" }, goods.Blocks.Select(q => q.Caption + q.Text));
            Assert.Equal(new[] { 36d, 50d }, new[] { goods.Width, goods.Height });
        }

        [Fact]
        public void A_template_saved_in_the_editor_lays_out_later_slips_of_its_name_with_their_own_data_unless_the_default_is_asked_for()
        {
            // The editor saves 宾客单; the till prints the guest slip as Custome_Blade_CheckingListTemplate.
            var type = PrinterTemplateType.宾客单;
            var page = Guest().ToTemplate(type, true);
            // The edits hide the cashier, turn off the title's double size and append a 谢谢惠顾
            // footer paragraph.
            page.Blocks.Single(q => q.Key == "Cashier").IsHidden = true;
            page.Blocks.Single(q => q.Key == "Title").Inlines[0].DoubleSize = false;
            page.Blocks.Add(new BlockInfo { Type = BlockType.Paragraph, Inlines = { new InlineInfo { Text = "谢谢惠顾" } } });
            try
            {
                Assert.True(page.SaveTemplate(type).IsSucc);
                // The new data has a different table, a zero coupon and a renamed dish, which
                // shows the saved layout is refilled rather than replayed.
                var data = Guest();
                data.TableNo = "B2";
                data.Coupon = 0;
                data.GoodsList[0].Name = "鱼香肉丝";

                var saved = data.ToTemplate(PrinterTemplateType.Custome_Blade_CheckingListTemplate);
                // The coupon line drops because the coupon is now 0, and the cashier line stays
                // hidden by the saved layout.
                Assert.Equal(new[] { "小店", "宾客单", "桌号：B2", "单号：0021", "原价合计：56.00", "实收：50.00", "谢谢惠顾" }, Texts(saved));
                Assert.False(saved.Blocks.Single(q => q.Key == "Title").Inlines[0].DoubleSize);
                Assert.Equal("鱼香肉丝", saved.Blocks.Single(q => q.Key == "GoodsList").Rows.Single()[0]);
                // Passing true asks for the default layout, and RP80 is another template, so
                // neither carries the saved footer.
                Assert.DoesNotContain("谢谢惠顾", Texts(data.ToTemplate(type, true)));
                Assert.DoesNotContain("谢谢惠顾", Texts(data.ToTemplate(PrinterTemplateType.RP80)));
            }
            finally
            {
                // Deleting the saved layout file gives other tests the default again, even when an
                // assertion above fails.
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "Template", type.GetName() + ".json"));
            }
        }

        [Fact]
        public void A_page_stored_in_a_print_record_reads_back_the_same()
        {
            var page = Guest().ToTemplate(PrinterTemplateType.Guest);
            page.Blocks[0].IsHidden = true;
            page.Blocks.First(q => q.Type == BlockType.Line).IsSolid = true;
            // Padding 0 is dropped by DefaultValueHandling.Ignore, so the page read back has to
            // match it without that value in the json.
            page.Padding = 0;

            var json = JsonConvert.SerializeObject(page, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Comparing full serialisations checks every property, including those the compact
            // json left out.
            Assert.Equal(JsonConvert.SerializeObject(page), JsonConvert.SerializeObject(JsonConvert.DeserializeObject<PageInfo>(json)));
        }

        /// <summary>
        /// Returns a new instance on each call, so edits in one test step do not carry into the
        /// next.
        /// </summary>
        private static PrinterTemplateData Guest()
        {
            return new PrinterTemplateData
            {
                ShopName = "小店", Title = "宾客单", TableNo = "A1", OrderNo = "0021", Cashier = "小龙", OriginalPrice = 56, Coupon = 6, PaidIn = 50,
                GoodsList = { new GoodsInfo { Name = "宫保鸡丁", Count = 2, UnitPrice = 28, TotalPrice = 56 } }
            };
        }

        /// <summary>
        /// 显示的段落的文字
        /// </summary>
        private static List<string> Texts(PageInfo page)
        {
            // Tables, lines and hidden blocks are skipped, and a paragraph's inlines are joined
            // with no separator.
            return page.Blocks.Where(q => q.Type == BlockType.Paragraph && !q.IsHidden).Select(q => string.Concat(q.Inlines.Select(i => i.Text))).ToList();
        }
    }
}
