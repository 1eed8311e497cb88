/*
 * Wraps one Paragraph model for the WPF editor. It exposes the paragraph's length, repeat count,
 * font size, spacing, border and text direction as change-notifying properties that write straight
 * to the model and, unless IsUpdateProperty is set, ask the parent DocumentViewModel to carry the
 * change to other paragraphs. The constructor builds a RowViewModel for each model row and
 * subscribes to row selection and content events and to the parent's material, margin and
 * font-scale events. A content change recomputes ValidRowCount, which rebuilds the allowed
 * FontSizes list from the parent's limits. Layout helpers convert millimetre lengths to device
 * units through the parent's Dpi, and BuildPreviewImage renders the view returned by
 * GetParagraphViewer into a PNG in a temp folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq.Expressions;
using System.IO;
using System.Printing;
using System.Windows.Media.Imaging;
using System.Drawing.Printing;


using Utils;
using Utils.MVVM;

using TubeMarking.Models;

using Print;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// Every change notification goes through the expression form OnPropertyChanged(() =&gt; X)
    /// inherited from ObservableObject, so renaming a property also renames the notification.
    /// </summary>
    public class ParagraphViewModel : ObservableObject
    {
        private bool isChecked;

        

        /// <summary>
        /// The setter acts only on a real change. isReduce is captured before the assignment so
        /// that a drop in used rows forces FontSize to the new maximum, while a rise only rebuilds
        /// the list and clamps. Example: going from 3 rows to 2 gives isReduce true and calls
        /// InitializeFontSizes(true).
        /// </summary>
        protected int ValidRowCount
        {
            get { return _validRowCount; }
            set
            {
                if (_validRowCount != value)
                {
                    bool isReduce = _validRowCount > value;
                    _validRowCount = value;
                    OnPropertyChanged(() => ValidRowCount);

                    InitializeFontSizes(isReduce);
                }
            }
        }
        /// <summary>
        /// Starts at 1, the same minimum GetValidRowCount returns. The constructor does not set it
        /// from the rows, so the first row content change is what first syncs it.
        /// </summary>
        private int _validRowCount = 1;

        /// <summary>
        /// A plain field with no notification. While it is true, the setters of Length,
        /// RepeatCount, FontSize, BorderType, TextDirection, CharSpacing and LineSpacing update
        /// only this paragraph and skip the parent's SetBatch methods.
        /// </summary>
        public bool IsUpdateProperty = false; //批量修改栏次属性时不需要再调用这些属性的set方法

        /// <summary>
        /// Static, so one list is shared by every instance. BorderTypes fills it on first access.
        /// </summary>
        private static List<BorderType> _borderTypes;
        private List<TextDirection> _textDirections;
        
        /// <summary>
        /// The same collection instance is kept for the object's lifetime and is only cleared and
        /// refilled, so anything bound to FontSizes keeps seeing it.
        /// </summary>
        private ThreadSafeObservableCollection<int> _fontSizes = new ThreadSafeObservableCollection<int>();

        private bool _isSelected;
        
        private RowViewModel _selectedRow;

        /// <summary>
        /// Holds the current preview PNG path. The PreviewImagePath setter copies the old value
        /// into lastPreviewImagePath before replacing it.
        /// </summary>
        string previewImagePath;
        string lastPreviewImagePath;

        /// <summary>
        /// A cache of the loaded preview. It is cleared whenever the path changes and reloaded
        /// lazily by the PreviewImage getter.
        /// </summary>
        ImageSource _previewImage;


        /// <summary>
        /// Model and Parent are assigned before the rows are built because each RowViewModel
        /// receives this instance. InitializeFontSizes runs last because it reads Rows through
        /// GetValidRowCount. Parent must not be null here, since its events are subscribed without
        /// a check.
        /// </summary>
        public ParagraphViewModel(DocumentViewModel parent, Paragraph paragraph)
        {
            Model = paragraph;

            Parent = parent;

            Rows = new ObservableCollection<RowViewModel>();

            foreach (Row row in paragraph.Rows)
            {
                RowViewModel rowViewModel = new RowViewModel(this, row);
                Rows.Add(rowViewModel);

                // Each row gets both handlers. This class never detaches them.
                rowViewModel.IsSelectedChanged += Row_IsSelectedChanged;
                rowViewModel.HasContentChanged += Row_HasContentChanged;
            }

            Parent.MaterialChanged += Parent_MaterialChanged;
            Parent.MarginChanged += Parent_MarginChanged;
            Parent.FontScaleChanged += Parent_FontScaleChanged;
            // Called with updateFontSize false, so the model's stored FontSize is kept unless it
            // exceeds the maximum or is still 0.
            InitializeFontSizes();
        }

        bool _isChanged = false;

        /// <summary>
        /// Raises FontScale when the document's font scale changes.
        /// </summary>
        void Parent_FontScaleChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(() => FontScale);
        }

        private void Parent_MarginChanged(object sender, EventArgs e)
        {
            // MaxContentLength subtracts Parent.Margin, so its bindings must re-read when the
            // margin changes.
            OnPropertyChanged(() => MaxContentLength);
        }

        private void Row_HasContentChanged(object sender, EventArgs e)
        {
            // Runs on every row text change. The ValidRowCount setter ignores equal values, so the
            // font size list is rebuilt only when the count actually moves.
            ValidRowCount = GetValidRowCount();
        }

        private void Parent_MaterialChanged(object sender, EventArgs e)
        {
            // Passing true resets FontSize to the new material's maximum even when the current
            // size would still fit.
            InitializeFontSizes(true); //材质改变的时候强制调整字号
        }

        #region 模式

        /// <summary>
        /// Keeps SelectedRow in step with the rows' IsSelected flags. If deselecting the previous
        /// row inside the SelectedRow setter re-enters this handler, that nested clear runs before
        /// the outer setter stores the new row, so the new row still ends up as SelectedRow.
        /// </summary>
        private void Row_IsSelectedChanged(object sender, EventArgs e)
        {
            RowViewModel row = sender as RowViewModel;
            if (row.IsSelected)
            {
                this.SelectedRow = row;
            }
            else
            {
                if (this.SelectedRow == row)
                {
                    this.SelectedRow = null;
                }
            }

            // All four flags are refreshed because a change on any row can alter several of them
            // at once.
            OnPropertyChanged(() => IsRow1Selected);
            OnPropertyChanged(() => IsRow2Selected);
            OnPropertyChanged(() => IsRow3Selected);
            OnPropertyChanged(() => IsRow4Selected);

            // Only the first paragraph (Index 1) rebuilds its preview on a row selection change.
            // The build creates WPF controls, so it is run through UIAction.STARun, and the
            // returned path is stored in PreviewImagePath.
            if ((Index) == 1 )
            {
                UIAction.STARun(
                    () =>
                    {
                        PreviewImagePath = BuildPreviewImage();
                    }
                    );
            }

        }

        public Paragraph Model { get; private set; }

        public DocumentViewModel Parent { get; private set; }

        public ObservableCollection<RowViewModel> Rows { get; private set; }

        public int Index
        {
            // A 1-based position in the parent's list, found with IndexOf on every read. It gives
            // 0 when there is no parent, and also 0 when this paragraph is not in the list,
            // because IndexOf returns -1.
            get { return Parent == null ? 0 : Parent.Paragraphs.IndexOf(this) + 1; }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }

            // The setter notifies even when the value is unchanged. It then recounts checked
            // paragraphs across the parent; this one already carries the new value. Checking a
            // paragraph also selects it, except while check-all is active.
            set
            {
                isChecked = value;
                OnPropertyChanged(() => IsChecked);

                bool haveMult = Parent.Paragraphs.Where(x => x.IsChecked).ToList().Count() > 1;
                Parent.IsHaveMultChecked = haveMult;
                if (value && !Parent.IsCheckAll)
                {
                    this.IsSelected = true;
                }
            }
        }
        
        /// <summary>
        /// Returns the serial number of the first row, within the valid row count, that has one, or
        /// null when no row has one. It is recomputed on every read, so GetSerialNumberRange runs
        /// this scan several times per call.
        /// </summary>
        public Norlenex.Symbols.ViewModels.SerialNumberViewModel SerialNumber
        {
            get
            {
                // 返回本段首个非空栏次的序列号
                int validRowCount = GetValidRowCount();
                for (int i = 0; i < validRowCount; i++)
                {
                    RowViewModel row = Rows[i];

                    if (row.SerialNumber != null)
                    {
                        return row.SerialNumber;
                    }
                }

                return null;
            }
        }


        //判断是否有栏次不一样的设置
        void JudgehaveMultValue()
        {
            // Each flag records whether a setting differs between neighbouring checked paragraphs,
            // and once it is set it stays set. If every neighbour pair matches, all the checked
            // paragraphs match.
            bool LengthMult = false;//长度
            bool repeatCountMult = false;
            bool FontSizeMult = false;
            bool CharSpacingMult = false;
            bool LineSpacingMult = false;
            bool TextDirectionMult = false;
            bool BorderTypeMult = false;


            // Taken in the parent's list order. Fewer than two checked paragraphs skip the whole
            // comparison.
            List<ParagraphViewModel> paras = Parent.Paragraphs.Where(x => x.IsChecked).ToList();
                
            if (paras.Count > 1)
            {
                for (int i = 0; i < paras.Count; i++)
                {
                    if (i > 0)
                    {
                        if (!LengthMult)
                            LengthMult = paras[i].Length != paras[i - 1].Length;

                        if (!repeatCountMult)
                            repeatCountMult = paras[i].RepeatCount != paras[i - 1].RepeatCount;

                        if (!FontSizeMult)
                            FontSizeMult = paras[i].FontSize != paras[i - 1].FontSize;

                        if (!CharSpacingMult)
                            CharSpacingMult = paras[i].CharSpacing != paras[i - 1].CharSpacing;

                        if (!LineSpacingMult)
                            LineSpacingMult = paras[i].LineSpacing != paras[i - 1].LineSpacing;

                        if (!TextDirectionMult)
                            TextDirectionMult = paras[i].TextDirection != paras[i - 1].TextDirection;

                        if (!BorderTypeMult)
                            BorderTypeMult = paras[i].BorderType != paras[i - 1].BorderType;
                    }
                }

                // When lengths differ, the selected paragraph's Length becomes null. When repeat
                // counts differ, its RepeatCount becomes -99. Both go through the normal setters,
                // so they also trigger batch propagation unless IsUpdateProperty is set.
                if (LengthMult && Parent.SelectedParagraph != null)
                    Parent.SelectedParagraph.Length = null;

                if (repeatCountMult && Parent.SelectedParagraph != null)
                    Parent.SelectedParagraph.RepeatCount = -99;
            }
        }
        /// <summary>
        /// Returns how many serial values lie between Start and End, inclusive and signed: the
        /// result is negative when counting down. It gives 1 when there is no serial number or when
        /// Start equals End.
        /// </summary>
        public int GetSerialNumberRange()
        {
            if (SerialNumber != null)
            {
                string start = SerialNumber.Start;
                string end = SerialNumber.End;

                decimal startInt;

                if (decimal.TryParse(start, out startInt))//判断是否存在序列号
                {
                    // An End that is not a number, as while it is being typed, counts as Start:
                    // one value.
                    decimal endInt;
                    if (!decimal.TryParse(end, out endInt))
                    {
                        endInt = startInt;
                    }

                    // Example with the default format: Start 5 and End 2 give range -3, and
                    // Ceiling(-3 - 1) = -4, meaning four values counting down.
                    decimal range = endInt - startInt;
                    if (range > 0)
                    {
                        // The format is matched by exact string. "0.0-99.0" counts in steps of 0.1
                        // and "0.00-99.00" in steps of 0.01; any other format counts whole
                        // numbers. Example: 1.5 to 2.0 with "0.0-99.0" gives Floor(0.5 * 10 + 1) =
                        // 6.
                        if (SerialNumber.Format == "0.0-99.0")
                        {
                            return (int)Math.Floor(range * 10 + 1);
                        }
                        else if (SerialNumber.Format == "0.00-99.00")
                        {
                            return (int)Math.Floor(range * 100 + 1);
                        }
                        else
                        {
                            return (int)Math.Floor(range + 1);
                        }
                    }
                    else if (range < 0)
                    {
                        // Ceiling on the negative side mirrors Floor on the positive side, so the
                        // magnitude is the same count as in the ascending case.
                        if (SerialNumber.Format == "0.0-99.0")
                        {
                            return (int)Math.Ceiling(range * 10 - 1);
                        }
                        else if (SerialNumber.Format == "0.00-99.00")
                        {
                            return (int)Math.Ceiling(range * 100 - 1);
                        }
                        else
                        {
                            return (int)Math.Ceiling(range - 1);
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    // A non-numeric serial counts characters using only the first character of
                    // each end. Example: "A" to "E" gives 4+1 = 5, and "A" to "A" gives 1. An
                    // empty Start or End, as while it is being typed, gives one value.
                    int range = string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end) ? 0 : end[0] - start[0];

                    // A descending character pair mirrors the numeric case: "E" to "A" gives -4,
                    // and -4 - 1 = -5.
                    if (range >= 0)
                    {
                        return range + 1;
                    }
                    else
                    {
                        return range - 1;
                    }
                }
            }
            else
                return 1;
        }

        #endregion

        #region 设置属性

        #region 长度

        public List<BorderType> BorderTypes
        {
            get
            {
                // Lazily built once into the static field and shared by all instances afterwards.
                if (_borderTypes == null)
                {
                    _borderTypes = GetBorderTypes();
                }

                return _borderTypes;
            }
        }
        /// <summary>
        /// Builds a new list on each call, always holding the same eight values in this fixed
        /// order.
        /// </summary>
        public static List<BorderType> GetBorderTypes()
        {
            List<BorderType> borderTypes = new List<BorderType>();
            borderTypes.Add(BorderType.无边框);
            borderTypes.Add(BorderType.下划线);
            borderTypes.Add(BorderType.圆角方框);
            borderTypes.Add(BorderType.下圆角划线);
            borderTypes.Add(BorderType.方框);
            borderTypes.Add(BorderType.下方划线);
            borderTypes.Add(BorderType.椭圆);
            borderTypes.Add(BorderType.下椭圆划线);

            return borderTypes;
        }
        
        public double? Length
        {
            get { return Model.Length; }
            // A null value is always accepted; in that case MaxContentLength falls back to
            // MaxLength. A non-null value must lie in [MinLength, MaxLength], both ends included,
            // or it is dropped with no notification. Example: with MaxLength 80, setting 100
            // leaves the model unchanged.
            set
            {
                if (Model.Length != value)
                {
                    // && binds tighter than ||, so this reads as !HasValue || (value >= MinLength
                    // && value <= MaxLength).
                    if(!value.HasValue || value.Value >=MinLength && value.Value <= MaxLength)
                    {
                        Model.Length = value;
                        OnPropertyChanged(() => Length);
                        OnPropertyChanged(() => MaxContentLength);

                        if (Parent != null && !IsUpdateProperty)
                        {
                            Parent.SetBatchParagraphLength();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 与材质和Margin属性相关
        /// </summary>
        public double MaxLength
        {
            get
            {
                // Asked of the parent on every read and never cached, so it follows the parent's
                // current material and margin.
                return Parent.GetMaxParagraphLength();

            }
        }
        public double MinLength
        {
            // A fixed 5, in the same unit as Length.
            get { return 5; }
        }
        public double? MaxContentLength
        {
            // Gives the width left for text in device units. It takes Length (or MaxLength when
            // Length is null), removes the document margin on both sides in millimetres, converts
            // with Dpi/25.4, then subtracts the left and right border and padding. Example: Length
            // 50, Margin 2, Dpi 96 and a default border: 96*46/25.4 ≈ 173.86, minus 8 border and 8
            // padding ≈ 157.86.
            get
            {
                double maxLength = MaxLength;
                if (Length != null)
                {
                    maxLength = Length.Value;
                }

                Thickness thickness = GetBorderThickness();
                Thickness padding = GetPadding();

                double maxLine = maxLength - Parent.Margin * 2;

                double maxContentLength = (Parent.Dpi * maxLine / 25.4 - thickness.Left - thickness.Right
                            - padding.Left - padding.Right);

                return maxContentLength;
            }
        }


        /// <summary>
        /// Compares the full paragraph length in device units against GetDesireSize's width, which
        /// already includes margins, border and padding. A width exactly equal to the length still
        /// counts as fitting.
        /// </summary>
        public bool IsOutOfLength()
        {
            double maxLength = MaxLength;
            if (Length.HasValue) { maxLength = Length.Value; }

            double maxLen = maxLength * Parent.Dpi / 25.4;
            
            Size desireSize = GetDesireSize();

            return desireSize.Width > maxLen;
        }

        /// <summary>
        /// 获取本段内容所占用的长度，单位：DIP
        /// </summary>
        /// <returns></returns>
        public Size GetDesireSize()
        {
            double dpi = Parent.Dpi;

            Size size = new Size();
            // Width and height are each the maximum over all rows, taken independently, so the
            // height is the tallest row rather than a sum. Every row is measured here, not only
            // the valid ones.
            foreach (RowViewModel rowVm in Rows)
            {
                Size rowSize = rowVm.GetSize(dpi);
                if (rowSize.Width > size.Width) size.Width = rowSize.Width;
                if (rowSize.Height > size.Height) size.Height = rowSize.Height;
            }

            Thickness thickness = GetBorderThickness();
            Thickness padding = GetPadding();
            // The document margin, converted from millimetres, is added to the width only; the
            // height gets border and padding alone.
            double pMargin = Parent.Margin * 2 * dpi / 25.4;

            return new Size(size.Width + thickness.Left + thickness.Right
                + pMargin + padding.Left + padding.Right,
                size.Height + thickness.Top + thickness.Bottom
                + padding.Top + padding.Bottom);
        }
        /// <summary>
        /// 下划线 and 无边框 get only 2 units of bottom padding. Every other border type gets 4 units on
        /// the left and right and none vertically.
        /// </summary>
        public Thickness GetPadding()
        {
            int padding = 4;   //横向Padding

            switch (BorderType)
            {
                case BorderType.下划线:
                    return new Thickness(0d, 0d, 0d, 2);
                case BorderType.无边框:
                    return new Thickness(0d, 0d, 0d, 2);
                default:
                    return new Thickness(padding, 0d, padding, 0d);
            }
        }

        /// <summary>
        /// 无边框 has no border, and 下划线 has only a bottom line of 3. 下圆角划线 and 下方划线 get 3 on all
        /// sides, and every other type gets 4 on all sides. MaxContentLength and GetDesireSize both
        /// use this method, so their measurements agree.
        /// </summary>
        public Thickness GetBorderThickness()
        {
            int lineThickness = 4;   //横向边框宽度
            int lineThickness2 = 3;

            switch (BorderType)
            {
                case BorderType.无边框:
                    return new Thickness(0);
                case BorderType.下划线:
                    return new Thickness(0, 0, 0, lineThickness - 1);
                case BorderType.下圆角划线:
                case BorderType.下方划线:
                    return new Thickness(lineThickness2);
                default:
                    return new Thickness(lineThickness);
            }
        }

        public double FontScale
        {
            get
            {
                // Maps the document scale to a multiplier: 大 gives 1, 中 gives 2/3, 小 gives 1/2,
                // and anything else gives 1. The 2d and 1d force double division; integer 2/3
                // would be 0.
                switch (Parent.FontScale)
                {
                    case TubeMarking.Models.FontScale.大:
                        return 1;
                    case TubeMarking.Models.FontScale.中:
                        return 2d / 3;
                    case TubeMarking.Models.FontScale.小:
                        return 1d / 2;
                    default:
                        return 1;
                }

            }
        }

        /// <summary>
        /// 重复次数
        /// </summary>
        public int RepeatCount
        {
            get { return Model.RepeatCount; }
            // There is no range check, so any int is stored, including the -99 written by
            // JudgehaveMultValue.
            set
            {
                if (Model.RepeatCount != value)
                {
                    Model.RepeatCount = value;
                    OnPropertyChanged(() => RepeatCount);

                    if (Parent != null && !IsUpdateProperty)
                    {
                        Parent.SetBatchRepeatCount();
                    }
                }
            }
        }

        /// <summary>
        /// 字体大小 （每行相等）
        /// </summary>
        public int FontSize
        {
            get { return Model.FontSize; }
            // DisplayFontSize is also notified because it is derived from this level. Because
            // batch propagation runs here too, InitializeFontSizes can trigger it when it adjusts
            // the size.
            set
            {
                if (Model.FontSize != value)
                {
                    Model.FontSize = value;
                    OnPropertyChanged(() => FontSize);
                    OnPropertyChanged(() => DisplayFontSize);
                    if (Parent != null && !IsUpdateProperty)
                    {
                        Parent.SetBatchFontSize();
                    }
                }
            }
        }

        /// <summary>
        /// 前端显示的字号号
        /// </summary>
        public double DisplayFontSize
        {
            // Maps font level 1 to 9 to a display size, for example level 5 to 56. Any other
            // level, including 0 before initialization, gives 0.
            get
            {
                int fontsize = 0;

                switch (FontSize)
                {
                    case 1:
                        fontsize = 16;
                        break;

                    case 2:
                        fontsize = 24;
                        break;

                    case 3:
                        fontsize = 32;
                        break;

                    case 4:
                        fontsize = 40;
                        break;

                    case 5:
                        fontsize = 56;
                        break;

                    case 6:
                        fontsize = 64;
                        break;

                    case 7:
                        fontsize = 80;
                        break;
                    case 8:
                        fontsize = 96;
                        break;
                    case 9:
                        fontsize = 112;
                        break;

                    default:
                        break;

                }

                return fontsize;
            }
        }

        /// <summary>
        /// 文字方向
        /// </summary>
        public List<TextDirection> TextDirections
        {
            get
            {
                // Cached per instance, unlike the static border type list.
                if (_textDirections == null)
                {
                    _textDirections = EnumHelper.GetValueList<TextDirection>();
                }

                return _textDirections;
            }
        }

        public BorderType BorderType
        {
            get { return Model.BorderType; }
            // MaxContentLength is notified as well because border thickness and padding both
            // depend on the border type.
            set
            {
                if (Model.BorderType != value)
                {
                    Model.BorderType = value;
                    OnPropertyChanged(() => BorderType);
                    OnPropertyChanged(() => MaxContentLength);

                    if (Parent != null && !IsUpdateProperty)
                    {
                        Parent.SetBatchBorder();
                    }
                }
            }
        }

        /// <summary>
        /// 文字方向
        /// </summary>
        public TextDirection TextDirection
        {
            get { return Model.TextDirection; }
            set
            {
                if (Model.TextDirection != value)
                {
                    Model.TextDirection = value;
                    OnPropertyChanged(() => TextDirection);

                    if (Parent != null && !IsUpdateProperty)
                    {
                        Parent.SetBatchTextDirection();
                    }
                }
            }
        }

        /// <summary>
        /// 字符间距
        /// </summary>
        public double CharSpacing
        {
            get
            {
                // Falls back in order: the paragraph's own value, then the document's
                // CharacterSpacing, then 8.
                if (Model.CharSpacing.HasValue) return Model.CharSpacing.Value;
                else if (Parent.Model.CharacterSpacing.HasValue) return Parent.Model.CharacterSpacing.Value;
                else return 8;
            }
            set
            {
                // The model value is nullable. While it is null, the comparison is always unequal,
                // so setting even the inherited value stores it explicitly and stops later
                // document-level fallback.
                if (Model.CharSpacing != value)
                {
                    Model.CharSpacing = value;
                    OnPropertyChanged(() => CharSpacing);

                    if (Parent != null && !IsUpdateProperty)
                    {
                        Parent.SetBatchCharSpace();
                    }
                }
            }
        }


        /// <summary>
        /// 行间距
        /// </summary>
        public double LineSpacing
        {
            // Unlike CharSpacing, there is no fallback: the model value is returned as it is.
            get { return Model.LineSpacing; }
            set
            {
                if (Model.LineSpacing != value)
                {
                    Model.LineSpacing = value;
                    OnPropertyChanged(() => LineSpacing);
                    if (Parent != null && !IsUpdateProperty)
                    {
                        Parent.SetBatchSpace();
                    }
                }
            }
        }

        public double? MaxHeight
        {
            get
            {
                // Gives 74 only for this one material on the P310N series; every other combination
                // returns null.
                if (Parent.Material == Material.不干胶标签纸75_12_H10 && Parent.ActualDocumentSeries == TubePrinterSeries.P310N)
                {
                    return 74;
                }
                return null;
            }
        }

        /// <summary>
        /// 字号集合
        /// </summary>
        public ThreadSafeObservableCollection<int> FontSizes
        {
            get { return _fontSizes; }
        }

        /// <summary>
        /// 根据文档当前材质等属性计算本段字号集合以及应具有的字号
        /// </summary>
        /// <param name="updateFontSize">是否强制更新字号</param>
        private void InitializeFontSizes(bool updateFontSize = false)
        {
            // Rebuilds the list 1..max, where max comes from the parent for the current valid row
            // count. With updateFontSize true, the size is set to max. Otherwise a larger size is
            // clamped down, and 0 is replaced by the parent's default. Example: max 6 and size 8
            // give 6. Both parent values must be non-null here, because .Value is read.
            int rowCount = GetValidRowCount();
            int? maxFontSize = Parent.GetMaxFontSize(rowCount);

            _fontSizes.Clear();
            // The comparison with the nullable maximum is lifted: when it is null, the condition
            // is false and the list stays empty.
            for (int i = 1; i <= maxFontSize; i++)
            {
                _fontSizes.Add(i);
            }

            if (updateFontSize)
            {
                FontSize = maxFontSize.Value;
            }
            else
            {
                if (FontSize > maxFontSize.Value)
                {
                    // 字号不能比最大值还大
                    FontSize = maxFontSize.Value;
                }

                if (FontSize == 0)
                {
                    int? defaultFontSize = Parent.GetDefaultFontSize(rowCount);
                    FontSize = defaultFontSize.Value;
                }
            }
            // Raised even when FontSize did not change, so bindings re-read it against the freshly
            // rebuilt list.
            OnPropertyChanged(() => FontSize);
        }
        #endregion

        #region 注意：有效行的定义为：在最大行数范围内的非空行。

        /// <summary>
        /// Scans from the last allowed row (MaxRowCount - 1) down to index 1 and returns the
        /// position of the first non-empty row found. Indexes past Rows.Count are skipped, and rows
        /// beyond MaxRowCount are ignored even if they hold text. Example: MaxRowCount 4 with texts
        /// "A", "", "B", "" gives 3.
        /// </summary>
        public int GetValidRowCount()
        {
            int maxRowCount = Parent.MaxRowCount;
            // 倒序查找，因为下面的行一定是空的
            for (int i = maxRowCount - 1; i > 0; i--)
            {
                if (Rows.Count <= i) continue;

                RowViewModel row = Rows[i];
                if (!string.IsNullOrEmpty(row.Text))
                {
                    return i + 1;
                }
            }

            return 1;  // 最少有一个
        }
        
        // 是否是空的
        public bool IsEmpty()
        {
            // Uses the same scan but reaches index 0. It returns true only when every row within
            // MaxRowCount has null or empty text.
            int maxRowCount = Parent.MaxRowCount;

            for (int i = maxRowCount - 1; i >= 0; i--)
            {
                if (Rows.Count <= i) continue;

                RowViewModel row = Rows[i];
                if (!string.IsNullOrEmpty(row.Text))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
        #region 最小范围

        /// <summary>
        ///预览时的最小宽度，单位：像素
        /// </summary>
        public double MinWidth
        {
            get
            {
                // Preview pixels. BuildPreviewImage multiplies this by its scale ratio before
                // using it.
                return 5;
            }
        }

        public double MinHeight    //预览时最小高度
        {
            // Depends on the printer series and the material. In the P310N branch,
            // 合格证标签纸_W38x20_H10 gives 0, meaning no minimum at all. Any material not listed in
            // either branch falls through to 12.
            get
            {
                //深圳版
                if (Parent.ActualDocumentSeries == TubePrinterSeries.P310N)
                {
                    switch (Parent.Material)
                    {
                        case Material.不干胶标签纸_A4:
                            return 13;
                        case Material.不干胶标签纸75_12_H10:
                            return 13;
                        case Material.不干胶标签纸_95_30_A250:
                            return 13;
                        case Material.通用纸_W74x200_H80:
                            return 13;
                        case Material.通用纸75x300_H75:
                            return 13;
                        case Material.通用纸_100x400_H150:
                            return 13;
                        case Material.合格证标签纸_W38x20_H10:
                            return 0;
                        case Material.合格证标签纸38_90_H10:
                            return 9;
                            case Material.通用纸38_H110:
                               return 10.5;
                    }
                }
                //东莞版
                else {
                    switch (Parent.Material)
                    {
                        case Material.不干胶标签纸_95_30_A250:
                            return 13;
                        case Material.通用纸_W74x200_H80:
                            return 16;
                        case Material.通用纸_100x400_H150:
                        case Material.通用纸75x300_H75:
                        case Material.合格证标签纸75_12_H10:
                        case Material.通用纸_W38x20_H10:
                            return 12;
                        case Material.合格证标签纸_W38x20_H10:
                            return 12;
                        case Material.合格证标签纸38_90_H10:
                            return 12;
                        case Material.通用纸38_H110:
                            return 12;
                    }
                }

                return 12;
            }
        }
        #endregion

        #region 选中

        /// <summary>
        /// 段选中命令
        /// </summary>
        public ICommand SelectCommand
        {
            // Each read creates a new RelayCommand.
            get { return new RelayCommand(Select); }
        }

        /// <summary>
        /// 段选中
        /// </summary>
        public void Select()
        {
            this.IsSelected = true;
        }

        /// <summary>
        /// 段被选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // Only a real change notifies and raises IsSelectedChanged. Deselecting also clears
            // every row's IsSelected, which through Row_IsSelectedChanged clears SelectedRow when
            // the rows raise their event. Selecting does not select any row.
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);

                    if (IsSelectedChanged != null)
                    {
                        IsSelectedChanged(this, new EventArgs());
                    }

                    if (!_isSelected)
                    {
                        foreach (RowViewModel row in Rows)
                        {
                            row.IsSelected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 被选中的行
        /// </summary>
        public RowViewModel SelectedRow
        {
            get { return _selectedRow; }
            // Deselects the previously stored row before storing the new value, so setting null
            // deselects the current row. SelectedRowChanged is raised after the notification.
            set
            {
                if (_selectedRow != value)
                {
                    if (_selectedRow != null)
                    {
                        _selectedRow.IsSelected = false;
                    }

                    _selectedRow = value;

                    OnPropertyChanged(() => SelectedRow);

                    if (SelectedRowChanged != null)
                    {
                        SelectedRowChanged(this, new EventArgs());
                    }
                }
            }
        }

        public event EventHandler SelectedRowChanged;

        public bool IsRow1Selected
        {
            get { return Rows[0].IsSelected; }
        }

        public bool IsRow2Selected
        {
            // Rows 2 to 4 return false when the paragraph has fewer rows than that.
            get
            {
                if (Rows.Count > 1)
                {
                    return Rows[1].IsSelected;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsRow3Selected
        {
            get
            {
                if (Rows.Count > 2)
                {
                    return Rows[2].IsSelected;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsRow4Selected
        {
            get
            {
                if (Rows.Count > 3)
                {
                    return Rows[3].IsSelected;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 段被选中
        /// </summary>
        public event EventHandler IsSelectedChanged;

        #endregion
        #endregion


        #region 预览相关


        #region 预览图片相关

        /// <summary>
        /// 界面预览图片的路径
        /// </summary>
        public string PreviewImagePath
        {
            get { return previewImagePath; }
            // On a change it keeps the old path, clears the cached image and notifies
            // PreviewImage, so the getter reloads from the new path. An empty string, as returned
            // by a failed build, also counts as a change.
            set
            {
                if (previewImagePath != value)
                {
                    lastPreviewImagePath = previewImagePath;
                    previewImagePath = value;
                    OnPropertyChanged(() => PreviewImagePath);

                    _previewImage = null;
                    OnPropertyChanged(() => PreviewImage);
                }
            }
        }

        /// <summary>
        /// 用于界面显示
        /// </summary>
        public ImageSource PreviewImage
        {
            get
            {
                // Loaded lazily from the current path. A null or whitespace path leaves the image
                // null.
                if (_previewImage == null)
                {
                    if (!string.IsNullOrWhiteSpace(PreviewImagePath))
                    {
                        _previewImage = ImageUtil.GetImageSource(PreviewImagePath);
                    }
                }

                return _previewImage;
            }
            set
            {
                if (_previewImage != value)
                {
                    _previewImage = value;
                    OnPropertyChanged(() => PreviewImage);
                }
            }
        }
        #endregion

        #region 加载要用到的地方

        public bool IsChanged
        {
            get { return _isChanged; }
            // Only a flag with notification; nothing in this class sets it.
            set
            {
                if (_isChanged != value)
                {
                    _isChanged = value;

                    OnPropertyChanged(() => IsChanged);
                }
            }
        }

        #endregion

        /// <summary>
        /// 获取Paragraph的见面Viewer
        /// </summary>
        public Func<ParagraphViewModel, int, UserControl> GetParagraphViewer { get; set; }

        /// <summary>
        /// 创建预览图片
        /// </summary>
        /// <returns>返回预览图片的路径</returns>
        public string BuildPreviewImage()
        {
            // Declared outside the try block so that the finally block can dispose it on every
            // path.
            System.Drawing.Bitmap image = null;

            try
            {
                IPrinter printer = AppViewModel.Instance.SelectedPrinter;

                // Looks itself up by Index, so the paragraph must be in the parent's list at this
                // point.
                ParagraphViewModel paragraphModel = Parent.Paragraphs[Index - 1];

                // Without a viewer factory there is nothing to render, and an empty path is
                // returned.
                if(GetParagraphViewer == null) return string.Empty;

                UserControl paragraphView = GetParagraphViewer(paragraphModel, 0);

                // 按最小Height为55自动双高的比例进行换算，因为预览图是目标预览图大小显示
                double wRatio = 250 / paragraphView.Width;
                // Together these fit the view into a 250 by 55 box while keeping its aspect ratio,
                // and Math.Min picks the tighter axis. Example: a 500 by 50 view gives wRatio 0.5
                // and hRatio 1.1, so ratio is 0.5. Only the minimum sizes and margins are scaled;
                // the view keeps its own size.
                double hRatio = 55 / paragraphView.Height;

                double ratio = Math.Min(wRatio, hRatio);

                double minWidth = ratio * paragraphModel.MinWidth;
                double minHeight = ratio * paragraphModel.MinHeight;

                double controlWidth = paragraphView.Width;
                double maginWidth = ratio * paragraphModel.Parent.Margin;

                Grid gridControl = new Grid();

                paragraphView.HorizontalAlignment = HorizontalAlignment.Center;

                // The grid is the view width plus the scaled document margin on each side, and it
                // is never narrower than the scaled MinWidth.
                controlWidth += 2 * maginWidth;//左右Margin各占一定宽度

                if (controlWidth < minWidth)
                {
                    controlWidth = minWidth;
                }

                gridControl.Width = controlWidth;

                // Uses the view's existing margin, before the code below replaces it.
                double height = paragraphView.Height + paragraphView.Margin.Top + paragraphView.Margin.Bottom;

                if (height < minHeight)
                {
                    height = minHeight;
                }

                // The three 38-wide materials are centred vertically. On a P900 the margins are
                // set per material, and 通用纸38_H110 gets 5 at the bottom. On other printers the
                // height is replaced by GetHeight times ratio, so the measured height and
                // minHeight are not used.
                if (paragraphModel.Parent.Material == Material.合格证标签纸38_90_H10 || paragraphModel.Parent.Material == Material.合格证标签纸_W38x20_H10 || paragraphModel.Parent.Material == Material.通用纸38_H110)
                {
                    paragraphView.VerticalAlignment = VerticalAlignment.Center;
                    if (IsP900())
                    {
                        if (paragraphModel.Parent.Material == Material.合格证标签纸38_90_H10) paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, 0);
                        if (paragraphModel.Parent.Material == Material.通用纸38_H110) paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, 5);
                        if (paragraphModel.Parent.Material == Material.合格证标签纸_W38x20_H10) paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, 0);
                    }
                    else
                    {
                        height = GetHeight(paragraphModel) * ratio;
                        paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, 0);

                    }

                    gridControl.Height= (height);
                }
                else
                {
                    // For other materials on a P900, the bottom padding chosen per material group
                    // (0, 8, 16 or 1) is added to the grid height. On other printers a fixed 1 is
                    // added.
                    if (IsP900())
                    {
                        int paddingBottom = 0;
                        if (paragraphModel.Parent.Material == Material.通用纸_100x400_H150 || paragraphModel.Parent.Material == Material.合格证标签纸75_12_H10 || paragraphModel.Parent.Material == Material.通用纸_W38x20_H10)
                        {
                            paragraphView.VerticalAlignment = VerticalAlignment.Center;
                            paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, 0);
                        }
                        else if (paragraphModel.Parent.Material == Material.不干胶标签纸_A4 || paragraphModel.Parent.Material == Material.不干胶标签纸_95_30_A250 || paragraphModel.Parent.Material == Material.不干胶标签纸75_12_H10 || paragraphModel.Parent.Material == Material.不干胶标签纸_100x400_H150)
                        {
                            paddingBottom = 8;
                            paragraphView.VerticalAlignment = VerticalAlignment.Bottom;
                            paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, paddingBottom);
                        }
                        else if (paragraphModel.Parent.Material == Material.不干胶标签纸_H80)
                        {
                            paddingBottom = 16;
                            paragraphView.VerticalAlignment = VerticalAlignment.Bottom;
                            paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, paddingBottom);
                        }
                        else
                        {
                            paddingBottom = 1;
                            paragraphView.VerticalAlignment = VerticalAlignment.Bottom;
                            paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, paddingBottom);
                        }
                        paragraphView.VerticalAlignment = VerticalAlignment.Center;
                        gridControl.Height = (height + paddingBottom);

                    }
                    else
                    {
                        paragraphView.VerticalAlignment = VerticalAlignment.Center;
                        paragraphView.Margin = new Thickness(maginWidth, 0, maginWidth, 1);
                        gridControl.Height = (height + 1);
                    }
                }
                // The view is drawn on white inside a grid painted #EFEFEF, so the margin area
                // stands out around it.
                paragraphView.Background = Brushes.White;

                paragraphView.VerticalAlignment = VerticalAlignment.Center;

                gridControl.Background = new SolidColorBrush
                {
                    Color = (Color)ColorConverter.ConvertFromString("#EFEFEF")
                };

                gridControl.Children.Add(paragraphView);

                // Renders the assembled grid into a GDI bitmap, which is then written to the temp
                // path below.
                image = ImageUtil.GetImage(gridControl);

                string prevImage = GetTempImageFileName();

                image.Save(prevImage);

                PreviewImage = ImageUtil.GetImageSource(PreviewImagePath);

                // The caller stores this path in PreviewImagePath, as Row_IsSelectedChanged does.
                return prevImage;
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty path is returned instead of throwing.
                LogUtil.Log(ex, "");

                return string.Empty;
            }
            finally
            {
                // The GDI bitmap is only needed until it is saved.
                if (image != null) image.Dispose();
            }
        }
        /// <summary>
        /// Encodes a BitmapSource as a single-frame PNG, creating or overwriting the file. A source
        /// that is not a BitmapSource is ignored, and any exception is caught and ignored.
        /// </summary>
        private void SaveImageSourceToFile(ImageSource imageSource, string filePath)
        {
            try
            {
                BitmapSource bmpSource = imageSource as BitmapSource;
                if (bmpSource != null)
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();

                    encoder.Frames.Add(BitmapFrame.Create(bmpSource));

                    using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                    {
                        encoder.Save(fileStream);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 获取保存预览图片的文件名，该文件保存在临时目录里面
        /// </summary>
        /// <returns></returns>
        private string GetTempImageFileName()
        {
            DateTime now = DateTime.Now;

            // Only the date goes through the date format; the row and the GUID, which makes the
            // name unique, are written as they are.
            string fileName = string.Format("{0:yyyyMMdd}_Row{1}_{2}", now, Index, System.Guid.NewGuid().ToString());

            // The result has the form <date>_Row<Index>_<guid>.png inside an Images folder under
            // the document temp directory.
            string imageName = Path.Combine(
                EnvironmentUtil.GetDocTempDir(true),
                "Images",
                fileName + ".png");

            string imageDir = Path.GetDirectoryName(imageName);

            // The folder is created on demand so that the Save call that follows has somewhere to
            // write.
            if (!Directory.Exists(imageDir))
                Directory.CreateDirectory(imageDir);

            return imageName;
        }


        
        #endregion

        #region P910专用属性
        private double GetHeight(ParagraphViewModel paragraph)
        {
            // Gives a preview height per material: 8.5, 9 or 10.5 for the three 38-wide materials
            // and 12 for everything else. BuildPreviewImage uses it only for those 38-wide
            // materials on non-P900 printers, multiplied by its ratio.
            double height = 12;

                switch (paragraph.Parent.Material)
                {
                    case Material.合格证标签纸_W38x20_H10:
                        {
                            height = 8.5;
                            break;
                        }
                    case Material.合格证标签纸38_90_H10:
                        {
                            height = 9;
                            break;
                        }
                    case Material.通用纸38_H110:
                        {
                            height = 10.5;
                            break;
                        }
                    case Material.不干胶标签纸_A4:
                    case Material.不干胶标签纸_95_30_A250:
                    case Material.不干胶标签纸75_12_H10:
                    case Material.通用纸_W74x200_H80:
                    case Material.通用纸75x300_H75:
                    case Material.通用纸_100x400_H150:
                    default:
                        {
                            height = 12;
                            break;
                        }
                }
 
            
            return height;
        }
        private bool IsP900()
        {
            // With a printer selected, this is a type test against Print.Printers.P900. With none
            // selected, it falls back to whether the document series is P910N.
            IPrinter printer = AppViewModel.Instance.SelectedPrinter;
            if (printer == null)
            {
               return Parent.DocumentSeries == TubePrinterSeries.P910N;
            }
            else
            {
                return printer is Print.Printers.P900; 
            }
        }
        #endregion

    }
}
