/*
 * Prints receipts and labels through System.Drawing. For a receipt, Draw runs twice with the same
 * layout: first on a 1x1 bitmap only to measure the total height, then inside PrintPage to draw,
 * so the paper length matches the content. The static Print method builds a PrintDocument with a
 * custom paper size and zero margins, and the label builder uses it too. Everything is laid out in
 * millimetres, and printing errors are logged and returned as false.
 */
using Selvania.Model;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;

namespace Selvania.Common
{
    /// <summary>
    /// 小票以 GDI（System.Drawing.Printing）打印：纸宽为版面的宽，纸高为量出的内容高度
    /// </summary>
    public class PageInfoToPrintDocumentBuilder
    {
        private readonly PageInfo page;

        public PageInfoToPrintDocumentBuilder(PageInfo page)
        {
            this.page = page;
        }

        public bool Print(string printerName, short copies)
        {
            float height;
            // Measuring needs a Graphics object, and a 1x1 bitmap provides one without involving a
            // printer.
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
                height = Draw(g, false);
            return Print(printerName, copies, page.Width, height, g => Draw(g, true));
        }

        /// <summary>
        /// 以 GDI 打印一页：宽、高为毫米
        /// </summary>
        internal static bool Print(string printerName, short copies, double width, double height, Action<Graphics> draw)
        {
            try
            {
                using (var doc = new PrintDocument())
                {
                    doc.PrinterSettings.PrinterName = printerName;
                    doc.PrinterSettings.Copies = copies;
                    // PaperSize is in hundredths of an inch, which are 0.254 mm each: an 80 mm
                    // width becomes ceil(314.96) = 315.
                    doc.DefaultPageSettings.PaperSize = new PaperSize("Custom", (int)Math.Ceiling(width / 0.254), (int)Math.Ceiling(height / 0.254));
                    doc.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                    // StandardPrintController prints without showing a progress dialog.
                    doc.PrintController = new StandardPrintController();
                    // HasMorePages is never set, so the whole content goes onto one page.
                    doc.PrintPage += (sender, e) => draw(e.Graphics);
                    doc.Print();
                    return true;
                }
            }
            catch (Exception ex)
            {
                AppLogger.Error("打印到 " + printerName + " 失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 画出各块（draw 为 false 时只量），返回总高（毫米）
        /// </summary>
        private float Draw(Graphics g, bool draw)
        {
            // Millimetre units let the page sizes and padding in PageInfo be used directly as
            // coordinates.
            g.PageUnit = GraphicsUnit.Millimeter;
            // The content area is inset by Padding on both sides, and y starts at the top padding.
            float x = (float)page.Padding, width = (float)(page.Width - 2 * page.Padding), y = (float)page.Padding;
            foreach (var block in page.Blocks.Where(q => !q.IsHidden))
            {
                switch (block.Type)
                {
                    case BlockType.Line:
                        // Each line block takes 2 mm: 1 mm above the rule and 1 mm below it.
                        y += 1;
                        if (draw)
                            using (var pen = new Pen(Color.Black, 0.2f) { DashStyle = block.IsSolid ? DashStyle.Solid : DashStyle.Dash })
                                g.DrawLine(pen, x, y, x + width, y);
                        y += 1;
                        break;
                    case BlockType.Paragraph:
                        var fonts = block.Inlines.Select(q => Font(q.IsBold, q.DoubleSize)).ToList();
                        var sizes = block.Inlines.Select((q, i) => g.MeasureString(q.Text ?? string.Empty, fonts[i])).ToList();
                        // If the measured widths of all inlines add up to no more than the content
                        // width, they are placed side by side on one line.
                        if (sizes.Sum(q => q.Width) <= width)
                        {
                            // 各段文字排在一行
                            float left = x + (block.Align == TextAlign.Left ? 0 : (width - sizes.Sum(q => q.Width)) / (block.Align == TextAlign.Center ? 2 : 1));
                            // In the measuring pass this loop is skipped entirely, because only
                            // the height is needed.
                            for (int i = 0; i < fonts.Count && draw; i++)
                            {
                                g.DrawString(block.Inlines[i].Text, fonts[i], Brushes.Black, left, y);
                                left += sizes[i].Width;
                            }
                            // The line is as tall as its tallest inline; a paragraph with no
                            // inlines adds no height.
                            y += sizes.Count == 0 ? 0 : sizes.Max(q => q.Height);
                        }
                        else
                        {
                            // 过宽时各段文字各自折行
                            for (int i = 0; i < fonts.Count; i++)
                                y += Cell(g, draw, block.Inlines[i].Text, fonts[i], x, y, width, block.Align);
                        }
                        fonts.ForEach(q => q.Dispose());
                        break;
                    case BlockType.Table:
                        using (var font = Font(block.IsBold, block.DoubleSize))
                        {
                            int total = block.Columns.Sum(q => Math.Max(q.Width, 1));
                            // Column widths are proportional to the weights, with a minimum of 1;
                            // they are floats, so no remainder needs correcting, unlike the
                            // ESC/POS builder.
                            var widths = block.Columns.Select(q => width * Math.Max(q.Width, 1) / total).ToList();
                            var rows = block.Rows.AsEnumerable();
                            if (block.Columns.Any(q => !string.IsNullOrEmpty(q.Header)))
                                rows = new[] { block.Columns.Select(q => q.Header).ToList() }.Concat(rows);
                            foreach (var row in rows)
                            {
                                float left = x, height = 0;
                                for (int i = 0; i < widths.Count; i++)
                                {
                                    // The row is as tall as its tallest wrapped cell; missing
                                    // cells count as empty.
                                    height = Math.Max(height, Cell(g, draw, i < row.Count ? row[i] : null, font, left, y, widths[i], block.Columns[i].Align));
                                    left += widths[i];
                                }
                                y += height;
                            }
                        }
                        break;
                }
            }
            // The bottom padding is added so the paper extends past the last block.
            return y + (float)page.Padding;
        }

        /// <summary>
        /// 在宽 width 内折行画出（draw 为 false 时只量），返回高度
        /// </summary>
        private static float Cell(Graphics g, bool draw, string text, Font font, float x, float y, float width, TextAlign align)
        {
            // The wrap width is passed as whole millimetres, rounded up, and the measured height
            // also sizes the drawing rectangle.
            var size = g.MeasureString(text ?? string.Empty, font, (int)Math.Ceiling(width));
            if (draw)
                using (var format = new StringFormat { Alignment = align == TextAlign.Center ? StringAlignment.Center : align == TextAlign.Right ? StringAlignment.Far : StringAlignment.Near })
                    g.DrawString(text, font, Brushes.Black, new RectangleF(x, y, width, size.Height), format);
            return size.Height;
        }

        private Font Font(bool bold, bool doubleSize)
        {
            // This Font constructor takes its size in points, so page.FontSize is in points and
            // doubles for double-size text.
            return new Font(page.FontFamily, (float)(page.FontSize * (doubleSize ? 2 : 1)), bold ? FontStyle.Bold : FontStyle.Regular);
        }
    }

    /// <summary>
    /// 标签以 GDI 打印：纸张为标签的大小，各块画在其位置
    /// </summary>
    public class PageInfoOfLabelToPrintDocumentBuilder
    {
        private readonly PageInfoOfLabel page;

        public PageInfoOfLabelToPrintDocumentBuilder(PageInfoOfLabel page)
        {
            this.page = page;
        }

        public bool Print(string printerName, short copies)
        {
            return PageInfoToPrintDocumentBuilder.Print(printerName, copies, page.Width, page.Height, g =>
            {
                // Each label block is drawn at its own X and Y in millimetres.
                g.PageUnit = GraphicsUnit.Millimeter;
                foreach (var block in page.Blocks.Where(q => !q.IsHidden))
                    using (var font = new Font(page.FontFamily, (float)block.FontSize, block.IsBold ? FontStyle.Bold : FontStyle.Regular))
                        g.DrawString(block.Caption + block.Text, font, Brushes.Black, new RectangleF((float)block.X, (float)block.Y, (float)block.Width, (float)(page.Height - block.Y)));
            });
        }
    }
}
