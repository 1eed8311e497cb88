/*
 * Backs one open label document in the editor. It wraps a Document model and keeps a parallel
 * ObservableCollection of ParagraphViewModel objects whose order must match Model.Paragraphs, so
 * every add, insert, delete and clear touches both lists at the same index. Each paragraph and row
 * passed through AddParagraph is hooked so that any property change outside an ignore list sets
 * IsChanged. The selected paragraph and its selected row are tracked here and forwarded as events.
 * Material and printer series drive the derived limits for rows, font size, DPI, density and cut
 * depth. Saving serializes the model to JSON in a temp folder, then zips it with the referenced
 * custom images into FilePath and clears IsChanged.
 */
using Print;
using Norlenex.Symbols;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TubeMarking.Models;
using Utils;
using Utils.MVVM;
using WPF.Windows;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// Besides the model wrappers, this object subscribes to the app-wide
    /// AppViewModel.Instance.SelectedPrinterChanged event in Initialize, so the singleton holds a
    /// reference to it until Dispose or the finalizer removes that handler.
    /// </summary>
    public class DocumentViewModel : ObservableObject, ITabItemViewModel, IDisposable
    {
        /// <summary>
        /// Wraps an existing model, such as one loaded from a file. A view model is built for each
        /// stored paragraph in order and passed through AddParagraph, which selects each one in
        /// turn; Initialize then moves the selection back to the first paragraph.
        /// </summary>
        public DocumentViewModel(Document document)
        {
            Model = document;

            //模型数据中的Paragraps需要从ViewModel中获取，
            //因为PreviewImage需要用来判断是否正在生成图片。
            Paragraphs = new ObservableCollection<ParagraphViewModel>();
            // The view models are appended in the same order as Model.Paragraphs. AddParagraph is
            // called without an index, so it appends, and the model list is not changed here
            // because it already holds these paragraphs.
            for (int i = 0; i < document.Paragraphs.Count; i++)
            {
                var parVM = new ParagraphViewModel(this, document.Paragraphs[i]);
                AddParagraph(parVM);
            }
            // Initialize runs after the loop, so the CollectionChanged and self PropertyChanged
            // handlers are not attached while the loaded paragraphs are being added, and loading
            // alone does not mark the document as changed.
            Initialize();
        }

        /// <summary>
        /// necessary to create a new document
        /// </summary>
        public DocumentViewModel(TubePrinterSeries tubePrinterSeries, IPrinter printer)
        {
            // Builds an empty model for the given series. HalfCutDepth starts at 3 for p800
            // documents and is then set to 0 for any of the four printer classes tested below,
            // whatever the series.
            Document model = new Document();
            Model = model;
            model.TubePrinterSeries = tubePrinterSeries;
            // The series has to be on the model before this test, because DocumentSeries reads
            // Model.TubePrinterSeries and would fall back to p800 if it were unset.
            if (this.DocumentSeries == TubePrinterSeries.p800)
            {
                model.HalfCutDepth = 3;
            }

            // With a null printer both printer-specific adjustments are skipped, so the cut depth
            // depends only on the series and the margin keeps the model's initial value.
            if (printer != null)
            {
                //如果是HP900/NewP800，不允许截纸，需要初始化首行
                if (printer is Print.Printers.P900 
                    || printer is Print.Printers.NewP800
                    || printer is Print.Printers.HalfNewP800
                    || printer is Print.Printers.NewNewP800)
                {
                    model.HalfCutDepth = 0;
                }


                // The printer's DefaultMargin is adopted only when that printer's series matches
                // the document's. Assigning Margin goes through its setter, which notifies and
                // raises MarginChanged.
                if (this.DocumentSeries == AppViewModel.Instance.GetPrinterSeries(printer))
                {
                    this.Margin = printer.DefaultMargin;
                }
            }

            // A new document starts with exactly one blank paragraph of four rows. Because
            // Paragraphs is empty at this point, AddNewParagraph has no last paragraph to copy its
            // format from, so the format stays as a new Paragraph has it.
            Paragraphs = new ObservableCollection<ParagraphViewModel>();
            AddNewParagraph();

            Initialize();
        }

        /// <summary>
        /// Removes the same handler that Dispose removes.
        /// </summary>
        ~DocumentViewModel()
        {
            AppViewModel.Instance.SelectedPrinterChanged -= Instance_SelectedPrinterChanged;
        }

        /// <summary>
        /// Shared tail of both constructors. It selects the first paragraph, attaches the
        /// collection and self property handlers that set IsChanged, and subscribes to the
        /// printer-change event. Removing the handler before adding it means a repeated call never
        /// leaves two subscriptions.
        /// </summary>
        private void Initialize()
        {
            if (Material == Material.FastDry_9x120)
            {
                Material = Material.FastDry_9x120;
            }

            // This goes through the SelectedParagraph setter, so the first paragraph is marked
            // selected and gets a selected row. When several paragraphs were loaded, the last one
            // added is still selected, so leaving it also queues a preview rebuild for it.
            SelectedParagraph = Paragraphs.FirstOrDefault();

            Paragraphs.CollectionChanged += Paragraphs_CollectionChanged;
            this.PropertyChanged += DocumentViewModel_PropertyChanged;
           
            AppViewModel.Instance.SelectedPrinterChanged -= Instance_SelectedPrinterChanged;
            AppViewModel.Instance.SelectedPrinterChanged += Instance_SelectedPrinterChanged;
        }
        /// <summary>
        /// Only the two offset flags depend on the selected printer, through IsNewNewP800, so they
        /// are the only notifications raised when the printer changes.
        /// </summary>
        void Instance_SelectedPrinterChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged(() => this.IsAllowOffsetX);
            this.OnPropertyChanged(() => this.IsAllowOffsetY);
        }

        public string FilePath { get; set; }

        /// <summary>
        /// Names of properties that come from selection, numbering and preview refresh rather than
        /// from editing. The three change handlers skip these, so moving the cursor or rebuilding a
        /// thumbnail does not set IsChanged.
        /// </summary>
        private List<string> _ignoredChangePropertys =
            new List<string>() { "IsChanged", "SelectedRow", "IsSelected", "SelectedParagraph", "IsRow1Selected", "IsRow2Selected", "IsRow3Selected", "IsRow4Selected", "SerialNumber", "HasContent", "PreviewImagePath", "PreviewImage" };

        /// <summary>
        /// Renumbers only the paragraphs whose position may have shifted. endIndex starts at the
        /// last paragraph and is lowered to the smallest valid new or old starting index, then each
        /// paragraph from there to the end raises a change for Index. Example: with 10 paragraphs
        /// after an insert at 3, NewStartingIndex is 3 and OldStartingIndex is -1, so paragraphs 3
        /// to 9 refresh. A clear reports -1 for both indexes and leaves a count of 0, so endIndex
        /// is -1 and the loop does nothing.
        /// </summary>
        void Paragraphs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var endIndex = this.Paragraphs.Count - 1;
            // The test is strict, so for an append, where NewStartingIndex equals the new last
            // index, endIndex stays at that last index and only the appended paragraph refreshes.
            if (e.NewStartingIndex >= 0 && e.NewStartingIndex < endIndex)
                endIndex = e.NewStartingIndex;

            if (e.OldStartingIndex >= 0 && e.OldStartingIndex < endIndex)
                endIndex = e.OldStartingIndex;

            // The i >= 0 test covers an empty collection, where endIndex is -1.
            for (int i = endIndex; i >= 0 && i < this.Paragraphs.Count; i++)
            {
                this.Paragraphs[i].OnPropertyChanged("Index");
            }

            // Every structural change marks the document dirty, including the removals made by
            // Delete and the clear in ExitPrintMode.
            IsChanged = true;
        }


        /// <summary>
        /// Attached to each paragraph in AddParagraph. Any paragraph property outside the ignore
        /// list, such as Length or FontSize, marks the document changed.
        /// </summary>
        void Paragraph_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoredChangePropertys.Contains(e.PropertyName)) return;

            IsChanged = true;
        }

        /// <summary>
        /// Listens to this object's own notifications, so document-level edits such as Material or
        /// Margin set IsChanged. IsChanged is in the ignore list, which matters: without it, the
        /// notification raised when SaveToFile sets IsChanged to false would come back here and set
        /// it straight to true again.
        /// </summary>
        void DocumentViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoredChangePropertys.Contains(e.PropertyName)) return;

            IsChanged = true;
        }

        #region SelectedParagraph

        private ParagraphViewModel _selectedParagraph;
        /// <summary>
        /// Switching paragraphs moves the row-change subscription from the old paragraph to the new
        /// one, flips both IsSelected flags, makes sure the new paragraph has a selected row, and
        /// then raises SelectedParagraphChanged before the property notification. Null is accepted
        /// and only deselects the old paragraph.
        /// </summary>
        public ParagraphViewModel SelectedParagraph
        {
            get { return _selectedParagraph; }
            set
            {
                // Reassigning the current paragraph returns here, so no preview rebuild is queued
                // and no events are raised.
                if (_selectedParagraph == value)
                    return;

                if (_selectedParagraph != null)
                {
                    // The old paragraph stops forwarding row changes, so only the current
                    // paragraph's row selection reaches SelectedRowChanged.
                    _selectedParagraph.SelectedRowChanged -= _selectedParagraph_SelectedRowChanged;
                    _selectedParagraph.IsSelected = false;

                    // The paragraph being left is taken now, so the queued rebuild refreshes its
                    // thumbnail and not that of the paragraph selected next.
                    var leftParagraph = _selectedParagraph;
                    UIAction.STARun(() =>
                        {
                            leftParagraph.PreviewImagePath = leftParagraph.BuildPreviewImage();
                        });
                }

                _selectedParagraph = value;

                if (_selectedParagraph != null)
                {
                    // Removing before adding leaves exactly one handler even if this paragraph was
                    // subscribed before, so a row change is not forwarded twice.
                    _selectedParagraph.SelectedRowChanged -= _selectedParagraph_SelectedRowChanged;
                    _selectedParagraph.SelectedRowChanged += _selectedParagraph_SelectedRowChanged;
                    _selectedParagraph.IsSelected = true;

                    // Only the first MaxRowCount rows are searched for a selected row; a selected
                    // row beyond that limit counts as no selection. Example: with MaxRowCount 2
                    // and only row 3 selected, the search finds nothing and row 0 is set selected.
                    int maxRowCount = this.MaxRowCount;
                    RowViewModel selectedRow = null;
                    for (int i = 0; i < maxRowCount; i++)
                    {
                        if (i < _selectedParagraph.Rows.Count)
                        {
                            if (_selectedParagraph.Rows[i].IsSelected)
                            {
                                selectedRow = _selectedParagraph.Rows[i];
                                break;
                            }
                        }
                    }
                    // The new paragraph must have at least one row, because Rows[0] is indexed
                    // without a check.
                    if (selectedRow == null)
                    {
                        _selectedParagraph.Rows[0].IsSelected = true;
                    }
                }

                // Raised only after the new paragraph is fully set up, including its row
                // selection, so handlers see a consistent state.
                if (this.SelectedParagraphChanged != null)
                    SelectedParagraphChanged(this, new EventArgs());

                this.OnPropertyChanged(() => this.SelectedParagraph);
            }
        }
        #endregion

        /// <summary>
        /// 当选中多行时，Lable提示
        /// </summary>
        #region IsHaveMultChecked

        private bool isHaveMultChecked = false;
        /// <summary>
        /// Notifies on every assignment, even when the value does not change.
        /// </summary>
        public bool IsHaveMultChecked
        {
            get { return isHaveMultChecked; }
            set
            {
                isHaveMultChecked = value;
                this.OnPropertyChanged(() => this.IsHaveMultChecked);
            }
        }
        #endregion
        /// <summary>
        /// Re-raises the current paragraph's row-change event with this document as the sender and
        /// the original event args, so listeners need to subscribe only here and not to every
        /// paragraph.
        /// </summary>
        void _selectedParagraph_SelectedRowChanged(object sender, EventArgs e)
        {
            if (this.SelectedRowChanged != null)
                this.SelectedRowChanged(this, e);
        }

        public event EventHandler SelectedParagraphChanged, SelectedRowChanged;

        #region Materials
        private List<Material> _materials;
        /// <summary>
        /// Built on first read and cached; the list is not rebuilt afterwards.
        /// </summary>
        public List<Material> Materials
        {
            get
            {
 
                if (_materials == null)
                {
                    _materials = GetMaterials();
                }
                return _materials;
            }
        }
        /// <summary>
        /// 获取何种型号打印机的下拉框显示
        /// </summary>
        private List<Material> GetMaterials()
        {
           // For p800 documents each P800Material value is mapped to the Material value with the
           // same name through Enum.GetName and Enum.Parse, so the list keeps P800Material's
           // order. Every P800Material name must also exist in Material, because Enum.Parse throws
           // on an unknown name.
           if(DocumentSeries == TubePrinterSeries.p800)//根据定制数据类别选择展示枚举类型
           {
               List<P800Material> listp800Material = EnumHelper.GetValueList<P800Material>();
               List<Material> listMaterial = new List<Material>();
               foreach (P800Material pmaterial in listp800Material)
               {
                   string p800MaterialValue = System.Enum.GetName(typeof(P800Material), pmaterial);//获取key

                   object materialObject = System.Enum.Parse(typeof(Material), p800MaterialValue);
                   listMaterial.Add((Material)materialObject);
               }
               return listMaterial;
           }
           else
           {
               // Every other series gets all Material values except FastDry_9x120.
               List<Material> listMaterial = EnumHelper.GetValueList<Material>();
               listMaterial.Remove(Material.FastDry_9x120);//第三方打印机-外文版，是有此型号标签介质的。禁止编辑状况下，切换到定制版的P800或P900型号从这里进行过滤
               return listMaterial;
           }
        }
        #endregion

        #region HalfCutModes
        private List<HalfCutMode> _halfCutModes;
        /// <summary>
        /// Like FontScales, RepeatModes and TextAlignments below, this list is built once from the
        /// enum through EnumHelper and then returned on every read.
        /// </summary>
        public List<HalfCutMode> HalfCutModes
        {
            get
            {
                if (_halfCutModes == null)
                {
                    _halfCutModes = EnumHelper.GetValueList<HalfCutMode>();
                }
                return _halfCutModes;
            }
        }
        #endregion

        #region FontScales
        private List<FontScale> _fontScales;
        public List<FontScale> FontScales
        {
            get
            {
                if (_fontScales == null)
                {
                    _fontScales = EnumHelper.GetValueList<FontScale>();
                }
                return _fontScales;
            }
        }
        #endregion

        #region RepeatModes
        private List<RepeatMode> _repeatModes;
        public List<RepeatMode> RepeatModes
        {
            get
            {
                if (_repeatModes == null)
                {
                    _repeatModes = EnumHelper.GetValueList<RepeatMode>();
                }
                return _repeatModes;
            }
        }
        #endregion

        #region TextAlignments
        private List<TextAlignment> _textAlignments;
        public List<TextAlignment> TextAlignments
        {
            get
            {
                if (_textAlignments == null)
                {
                    _textAlignments = EnumHelper.GetValueList<TextAlignment>();
                }
                return _textAlignments;
            }
        }
        #endregion
        #region Paragraphs
        /// <summary>
        /// Upper bound checked by CanAddParagraph before the Add and Insert edits. The loading
        /// constructor and ExitPrintMode add paragraphs without checking it.
        /// </summary>
        public const int MaxParagraphCount = 5000;
        /// <summary>
        /// Creates an empty collection on first read if none was assigned. The private setter
        /// notifies only when a different collection is assigned. The handlers attached in
        /// Initialize stay on whichever collection was current at that time.
        /// </summary>
        public ObservableCollection<ParagraphViewModel> Paragraphs
        {
            get
            {
                if (_paragraphs == null) _paragraphs = new ObservableCollection<ParagraphViewModel>();

                return _paragraphs;
            }
            private set
            {
                if (_paragraphs == value)
                    return;
                _paragraphs = value;
                this.OnPropertyChanged("Paragraphs");
            }
        }
        private ObservableCollection<ParagraphViewModel> _paragraphs;
        #endregion

        #region command

        /// <summary>
        /// A new RelayCommand is created on each read of the property.
        /// </summary>
        public ICommand InsertSymbolCommand
        {
            get
            {
                return new RelayCommand<Symbol>(InsertSymbol);
            }
        }

        /// <summary>
        /// Does nothing unless both a paragraph and a row within it are selected. The symbol goes
        /// into that selected row.
        /// </summary>
        private void InsertSymbol(Symbol symbol)
        {
            if (this.SelectedParagraph != null && this.SelectedParagraph.SelectedRow != null)
            {
                this.SelectedParagraph.SelectedRow.InsertSymbol(symbol);
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return new RelayCommand<string>(Edit);
            }
        }

        /// <summary>
        /// Runs menu and toolbar actions chosen by a string key; unknown keys are ignored. The
        /// plain Add and Insert keys do nothing once MaxParagraphCount is reached, while the
        /// .ShowBeyangMsg variants show a limit message instead. The Paragraph.* keys copy one
        /// setting of the selected paragraph onto every paragraph after it.
        /// </summary>
        public void Edit(string args)
        {
            switch (args)
            {
                case "Add":
                    if (this.CanAddParagraph())
                        this.AddNewParagraph();
                    break;
                case "Add.ShowBeyangMsg":
                    if (this.CanAddParagraph())
                        this.AddNewParagraph();
                    else
                    {
                        UIAction.Run(() =>
                        {
                            CustomMessageBox.Show(ResourceUtil.GetString("EditCommand.BeyongMaxParagraphCountTip"), MessageBoxButton.OK);
                        });
                    }
                    break;
                case "Insert":
                    if (this.CanAddParagraph())
                        this.InsertNewParagraph();
                    break;
                case "Insert.ShowBeyangMsg":
                    if (this.CanAddParagraph())
                        this.InsertNewParagraph();
                    else
                    {
                        UIAction.Run(() =>
                        {
                            CustomMessageBox.Show(ResourceUtil.GetString("EditCommand.BeyongMaxParagraphCountTip"), MessageBoxButton.OK);
                        });
                    }
                    break;
                case "Delete":
                    this.Delete();
                    break;
                case "DocumentStart":
                    this.GoToDocumentStart();
                    break;
                case "DocumentEnd":
                    this.GoToDocumentEnd();
                    break;
                //正文右键菜单为整体内容参数设置的右键菜单，左键进行单独参数设置
                //右键复位行走距离参数点击
                case "Paragraph.Length":
                    this.SetParagraphLength();
                    break;
                //右键复位重复次数参数点击
                case "Paragraph.RepeatCount":
                    this.SetRepeatCount();
                    break;
                //右键复位文字大小参数点击
                case "Paragraph.FontSize":
                    this.SetFontSize();
                    break;
                //右键复位方向参数点击
                case "Paragraph.TextDirection":
                    this.SetTextDirection();
                    break;
                //右键复位边框参数点击
                case "Paragraph.Border":
                    this.SetBorder();
                    break;
                //右键复位行间距参数点击
                case "Paragraph.LineSpacing":
                    this.SetLineSpace();
                    break;
                //右键复位字符间距参数点击
                case "Paragraph.CharSpacing":
                    this.SetCharSpace();
                    break;
                case "ExitPrintMode"://退出打印机连接功能
                    this.ExitPrintMode();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Throws away all paragraphs and puts in one blank paragraph with the fixed default
        /// format. It also turns off single-line printing and check-all, and sets Material to
        /// Standard_200x4. The work is queued on a background task that hands it straight to
        /// UIAction.Run. Any exception is logged, not rethrown.
        /// </summary>
        private void ExitPrintMode()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    Utils.UIAction.Run(() =>
                    {
                        if (Paragraphs == null && Paragraphs.Count < 1)
                            return;

                        // The replacement is built before the clear. With false it takes the fixed
                        // defaults, so it does not read the paragraph list.
                        Paragraph parModel = this.GetParagraph(false);

                        // Both lists are cleared together so the view list and Model.Paragraphs
                        // stay the same length.
                        Paragraphs.Clear();
                        Model.Paragraphs.Clear();
                        // Single-line printing is switched off before Material is assigned.
                        // Because of this, if the material actually changes, the Material setter
                        // clears text with the material's real row limit and starts the preview
                        // rebuild.
                        IsSingleLinePrint = false;
                        IsCheckAll = false;

                        if (Paragraphs.Count == 0)
                        {
                            var parVM = new ParagraphViewModel(this, parModel);

                            // AddParagraph changes only the view list, so the model paragraph is
                            // inserted at the same index here first.
                            Model.Paragraphs.Insert(0, parModel);
                            this.Material = Material.Standard_200x4;
                            this.AddParagraph(parVM, 0);
                            SelectedParagraph = this.Paragraphs.FirstOrDefault();
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            });
        }
        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchParagraphLength()
        {
            // Copies the selected paragraph's Length to every other checked paragraph. Unchecked
            // paragraphs are left alone, and the selected one is skipped by its index even if it
            // is checked. IsUpdateProperty is set to true around each assignment and reset
            // afterwards on every paragraph, changed or not. Does nothing when no paragraph is
            // selected.
            ParagraphViewModel selectPar = SelectedParagraph;//按钮点击选择的参数
            if (selectPar != null)
            {
                // If the selected paragraph is not in the list, IndexOf gives -1 and no paragraph
                // is excluded by index.
                int documentIndex = Paragraphs.IndexOf(selectPar);//获取右键设置的参数所在行索引
                for (int i = 0; i < Paragraphs.Count; i++)//遍历所有参数
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)//排除基准行
                    {
                        paragraphVM.Length = selectPar.Length;
                    }
                    paragraphVM.IsUpdateProperty = false;

                }
            }
        }
        /// <summary>
        /// 参数到当前列表结束
        /// </summary>
        private void SetParagraphLength()
        {
            // Asks whether to copy the selected paragraph's Length to every paragraph after it.
            // Nothing happens when no paragraph is selected or the selected one is last. The
            // message is filled with the setting's name, the first and last affected positions and
            // the source position, all 1-based. Example: with 10 paragraphs and index 3 selected,
            // the numbers passed are 5, 10 and 4. Unlike the SetBatch methods, this does not set
            // IsUpdateProperty.
            ParagraphViewModel selectPar = SelectedParagraph;
            if (selectPar != null)
            {
                int parIndex = Paragraphs.IndexOf(selectPar);
                //判断是否为最后一行，然后进行设置
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.Length"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    // Paragraphs before the selected one are never changed; only the ones after it
                    // are.
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.Length = selectPar.Length;
                    }
                }
            }
        }

        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchRepeatCount()
        {
            // Same checked-paragraph copy as SetBatchParagraphLength, here for RepeatCount.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int documentIndex = Paragraphs.IndexOf(seclctPar);
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)
                    {
                        paragraphVM.RepeatCount = seclctPar.RepeatCount;
                    }
                    paragraphVM.IsUpdateProperty = false;
                }
            }
        }
        /// <summary>
        /// 参数到当前列表结束
        /// </summary>
        private void SetRepeatCount()
        {
            // Same prompt-then-copy flow as SetParagraphLength for RepeatCount. The message names
            // the setting with the Paragraph.Repeat resource.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int parIndex = Paragraphs.IndexOf(seclctPar);
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.Repeat"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.RepeatCount = seclctPar.RepeatCount;
                    }
                }
            }
        }

        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchFontSize()
        {
            // Same checked-paragraph copy as SetBatchParagraphLength, for FontSize.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int documentIndex = Paragraphs.IndexOf(seclctPar);
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)
                    {
                        paragraphVM.FontSize = seclctPar.FontSize;
                    }
                    paragraphVM.IsUpdateProperty = false;
                }
            }
        }
        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchTextDirection()
        {
            // Same checked-paragraph copy as SetBatchParagraphLength, for TextDirection.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int documentIndex = Paragraphs.IndexOf(seclctPar);
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)
                    {
                        paragraphVM.TextDirection = seclctPar.TextDirection;
                    }
                    paragraphVM.IsUpdateProperty = false;
                }
            }
        }
        /// <summary>
        /// 参数到当前行结束
        /// </summary>
        private void SetFontSize()
        {
            // Same prompt-then-copy flow as SetParagraphLength, for FontSize. It reaches every
            // paragraph to the end of the list, not just the current one.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int parIndex = Paragraphs.IndexOf(seclctPar);
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.FontSize"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.FontSize = seclctPar.FontSize;
                    }
                }
            }
        }
        /// <summary>
        /// 参数到当前列表结束
        /// </summary>
        private void SetTextDirection()
        {
            // Same prompt-then-copy flow as SetParagraphLength for TextDirection. The message is
            // labelled with the Paragraph.Direction resource.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int parIndex = Paragraphs.IndexOf(seclctPar);
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.Direction"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.TextDirection = seclctPar.TextDirection;
                    }
                }
            }
        }

        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchBorder()
        {
            // Same checked-paragraph copy as SetBatchParagraphLength, for BorderType.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int documentIndex = Paragraphs.IndexOf(seclctPar);
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)
                    {
                        paragraphVM.BorderType = seclctPar.BorderType;
                    }
                    paragraphVM.IsUpdateProperty = false;
                }
            }
        }
        /// <summary>
        /// 参数到当前行结束
        /// </summary>
        private void SetBorder()
        {
            // Same prompt-then-copy flow as SetParagraphLength, for BorderType.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int parIndex = Paragraphs.IndexOf(seclctPar);
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.Border"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.BorderType = seclctPar.BorderType;
                    }
                }
            }
        }

        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchCharSpace()
        {
            // Same checked-paragraph copy as SetBatchParagraphLength, for CharSpacing.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int documentIndex = Paragraphs.IndexOf(seclctPar);
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)
                    {
                        paragraphVM.CharSpacing = seclctPar.CharSpacing;
                    }
                    paragraphVM.IsUpdateProperty = false;
                }
            }
        }
        /// <summary>
        /// 参数到当前行结束
        /// </summary>
        private void SetCharSpace()
        {
            // Same prompt-then-copy flow as SetParagraphLength for CharSpacing. The message is
            // labelled with the Paragraph.CharSpace resource.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int parIndex = Paragraphs.IndexOf(seclctPar);
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.CharSpace"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.CharSpacing = seclctPar.CharSpacing;
                    }
                }
            }
        }
        /// <summary>
        /// 批量设置参数，进行为空判断
        /// </summary>
        public void SetBatchSpace()
        {
            // Same checked-paragraph copy as SetBatchParagraphLength, for LineSpacing.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int documentIndex = Paragraphs.IndexOf(seclctPar);
                for (int i = 0; i < Paragraphs.Count; i++)
                {
                    ParagraphViewModel paragraphVM = Paragraphs[i];
                    paragraphVM.IsUpdateProperty = true;
                    if (paragraphVM.IsChecked && documentIndex != i)
                    {
                        paragraphVM.LineSpacing = seclctPar.LineSpacing;
                    }
                    paragraphVM.IsUpdateProperty = false;
                }
            }
        }
        /// <summary>
        /// 参数到当前行结束
        /// </summary>
        private void SetLineSpace()
        {
            // Same prompt-then-copy flow as SetParagraphLength, for LineSpacing.
            ParagraphViewModel seclctPar = SelectedParagraph;
            if (seclctPar != null)
            {
                int parIndex = Paragraphs.IndexOf(seclctPar);
                if (parIndex >= Paragraphs.Count - 1)
                {
                    return;
                }
                MessageBoxResult isBatchSetting = CustomMessageBox.Show(string.Format(ResourceUtil.GetString("Paragraph.Tip.BatchSetting"), ResourceUtil.GetString("Paragraph.LineSpace"), parIndex + 2, Paragraphs.Count, parIndex + 1), MessageBoxButton.OKCancel);
                if (isBatchSetting == MessageBoxResult.OK)
                {
                    for (int i = parIndex + 1; i < Paragraphs.Count; i++)
                    {
                        ParagraphViewModel paragraphVM = Paragraphs[i];
                        paragraphVM.LineSpacing = seclctPar.LineSpacing;
                    }
                }
            }
        }
        /// <summary>
        /// Selects the first row that has text. It scans paragraphs from the top and, within each,
        /// rows 0 to MaxRowCount - 1, so text in rows beyond that limit is never found. If no
        /// visible row has text, row 0 of the first paragraph is selected. Each paragraph needs at
        /// least MaxRowCount rows, because Rows[j] is indexed without a check; paragraphs created
        /// in this class get four rows, which is the largest value MaxRowCount returns.
        /// </summary>
        private void GoToDocumentStart()
        {
            int maxRowCount = this.MaxRowCount;
            for (int i = 0; i < Paragraphs.Count; i++)
            {
                ParagraphViewModel paragraphVM = Paragraphs[i];
                for (int j = 0; j < maxRowCount; j++)
                {
                    RowViewModel rowVM = paragraphVM.Rows[j];
                    if (!string.IsNullOrEmpty(rowVM.Text))
                    {
                        rowVM.Select();
                        return;
                    }
                }
            }
            if (Paragraphs.Count > 0)
                Paragraphs.First().Rows.First().Select();
        }

        /// <summary>
        /// Mirror of GoToDocumentStart that selects the last visible row with text. Paragraphs are
        /// walked from last to first through paragraphIndex = Count - 1 - i, and rows from
        /// MaxRowCount - 1 down to 0. Example: with 3 paragraphs, i = 0, 1, 2 visits indexes 2, 1,
        /// 0. With no text anywhere it falls back to the first row of the first paragraph, the same
        /// target as GoToDocumentStart.
        /// </summary>
        private void GoToDocumentEnd()
        {
            int maxRowCount = this.MaxRowCount;
            for (int i = 0; i < Paragraphs.Count; i++)
            {
                int paragraphIndex = Paragraphs.Count - 1 - i;
                ParagraphViewModel paragraphVM = Paragraphs[paragraphIndex];
                for (int j = maxRowCount - 1; j >= 0; j--)
                {
                    RowViewModel rowVM = paragraphVM.Rows[j];
                    if (!string.IsNullOrEmpty(rowVM.Text))
                    {
                        rowVM.Select();
                        return;
                    }
                }
            }
            if (Paragraphs.Count > 0)
                Paragraphs.First().Rows.First().Select();
        }

        /// <summary>
        /// Inserts right after the selected paragraph, or at the end when none is selected.
        /// Example: with index 2 selected, the new paragraph goes to index 3. Its format is still
        /// copied from the last paragraph, not the selected one, because AddNewParagraph always
        /// reads the last.
        /// </summary>
        private void InsertNewParagraph()
        {
            var index = this.Paragraphs.Count;
            if (this.SelectedParagraph != null)
            {
                index = this.Paragraphs.IndexOf(this.SelectedParagraph) + 1;
            }

            this.AddNewParagraph(index);
        }
        /// <summary>
        /// Removes every checked paragraph, not only the selected one. The work is queued on a
        /// background task that hands it to UIAction.Run, and exceptions are logged at both levels.
        /// When every paragraph is checked, the user chooses whether the blank replacement keeps
        /// the last paragraph's format (Yes) or the fixed defaults (No).
        /// </summary>
        private void Delete()
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Utils.UIAction.Run(() =>
                        {
                            if (Paragraphs == null && Paragraphs.Count < 1)
                                return;

                            // Both neighbours are looked up by Index before anything is removed.
                            // They are the paragraph just after the highest checked one and the
                            // nearest unchecked one before it, so both survive the removal.
                            var checkList = Paragraphs.Where(x => x.IsChecked).ToList();
                            int selectParMaxIndex = checkList.Max(x => x.Index);                            
                            ParagraphViewModel selectNextParVM = Paragraphs.FirstOrDefault(x => x.Index == selectParMaxIndex +1);//最大行的下一行
                            ParagraphViewModel selectPriParVM = Paragraphs.LastOrDefault(x => x.Index < selectParMaxIndex && !x.IsChecked);//最大行的上一行

                            Paragraph parModel = null;
                            // parModel is built only when every paragraph is checked. That is also
                            // the only case that empties the list below, so the empty-list branch
                            // always gets a built paragraph. It has to be built before the removal
                            // loop, because GetParagraph(true) reads the current last paragraph.
                            if (checkList.Count == Paragraphs.Count)
                            {
                                MessageBoxResult result = CustomMessageBox.Show(ResourceUtil.GetString("Paragraph.Tip.DeleteParapraphTip"), ResourceUtil.GetString("Paragraphs.DeleteParagraph"), MessageBoxButton.YesNo);
                                if (result == MessageBoxResult.Yes)
                                {
                                    //清空所有行，使用最后行格式
                                    parModel = this.GetParagraph();
                                }
                                else
                                {
                                    //清空所有行，使用默认格式
                                    parModel = this.GetParagraph(false);
                                }
                            }
                            // Each paragraph is removed from both lists so they stay aligned. Each
                            // view-model removal raises CollectionChanged, which renumbers the
                            // paragraphs that follow and sets IsChanged.
                            for (int i = 0; i < checkList.Count; i++)
                            {
                                ParagraphViewModel parVM = checkList[i];
                                Paragraphs.Remove(parVM);
                                Model.Paragraphs.Remove(parVM.Model);
                            }

                            // An emptied document always gets one paragraph back, built from the
                            // format chosen above.
                            if (Paragraphs.Count == 0)
                            {
                                var parVM = new ParagraphViewModel(this, parModel);
                                Model.Paragraphs.Insert(0, parModel);
                                this.AddParagraph(parVM, 0);
                            }

                            // With one paragraph left it is selected directly. Otherwise the
                            // selection goes to the paragraph that followed the highest checked
                            // one or, if there was none, to the nearest unchecked one before it.
                            // Example: with 6 paragraphs and Index 2 and 4 checked, the one at 5
                            // is chosen; with 2 and 5 checked nothing has Index 6, so the
                            // unchecked one at 4 is chosen.
                            if (Paragraphs.Count == 1)
                            {
                                SelectedParagraph = this.Paragraphs.FirstOrDefault();
                            }
                            else
                            {
                                SelectedParagraph = selectNextParVM ?? selectPriParVM;
                            }

                            // Check-all is reset because the checked paragraphs no longer exist.
                            // IsCheckAll is not in the ignore list, so this also marks the
                            // document changed if the flag was on.
                            IsCheckAll = false;//选择所有标识归位

                        });
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log(ex, "");
                    }

                });
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }
        /// <summary>
        /// Creates a paragraph with four empty rows. It is inserted into Model.Paragraphs and,
        /// through AddParagraph, into Paragraphs at the same index, and AddParagraph then selects
        /// it. The index defaults to the end. When paragraphs exist, Length, RepeatCount, FontSize,
        /// CharSpacing, LineSpacing, TextDirection and BorderType are copied from the last one in
        /// the list, wherever the new one is placed.
        /// </summary>
        private void AddNewParagraph(int? index = null)
        {
            if (index == null)
                index = Paragraphs.Count;

            Paragraph parModel = new Paragraph();

            if (Paragraphs.Count > 0)
            {
                ParagraphViewModel lastParVM = Paragraphs[Paragraphs.Count - 1];
                parModel.Length = lastParVM.Length;
                parModel.RepeatCount = lastParVM.RepeatCount;
                parModel.FontSize = lastParVM.FontSize;
                parModel.CharSpacing = lastParVM.CharSpacing;
                parModel.LineSpacing = lastParVM.LineSpacing;
                parModel.TextDirection = lastParVM.TextDirection;
                parModel.BorderType = lastParVM.BorderType;
            }

            for (int i = 0; i < 4; i++)
            {
                parModel.Rows.Add(new Row());
            }
            var parVM = new ParagraphViewModel(this, parModel);
            // The model is inserted before the view model, so Model.Paragraphs already holds it at
            // that index when CollectionChanged and the selection handlers run.
            Model.Paragraphs.Insert(index.Value, parModel);
            this.AddParagraph(parVM, index);
        }
        /// <summary>
        /// True while the count is below MaxParagraphCount. At 4999 paragraphs one more may be
        /// added, and at 5000 none.
        /// </summary>
        private bool CanAddParagraph()
        {
            return Paragraphs.Count < MaxParagraphCount;
        }
        /// <summary>
        /// Inserts a view model into Paragraphs only; callers must keep Model.Paragraphs in step.
        /// It then makes the paragraph selected and attaches the selection and change handlers to
        /// it and to each of its current rows. Rows added to the paragraph later are not hooked
        /// here. The handlers are attached after the selection is set, so that selection change is
        /// not seen by Paragraph_PropertyChanged or paragraph_IsSelectedChanged.
        /// </summary>
        private void AddParagraph(ParagraphViewModel paragraph, int? index = null)
        {
            if (index == null)
            {
                index = Paragraphs.Count;
            }

            Paragraphs.Insert(index.Value, paragraph);
            this.SelectedParagraph = paragraph;
            //重新添加参数，是否将参数具有选中状态

            paragraph.IsSelectedChanged += paragraph_IsSelectedChanged;
            paragraph.PropertyChanged += Paragraph_PropertyChanged;

            foreach (RowViewModel row in paragraph.Rows)
            {
                row.PropertyChanged += Row_PropertyChanged;
            }

            // Requires the paragraph to have at least one row. Row 0 is set selected after the row
            // hooks are attached, and Row_PropertyChanged ignores IsSelected.
            paragraph.Rows[0].IsSelected = true;
        }
        /// <summary>
        /// 批量设置（含删除后）获取文档参数数据
        /// </summary>
        private Paragraph GetParagraph(bool IsLastPar = true)
        {
            // With IsLastPar true the format comes from the last paragraph, which must exist. With
            // false the fixed defaults are used: no Length, RepeatCount 1, FontSize 1, CharSpacing
            // 8, LineSpacing 10, horizontal text and no border. Either way four empty rows are
            // added, and the result is not put into any list.
            Paragraph parModel = new Paragraph();
            if (IsLastPar)
            {
                ParagraphViewModel lastModel = Paragraphs[Paragraphs.Count - 1];
                parModel.Length = lastModel.Length;
                parModel.RepeatCount = lastModel.RepeatCount;
                parModel.FontSize = lastModel.FontSize;
                parModel.CharSpacing = lastModel.CharSpacing;
                parModel.LineSpacing = lastModel.LineSpacing;
                parModel.TextDirection = lastModel.TextDirection;
                parModel.BorderType = lastModel.BorderType;
            }
            else
            {
                parModel.Length = null;
                parModel.RepeatCount = 1;
                parModel.FontSize = 1;
                parModel.CharSpacing = 8;
                parModel.LineSpacing = 10;
                parModel.TextDirection = TextDirection.Horizontal;
                parModel.BorderType = BorderType.None;
            }
            for (int i = 0; i < 4; i++)
            {
                parModel.Rows.Add(new Row());
            }
            return parModel;
        }

        /// <summary>
        /// Applies the same filter to row notifications, so text edits mark the document changed
        /// but row selection and numbering do not.
        /// </summary>
        private void Row_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoredChangePropertys.Contains(e.PropertyName)) return;
            IsChanged = true;
        }

        /// <summary>
        /// Keeps SelectedParagraph in step with a paragraph's own IsSelected flag. Selecting a
        /// paragraph makes it current, and deselecting the current one clears the selection;
        /// deselecting any other paragraph has no effect. The sender is cast to ParagraphViewModel,
        /// because only those are hooked in AddParagraph.
        /// </summary>
        private void paragraph_IsSelectedChanged(object sender, EventArgs e)
        {
            ParagraphViewModel paragraph = sender as ParagraphViewModel;
            if (paragraph.IsSelected)
                this.SelectedParagraph = paragraph;
            else
            {
                if (this.SelectedParagraph == paragraph)
                {
                    this.SelectedParagraph = null;
                }
            }
        }

        #endregion

        #region Save
        /// <summary>
        /// Detaches the app-wide event when the tab closes; while it is attached the finalizer
        /// never runs.
        /// </summary>
        public void Dispose()
        {
            AppViewModel.Instance.SelectedPrinterChanged -= Instance_SelectedPrinterChanged;
        }
        private void SaveExecute()
        {
            Save();
        }
        /// <summary>
        /// Saves to the existing FilePath and asks for a path only when none is set. Returns false
        /// if the dialog is cancelled or an exception is caught and logged.
        /// </summary>
        public bool Save()
        {
            try
            {
                return SaveToFile();
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
            return false;
        }

        /// <summary>
        /// Gathers every custom-image symbol from all rows of all paragraphs, using each row's
        /// cached symbols. A row whose cache is null adds nothing. An image used in several places
        /// appears once per use, so the list can hold repeats.
        /// </summary>
        public List<Symbol> GetCustomImages()
        {
            List<Symbol> result = new List<Symbol>();
            foreach (var parVM in Paragraphs)
            {
                foreach (var rowVM in parVM.Rows)
                {
                    var symbols = rowVM.GetSymbolsCached();
                    if (symbols != null)
                    {
                        var customImages = symbols.Where(s => s.SymbolType == SymbolType.CustomImage);

                        result.AddRange(customImages);
                    }

                }
            }

            return result;
        }

        public bool ExportToExcel(string filePath)
        {

            return true;
        }
        public ICommand SaveCommand
        {
            get { return new RelayCommand(SaveExecute); }
        }

        public ICommand SaveAsCommand
        {
            get { return new RelayCommand(SaveAsExecute); }
        }

        private void SaveAsExecute()
        {
            SaveAs();
        }

        /// <summary>
        /// Always shows the dialog, prefilled with the current file name when there is one.
        /// </summary>
        public bool SaveAs()
        {
            try
            {
                return SaveToFile(true);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
            return false;
        }

        /// <summary>
        /// 保存成文件
        /// </summary>
        private bool SaveToFile(bool isSaveAs = false)
        {
            // Writes the document as a zip archive. The model is serialized to JSON and written to
            // a temp file named with a new GUID and the series' file extension, and each custom
            // image file is added next to it. All of them are then zipped into FilePath. On
            // success IsChanged is cleared and true is returned; any failure is logged and returns
            // false, leaving IsChanged as it was.
            try
            {
                // The P800 file extension is the default; only p900 documents use the P900 one.
                string fileClass = AppViewModel.P800FileClass;
                if (this.DocumentSeries == TubePrinterSeries.p900)
                    fileClass = AppViewModel.P900FileClass;

                // The dialog appears for Save As, and for a plain Save only when no path is known
                // yet.
                if (string.IsNullOrWhiteSpace(FilePath)
                    || isSaveAs)
                {
                    Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

                    string key = isSaveAs ? "MenuItem.SaveAs" : "MenuItem.Save"; ;

                    var title = Application.Current.TryFindResource(key) as string;

                    if (!string.IsNullOrWhiteSpace(title))
                        dialog.Title = title; ;
                    // The suggested name comes from the NewLabelName resource. For Save As it is
                    // replaced by the current file name, and when both are blank it falls back to
                    // a built-in literal.
                    dialog.FileName = Application.Current.TryFindResource("NewLabelName") as string;

                    if (isSaveAs)
                    {
                        if (!string.IsNullOrWhiteSpace(FilePath))
                            dialog.FileName = System.IO.Path.GetFileName(FilePath);
                    }

                    if (string.IsNullOrWhiteSpace(dialog.FileName))
                        dialog.FileName = "新建标签";

                    dialog.Filter = string.Format("*.{0}|*.{0}", fileClass);
                    dialog.DefaultExt = fileClass;
                    dialog.AddExtension = true;

                    // Cancelling returns false before anything is written, and FilePath keeps its
                    // old value.
                    if (dialog.ShowDialog() == false)
                        return false;

                    FilePath = dialog.FileName;
                }



                // Only the model is serialized, so state held only in this view model, such as
                // IsSingleLinePrint, SelectedPrinterType or the selection, is not saved.
                string json = JsonUtil.ToJsonString_IgnoreNull(Model);

                string fileId = Guid.NewGuid().ToString();

                string tempDirectoryPath = SymbolsManager.GetTempDirectory();

                string jsonFilePath = System.IO.Path.Combine(tempDirectoryPath, fileId + "." + fileClass);

                // The JSON goes to a temp file first because ZipUtil.ZipFiles takes a list of file
                // paths, not content.
                FileManagerViewModel.Instance.SaveFile(jsonFilePath, json);

                List<string> filesPath = new List<string>();
                filesPath.Add(jsonFilePath);


                var customImages = GetCustomImages();
                foreach (var customImage in customImages)
                {
                    // Each custom image is added by the file path SymbolsManager gives for it, so
                    // the images are packed in the archive beside the JSON.
                    var imageFilePath = Norlenex.Symbols.SymbolsManager.GetCustomImageFilePath(customImage);

                    filesPath.Add(imageFilePath);
                }

                // A plain save deletes the existing file before zipping; Save As skips this step.
                if (!isSaveAs)
                {
                    if (System.IO.File.Exists(FilePath))
                        System.IO.File.Delete(FilePath);
                }

                ZipUtil.ZipFiles(filesPath, FilePath, 9);


                // The notification from this assignment is ignored by
                // DocumentViewModel_PropertyChanged, so the flag stays false.
                this.IsChanged = false;

                return true;
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
                return false;
            }
        }
        #endregion

        #region Model

        /// <summary>
        /// The wrapped Document. The property wrappers below store their values in it rather than
        /// in fields, so serializing Model captures them.
        /// </summary>
        public Document Model { get; private set; }

        /// <summary>
        /// Picks a resolution from the effective series (SelectedPrinterType if set) and the
        /// material. For p800, the listed Standard_200x* and Standard_300x* materials give 324,
        /// while the Standard_100x* cases and anything unlisted break out to 304.8. For other
        /// series, Standard_200x1 gives 336, the listed 200, 300 and 400 sizes give 312, and the
        /// rest give 304.8. Example: a p800 document on Standard_100x9 gets 304.8.
        /// </summary>
        public double Dpi
        {
            get
            {
                if (this.ActualDocumentSeries == TubePrinterSeries.p800)
                {
                    switch (this.Material)
                    {
                        case Material.Standard_100x6: break;
                        case Material.Standard_100x9: break;
                        case Material.Standard_100x12: break;
                        case Material.Standard_200x1: return 324;
                        case Material.Standard_200x4: return 324;
                        case Material.Standard_200x6: return 324;
                        case Material.Standard_300x2: return 324;
                        case Material.Standard_300x4: return 324;
                        case Material.Standard_300x6: return 324;
                    }
                }
                else
                {
                    switch (this.Material)
                    {
                        case Material.Standard_200x1: return 336;
                        case Material.Standard_200x2:
                        case Material.Standard_200x4:
                        case Material.Standard_300x2:
                        case Material.Standard_300x4:
                        case Material.Standard_400x4: return 312;
                        case Material.Standard_200x6:
                        case Material.Standard_200x8:
                        case Material.Standard_300x6:
                        case Material.Standard_300x8: return 312;
                    }
                }
                return 304.8;
            }
        }

        /// <summary>
        /// Like the other model-backed properties below, it writes straight to the model and
        /// notifies only on a real change; that notification then marks the document changed
        /// through DocumentViewModel_PropertyChanged.
        /// </summary>
        public string Name
        {
            get
            {
                return Model.Name;
            }
            set
            {
                if (Model.Name != value)
                {
                    Model.Name = value;
                    this.OnPropertyChanged(() => this.Name);
                }
            }
        }

        /// <summary>
        /// Tab selection flag held only here, not in the model. It is in the ignore list, so
        /// selecting the tab does not mark the document changed.
        /// </summary>
        private bool _isSelected = false;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.OnPropertyChanged(() => this.IsSelected);
                }
            }
        }

        /// <summary>
        /// Not in the ignore list, so toggling it marks the document changed.
        /// </summary>
        private bool isCheckAll = false;
        public bool IsCheckAll
        {
            get
            {
                return isCheckAll;
            }
            set
            {
                if (isCheckAll != value)
                {
                    isCheckAll = value;
                    this.OnPropertyChanged(() => this.IsCheckAll);
                }
            }
        }
        /// <summary>
        /// Dirty flag. The change handlers set it, and within this class only a successful
        /// SaveToFile clears it.
        /// </summary>
        private bool _isChanged = false;
        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            set
            {
                if (_isChanged != value)
                {
                    _isChanged = value;
                    this.OnPropertyChanged(() => this.IsChanged);
                }
            }
        }
        
        public int MinDensity
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Density range offered for editing: 1 to 7 for p900 documents and 1 to 5 otherwise. The
        /// Density setter does not enforce it.
        /// </summary>
        public int MaxDensity
        {
            get
            {
                if (this.DocumentSeries == TubePrinterSeries.p900)
                    return 7;
                else
                    return 5;
            }
        }

        /// <summary>
        /// Nullable; null is stored in the model as is.
        /// </summary>
        public int? Density
        {
            get
            {
                return Model.Density;
            }
            set
            {
                if (Model.Density != value)
                {
                    Model.Density = value;
                    this.OnPropertyChanged(() => this.Density);
                }
            }
        }

        public RepeatMode RepeatMode
        {
            get
            {
                return Model.RepeatMode;
            }
            set
            {
                if (Model.RepeatMode != value)
                {
                    Model.RepeatMode = value;
                    this.OnPropertyChanged(() => this.RepeatMode);
                }
            }
        }

        /// <summary>
        /// Besides the property notification, raises MarginChanged on a real change.
        /// </summary>
        public double Margin
        {
            get
            {
                return Model.Margin;
            }
            set
            {
                if (Model.Margin != value)
                {
                    Model.Margin = value;
                    this.OnPropertyChanged(() => this.Margin);
                    if (this.MarginChanged != null)
                    {
                        this.MarginChanged(this, new EventArgs());
                    }
                }
            }
        }


        /// <summary>
        /// True only when the effective series, which prefers SelectedPrinterType, is p900.
        /// </summary>
        public bool UseSmallFontSize
        {
            get
            {
                if (this.ActualDocumentSeries == TubePrinterSeries.p900)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// On a real change it stores the material and notifies Material, MaxRowCount and Dpi,
        /// since both of the latter derive from it. It then empties row text beyond the new row
        /// limit, raises MaterialChanged, and starts rebuilding every paragraph preview unless
        /// single-line printing is on. Example: on a non-p800 document, going from Standard_200x6
        /// (4 rows) to Standard_200x2 (2 rows) empties rows 2 and 3 of each paragraph.
        /// </summary>
        public Material Material
        {
            get
            {
                return Model.Material;
            }
            set
            {
                if (Model.Material != value)
                {
                    Model.Material = value;
                    this.OnPropertyChanged(() => this.Material);
                    this.OnPropertyChanged(() => this.MaxRowCount);
                    this.OnPropertyChanged(() => this.Dpi);

                    // Runs after the model holds the new material, because MaxRowCount reads it
                    // from there.
                    ClearInvalidRowsText();

                    if (this.MaterialChanged != null)
                    {
                        this.MaterialChanged(this, new EventArgs());
                    }

                    if (!IsSingleLinePrint)
                        AutoBuildImages();
                }
            }
        }

        /// <summary>
        /// 自动生成所有行的图像
        /// </summary>
        private void AutoBuildImages()
        {
            // Rebuilds the previews of the document that AppViewModel reports as editing, which
            // need not be this one; with no editing document it does nothing. Each path is first
            // set to an empty string and then to the new result, so the preview property changes
            // even when the new path equals the old one.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Utils.UIAction.STARun(() =>
                        {
                            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
                            if (document == null) return;

                            foreach (var parVM in document.Paragraphs)
                            {
                                parVM.PreviewImagePath = "";
                                parVM.PreviewImagePath = parVM.BuildPreviewImage();
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log(ex, "");
                    }
                });

        }

        /// <summary>
        /// 清空超行字符串
        /// </summary>
        void ClearInvalidRowsText()
        {
            // Rows are kept and only their text is emptied, so each paragraph keeps its row count.
            // With single-line printing MaxRowCount is 1, so every row except the first is
            // cleared.
            int maxRowCount = this.MaxRowCount;
            foreach (ParagraphViewModel parVM in this.Paragraphs)
            {
                for (int i = maxRowCount; i < parVM.Rows.Count; i++)
                {
                    parVM.Rows[i].Text = "";
                }
            }
        }

        /// <summary>
        /// Also notifies HalfCutDepthEnabled, which is derived from this value.
        /// </summary>
        public HalfCutMode HalfCutMode
        {
            get
            {
                return Model.HalfCutMode;
            }
            set
            {
                if (Model.HalfCutMode != value)
                {
                    Model.HalfCutMode = value;
                    this.OnPropertyChanged(() => this.HalfCutMode);
                    this.OnPropertyChanged(() => this.HalfCutDepthEnabled);
                }
            }
        }

        public int HalfCutDepth
        {
            get
            {
                return Model.HalfCutDepth;
            }
            set
            {
                if (Model.HalfCutDepth != value)
                {
                    Model.HalfCutDepth = value;
                    this.OnPropertyChanged(() => this.HalfCutDepth);
                }
            }
        }

        /// <summary>
        /// The depth is editable only in cut mode.
        /// </summary>
        public bool HalfCutDepthEnabled
        {
            get
            {
                return this.HalfCutMode == HalfCutMode.cut;
            }
        }

        /// <summary>
        /// p800 documents allow depths from 1 to 10, other series from -10 to 10. The setter does
        /// not enforce these bounds.
        /// </summary>
        public int MinHalfCutDepth
        {
            get
            {
                if (DocumentSeries == TubePrinterSeries.p800)
                    return 1;
                return -10;
            }
        }

        public int MaxHalfCutDepth
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// The p800 range is a fixed string; the other is built from the bounds, giving "-10-10".
        /// </summary>
        public string HalfCutDepthTip
        {
            get
            {
                if (DocumentSeries == TubePrinterSeries.p800)
                    return "1-10";
                return MinHalfCutDepth + "-" + MaxHalfCutDepth;
            }
        }

        /// <summary>
        /// 3 for p800, matching the value the new-document constructor sets first; 0 otherwise.
        /// </summary>
        public int DefaultHalfCutDepth
        {
            get
            {
                if (DocumentSeries == TubePrinterSeries.p800)
                    return 3;
                return 0;
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return Model.TextAlignment;
            }
            set
            {
                if (Model.TextAlignment != value)
                {
                    Model.TextAlignment = value;
                    this.OnPropertyChanged(() => this.TextAlignment);
                }
            }
        }

        public double OffsetX
        {
            get
            {
                return Model.OffsetX;
            }
            set
            {
                if (Model.OffsetX != value)
                {
                    Model.OffsetX = value;
                    this.OnPropertyChanged(() => this.OffsetX);
                }
            }
        }

        public double OffsetY
        {
            get
            {
                return Model.OffsetY;
            }
            set
            {
                if (Model.OffsetY != value)
                {
                    Model.OffsetY = value;
                    this.OnPropertyChanged(() => this.OffsetY);
                }
            }
        }

        /// <summary>
        /// Both offset flags are false whenever AppViewModel reports the NewNewP800 printer, and
        /// true otherwise.
        /// </summary>
        public bool IsAllowOffsetX
        {
            get
            {
                if (AppViewModel.Instance.IsNewNewP800())
                    return false;
                return true;
            }
        }

        public bool IsAllowOffsetY
        {
            get
            {
                if (AppViewModel.Instance.IsNewNewP800())
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Raises FontScaleChanged after the property notification on a real change.
        /// </summary>
        public FontScale FontScale
        {
            get
            {
                return Model.FontScale;
            }
            set
            {
                if (Model.FontScale != value)
                {
                    Model.FontScale = value;
                    this.OnPropertyChanged(() => this.FontScale);

                    if (FontScaleChanged != null)
                    {
                        FontScaleChanged(this, new EventArgs());
                    }
                }
            }
        }
        public event EventHandler FontScaleChanged;


        public event EventHandler FontFamilyChanged;
        public int PageNumber
        {
            get
            {
                return Model.PageNumber;
            }
            set
            {
                if (Model.PageNumber != value)
                {
                    Model.PageNumber = value;
                    this.OnPropertyChanged(() => this.PageNumber);
                }
            }
        }
        /// <summary>
        /// The model keeps only the family name. The getter builds a FontFamily from it on first
        /// read and caches it; when the name is blank it uses the first entry of
        /// AppViewModel.FontFamilys, without writing that choice back to the model. Setting null
        /// stores an empty name, so the next read returns the fallback. The setter raises
        /// FontFamilyChanged before the property notification.
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                if (_fontFamily == null && !string.IsNullOrWhiteSpace(Model.FontFamily))
                {
                    _fontFamily = new FontFamily(Model.FontFamily);
                }

                if (_fontFamily == null)
                {
                    _fontFamily = AppViewModel.FontFamilys.FirstOrDefault();
                }

                return _fontFamily;
            }
            set
            {
                if (_fontFamily != value)
                {
                    _fontFamily = value;

                    if (_fontFamily != null)
                    {
                        Model.FontFamily = _fontFamily.Source;
                    }
                    else
                    {
                        Model.FontFamily = string.Empty;
                    }

                    if (FontFamilyChanged != null)
                    {
                        FontFamilyChanged(this, new EventArgs());
                    }

                    this.OnPropertyChanged(() => this.FontFamily);
                }
            }
        }
        /// <summary>
        /// Cache behind FontFamily. Writing it directly bypasses the model and both notifications.
        /// </summary>
        public FontFamily _fontFamily;

        public bool Show690FlagLine
        {
            get
            {
                return Model.Show690FlagLine;
            }
            set
            {
                if (Model.Show690FlagLine != value)
                {
                    Model.Show690FlagLine = value;

                    this.OnPropertyChanged(() => this.Show690FlagLine);
                }
            }
        }

        /// <summary>
        /// 段落最大长度（英寸）
        /// </summary>
        public double GetMaxParagraphLength()
        {
            // 300 for p900 documents, 100 for every other series.
            if (this.DocumentSeries == TubePrinterSeries.p900)
                return 300;
            else
                return 100;
        }

        #endregion

        #region 参数相关

        #region 行数

        /// <summary>
        /// Row limit for p800 documents by material. Any material not listed, including
        /// Standard_200x2, gives 1. Example: Standard_200x4 allows 2 rows here but 3 on other
        /// series.
        /// </summary>
        private int GetMaxRowCount_P800()
        {
            switch (this.Material)
            {
                //往后正序是 珠光胶带，韧性标签，特种韧性标签
                case Material.Standard_200x1: return 1;
                case Material.Standard_200x4: return 2;
                case Material.Standard_200x6: return 3;

                case Material.Standard_300x2: return 1;
                case Material.Standard_300x4: return 2;
                case Material.Standard_300x6: return 3;

                case Material.Standard_100x6: return 2;
                case Material.Standard_100x9: return 3;
                case Material.Standard_100x12: return 4;
            }
            return 1;
        }
        /// <summary>
        /// Notifies on every assignment, changed or not. While true, MaxRowCount is 1 for every
        /// material, and a material change does not rebuild previews.
        /// </summary>
        public bool IsSingleLinePrint
        {
            get
            {
                return _isSingleLinePrint;
            }
            set
            {
                _isSingleLinePrint = value;
                this.OnPropertyChanged(() => this.IsSingleLinePrint);
            }
        }
        private bool _isSingleLinePrint = false;

        /// <summary>
        /// Single-line printing forces 1. Otherwise p800 documents use GetMaxRowCount_P800, and
        /// other series use the table below, where unlisted materials also give 1. It reads
        /// DocumentSeries, not ActualDocumentSeries, so a selected printer type does not change the
        /// row count, unlike Dpi.
        /// </summary>
        public int MaxRowCount
        {
            get
            {
                if (!_isSingleLinePrint)
                {
                        if (this.DocumentSeries == TubePrinterSeries.p800)
                        {
                            return GetMaxRowCount_P800();
                        }
                    switch (this.Material)
                    {
                        case Material.Standard_100x6: return 2;
                        case Material.Standard_100x9: return 3;
                        case Material.Standard_100x12: return 4;
                        case Material.Standard_200x1: return 1;
                        case Material.Standard_200x2: return 2;
                        case Material.Standard_200x4: return 3;
                        case Material.Standard_200x6: return 4;
                        case Material.Standard_200x8: return 4;
                        case Material.Standard_300x2: return 1;
                        case Material.Standard_300x4: return 2;
                        case Material.Standard_300x6: return 3;
                        case Material.Standard_300x8: return 4;
                        case Material.FastDry_9x120: return 4;
                        case Material.Standard_400x4: return 1;
                        default: return 1;
                    }
                }
                return 1;
            }
        }

        /// <summary>
        /// 当前Paragraph的最大行数，与实际的最大行数不一样，单行打印时，该值与MaxRowCount是不一样的。
        /// </summary>
        private int _currentMaxRowCount = 1;
        /// <summary>
        /// Notifies on every assignment and starts at 1.
        /// </summary>
        public int CurrentMaxRowCount
        {
            get
            {
                return _currentMaxRowCount;
            }
            set
            {
                _currentMaxRowCount = value;
                this.OnPropertyChanged(() => this.CurrentMaxRowCount);
            }
        }

        #endregion

        #region 文字大小
        /// <summary>
        /// 根据行数和材料类型获取最大允许字体大小
        /// </summary>
        public int? GetMaxFontSize(int rowCount)
        {
            // Largest font size allowed for rowCount used rows on the current material; null means
            // the material does not support that many rows. p800 documents use
            // GetMaxFontSize_P800. Other series pick one of four tables: one row or fewer, two,
            // three, or four and more. Example: Standard_200x8 gives 7, 4, 3 and 2 for one to four
            // rows.
            if (this.DocumentSeries == TubePrinterSeries.p800)
            {
                return GetMaxFontSize_P800(rowCount);
            }
            else
            {
                // Zero and negative counts are treated like one row.
                if (rowCount <= 1)
                {
                    switch (this.Material)
                    {
                        case Material.Standard_100x6: return 4;
                        case Material.Standard_100x9: return 7;
                        case Material.Standard_100x12: return 8;
                        case Material.Standard_200x1: return 3;
                        case Material.Standard_200x2: return 4;
                        case Material.Standard_200x4: return 5;
                        case Material.Standard_200x6: return 6;
                        case Material.Standard_200x8: return 7;
                        case Material.Standard_300x2: return 2;
                        case Material.Standard_300x4: return 4;
                        case Material.Standard_300x6: return 6;
                        case Material.Standard_300x8: return 8;
                        case Material.FastDry_9x120: return 9;
                        case Material.Standard_400x4: return 3;
                        default: return null;
                    }
                }
                if (rowCount == 2)
                {
                    switch (this.Material)
                    {
                        case Material.Standard_100x6: return 2;
                        case Material.Standard_100x9: return 3;
                        case Material.Standard_100x12: return 4;
                        case Material.Standard_200x2: return 2;
                        case Material.Standard_200x4: return 3;
                        case Material.Standard_200x6: return 3;
                        case Material.Standard_200x8: return 4;
                        case Material.Standard_300x4: return 2;
                        case Material.Standard_300x6: return 3;
                        case Material.Standard_300x8: return 3;
                        case Material.FastDry_9x120: return 4;
                    }
                    return null;
                }
                else if (rowCount == 3)
                {
                    switch (this.Material)
                    {
                        case Material.Standard_100x9: return 2;
                        case Material.Standard_100x12: return 3;
                        case Material.Standard_200x4: return 2;
                        case Material.Standard_200x6: return 2;
                        case Material.Standard_200x8: return 3;
                        case Material.Standard_300x6: return 2;
                        case Material.Standard_300x8: return 2;
                        case Material.FastDry_9x120: return 3;
                    }
                    return null;
                }
                else
                {
                    switch (this.Material)
                    {
                        case Material.Standard_100x12: return 2;
                        case Material.Standard_200x6: return 1;
                        case Material.Standard_200x8: return 2;
                        case Material.Standard_300x8: return 1;
                        case Material.FastDry_9x120: return 2;
                    }
                    return null;
                }
            }
        }


        /// <summary>
        /// Same lookup for p800 materials. In the two-row and four-or-more branches an unlisted
        /// material falls through to null, but in the three-row branch it gives 1 through the
        /// default case. Example: Standard_100x12 gives 7, 4, 3, 2 for one to four rows, while
        /// Standard_200x4 gives 5, 2, null, null.
        /// </summary>
        public int? GetMaxFontSize_P800(int rowCount)
        {
            if (rowCount <= 1)
            {
                switch (this.Material)
                {
                    case Material.Standard_200x1: return 3;
                    case Material.Standard_200x2: return 3;
                    case Material.Standard_200x4: return 5;
                    case Material.Standard_200x6: return 6;
                    case Material.Standard_300x2: return 2;
                    case Material.Standard_300x4: return 4;
                    case Material.Standard_300x6: return 7;
                    case Material.Standard_100x6: return 4;
                    case Material.Standard_100x9: return 6;
                    case Material.Standard_100x12: return 7;
                    default: return null;
                }
            }
            else if (rowCount == 2)
            {
                switch (this.Material)
                {
                    case Material.Standard_200x1: return null;
                    case Material.Standard_200x4: return 2;
                    case Material.Standard_200x6: return 3;
                    case Material.Standard_300x2: return null;
                    case Material.Standard_300x4: return 2;
                    case Material.Standard_300x6: return 3;
                    case Material.Standard_100x6: return 2;
                    case Material.Standard_100x9: return 3;
                    case Material.Standard_100x12: return 4;
                }
            }
            else if (rowCount == 3)
            {
                switch (this.Material)
                {
                    case Material.Standard_200x1: return null;
                    case Material.Standard_200x4: return null;
                    case Material.Standard_200x6: return 1;
                    case Material.Standard_300x2: return null;
                    case Material.Standard_300x4: return null;
                    case Material.Standard_300x6: return 2;
                    case Material.Standard_100x6: return null;
                    case Material.Standard_100x9: return 2;
                    case Material.Standard_100x12: return 3;
                    default: return 1;
                }
            }
            else
            {
                switch (this.Material)
                {
                    case Material.Standard_100x12: return 2;
                }
            }
            return null;
        }
        /// <summary>
        /// 根据行数和材料类型显示默认字体大小
        /// </summary>
        public int? GetDefaultFontSize(int rowCount)
        {
            // Returns exactly GetMaxFontSize's value for the same row count, null included.
            return GetMaxFontSize(rowCount);
        }
        #endregion
        #endregion

        #region events
        public event EventHandler MaterialChanged;
        public event EventHandler MarginChanged;
        #endregion

        #region 获取该文档的纸张
        /// <summary>
        /// The series stored on the model, or p800 when the model has none.
        /// </summary>
        public TubePrinterSeries DocumentSeries
        {
            get
            {
                if (this.Model.TubePrinterSeries != null)
                    return (TubePrinterSeries)this.Model.TubePrinterSeries;

                return TubePrinterSeries.p800;
            }
        }

        /// <summary>
        /// SelectedPrinterType when set, otherwise DocumentSeries. Within this class only Dpi and
        /// UseSmallFontSize read it; the row, font, density and cut-depth limits follow
        /// DocumentSeries.
        /// </summary>
        public TubePrinterSeries ActualDocumentSeries
        {
            get
            {
                if (this.SelectedPrinterType.HasValue)
                    return this.SelectedPrinterType.Value;
                return this.DocumentSeries;
            }
        }

        /// <summary>
        /// Null means the document's own series applies. As an auto-property, setting it raises no
        /// notification.
        /// </summary>
        public TubePrinterSeries? SelectedPrinterType { get; set; }
        #endregion



        #region IsEmpty 是否所有参数都为空

        /// <summary>
        /// Stops at the first non-empty paragraph. A document with no paragraphs counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            foreach (var paragraph in this.Paragraphs)
            {
                if (!paragraph.IsEmpty())
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

    }
}
