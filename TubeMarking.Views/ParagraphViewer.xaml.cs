/*
 * Builds a white preview of one paragraph: each valid row becomes a SymbolsViewer stacked in
 * RowsPanel and measured after layout. The panel and the control are then sized from those
 * measurements plus border, padding and printer-dependent fixes. The constructor does all the work
 * in one pass, using GetHorizontalAlignment for row and panel alignment and GetHeightFix, which
 * depends on IsP900, for extra height. Lengths from the model are millimetres turned into device
 * units with dpi / 25.4, and pageIndex selects which text each row shows. Any exception is logged,
 * and the control keeps whatever was set up to that point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TubeMarking.ViewModels;
using Utils;
using TubeMarking.Models;
using WPF.Windows;
using Norlenex.Symbols;
using Print.Printers;
using Print;

namespace TubeMarking.Views
{
    public partial class ParagraphViewer : UserControl
    {
        public ParagraphViewer(ParagraphViewModel paragraphViewModel, double dpi, int pageIndex)
        {
            InitializeComponent();
            try
            {
                this.Background = Brushes.White;
                Paragraph = paragraphViewModel;
                int rowCount = Paragraph.GetValidRowCount();
                double maxWidth = 0;
                double totalHeight = 0;
                double? effectLength = null;
                // Converts millimetres to device units at the given dpi; at 300 dpi, scale is
                // about 11.81 per mm.
                double scale = dpi / 25.4;
                Thickness borderThickness = paragraphViewModel.GetBorderThickness();
                Thickness padding = paragraphViewModel.GetPadding();
                int cornerRadius = 12;
                if (paragraphViewModel.Length != null)
                {
                    // Usable text width for a fixed-length paragraph is the length minus a margin
                    // at both ends, scaled, minus the left and right border. Example at 300 dpi
                    // with Length 30, Margin 2 and a border of 1 on each side: (30 - 4) * 11.81 -
                    // 2 ≈ 305.1. It is clamped to 0 so margins wider than the length cannot give a
                    // negative width.
                    effectLength = (paragraphViewModel.Length.Value - paragraphViewModel.Parent.Margin * 2) * scale - borderThickness.Left - borderThickness.Right;
                    if (effectLength < 0) effectLength = 0;
                }
                // Only the first GetValidRowCount rows are drawn, even if Rows holds more.
                for (int i = 0; i < rowCount; i++)
                {
                    RowViewModel row = Paragraph.Rows[i];
                    SymbolsViewer symbolsViewer = new SymbolsViewer();
                    symbolsViewer.TextDirection = paragraphViewModel.TextDirection;
                    double spacing = paragraphViewModel.CharSpacing;
                    // Justified text in a fixed-length paragraph is laid out against the full
                    // usable width; otherwise the viewer sizes to its content. This width only
                    // drives layout and is replaced by the measured width below.
                    if (effectLength != null && paragraphViewModel.Parent.TextAlignment == TextAlignment.Justify)
                    {
                        symbolsViewer.Width = effectLength.Value;
                    }
                    symbolsViewer.CharacterSpacing = spacing;
                    // pageIndex picks this row's text for one page; the preview windows pass 0 and
                    // printing passes the serial number index.
                    symbolsViewer.Text = row.GetDisplayText(pageIndex);
                    symbolsViewer.FontScale = Paragraph.FontScale;
                    symbolsViewer.FontSize = paragraphViewModel.DisplayFontSize;
                    symbolsViewer.TextAlignment = paragraphViewModel.Parent.TextAlignment;
                    symbolsViewer.FontFamily = paragraphViewModel.Parent.FontFamily;
                    symbolsViewer.HorizontalAlignment = this.GetHorizontalAlignment(paragraphViewModel);
                    symbolsViewer.Show690Line = paragraphViewModel.Parent.Show690FlagLine;

                    // 设置边距
                    Thickness thickness = new Thickness(4, 0, 4, 0);
                    // A negative top margin equal to the paragraph's FontSize overlaps each row
                    // with the one above, so rows sit closer than their measured heights; the last
                    // row also gets a negative bottom margin.
                    thickness.Top = -paragraphViewModel.FontSize;
                    if (i < rowCount - 1)
                    {
                        // 不是最后一行，就加上行间距
                        thickness.Bottom = paragraphViewModel.LineSpacing;
                    }
                    else
                    {
                        // 最后一行就让底部的边距计算得较少一些
                        thickness.Bottom = -paragraphViewModel.FontSize;
                    }
                    symbolsViewer.Margin = thickness;

                    // 进行布局
                    symbolsViewer.RefreshLayout();

                    // 取得文本的尺寸
                    Size size = symbolsViewer.GetDesireSize();
                    // GetDesireSize reports the size from the RefreshLayout call above, so every
                    // property must be set before that call; the viewer is then pinned to the
                    // measured size.
                    symbolsViewer.Width = size.Width;
                    symbolsViewer.Height = size.Height;

                    // 计算当行的宽度
                    double widthWithMargin = size.Width + thickness.Left + thickness.Right;
                    // The 4-unit left and right margins are counted, so the widest row plus 8 sets
                    // the panel width.
                    if (widthWithMargin > maxWidth)
                        maxWidth = widthWithMargin;

                    // Each row adds its height plus both margins. Example with FontSize 10,
                    // LineSpacing 5 and two rows 40 high: 40 - 10 + 5 = 35, then 40 - 10 - 10 =
                    // 20, so 55 in total.
                    totalHeight += size.Height;
                    totalHeight += symbolsViewer.Margin.Top;
                    totalHeight += symbolsViewer.Margin.Bottom;

                    // 添加一行到面板上
                    RowsPanel.Children.Add(symbolsViewer);
                }

                // 显示区域的宽度和高度
                RowsPanel.Width = maxWidth;
                RowsPanel.Height = totalHeight;
                // 根据水平对齐设置
                RowsPanel.HorizontalAlignment = this.GetHorizontalAlignment(paragraphViewModel);

                // 显示边框
                switch (paragraphViewModel.BorderType)
                {
                    // No border hides both the rectangle and the underline.
                    case BorderType.无边框:
                        _border.Visibility = Visibility.Collapsed;
                        UnderLine.Visibility = Visibility.Collapsed;
                        break;

                    case BorderType.直角实线:
                    case BorderType.双线直角:
                        _border.Visibility = Visibility.Visible;
                        // Only the left border thickness sets the stroke width, for every
                        // rectangle style.
                        _border.StrokeThickness = borderThickness.Left;
                        break;

                    case BorderType.圆角实线:
                    case BorderType.双线圆角:
                        _border.Visibility = Visibility.Visible;
                        _border.StrokeThickness = borderThickness.Left;
                        _border.RadiusX = cornerRadius;
                        _border.RadiusY = cornerRadius;
                        break;

                    case BorderType.圆角虚线:
                        _border.Visibility = Visibility.Visible;
                        _border.StrokeThickness = borderThickness.Left;
                        _border.RadiusX = cornerRadius;
                        _border.RadiusY = cornerRadius;
                        // Dashed styles use a dash and a gap of 2 stroke widths each.
                        _border.StrokeDashArray = new DoubleCollection() { 2, 2 };
                        break;

                    case BorderType.直角虚线:
                        _border.Visibility = Visibility.Visible;
                        _border.StrokeThickness = borderThickness.Left;
                        _border.StrokeDashArray = new DoubleCollection() { 2, 2 };
                        break;

                    case BorderType.下划线:
                        // The underline style keeps the text at the top and shows a bar as tall as
                        // the bottom border thickness instead of the rectangle.
                        RowsPanel.VerticalAlignment = VerticalAlignment.Top;
                        UnderLine.Visibility = Visibility.Visible;
                        UnderLine.Height = borderThickness.Bottom;
                        break;
                }

                // 设置段落区域的尺寸
                double heightFixTop = 0;
                double heightFixBottom = 0;
                if (effectLength != null)
                {
                    // A fixed-length paragraph takes its width from the length, not from the rows;
                    // the scaled length is held to at least 12 before border and padding are taken
                    // off. Example: 26 mm of usable length at 300 dpi gives 307.1, and with
                    // borders 1 + 1 and padding 4 + 4 the width is 297.1.
                    this.Width = Math.Max(12, (paragraphViewModel.Length.Value - paragraphViewModel.Parent.Margin * 2) * scale) - borderThickness.Left - borderThickness.Right - padding.Left - padding.Right;
                    totalHeight = totalHeight + borderThickness.Top + borderThickness.Bottom + padding.Top + padding.Bottom;
                    // Vertical text inside any border gets one more FontSize of height, using this
                    // control's own FontSize rather than the paragraph's.
                    if (paragraphViewModel.TextDirection == TextDirection.纵向 && paragraphViewModel.BorderType != BorderType.无边框)
                    {
                        totalHeight += this.FontSize;
                    }
                    totalHeight += GetHeightFix(heightFixTop, heightFixBottom);
                    this.Height = totalHeight;
                }
                else
                {
                    // Without a fixed length, the control wraps the widest row plus border and
                    // padding, but never goes below MinWidth.
                    maxWidth = maxWidth + borderThickness.Left + borderThickness.Right + padding.Left + padding.Right;
                    totalHeight = totalHeight + borderThickness.Top + borderThickness.Bottom + padding.Top + padding.Bottom;
                    if (maxWidth < this.MinWidth)
                        maxWidth = this.MinWidth;
                    if (paragraphViewModel.TextDirection == TextDirection.纵向 && paragraphViewModel.BorderType != BorderType.无边框)
                    {
                        totalHeight += this.FontSize;
                    }
                    totalHeight += GetHeightFix(heightFixTop, heightFixBottom);
                    this.Width = maxWidth;
                    this.Height = totalHeight;
                }

                // 受MaxHeight的影响
                if (paragraphViewModel.MaxHeight != null && this.Height > paragraphViewModel.MaxHeight)
                {
                    // MaxHeight caps only the control's height; RowsPanel keeps the full height
                    // computed above.
                    this.Height = paragraphViewModel.MaxHeight.Value;
                }
            }
            catch (Exception error)
            {
                // Errors are logged and swallowed, so a failure leaves a partly built viewer
                // instead of an exception for the caller.
                LogUtil.Log(error, "");
            }
        }

        /// <summary>
        /// 根据段落的对齐方式取得水平对齐
        /// </summary>
        private HorizontalAlignment GetHorizontalAlignment(ParagraphViewModel paragraphViewModel)
        {
            // With a fixed length, Justify stretches across the width set in the constructor;
            // without one there is no width to fill, so Justify is centred. Any other alignment
            // value falls through to Left.
            if (paragraphViewModel.Length != null)
            {
                switch (paragraphViewModel.Parent.TextAlignment)
                {
                    case TextAlignment.Left: return HorizontalAlignment.Left;
                    case TextAlignment.Right: return HorizontalAlignment.Right;
                    case TextAlignment.Center: return HorizontalAlignment.Center;
                    case TextAlignment.Justify: return HorizontalAlignment.Stretch;
                }
            }
            else
            {
                switch (paragraphViewModel.Parent.TextAlignment)
                {
                    case TextAlignment.Left: return HorizontalAlignment.Left;
                    case TextAlignment.Right: return HorizontalAlignment.Right;
                    case TextAlignment.Center: return HorizontalAlignment.Center;
                    case TextAlignment.Justify: return HorizontalAlignment.Center;
                }
            }
            return HorizontalAlignment.Left;
        }

        public ParagraphViewModel Paragraph { get; set; }

        // 是否p900系列的打印机
        private bool IsP900()
        {
            // Checks the selected printer's type; with no printer selected, falls back to the
            // series recorded on the document.
            IPrinter printer = AppViewModel.Instance.SelectedPrinter;
            if (printer == null)
            {
                return this.Paragraph.Parent.DocumentSeries == TubePrinterSeries.P900;
            }
            else
            {
                return printer is P900;
            }
        }

        private double GetHeightFix(double heightFixTop, double heightFixBottom)
        {
            double result = 0;
            // For P900 printers nothing is added beyond the two fix arguments. For others, one
            // LineSpacing per gap between rows is added, e.g. 3 rows with LineSpacing 5 add 10.
            // The constructor passes 0 for both fix arguments.
            if (IsP900())
            {
                Material material = this.Paragraph.Parent.Material;
            }
            else
            {
                // 最后一行多出来的行间距
                result = (this.Paragraph.GetValidRowCount() - 1) * this.Paragraph.LineSpacing;
            }
            result = result + heightFixBottom + heightFixTop;
            return result;
        }
    }
}
