/*
 * Checks the network print path end to end. An order's kitchen slip is turned into GB18030 ESC/POS
 * bytes by NetPrintBuilder and sent by NetPrinter to a loopback PrinterSocket. The outcome is
 * saved as a PrintRecord, which Stored reads back from the local database. A refused connection
 * must save zero successful copies, and table rows must be padded and wrapped by display columns.
 */
using Selvania.Common;
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MelveLor.Tests.Print
{
    public class NetPrinterTests
    {
        private static readonly Encoding Gb18030 = Encoding.GetEncoding("GB18030");

        [Fact]
        public async Task A_kitchen_slip_of_an_order_reaches_the_printer_socket_as_ESC_POS_bytes_and_is_recorded()
        {
            var order = new SettleOfOrder { TableName = "A01", SerialNo = "0003" };
            order.Products.Add(new Product { OnlineId = 1, Name = "宫保鸡丁", UnitPrice = 28 }.ToSettleOfProduct(2, 1));
            var bytes = new NetPrintBuilder(order.ToPrinterTemplateDataOfKitchen().ToTemplate(PrinterTemplateType.KitchenAll, true)).ToByte();

            // ESC @ opens the job and GS V 0 ends it, so the slip starts with printer
            // initialisation and ends with a cut.
            Assert.Equal(new byte[] { 0x1B, 0x40 }, bytes.Take(2));
            Assert.True(Contains(bytes, Gb18030.GetBytes("宫保鸡丁")));
            Assert.Equal(new byte[] { 0x1D, 0x56, 0x00 }, bytes.Skip(bytes.Length - 3));

            var printer = new PrinterSocket();
            var record = new PrintRecord { Code = "KitchenAll", Copies = 2, PrinterIp = "127.0.0.1", PrinterPort = printer.Port };

            NetPrinter.Instance.PrintThenRecord(record, bytes, true);

            // The 5 second delay bounds the wait, and Assert.Same fails if the socket has not
            // finished receiving by then.
            Assert.Same(printer.Received, await Task.WhenAny(printer.Received, Task.Delay(5000)));
            printer.Stop();
            // Copies = 2 both arrive over the one connection the socket accepts, as two
            // back-to-back copies of the same bytes.
            Assert.Equal(bytes.Concat(bytes), await printer.Received);
            Assert.Equal(2, Stored(record).Success);
        }

        [Fact]
        public void A_refused_connection_prints_nothing_and_records_the_copies_as_not_printed()
        {
            int port = BackOfficeTest.FreePort();
            var record = new PrintRecord { Code = "Guest", Copies = 1, PrinterIp = "127.0.0.1", PrinterPort = port };

            NetPrinter.Instance.PrintThenRecord(record, new byte[] { 0x1B, 0x40 }, true);

            Assert.Equal(0, Stored(record).Success);
            Assert.False(NetPrinter.Instance.Test("127.0.0.1", port, "测试页"));
        }

        [Fact]
        public void A_table_row_is_padded_to_the_paper_width_counting_a_CJK_char_as_two_columns_and_long_cells_wrap()
        {
            var page = new PageInfo
            {
                Width = 58,
                Blocks = { new BlockInfo { Type = BlockType.Table, Columns = { new ColumnInfo { Width = 3 }, new ColumnInfo { Width = 1, Align = TextAlign.Right } },
                    Rows = { new List<string> { "宫保鸡丁", "2" }, new List<string> { "青椒牛肉炒火腿大份加辣不要香菜", "1" } } } }
            };

            var text = Gb18030.GetString(new NetPrintBuilder(page).ToByte());

            // Each row spans 32 columns. The first row is 4 CJK chars (8 columns), 23 spaces and
            // "2". The long name wraps after 11 chars (22 columns, then 9 spaces and "1"), which
            // leaves 不要香菜 on a line of its own.
            Assert.Contains("宫保鸡丁" + new string(' ', 23) + "2\n", text);
            Assert.Contains("青椒牛肉炒火腿大份加辣" + new string(' ', 9) + "1\n不要香菜\n", text);
        }

        private static PrintRecord Stored(PrintRecord record)
        {
            using (var db = new DataBase())
            {
                // Finds the saved row by the OfflineId the print call left on the record. An id of
                // 0 is excluded, so an unsaved record makes Single throw.
                return db.Set<PrintRecord>().Single(q => q.OfflineId == record.OfflineId && q.OfflineId != 0);
            }
        }

        private static bool Contains(byte[] bytes, byte[] part)
        {
            // Tries every start offset in turn. If part is longer than bytes, the count is
            // negative and Enumerable.Range throws.
            return Enumerable.Range(0, bytes.Length - part.Length + 1).Any(i => bytes.Skip(i).Take(part.Length).SequenceEqual(part));
        }
    }
}
