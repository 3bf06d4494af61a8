/*
 * Converts a PageInfo into an ESC/POS byte stream. ToByte clears the buffer, sends a printer
 * reset, and then walks the visible blocks, emitting alignment and style commands before
 * GB18030-encoded text. It ends by feeding paper and cutting. Table layout is computed in
 * character cells: Widths splits the line among the columns, Wrap breaks cell text, and Row pads
 * the cells and joins them. Because the buffer is cleared on each call, ToByte can be called more
 * than once on the same builder.
 */
using Selvania.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Selvania.Common
{
    /// <summary>
    /// 小票转为网络打印机的 ESC/POS 指令：文字以 GB18030 编码；每行的字符数按纸宽（80 毫米及以上 48 个，否则 32 个），
    /// 汉字等非 ASCII 字符占 2 个，倍大的文字再加倍；最后走纸并切纸
    /// </summary>
    public class NetPrintBuilder
    {
        private static readonly Encoding encoding = Encoding.GetEncoding("GB18030");

        private readonly PageInfo page;

        private readonly List<byte> bytes = new List<byte>();

        public NetPrintBuilder(PageInfo page)
        {
            this.page = page;
        }

        public byte[] ToByte()
        {
            bytes.Clear();
            // ESC @ resets the printer, so alignment and style left over from an earlier job do
            // not carry into this one.
            Add(0x1B, 0x40);
            // A 58 mm page, for example, gets 32 cells per line and an 80 mm page gets 48.
            int chars = page.Width >= 80 ? 48 : 32;
            foreach (var block in page.Blocks.Where(q => !q.IsHidden))
            {
                switch (block.Type)
                {
                    case BlockType.Line:
                        Align(TextAlign.Left);
                        // The box-drawing character counts as two cells, so half as many of them
                        // fill the same width: 24 on a 48-cell line.
                        Text(block.IsSolid ? new string('─', chars / 2) : new string('-', chars));
                        Add(0x0A);
                        break;
                    case BlockType.Paragraph:
                        Align(block.Align);
                        foreach (var inline in block.Inlines)
                        {
                            Style(inline.IsBold, inline.DoubleSize);
                            Text(inline.Text);
                        }
                        // The style is reset after each paragraph so that the next block starts in
                        // plain text.
                        Style(false, false);
                        Add(0x0A);
                        break;
                    case BlockType.Table:
                        Align(TextAlign.Left);
                        Style(block.IsBold, block.DoubleSize);
                        // Double size doubles the glyph width, so a table gets half the cells: 48
                        // becomes 24.
                        var widths = Widths(block.Columns, block.DoubleSize ? chars / 2 : chars);
                        // The header row is printed only when at least one column has a header.
                        if (block.Columns.Any(q => !string.IsNullOrEmpty(q.Header)))
                            Row(block.Columns.Select(q => q.Header).ToList(), block.Columns, widths);
                        foreach (var row in block.Rows)
                            Row(row, block.Columns, widths);
                        Style(false, false);
                        break;
                }
            }
            // 走纸 4 行，切纸
            Add(0x1B, 0x64, 4, 0x1D, 0x56, 0x00);
            return bytes.ToArray();
        }

        /// <summary>
        /// 字符宽度：ASCII 为 1，其他为 2
        /// </summary>
        private static int WidthOf(string text)
        {
            // Counts UTF-16 code units and treats every code unit of 0x80 or above as two cells.
            return (text ?? string.Empty).Sum(c => c < 0x80 ? 1 : 2);
        }

        private void Add(params byte[] values)
        {
            bytes.AddRange(values);
        }

        private void Text(string text)
        {
            if (!string.IsNullOrEmpty(text))
                bytes.AddRange(encoding.GetBytes(text));
        }

        private void Align(TextAlign align)
        {
            Add(0x1B, 0x61, (byte)align);
        }

        private void Style(bool bold, bool doubleSize)
        {
            // ESC E n sets bold on or off; GS ! 0x11 doubles both width and height, and 0 restores
            // normal size.
            Add(0x1B, 0x45, (byte)(bold ? 1 : 0), 0x1D, 0x21, (byte)(doubleSize ? 0x11 : 0));
        }

        /// <summary>
        /// 各列的字符数：按份数分，余下的归最后一列
        /// </summary>
        private static int[] Widths(List<ColumnInfo> columns, int chars)
        {
            // Weights below 1 count as 1. With weights 2,1,1 over 32 cells, the columns get
            // 16,8,8; with weights 1,1,1 they get 10,10,10, and the remaining 2 cells go to the
            // last column, giving 10,10,12.
            int total = columns.Sum(q => Math.Max(q.Width, 1));
            var widths = columns.Select(q => chars * Math.Max(q.Width, 1) / total).ToArray();
            widths[widths.Length - 1] += chars - widths.Sum();
            return widths;
        }

        /// <summary>
        /// 表格的一行：过宽的格折行，各列之间留一个空格
        /// </summary>
        private void Row(List<string> cells, List<ColumnInfo> columns, int[] widths)
        {
            var last = widths.Length - 1;
            // Every column except the last gives up one cell for the separating space, so its text
            // is wrapped to w-1 cells.
            var lines = widths.Select((w, i) => Wrap(i < cells.Count ? cells[i] : null, i < last ? w - 1 : w)).ToList();
            // The row takes as many printed lines as its most-wrapped cell; shorter cells are
            // padded with empty strings.
            for (int n = 0; n < lines.Max(q => q.Count); n++)
            {
                var text = new StringBuilder();
                for (int i = 0; i <= last; i++)
                {
                    var width = i < last ? widths[i] - 1 : widths[i];
                    var cell = n < lines[i].Count ? lines[i][n] : string.Empty;
                    int space = width - WidthOf(cell);
                    // Right alignment puts all padding on the left, and center puts half on the
                    // left, so an odd extra space goes to the right.
                    int left = columns[i].Align == TextAlign.Right ? space : columns[i].Align == TextAlign.Center ? space / 2 : 0;
                    text.Append(' ', left).Append(cell).Append(' ', space - left + (i < last ? 1 : 0));
                }
                // Trailing padding is trimmed, so lines do not end in spaces.
                Text(text.ToString().TrimEnd());
                Add(0x0A);
            }
        }

        /// <summary>
        /// 按字符宽度折行
        /// </summary>
        private static List<string> Wrap(string text, int width)
        {
            var lines = new List<string> { string.Empty };
            foreach (var c in text ?? string.Empty)
            {
                // A character that would overflow starts a new line unless the current line is
                // empty, so a character wider than the limit still gets a line to itself; null or
                // empty text yields one empty line.
                if (WidthOf(lines[lines.Count - 1] + c) > width && lines[lines.Count - 1].Length > 0)
                    lines.Add(string.Empty);
                lines[lines.Count - 1] += c;
            }
            return lines;
        }
    }
}
