/*
 * Handles WPF printing. It finds a local or connected print queue and sets the copy count on its
 * user ticket, then writes a FlowDocument through an XPS writer asynchronously and reports the
 * outcome through a callback. ToFlowDocument maps the visible receipt blocks onto FlowDocument
 * elements, converting millimetres and points to device-independent units. It sets each element's
 * DataContext to its model object so that a preview can map elements back to blocks and inlines.
 */
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Selvania.Common
{
    /// <summary>
    /// 本机打印机（WPF）：取打印队列，以 XPS 打印；小票的版面转为 FlowDocument（打印与模板的预览）。
    /// FlowDocument 中各元素的 DataContext 为其 PageInfo、BlockInfo 或 InlineInfo
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// 名称（或全名）为 printerName 的本机打印机，份数为 copies；没有时为 null
        /// </summary>
        public static PrintQueue GetPrintQueue(string printerName, int copies)
        {
            try
            {
                // Both local queues and connections are searched, and either the short name or the
                // full name matches.
                var queue = new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                    .FirstOrDefault(q => q.Name == printerName || q.FullName == printerName);
                if (queue == null)
                    return null;
                var ticket = queue.UserPrintTicket ?? queue.DefaultPrintTicket;
                ticket.CopyCount = copies;
                // The ticket is assigned back so that later writes, such as PrintAsync passing
                // queue.UserPrintTicket, use this copy count.
                queue.UserPrintTicket = ticket;
                return queue;
            }
            catch (Exception ex)
            {
                AppLogger.Error("取打印机 " + printerName + " 失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 以 XPS 异步打印，完成时 completed(是否成功)
        /// </summary>
        public static void PrintAsync(FlowDocument doc, PrintQueue queue, Action<bool> completed)
        {
            try
            {
                var writer = PrintQueue.CreateXpsDocumentWriter(queue);
                // The callback receives false on an error or a cancellation; if creating or
                // starting the writer throws, the catch calls it with false instead.
                writer.WritingCompleted += (sender, e) => completed(e.Error == null && !e.Cancelled);
                writer.WriteAsync(((IDocumentPaginatorSource)doc).DocumentPaginator, queue.UserPrintTicket);
            }
            catch (Exception ex)
            {
                AppLogger.Error("打印到 " + queue.FullName + " 失败", ex);
                completed(false);
            }
        }

        /// <summary>
        /// 小票的版面转为 FlowDocument
        /// </summary>
        public static FlowDocument ToFlowDocument(this PageInfo page)
        {
            var doc = new FlowDocument
            {
                DataContext = page,
                PageWidth = Mm(page.Width),
                PagePadding = new Thickness(Mm(page.Padding)),
                ColumnWidth = double.PositiveInfinity,
                FontFamily = new FontFamily(page.FontFamily),
                FontSize = Pt(page.FontSize)
            };
            foreach (var block in page.Blocks.Where(q => !q.IsHidden))
            {
                switch (block.Type)
                {
                    case BlockType.Line:
                        // The rule spans the content width; the dash pattern is 4 on and 2 off, in
                        // multiples of the stroke thickness.
                        var line = new Line { X2 = Mm(page.Width - 2 * page.Padding), Stroke = Brushes.Black, StrokeThickness = 1, StrokeDashArray = block.IsSolid ? null : new DoubleCollection { 4, 2 } };
                        // A margin of 2 units above and below separates the rule from neighbouring
                        // blocks.
                        doc.Blocks.Add(new BlockUIContainer(line) { DataContext = block, Margin = new Thickness(0, 2, 0, 2) });
                        break;
                    case BlockType.Paragraph:
                        var paragraph = new Paragraph { DataContext = block, Margin = new Thickness(0), TextAlignment = ToAlignment(block.Align) };
                        foreach (var inline in block.Inlines)
                            paragraph.Inlines.Add(new Run(inline.Text) { DataContext = inline, FontWeight = Weight(inline.IsBold), FontSize = Pt(page.FontSize * (inline.DoubleSize ? 2 : 1)) });
                        doc.Blocks.Add(paragraph);
                        break;
                    case BlockType.Table:
                        var table = new Table { DataContext = block, CellSpacing = 0, FontWeight = Weight(block.IsBold), FontSize = Pt(page.FontSize * (block.DoubleSize ? 2 : 1)) };
                        foreach (var column in block.Columns)
                            table.Columns.Add(new TableColumn { Width = new GridLength(Math.Max(column.Width, 1), GridUnitType.Star) });
                        var group = new TableRowGroup();
                        if (block.Columns.Any(q => !string.IsNullOrEmpty(q.Header)))
                            group.Rows.Add(Row(block.Columns.Select(q => q.Header).ToList(), block.Columns));
                        foreach (var row in block.Rows)
                            group.Rows.Add(Row(row, block.Columns));
                        table.RowGroups.Add(group);
                        doc.Blocks.Add(table);
                        break;
                }
            }
            return doc;
        }

        private static TableRow Row(List<string> cells, List<ColumnInfo> columns)
        {
            var row = new TableRow();
            for (int i = 0; i < columns.Count; i++)
                row.Cells.Add(new TableCell(new Paragraph(new Run(i < cells.Count ? cells[i] : null)) { Margin = new Thickness(0), TextAlignment = ToAlignment(columns[i].Align) }));
            return row;
        }

        private static TextAlignment ToAlignment(TextAlign align)
        {
            return align == TextAlign.Center ? TextAlignment.Center : align == TextAlign.Right ? TextAlignment.Right : TextAlignment.Left;
        }

        private static FontWeight Weight(bool bold)
        {
            return bold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// 毫米转为 WPF 的单位（1/96 英寸）
        /// </summary>
        private static double Mm(double mm)
        {
            // There are 25.4 mm to an inch and 96 units to an inch: 80 mm gives about 302.4.
            return mm * 96 / 25.4;
        }

        /// <summary>
        /// 磅转为 WPF 的单位
        /// </summary>
        private static double Pt(double pt)
        {
            // There are 72 points to an inch: 9 pt gives 12 units.
            return pt * 96 / 72;
        }
    }
}
