using System.Collections.Generic;

namespace Selvania.Model
{
    /// <summary>
    /// 小票块的类型
    /// </summary>
    public enum BlockType
    {
        /// <summary>
        /// 分隔线
        /// </summary>
        Line,
        /// <summary>
        /// 段落：一行或多行文字
        /// </summary>
        Paragraph,
        /// <summary>
        /// 表格：如商品明细
        /// </summary>
        Table
    }

    /// <summary>
    /// 对齐方式
    /// </summary>
    public enum TextAlign
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// 小票的版面：纸宽、字体与自上而下的各块；可存为模板（按 PrinterTemplateType）。
    /// 属性不设初值：打印记录以 DefaultValueHandling.Ignore 存入，读回时须与原值相同
    /// </summary>
    public class PageInfo
    {
        /// <summary>
        /// 纸宽（毫米）：58、80 或 A4 的 210
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 页边距（毫米）
        /// </summary>
        public double Padding { get; set; }

        public string FontFamily { get; set; }

        /// <summary>
        /// 字号（磅）；倍大的文字为其两倍
        /// </summary>
        public double FontSize { get; set; }

        public List<BlockInfo> Blocks { get; set; } = new List<BlockInfo>();

        /// <summary>
        /// 保存为该类型的模板，之后该类型的小票按此版面打印
        /// </summary>
        public ResultInfo<bool> SaveTemplate(PrinterTemplateType type)
        {
            return PrintTemplateEx.SaveTemplate(this, type);
        }
    }

    /// <summary>
    /// 小票的一块：Key 不为空时其内容取自打印的数据，为空时是模板中固定的内容
    /// </summary>
    public class BlockInfo
    {
        public BlockType Type { get; set; }

        /// <summary>
        /// 数据的名称（如 TableNo、GoodsList）
        /// </summary>
        public string Key { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>
        /// 段落的对齐
        /// </summary>
        public TextAlign Align { get; set; }

        /// <summary>
        /// 段落的文字
        /// </summary>
        public List<InlineInfo> Inlines { get; set; } = new List<InlineInfo>();

        /// <summary>
        /// 分隔线为实线（默认虚线）
        /// </summary>
        public bool IsSolid { get; set; }

        /// <summary>
        /// 表格的列
        /// </summary>
        public List<ColumnInfo> Columns { get; set; } = new List<ColumnInfo>();

        /// <summary>
        /// 表格的行，每行依列的顺序
        /// </summary>
        public List<List<string>> Rows { get; set; } = new List<List<string>>();

        /// <summary>
        /// 表格的文字加粗
        /// </summary>
        public bool IsBold { get; set; }

        /// <summary>
        /// 表格的文字倍大
        /// </summary>
        public bool DoubleSize { get; set; }
    }

    /// <summary>
    /// 段落中的一段文字：Key 不为空时文字取自打印的数据
    /// </summary>
    public class InlineInfo
    {
        public string Key { get; set; }

        public string Text { get; set; }

        public bool IsBold { get; set; }

        /// <summary>
        /// 倍宽倍高
        /// </summary>
        public bool DoubleSize { get; set; }
    }

    /// <summary>
    /// 表格的一列
    /// </summary>
    public class ColumnInfo
    {
        /// <summary>
        /// 表头，全为空时不打印表头
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// 所占宽度的份数
        /// </summary>
        public int Width { get; set; }

        public TextAlign Align { get; set; }
    }

    /// <summary>
    /// 标签的版面：标签大小与其上定位的各块
    /// </summary>
    public class PageInfoOfLabel
    {
        /// <summary>
        /// 宽（毫米）
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 高（毫米）
        /// </summary>
        public double Height { get; set; }

        public string FontFamily { get; set; }

        public List<BlockInfoOfLabel> Blocks { get; set; } = new List<BlockInfoOfLabel>();

        /// <summary>
        /// 保存为该类型的模板，之后该类型的标签按此版面打印
        /// </summary>
        public ResultInfo<bool> SaveTemplate(PrinterTemplateType type)
        {
            return PrintTemplateEx.SaveTemplate(this, type);
        }
    }

    /// <summary>
    /// 标签上的一块文字：打印 Caption + Text，左上角在 (X, Y)，宽 Width（毫米）；Key 不为空时 Text 取自打印的数据
    /// </summary>
    public class BlockInfoOfLabel
    {
        public string Key { get; set; }

        /// <summary>
        /// 文字前的说明，如“单价：”
        /// </summary>
        public string Caption { get; set; }

        public string Text { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        /// <summary>
        /// 字号（磅）
        /// </summary>
        public double FontSize { get; set; }

        public bool IsBold { get; set; }

        public bool IsHidden { get; set; }
    }
}
