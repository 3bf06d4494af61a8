/*
 * Renders a label layout from PageInfoOfLabel onto a canvas and prints it. The constructor sizes
 * the control and places one wrapping TextBlock at its millimetre position for each visible block,
 * with that block as its data context. Print lays out the control at its own size and writes it to
 * a print queue through an XPS writer, with a page size matching the label.
 */
using Selvania.Common;
using Selvania.Model;
using System;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelveLor.View.Print.Templates
{
    /// <summary>
    /// 标签：各块的 Caption + Text 画在其位置（毫米）；元素的 DataContext 为其 PageInfoOfLabel 或 BlockInfoOfLabel
    /// </summary>
    public partial class TemplateOfLabel : UserControl
    {
        public TemplateOfLabel(PageInfoOfLabel pageInfo)
        {
            InitializeComponent();
            DataContext = pageInfo;
            // Width and height are in millimetres; e.g. a 40 mm wide label becomes 40 * 96 / 25.4
            // ≈ 151.2 units.
            Width = Mm(pageInfo.Width);
            Height = Mm(pageInfo.Height);
            // A null or empty font name keeps the inherited font.
            if (!string.IsNullOrEmpty(pageInfo.FontFamily)) FontFamily = new FontFamily(pageInfo.FontFamily);
            foreach (var block in pageInfo.Blocks.Where(q => !q.IsHidden))
            {
                // Text is Caption followed by Text. Font size is in points, converted to 1/96-inch
                // units and raised to at least 1 point: 9 pt gives 12, and 0 gives about 1.33.
                var text = new TextBlock
                {
                    DataContext = block,
                    Text = block.Caption + block.Text,
                    Width = Mm(block.Width),
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = Math.Max(block.FontSize, 1) * 96 / 72,
                    FontWeight = block.IsBold ? FontWeights.Bold : FontWeights.Normal
                };
                Canvas.SetLeft(text, Mm(block.X));
                Canvas.SetTop(text, Mm(block.Y));
                canvas.Children.Add(text);
            }
        }

        /// <summary>
        /// 以标签的大小打印到 queue（份数为队列的 UserPrintTicket 所设）
        /// </summary>
        public bool Print(PrintQueue queue)
        {
            try
            {
                // Manual measure and arrange give the control a layout at the label size even when
                // it is not shown in a window.
                var size = new Size(Width, Height);
                Measure(size);
                Arrange(new Rect(size));
                UpdateLayout();
                // The ticket is cloned so setting its media size leaves the queue's ticket
                // unchanged; the default ticket is used when there is no user ticket.
                var ticket = (queue.UserPrintTicket ?? queue.DefaultPrintTicket).Clone();
                // PageMediaSize takes 1/96-inch units, the same units as Width and Height.
                ticket.PageMediaSize = new PageMediaSize(Width, Height);
                PrintQueue.CreateXpsDocumentWriter(queue).Write(this, ticket);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the queue name and reported as false.
                AppLogger.Error("打印标签到 " + queue.FullName + " 失败", ex);
                return false;
            }
        }

        /// <summary>
        /// 毫米转为 WPF 的单位（1/96 英寸）
        /// </summary>
        private static double Mm(double mm)
        {
            return mm * 96 / 25.4;
        }
    }
}
