/*
 * Backs a dialog that changes one paragraph property at a time across a document. The user picks
 * TargetProperty and its value, then chooses either all paragraphs or a 1-based range of paragraph
 * numbers. Apply dispatches to one setter routine, which writes only that property to each
 * paragraph returned by GetTargetParagraphs. Every write is bracketed by setting the paragraph's
 * IsUpdateProperty to true and back to false. The offered font sizes and the maximum length come
 * from the DocumentViewModel passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Input;
using TubeMarking.Models;
using Utils;
using Utils.MVVM;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// 段落设置界面
    /// </summary>
    public class ParagraphsSettingViewModel : ObservableObject
    {
        /// <summary>
        /// When true, the range numbers are ignored and every paragraph in the document is
        /// targeted.
        /// </summary>
        private bool _isSelectAll = false;
        /// <summary>
        /// 选择全部
        /// </summary>
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set
            {
                if (!(_isSelectAll == value))
                {
                    _isSelectAll = value;
                    this.OnPropertyChanged(() => IsSelectAll);
                }
            }
        }

        /// <summary>
        /// 1-based; GetTargetParagraphs subtracts one to get the list index.
        /// </summary>
        private int _selectionStartNumber = 1;
        /// <summary>
        /// 选择的起始段落号
        /// </summary>
        public int SelectionStartNumber
        {
            get { return _selectionStartNumber; }
            set
            {
                if (!(_selectionStartNumber == value))
                {
                    _selectionStartNumber = value;
                    this.OnPropertyChanged(() => SelectionStartNumber);
                }
            }
        }

        /// <summary>
        /// Inclusive, and clipped to the paragraph count when the target list is built.
        /// </summary>
        private int _selectionEndNumber = 1;
        /// <summary>
        /// 选择的截止段落号
        /// </summary>
        public int SelectionEndNumber
        {
            get { return _selectionEndNumber; }
            set
            {
                if (!(_selectionEndNumber == value))
                {
                    _selectionEndNumber = value;
                    this.OnPropertyChanged(() => SelectionEndNumber);
                }
            }
        }

        private List<ParagraphProperty> _paragraphProperties = EnumHelper.GetValueList<ParagraphProperty>();
        /// <summary>
        /// 段落属性集
        /// </summary>
        public List<ParagraphProperty> ParagraphProperties { get { return _paragraphProperties; } }

        /// <summary>
        /// Defaults to Length, so Apply sets paragraph length unless another property is chosen.
        /// </summary>
        private ParagraphProperty _targetProperty = ParagraphProperty.Length;
        /// <summary>
        /// 目标属性
        /// </summary>
        public ParagraphProperty TargetProperty
        {
            get { return _targetProperty; }
            set
            {
                if (!(_targetProperty == value))
                {
                    _targetProperty = value;
                    this.OnPropertyChanged(() => TargetProperty);
                }
            }
        }

        /// <summary>
        /// Null is an accepted setting and is written to the paragraphs as it is.
        /// </summary>
        private double? _paragraphLength = null;
        /// <summary>
        /// 段落长度
        /// </summary>
        public double? ParagraphLength
        {
            get { return _paragraphLength; }
            set
            {
                if (!(_paragraphLength == value))
                {
                    _paragraphLength = value;
                    this.OnPropertyChanged(() => ParagraphLength);
                }
            }
        }

        /// <summary>
        /// 可设置的最大段落长度
        /// </summary>
        public double MaxParagraphLength
        {
            // Read from the document on every access; no change notification is raised if the
            // document's limit changes.
            get
            {
                return DocVM.GetMaxParagraphLength();
            }
        }


        private List<BorderType> _borderTypes = ParagraphViewModel.GetBorderTypes();
        /// <summary>
        /// 获取所有可选的边框类型
        /// </summary>
        public List<BorderType> BorderTypes { get { return _borderTypes; } }

        private BorderType _borderType = BorderType.None;
        /// <summary>
        /// 指定段落的边框类型
        /// </summary>
        public BorderType BorderType
        {
            get { return _borderType; }
            set
            {
                if (!(_borderType == value))
                {
                    _borderType = value;
                    this.OnPropertyChanged(() => BorderType);
                }
            }
        }

        private int _repeatCount = 1;
        /// <summary>
        /// 重复次数
        /// </summary>
        public int RepeatCount
        {
            get { return _repeatCount; }
            set
            {
                if (!(_repeatCount == value))
                {
                    _repeatCount = value;
                    this.OnPropertyChanged(() => RepeatCount);
                }
            }
        }

        private int _fontSize = 1;
        /// <summary>
        /// 字号
        /// </summary>
        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                if (!(_fontSize == value))
                {
                    _fontSize = value;
                    this.OnPropertyChanged(() => FontSize);
                }
            }
        }

        private List<int> _fontSizes;
        /// <summary>
        /// 字体大小集
        /// </summary>
        public List<int> FontSizes
        {
            get
            {
                // Built on first access and then cached, so a later change in the document's
                // maximum font size does not refresh the list.
                if (_fontSizes == null)
                    _fontSizes = GetFontSizes();
                return _fontSizes;
            }
        }

        /// <summary>
        /// 获取设置的字体大小集
        /// </summary>
        /// <returns></returns>
        public List<int> GetFontSizes()
        {
            // Lists every size from 1 up to the document's maximum in steps of one; a maximum
            // below 1 gives an empty list.
            var maxFontSize = DocVM.GetMaxFontSize(1);
            var fontSizes = new List<int>();
            for (int i = 1; i <= maxFontSize; i++)
            {
                fontSizes.Add(i);
            }
            return fontSizes;
        }
        private int _lineSpace = 1;
        /// <summary>
        /// 行间距
        /// </summary>
        public int LineSpace
        {
            get { return _lineSpace; }
            set
            {
                if (!(_lineSpace == value))
                {
                    _lineSpace = value;
                    this.OnPropertyChanged(() => LineSpace);
                }
            }
        }

        private int _charSpace = 1;
        /// <summary>
        /// 字符间距
        /// </summary>
        public int CharSpace
        {
            get { return _charSpace; }
            set
            {
                if (!(_charSpace == value))
                {
                    _charSpace = value;
                    this.OnPropertyChanged(() => CharSpace);
                }
            }
        }

        private TextDirection _textDirection;
        /// <summary>
        /// 字符排列方向
        /// </summary>
        public TextDirection TextDirection
        {
            get { return _textDirection; }
            set
            {
                if (!(_textDirection == value))
                {
                    _textDirection = value;
                    this.OnPropertyChanged(() => TextDirection);
                }
            }
        }

        private List<TextDirection> _textDirections = EnumHelper.GetValueList<TextDirection>();

        /// <summary>
        /// 获取所有可选的字符排列方向
        /// </summary>
        public List<TextDirection> TextDirections { get { return _textDirections; } }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="documentViewModel">手写笔文档</param>
        public ParagraphsSettingViewModel(DocumentViewModel documentViewModel)
        {
            // Held for the life of the dialog; every property write goes to this document's
            // paragraphs.
            DocVM = documentViewModel;
        }

        /// <summary>
        /// 手写笔文档
        /// </summary>
        public DocumentViewModel DocVM { get; protected set; }

        /// <summary>
        /// 应用
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                // A new RelayCommand is created each time the property is read.
                return new RelayCommand(Apply);
            }
        }

        /// <summary>
        /// 应用设置
        /// </summary>
        public void Apply()
        {
            // Only the value for the chosen property is applied; values entered for the other
            // properties are ignored, and a TargetProperty with no case here changes nothing.
            switch (TargetProperty)
            {
                case ParagraphProperty.Length:
                    SetParagraphLength();
                    break;
                case ParagraphProperty.Repeat:
                    SetRepeatCount();
                    break;
                case ParagraphProperty.Direction:
                    SetDirection();
                    break;
                case ParagraphProperty.FontSize:
                    SetFontSize();
                    break;
                case ParagraphProperty.CharSpace:
                    SetCharSpace();
                    break;
                case ParagraphProperty.LineSpace:
                    SetLineSpace();
                    break;
                case ParagraphProperty.Border:
                    SetBorder();
                    break;
            }
        }

        /// <summary>
        /// 设置段落长度
        /// </summary>
        protected virtual void SetParagraphLength()
        {
            var paragraphs = GetTargetParagraphs();
            var length = ParagraphLength;
            foreach (var item in paragraphs)
            {
                item.IsUpdateProperty = true;
                item.Length = length;
                item.IsUpdateProperty = false;
            }
        }

        /// <summary>
        /// 设置重复次数
        /// </summary>
        protected virtual void SetRepeatCount()
        {
            // RepeatCount is written unchanged to every target; unlike SetFontSize, there is no
            // per-paragraph limit.
            var paragraphs = GetTargetParagraphs();
            int repeatCount = RepeatCount;
            foreach (var item in paragraphs)
            {
                item.IsUpdateProperty = true;
                item.RepeatCount = repeatCount;
                item.IsUpdateProperty = false;
            }
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        protected virtual void SetFontSize()
        {
            var paragraphs = GetTargetParagraphs();
            int fontSize = FontSize;
            foreach (var item in paragraphs)
            {
                // The requested size is clamped to each paragraph's own largest allowed size: a
                // FontSize of 12 sets 8 on a paragraph whose FontSizes end at 8, and 12 on one
                // that allows 16.
                var maxFontSize = item.FontSizes.Max();
                var fontSize1 = Math.Min(maxFontSize, fontSize);
                item.IsUpdateProperty = true;
                item.FontSize = fontSize1;
                item.IsUpdateProperty = false;
            }
        }        

        /// <summary>
        /// 设置排列方向
        /// </summary>
        protected virtual void SetDirection()
        {
            // Every target receives the same direction; any enum value offered in TextDirections
            // can be written.
            var paragraphs = GetTargetParagraphs();
            var textDirection = TextDirection;
            foreach (var item in paragraphs)
            {
                item.IsUpdateProperty = true;
                item.TextDirection = textDirection;
                item.IsUpdateProperty = false;
            }
        }

        /// <summary>
        /// 设置段落边框
        /// </summary>
        protected virtual void SetBorder()
        {
            var paragraphs = GetTargetParagraphs();
            var borderType = BorderType;
            foreach (var item in paragraphs)
            {
                item.IsUpdateProperty = true;
                item.BorderType = borderType;
                item.IsUpdateProperty = false;
            }
        }

        /// <summary>
        /// 设置字符间距
        /// </summary>
        protected virtual void SetCharSpace()
        {
            // CharSpace is copied into each paragraph's CharSpacing without any range check.
            var paragraphs = GetTargetParagraphs();
            int charSpacing = CharSpace;
            foreach (var item in paragraphs)
            {
                item.IsUpdateProperty = true;
                item.CharSpacing = charSpacing;
                item.IsUpdateProperty = false;
            }
        }

        /// <summary>
        /// 设置行间距
        /// </summary>
        protected virtual void SetLineSpace()
        {
            // LineSpace is copied into each paragraph's LineSpacing without any range check.
            var paragraphs = GetTargetParagraphs();
            int lineSpacing = LineSpace;
            foreach (var item in paragraphs)
            {
                item.IsUpdateProperty = true;
                item.LineSpacing = lineSpacing;
                item.IsUpdateProperty = false;
            }
        }

        /// <summary>
        /// 获取目标段落
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<ParagraphViewModel> GetTargetParagraphs()
        {
            // Select-all returns the document's own collection rather than a copy.
            if (IsSelectAll) return DocVM.Paragraphs;
            else
            {
                var paragraphs = new List<ParagraphViewModel>();
                // Numbers become zero-based indexes and the end is inclusive: start 2 and end 4
                // give indexes 1, 2 and 3. The loop also stops at the last paragraph, so an end
                // past the count is clipped. A start greater than the end yields an empty list,
                // and Apply then changes nothing.
                for (int i = SelectionStartNumber - 1; i < SelectionEndNumber && i < DocVM.Paragraphs.Count; i++)
                {
                    paragraphs.Add(DocVM.Paragraphs[i]);
                }
                return paragraphs;
            }
        }
    }
}
