/*
 * Builds a white WPF view of one paragraph: one SymbolsViewer per valid row stacked in RowsPanel,
 * a border shape or underline picked by the paragraph's BorderType, and the control's own Width
 * and Height sized either from the rows or from the paragraph's fixed length in millimetres.
 * Setting ParagraphModel, or its alias Paragraph, reruns InitControl through the property-changed
 * callback. The constructor runs it once after InitializeComponent, so the XAML parts exist before
 * they are reset. Alignment comes from GetHorizontalAlignment, and extra height from GetHeightFix,
 * which uses IsP900 to check the selected printer, or else the document series.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Norlenex.Symbols;
using Print.Printers;
using TubeMarking.ViewModels;
using TubeMarking.Models;
using Utils;


namespace TubeMarking.Views.Controls
{
    /// <summary>
    /// ParagraphViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class ParagraphViewControl : UserControl
    {
        /// <summary>
        /// Defaults to null; each assigned value, including null, triggers OnParagraphModelChanged
        /// and so a full relayout.
        /// </summary>
        public static readonly DependencyProperty ParagraphModelProperty =
            DependencyProperty.Register("ParagraphModel", typeof(ParagraphViewModel), typeof(ParagraphViewControl), new PropertyMetadata(null, OnParagraphModelChanged));

        public ParagraphViewControl()
        {
            InitializeComponent();

            // ParagraphModel is still null here, so this only resets the XAML parts and returns.
            InitControl();
        }

        /// <summary>
        /// Lays the control out again for each paragraph it is given.
        /// </summary>
        private static void OnParagraphModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParagraphViewControl control = d as ParagraphViewControl;
            if (control != null)
            {
                control.InitControl();
            }
        }

        /// <summary>
        /// Rebuilds the whole layout from the current ParagraphModel. Any exception is logged and
        /// swallowed, which can leave the rows and sizes half built.
        /// </summary>
        private void InitControl()
        {
            try
            {
                Background = Brushes.White;

                // A new layout starts from the XAML state: the rows and border of the previous
                // paragraph go.
                RowsPanel.Children.Clear();
                RowsPanel.VerticalAlignment = VerticalAlignment.Center;
                _border.Visibility = System.Windows.Visibility.Collapsed;
                _border.ClearValue(System.Windows.Shapes.Shape.StrokeThicknessProperty);
                _border.ClearValue(System.Windows.Shapes.Shape.StrokeDashArrayProperty);
                _border.ClearValue(System.Windows.Shapes.Rectangle.RadiusXProperty);
                _border.ClearValue(System.Windows.Shapes.Rectangle.RadiusYProperty);
                UnderLine.Visibility = System.Windows.Visibility.Collapsed;
                UnderLine.ClearValue(HeightProperty);

                // With no paragraph the control stays empty and collapsed, after the reset above.
                if (ParagraphModel == null)
                    return;

                //使用行数显示多少行
                int displayRowCount = ParagraphModel.GetValidRowCount();

                //计算宽度
                double width = 0;
                //计算高度
                double height = 0;

                double? lengthInPixels = null;
                // Millimetres to WPF device-independent pixels at 96 per inch: 96 / 25.4 ≈ 3.78 px
                // per mm.
                const double peerMmToPixel = 96.0 / 25.4;
                var border = ParagraphModel.GetBorderThickness();
                var padding = ParagraphModel.GetPadding();
                int radius = 12;
                // Example: Length 30 mm, parent Margin 1 mm and borders of 1 px each side give (30
                // − 2) × 3.78 − 2 ≈ 103.8 px of inner row width.
                if (ParagraphModel.Length.HasValue)
                {
                    //计算出段落长度（像素）
                    lengthInPixels = (ParagraphModel.Length.Value - ParagraphModel.Parent.Margin*2)*
                                     peerMmToPixel - border.Left - border.Right;
                    // A margin or border wider than the length would otherwise give a negative
                    // width.
                    if (lengthInPixels < 0) lengthInPixels = 0;
                }

                //计算行数显示用的高度修正约束
                double heightFixTop = 0;
                // Both fix values stay 0 in this method and are only added through GetHeightFix.
                double heightFixBottom = 0;

                // Only the first GetValidRowCount rows of Paragraph.Rows are shown, so that count
                // must not exceed the number of rows.
                for (int i = 0; i < displayRowCount; i++)
                {
                    var row = Paragraph.Rows[i];

                    var sv = new SymbolsViewer();
                    sv.TextDirection = ParagraphModel.TextDirection;
                    var space = ParagraphModel.CharSpacing;

                    //如果长度已定义，并且为顶底对齐，则强制设定符号宽度，让符号可以拉伸
                    if (lengthInPixels != null && ParagraphModel.Parent.TextAlignment == TextAlignment.Justify)
                    {
                        // This stretched width only feeds RefreshLayout; it is replaced by the
                        // desired size below.
                        sv.Width = lengthInPixels.Value;
                    }

                    sv.CharacterSpacing = space;
                    sv.Text = row.GetDisplayText(0);
                    sv.FontScale = Paragraph.FontScale;
                    sv.FontSize = ParagraphModel.DisplayFontSize;   //使用段落的字体大小（注意与整个文档字体大小相同则不需要设置）
                    sv.TextAlignment = ParagraphModel.Parent.TextAlignment;
                    sv.FontFamily = ParagraphModel.Parent.FontFamily;
                    sv.HorizontalAlignment = GetHorizontalAlignment(ParagraphModel);
                    sv.Show690Line = ParagraphModel.Parent.Show690FlagLine;
                    // The 4 px on each side is included in the row width measured below.
                    var margin = new Thickness(4, 0, 4, 0);
                    // The top margin is the negative model FontSize, pulling each row up. Only
                    // non-last rows get LineSpacing below them, and the last row is pulled in at
                    // the bottom too.
                    margin.Top = -ParagraphModel.FontSize;

                        if (i != displayRowCount - 1)
                            margin.Bottom = ParagraphModel.LineSpacing;
                        else
                            margin.Bottom = -ParagraphModel.FontSize; //最后一行消除大概是4.1mm的字符上下间隙
                    sv.Margin = margin;

                    // RefreshLayout must run before GetDesireSize, so the size reflects the text,
                    // spacing and font settings set above.
                    sv.RefreshLayout();
                    var desireSize = sv.GetDesireSize();
                    sv.Width = desireSize.Width;
                    sv.Height = desireSize.Height;

                    // The panel width is the widest row, while the heights of all rows, including
                    // their negative margins, add up.
                    var rowWidth = desireSize.Width + margin.Left + margin.Right;
                    if (rowWidth > width) width = rowWidth;

                    height += desireSize.Height;
                    height += sv.Margin.Top;
                    height += sv.Margin.Bottom;

                    RowsPanel.Children.Add(sv); 
                }
                // Fixing the panel size stops it from growing to fit the negative-margined rows.
                RowsPanel.Width = width;
                RowsPanel.Height = height;
                RowsPanel.HorizontalAlignment = GetHorizontalAlignment(ParagraphModel);

                // Every case reads its stroke from border.Left. BorderType values not listed keep
                // the collapsed, cleared state set at the top.
                switch (ParagraphModel.BorderType)
                {
                    case TubeMarking.Models.BorderType.None:
                        _border.Visibility = System.Windows.Visibility.Collapsed;
                        UnderLine.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    case BorderType.Line:
                    case BorderType.VerLine:
                        _border.Visibility = System.Windows.Visibility.Visible;
                        _border.StrokeThickness = border.Left;
                        break;
                    case BorderType.Rectangle:
                    case BorderType.VerRect:
                        _border.Visibility = System.Windows.Visibility.Visible;
                        _border.StrokeThickness = border.Left;
                        // A corner radius of 12 px is used for every rounded style.
                        _border.RadiusX = radius;
                        _border.RadiusY = radius;
                        break;
                    case BorderType.RecttoRound:
                        _border.Visibility = System.Windows.Visibility.Visible;
                        _border.StrokeThickness = border.Left;
                        _border.RadiusX = radius;
                        _border.RadiusY = radius;
                        // RecttoRound combines the rounded rectangle with a 2-on, 2-off dash
                        // pattern.
                        _border.StrokeDashArray = new DoubleCollection() { 2, 2 };
                        break;
                    case BorderType.DashedLine:
                        _border.Visibility = System.Windows.Visibility.Visible;
                        _border.StrokeThickness = border.Left;
                        _border.StrokeDashArray = new DoubleCollection() { 2, 2 };
                        break;
                    case BorderType.Underline:
                        // With an underline, the rows move to the top so the line sits below them.
                        RowsPanel.VerticalAlignment = VerticalAlignment.Top;
                        UnderLine.Visibility = System.Windows.Visibility.Visible;
                        UnderLine.Height = border.Bottom;
                        break;
                }

                /**
                 *  对于根据长度打印的情况，宽度和高度要以长度为准。
                 */

                if (lengthInPixels != null)
                {
                    //最大长度不能小于最小长度
                    var maxLengthInPixels = Math.Max(12, (ParagraphModel.Length.Value - ParagraphModel.Parent.Margin * 2) * peerMmToPixel);
                    // Unlike lengthInPixels, this outer width keeps the border and is never below
                    // 12 px.
                    Width = maxLengthInPixels;

                    //指定了长度的情况，高度受长度限制
                    height = height + border.Top + border.Bottom + padding.Top + padding.Bottom;
                    if (ParagraphModel.TextDirection == TextDirection.VerticalDown && ParagraphModel.BorderType != BorderType.None)
                    {
                        // FontSize here is the control's own inherited WPF font size, not the
                        // model's, added for framed vertical-down text.
                        height += FontSize;
                    }
                    height += GetHeightFix(heightFixTop, heightFixBottom);
                    Height = height;
                }
                else
                {
                    width = width + border.Left + border.Right + padding.Left + padding.Right;
                    height = height + border.Top + border.Bottom + padding.Top + padding.Bottom;
                    // Without a fixed length, the width grows from the content but never falls
                    // below MinWidth.
                    if (width < MinWidth) width = MinWidth;
                    if (ParagraphModel.TextDirection == TextDirection.VerticalDown && ParagraphModel.BorderType != BorderType.None)
                    {
                        height += FontSize;
                    }
                    height += GetHeightFix(heightFixTop, heightFixBottom);
                    Width = width;
                    Height = height;
                }
                // MaxHeight caps only the height; rows that do not fit are not removed.
                var maxHeight = ParagraphModel.MaxHeight;
                if (maxHeight!=null && Height > maxHeight.Value)
                {
                    Height = maxHeight.Value;
                }
            }
            catch (Exception exception)
            {
                // The empty message string means only the exception itself is logged.
                LogUtil.Log(exception, "");
            }
		}
      

        public ParagraphViewModel ParagraphModel
        {
            get { return (ParagraphViewModel)GetValue(ParagraphModelProperty); }
            set { SetValue(ParagraphModelProperty, value); }
        }

        /// <summary>
        /// Maps the parent text alignment onto the layout alignment used for each row and for
        /// RowsPanel.
        /// </summary>
        private HorizontalAlignment GetHorizontalAlignment(ParagraphViewModel paragraphViewModel)
        {
            // Only with a fixed length does Justify become Stretch, matching the forced row width.
            // Without one, Justify is centred.
            if (paragraphViewModel.Length.HasValue)
            {
                switch (paragraphViewModel.Parent.TextAlignment)
                    {
                        case TextAlignment.Left:
                            return HorizontalAlignment.Left;
                        case TextAlignment.Right:
                            return HorizontalAlignment.Right;
                        case TextAlignment.Center:
                            return HorizontalAlignment.Center;
                        case TextAlignment.Justify:
                            return HorizontalAlignment.Stretch;
                    }
            }
            else
            {
                switch (paragraphViewModel.Parent.TextAlignment)
                {
                    case TextAlignment.Left:
                        return HorizontalAlignment.Left;
                    case TextAlignment.Right:
                        return HorizontalAlignment.Right;
                    case TextAlignment.Center:
                        return HorizontalAlignment.Center;
                    case TextAlignment.Justify:
                        return HorizontalAlignment.Center;
                }
            }
            // Reached for any TextAlignment outside the four cases.
            return HorizontalAlignment.Left;
        }

        /// <summary>
        /// The same value as ParagraphModel, under the name the layout reads.
        /// </summary>
        public ParagraphViewModel Paragraph
        {
            get { return ParagraphModel; }
            set { ParagraphModel = value; }
        }

        /// <summary>
        /// The live printer selection wins. The document's series is a fallback only when no
        /// printer is selected.
        /// </summary>
        private bool IsP900()
        {
            var selectedPrinter = AppViewModel.Instance.SelectedPrinter;
            if (selectedPrinter == null)
            {
                return Paragraph.Parent.DocumentSeries == TubePrinterSeries.P900;
            }
            return selectedPrinter is Print.Printers.P900;
        }

        /// <summary>
        /// For printers other than the P900, adds one LineSpacing per gap between rows, on top of
        /// the bottom margins each non-last row already adds. Example: 3 rows and LineSpacing 2
        /// give (3 − 1) × 2 = 4 extra.
        /// </summary>
        private double GetHeightFix(double heightFixTop, double heightFixBottom)
        {
            double  result = 0;
            if (!IsP900())
            {
                result = (Paragraph.GetValidRowCount() - 1) * Paragraph.LineSpacing;
            }
            // Both fix values are added for every printer, including the P900.
            result += heightFixBottom + heightFixTop;
            return result;
        }
    }
}
