/*
 * Wraps a Row model for editing. Text writes straight through to the model and raises
 * notifications for Text and SerialNumber. It raises HasContent and HasContentChanged only when
 * the row turns empty or non-empty. Symbols parsed from the text are cached against the exact text
 * they came from, and SerialNumber, GetDisplayText and GetSize all read through that cache.
 * GetSize measures the first page's display text in a SymbolsViewer configured from the parent
 * paragraph and its document. Select sets the parent paragraph's selection before the row's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Norlenex.Symbols;
using Norlenex.Symbols.ViewModels;
using TubeMarking.Models;
using Utils.MVVM;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// 段落中的一行，符号以标记写在 Text 中。
    /// </summary>
    public class RowViewModel : ObservableObject
    {
        private bool _isSelected;
        /// <summary>
        /// The text that _symbols was parsed from; when Text differs, the next read parses again.
        /// </summary>
        private string _symbolsText;
        /// <summary>
        /// Null until the first parse.
        /// </summary>
        private List<Symbol> _symbols;

        public RowViewModel(ParagraphViewModel parent, Row model)
        {
            Parent = parent;
            Model = model;
        }

        public ParagraphViewModel Parent { get; private set; }

        public Row Model { get; private set; }

        public string Text
        {
            get { return Model.Text; }
            set
            {
                if (Model.Text != value)
                {
                    bool hadContent = HasContent;
                    Model.Text = value;
                    OnPropertyChanged(() => Text);
                    // SerialNumber is derived from the text, so any edit may change it.
                    OnPropertyChanged(() => SerialNumber);
                    // Compares emptiness before and after the edit: "" to "A" raises
                    // HasContentChanged, "A" to "AB" does not, and null to "" does not either,
                    // because both count as empty.
                    if (hadContent != HasContent)
                    {
                        OnPropertyChanged(() => HasContent);
                        if (HasContentChanged != null)
                            HasContentChanged(this, new EventArgs());
                    }
                }
            }
        }

        public bool HasContent
        {
            get { return !string.IsNullOrEmpty(Model.Text); }
        }

        public event EventHandler HasContentChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                    if (IsSelectedChanged != null)
                        IsSelectedChanged(this, new EventArgs());
                }
            }
        }

        public event EventHandler IsSelectedChanged;

        /// <summary>
        /// 把光标放到本行：先选中所在的段，再选中本行。
        /// </summary>
        public void Select()
        {
            Parent.IsSelected = true;
            IsSelected = true;
        }

        /// <summary>
        /// 在文字末尾插入符号的标记。
        /// </summary>
        public void InsertSymbol(Symbol symbol)
        {
            if (symbol == null)
                return;
            // Null text is treated as empty, so the markup becomes the whole text.
            Text = (Text ?? string.Empty) + SymbolsManager.ToText(symbol);
        }

        /// <summary>
        /// 文字中的符号（纯文字为 Text 符号），文字不变时只解析一次。
        /// </summary>
        public IEnumerable<Symbol> GetSymbolsCached()
        {
            string text = Text;
            // Strings are compared by value, so setting Text to equal content reuses the cached
            // list; the setter never clears the cache, and this check decides whether to parse
            // again.
            if (_symbols == null || _symbolsText != text)
            {
                _symbols = SymbolsManager.Parse(text);
                _symbolsText = text;
            }
            return _symbols;
        }

        /// <summary>
        /// 第一个序列号，没有时为 null。
        /// </summary>
        public SerialNumberViewModel SerialNumber
        {
            get
            {
                // Only the first serial-number symbol counts; any later ones are ignored here.
                Symbol serialNumber = GetSymbolsCached().FirstOrDefault(s => s.SymbolType == SymbolType.SerialNumber);
                if (serialNumber == null)
                    return null;
                // A new view model is built from the symbol's Data on every read.
                return new SerialNumberViewModel(serialNumber.Data);
            }
        }

        /// <summary>
        /// 显示的文字：序列号换成第 pageIndex 张的值（递减时为负），其他符号保留标记。
        /// </summary>
        public string GetDisplayText(int pageIndex)
        {
            StringBuilder builder = new StringBuilder();
            foreach (Symbol symbol in GetSymbolsCached())
            {
                if (symbol.SymbolType == SymbolType.SerialNumber)
                    builder.Append(new SerialNumberViewModel(symbol.Data).GetValue(pageIndex));
                else
                    builder.Append(SymbolsManager.ToText(symbol));
            }
            return builder.ToString();
        }

        /// <summary>
        /// 本行按 ParagraphViewer 的设置排版后所需的大小（像素）。文字以像素字号排版，与 dpi 无关。
        /// 须在界面线程上调用。
        /// </summary>
        public Size GetSize(double dpi)
        {
            SymbolsViewer symbolsViewer = new SymbolsViewer();
            symbolsViewer.TextDirection = Parent.TextDirection;
            symbolsViewer.CharacterSpacing = Parent.CharSpacing;
            // Page 0 is measured, so serial numbers show their first value.
            symbolsViewer.Text = GetDisplayText(0);
            symbolsViewer.FontScale = Parent.FontScale;
            symbolsViewer.FontSize = Parent.DisplayFontSize;
            // Alignment, font family and the 690 flag line come from the document, two levels up;
            // direction, spacing and size come from the paragraph.
            symbolsViewer.TextAlignment = Parent.Parent.TextAlignment;
            symbolsViewer.FontFamily = Parent.Parent.FontFamily;
            symbolsViewer.Show690Line = Parent.Parent.Show690FlagLine;
            symbolsViewer.RefreshLayout();
            return symbolsViewer.GetDesireSize();
        }
    }
}
