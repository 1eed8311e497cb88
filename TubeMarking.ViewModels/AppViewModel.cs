/*
 * Holds the application-wide editing state behind a single instance: the open tab items, the
 * document being edited, the connected printers and the selected printer, and the printer series
 * that links them. The static Initialize must run before Settings, Printers or the printer
 * handlers are used. It creates the settings, subscribes to printer plug and unplug events and
 * loads the printer list on a background thread. Changing the selected printer can replace an
 * empty document with a blank one for the printer's series. Setting EditingDocument moves event
 * subscriptions to the new document and copies its series into Settings and PrinterSeries. Files,
 * spreadsheet tables and image lists are turned into new Document models, which are then wrapped
 * in DocumentViewModel and made the editing document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Print;
using Print.Printers;
using Norlenex.Languages;
using Norlenex.Update;
using TubeMarking.Models;
using Utils;
using Utils.MVVM;
using WPF.Windows;
using System.Drawing.Text;
using Norlenex.Symbols;
using System.Threading;
using TubeMarking.ViewModels.Helper;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// Single shared view model reached through Instance; the private constructor leaves every
    /// member unset until Initialize runs.
    /// </summary>
    public class AppViewModel : ObservableObject
    {
        /// <summary>
        /// Extension of document files for the P800 series, used without a dot in the open dialog
        /// filter and in EndsWith tests.
        /// </summary>
        public static readonly string P800FileClass = "ptl";
        /// <summary>
        /// Extension for P900 series files; because "ptlx" does not end with "ptl", the two
        /// extensions never match each other's EndsWith test.
        /// </summary>
        public static readonly string P900FileClass = "ptlx";

        /// <summary>
        /// Creates the instance eagerly when the type is first touched, so Instance is never null,
        /// though it is not yet initialized.
        /// </summary>
        static AppViewModel()
        {
            Instance = new AppViewModel();
        }

        /// <summary>
        /// Created lazily by TabItems, so it is never null once read.
        /// </summary>
        private ObservableCollection<ITabItemViewModel> _tabItems = null;
        private TubePrinterSeries _printerSeries;
        private ITabItemViewModel _selectedItem;
        private bool _isHome;
        private static List<FontFamily> _fontFamilys;
        private static List<bool> _trueOrFalse;

        /// <summary>
        /// Suffix counter for generated titles; it only grows and is not reset when tabs close.
        /// </summary>
        private int _newLabelIndex = 1;

        private IPrinterManager _printerManger;
        private IPrinter _printer;
        private DocumentViewModel _editingDocument;
        private string _currentVesion;

        private AppViewModel()
        {

        }

        /// <summary>
        /// Settings must be assigned before RefreshPrinters, because the SelectedPrinter setter
        /// writes Settings.SelecterPrinter and the refresh reads the saved name.
        /// </summary>
        private void Initialize()
        {
            Settings = new SettingsViewModel();
            Printers = new ObservableCollection<IPrinter>();
            _printerManger = new PrinterManager();
            _printerManger.PrinterInserted += _printerManger_PrinterInserted;
            _printerManger.PrinterRemoved += _printerManger_PrinterRemoved;
            RefreshPrinters();
        }

        /// <summary>
        /// Picks the series in priority order: an explicit Settings value, then P900 if the
        /// selected printer is a P900, otherwise P800. With no setting and no printer the result is
        /// P800.
        /// </summary>
        public TubePrinterSeries GetPrinterSeries()
        {
            if (Settings.PrinterSeries.HasValue)
                return Settings.PrinterSeries.Value;
            else if (SelectedPrinter != null)
            {
                if (SelectedPrinter is P900)
                    return TubePrinterSeries.P900;
            }
            return TubePrinterSeries.P800;
        }

        /// <summary>
        /// Same type test as above without consulting Settings; a null printer or any non-P900
        /// printer maps to P800.
        /// </summary>
        public TubePrinterSeries GetPrinterSeries(IPrinter printer)
        {
            if (printer != null && printer is P900)
            {
                return TubePrinterSeries.P900;
            }
            return TubePrinterSeries.P800;
        }

        public static AppViewModel Instance { get; private set; }

        /// <summary>
        /// PrinterIcon depends on this value when no printer is selected, so both notifications are
        /// raised together.
        /// </summary>
        public TubePrinterSeries PrinterSeries
        {
            get { return _printerSeries; }
            set
            {
                if (_printerSeries != value)
                {
                    _printerSeries = value;
                    OnPropertyChanged(() => PrinterSeries);
                    OnPropertyChanged(() => PrinterIcon);
                }
            }
        }

        public ObservableCollection<ITabItemViewModel> TabItems
        {
            get
            {
                if (_tabItems == null)
                {
                    _tabItems = new ObservableCollection<ITabItemViewModel>();
                }
                return _tabItems;
            }
        }

        /// <summary>
        /// Selecting a DocumentViewModel tab makes it the editing document and leaves home mode;
        /// any other item, including null, clears the editing document and sets IsHome. The main
        /// window cursor is reset on every change, so Application.Current.MainWindow must exist.
        /// </summary>
        public ITabItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    Application.Current.MainWindow.Cursor = null;
                    OnPropertyChanged(() => SelectedItem);
                    if (value is DocumentViewModel)
                    {
                        EditingDocument = value as DocumentViewModel;
                        IsHome = false;
                    }
                    else
                    {
                        EditingDocument = null;
                        IsHome = true;
                    }
                }
            }
        }

        public bool IsHome
        {
            get { return _isHome; }
            set
            {
                if (_isHome != value)
                {
                    _isHome = value;
                    OnPropertyChanged(() => IsHome);
                }
            }
        }

        /// <summary>
        /// Derived from EditingDocument; the EditingDocument setter raises its change notification.
        /// </summary>
        public bool IsLabelSelected
        {
            get { return EditingDocument != null; }

        }

        /// <summary>
        /// Filters TabItems in tab order, skipping home and other non-document items.
        /// </summary>
        public List<DocumentViewModel> GetOpenedLabels()
        {
            List<DocumentViewModel> result = new List<DocumentViewModel>();
            foreach (var item in TabItems)
            {
                if (item is DocumentViewModel)
                {
                    result.Add(item as DocumentViewModel);
                }
            }
            return result;
        }

        /// <summary>
        /// 关闭打开的标签,返回true为成功关闭
        /// </summary>
        public bool CloseAllLabelTabItem()
        {
            // Iterates over a snapshot so tabs can be removed from TabItems inside the loop.
            // Closing stops at the first document whose prompt is cancelled or whose save fails;
            // tabs closed before it stay closed and disposed.
            List<ITabItemViewModel> items = TabItems.ToList();
            foreach (var item in items)
            {
                if (item is DocumentViewModel)
                {
                    if (!TryClose(item))
                    {
                        return false;
                    }
                    TabItems.Remove(item);
                    (item as DocumentViewModel).Dispose();
                }
            }
            return true;
        }

        #region CloseCommand
        /// <summary>
        /// 关闭Tab项
        /// </summary> 
        public bool TryClose(ITabItemViewModel item)
        {
            bool result = true;
            // Unchanged items close without a prompt. For a changed item, Yes saves and fails if
            // saving fails, No discards the changes and returns true, and Cancel returns false.
            // Saving relies on the item being a DocumentViewModel.
            if (item.IsChanged)
            {
                var mB = CustomMessageBox.Show(ResourceUtil.GetString("Document.SaveFileTip"), MessageBoxButton.YesNoCancel);
                if (mB == MessageBoxResult.Yes)
                {
                    if (!(item as DocumentViewModel).Save())
                    {
                        return false;
                    }
                }
                else if (mB == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }
            return result;
        }



        /// <summary>
        /// Returns a new command object on each read; it forwards to the static Close.
        /// </summary>
        public static ICommand CloseCommand
        {
            get { return new RelayCommand<ITabItemViewModel>(i => Close(i)); }
        }

        /// <summary>
        /// The tab is removed and disposed only when TryClose agrees, so a cancelled prompt leaves
        /// the tab open.
        /// </summary>
        public static void Close(ITabItemViewModel tableItem)
        {
            if (Instance.TryClose(tableItem))
            {
                Instance.TabItems.Remove(tableItem);
                if (tableItem is IDisposable)
                    (tableItem as IDisposable).Dispose();
            }
        }

        #endregion

        /// <summary>
        /// With reName, a blank name or a name already used by an open document is replaced by a
        /// generated title before the tab is inserted.
        /// </summary>
        public void AddLabel(DocumentViewModel label, bool reName = true)
        {
            var labels = GetOpenedLabels();
            if (reName)
            {
                if (string.IsNullOrWhiteSpace(label.Model.Name) || labels.FirstOrDefault(i => i.Model.Name == label.Model.Name) != null)
                {
                    label.Model.Name = GetNewTitle();
                }
            }
            //添加标签时，如果第一个是开始页，则让新标签在其后
            if (TabItems.FirstOrDefault() is HomeViewModel)
            {
                // Keeps the home page at index 0 and puts the new label right after it.
                TabItems.Insert(1, label);
            }
            else
            {
                TabItems.Insert(0, label);
            }
            // Selection is applied about 100 ms later on the UI thread, after the insert has been
            // handled; a failure there is logged and not rethrown, so the tab stays open but
            // unselected.
            new Thread(new ThreadStart(() =>
                {
                    Thread.Sleep(100);
                    Application.Current.Dispatcher.Invoke(new Action(
                        () =>
                        {
                            try
                            {
                                SelectedItem = label;
                                label.IsSelected = true;
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Log(ex, "");
                            }
                        }));
                })).Start();
        }


        /// <summary>
        /// Builds "text(n)" from the NewLabel resource, or from the built-in fallback text if the
        /// resource is missing, and raises n until no open document uses the title. Example: with
        /// titles (1) and (2) taken, it returns (3) and the counter stays at 3. The counter is not
        /// advanced after returning, so the same title comes back until a document takes it.
        /// </summary>
        public string GetNewTitle()
        {
            var s = Application.Current.TryFindResource("NewLabel");
            if (s == null)
            {
                s = "新建标签";
            }
            var result = s + "(" + _newLabelIndex.ToString() + ")";
            while (IsTitleExist(result))
            {
                _newLabelIndex++;
                result = s + "(" + _newLabelIndex.ToString() + ")";
            }
            return result;
        }

        /// <summary>
        /// 判断名称是否已经被使用
        /// </summary>
        private bool IsTitleExist(string title)
        {
            // Only document tabs are compared, by exact, case-sensitive name.
            foreach (var item in TabItems)
            {
                if (item is DocumentViewModel)
                {
                    var doc = item as DocumentViewModel;
                    if (doc.Model.Name == title)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Sets the startup series before the instance setup, so PrinterSeries and PrinterIcon
        /// already reflect it while the printers are still loading.
        /// </summary>
        public static void Initialize(TubePrinterSeries printerSeries = TubePrinterSeries.P800)
        {
            Instance.PrinterSeries = printerSeries;
            Instance.Initialize();
        }

        /// <summary>
        /// Built once on first read and cached in a static field, so the UI language at that first
        /// read fixes the ordering until the process ends.
        /// </summary>
        public static List<FontFamily> FontFamilys
        {
            get
            {

                if (_fontFamilys == null)
                {
                    InitializeFontFamilys();
                }
                return _fontFamilys;
            }
        }

        /// <summary>
        /// Chooses the ordering by the current language: Chinese-named fonts first for Chinese,
        /// otherwise Segoe UI first.
        /// </summary>
        private static void InitializeFontFamilys()
        {
            if (LanguageManager.IsChinese())
            {
                InitializeFontFamilysCn();
            }
            else
            {
                InitializeFontFamilysEn();
            }
        }

        /// <summary>
        /// Fonts with Chinese names go to the front and the rest are appended in enumeration order.
        /// Until the font whose name matches the literal tested below appears, each Chinese font is
        /// inserted at index 0. After it, they go in at index 1 so that font stays first. Example:
        /// Chinese fonts A, then that font, then B give the order [that font, B, A], followed by
        /// the non-Chinese fonts.
        /// </summary>
        private static void InitializeFontFamilysCn()
        {
            _fontFamilys = new List<FontFamily>();
            // The GDI+ collection is only used to read family names; each name becomes a WPF
            // FontFamily, and the collection is disposed once the loop ends.
            InstalledFontCollection fonts = new InstalledFontCollection();
            bool hasAddRealFont = false;
            foreach (var item in fonts.Families)
            {
                if (item.Name.IsContainChinese())
                {
                    if (hasAddRealFont)
                    {
                        _fontFamilys.Insert(1, new FontFamily(item.Name));
                    }
                    else
                    {
                        _fontFamilys.Insert(0, new FontFamily(item.Name));
                    }
                    if (item.Name == "黑体")
                    {
                        hasAddRealFont = true;
                    }
                }
                else
                {
                    _fontFamilys.Add(new FontFamily(item.Name));
                }

            }
            fonts.Dispose();
        }

        /// <summary>
        /// Lists every installed family in enumeration order, then moves Segoe UI to the front when
        /// it is installed; otherwise the order is left as enumerated.
        /// </summary>
        private static void InitializeFontFamilysEn()
        {
            _fontFamilys = new List<FontFamily>();
            InstalledFontCollection fonts = new InstalledFontCollection();
            foreach (var item in fonts.Families)
            {
                _fontFamilys.Add(new FontFamily(item.Name));
            }
            fonts.Dispose();
            var uiFont = _fontFamilys.FirstOrDefault(f => f.Source == "Segoe UI");
            if (uiFont != null)
            {
                _fontFamilys.Remove(uiFont);
                _fontFamilys.Insert(0, uiFont);
            }
        }

        /// <summary>
        /// A fixed two-item list, true then false, created on first read and shared by all callers.
        /// </summary>
        public static List<bool> TrueOrFalse
        {
            get
            {
                if (_trueOrFalse == null)
                {
                    _trueOrFalse = new List<bool>();
                    _trueOrFalse.Add(true);
                    _trueOrFalse.Add(false);
                }
                return _trueOrFalse;
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher because Printers is an observable collection bound to the UI.
        /// It removes the reported instance and any other entry with the same VPath, so a device
        /// listed under several objects disappears fully.
        /// </summary>
        void _printerManger_PrinterRemoved(object sender, IPrinter printer)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Printers.Remove(printer);
                    List<IPrinter> rmPrinters = Printers.Where(p => p.VPath == printer.VPath).ToList();
                    rmPrinters.ForEach(p => Printers.Remove(p));
                    // A removed printer that was selected gives way to the first one left.
                    if (SelectedPrinter == null || !Printers.Contains(SelectedPrinter))
                    {
                        SelectedPrinter = Printers.FirstOrDefault();
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            }));

        }

        /// <summary>
        /// Replaces any entry with the same VPath before adding, which keeps at most one entry per
        /// VPath from this handler. An existing selection is kept; only an empty selection takes
        /// the first printer in the list.
        /// </summary>
        void _printerManger_PrinterInserted(object sender, IPrinter printer)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        List<IPrinter> rmPrinters = Printers.Where(p => p.VPath == printer.VPath).ToList();
                        rmPrinters.ForEach(p => Printers.Remove(p));
                        Printers.Add(printer);
                        if (SelectedPrinter == null)
                        {
                            SelectedPrinter = Printers.FirstOrDefault();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log(ex, "");
                    }
                }));
        }

        public ObservableCollection<IPrinter> Printers { get; private set; }

        /// <summary>
        /// Clears the selection and list at once, then queries printers on a background thread so
        /// the UI does not wait. Filling the list and choosing a printer happen on the UI thread:
        /// the printer whose Name matches the saved setting wins, otherwise the first one. With no
        /// printers found, SelectedPrinter stays null.
        /// </summary>
        private void RefreshPrinters()
        {
            SelectedPrinter = null;
            Printers.Clear();
            new Thread(new ThreadStart(() =>
                {
                    List<IPrinter> newPrinters = _printerManger.GetPrinters();
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            newPrinters.ForEach(p => Printers.Add(p));
                            if (!string.IsNullOrWhiteSpace(Settings.SelecterPrinter))
                            {
                                var printer = Printers.FirstOrDefault((p) => p.Name == Settings.SelecterPrinter);
                                if (printer != null)
                                {
                                    SelectedPrinter = printer;
                                }
                            }
                            if (SelectedPrinter == null)
                            {
                                SelectedPrinter = Printers.FirstOrDefault();
                            }
                        }));
                }))
            {
                // Background threads do not keep the process alive if the app closes during the
                // query.
                IsBackground = true
            }.Start();
        }

        /// <summary>
        /// A non-null printer saves its name to Settings; null keeps the last saved name. If the
        /// editing document is empty with at most one paragraph and its series is unset or differs
        /// from the new printer's, it is replaced by a blank document for that series. The
        /// SelectedPrinterChanged event fires before the property notifications.
        /// </summary>
        public IPrinter SelectedPrinter
        {
            get { return _printer; }
            set
            {
                if (_printer != value)
                {
                    _printer = value;
                    if (_printer != null)
                    {
                        Settings.SelecterPrinter = _printer.Name;
                        if (EditingDocument != null && EditingDocument.IsEmpty() && EditingDocument.Paragraphs.Count <= 1)
                        {
                            var printserSeries = GetPrinterSeries(_printer);
                            if (!EditingDocument.Model.TubePrinterSeries.HasValue || printserSeries != EditingDocument.Model.TubePrinterSeries.Value)
                            {
                                EditingDocument = new DocumentViewModel(printserSeries, _printer);
                            }

                        }
                    }
                    if (SelectedPrinterChanged != null)
                        SelectedPrinterChanged(this, new EventArgs());
                    OnPropertyChanged(() => SelectedPrinter);
                    OnPropertyChanged(() => PrinterIcon);
                }
            }
        }

        public event EventHandler SelectedPrinterChanged;


        /// <summary>
        /// Moves the SelectedParagraphChanged and MaterialChanged handlers from the old document to
        /// the new one. For a non-null document, its DocumentSeries is copied into
        /// Settings.PrinterSeries and PrinterSeries; setting null leaves both unchanged. The
        /// max-row-count event fires on every change, including a change to null.
        /// </summary>
        public DocumentViewModel EditingDocument
        {
            get { return _editingDocument; }
            set
            {
                if (_editingDocument != value)
                {
                    var oldDoc = _editingDocument;
                    if (oldDoc != null)
                    {
                        oldDoc.SelectedParagraphChanged -= _editingLabel_SelectedParagraphChanged;
                        oldDoc.MaterialChanged -= _editingLabel_MaterialChanged;
                    }
                    _editingDocument = value;
                    if (_editingDocument != null)
                    {
                        // Removing before adding keeps a single subscription even if this document
                        // was already subscribed.
                        _editingDocument.SelectedParagraphChanged -= _editingLabel_SelectedParagraphChanged;
                        _editingDocument.SelectedParagraphChanged += _editingLabel_SelectedParagraphChanged;
                        _editingDocument.MaterialChanged -= _editingLabel_MaterialChanged;
                        _editingDocument.MaterialChanged += _editingLabel_MaterialChanged;
                        Settings.PrinterSeries = value.DocumentSeries;
                        PrinterSeries = value.DocumentSeries;
                    }
                    OnPropertyChanged(() => EditingDocument);
                    OnPropertyChanged(() => IsLabelSelected);
                    if (DocumentMaxRowCountChanged != null)
                        DocumentMaxRowCountChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// A material change can change the row limit, so listeners are sent the same
        /// DocumentMaxRowCountChanged event the setter raises.
        /// </summary>
        void _editingLabel_MaterialChanged(object sender, EventArgs e)
        {
            if (DocumentMaxRowCountChanged != null)
                DocumentMaxRowCountChanged(this, new EventArgs());
        }

        /// <summary>
        /// Re-raises the document's event with this view model as sender and the original event
        /// args.
        /// </summary>
        void _editingLabel_SelectedParagraphChanged(object sender, EventArgs e)
        {
            if (SelectedParagraphChanged != null)
            {
                SelectedParagraphChanged(this, e);
            }
        }
        public event EventHandler SelectedParagraphChanged;
        public event EventHandler DocumentMaxRowCountChanged;

        #region OpenFileCommand

        /// <summary>
        /// A new command is built on each read; it forwards to OpenFileExecute.
        /// </summary>
        public ICommand OpenFileCommand
        {
            get { return new RelayCommand(OpenFileExecute); }
        }

        #endregion

        #region NewDocumentCommand

        public ICommand NewDocumentCommand
        {
            get { return new RelayCommand(CreateNewDocument); }
        }

        #endregion

        /// <summary>
        /// Only a changed editing document triggers the save prompt; a cancel or failed save keeps
        /// it. The new document uses GetPrinterSeries and the selected printer, and it replaces
        /// EditingDocument without being added to TabItems.
        /// </summary>
        public void CreateNewDocument()
        {
            if (EditingDocument != null && EditingDocument.IsChanged)
            {
                if (!TryClose(EditingDocument))
                {
                    return;
                }
            }
            var doucument = new DocumentViewModel(GetPrinterSeries(), SelectedPrinter);
            EditingDocument = doucument;
        }

        #region OpenFileCommand

        /// <summary>
        /// Follows the same prompt rule as CreateNewDocument, then offers both extensions in one
        /// filter, "*.ptl;*.ptlx" for both the label and the pattern. Closing the dialog without
        /// choosing a file opens nothing.
        /// </summary>
        public void OpenFileExecute()
        {
            if (EditingDocument != null && EditingDocument.IsChanged)
            {
                if (!TryClose(EditingDocument))
                {
                    return;
                }
            }
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = string.Format("*.{0};*.{1}|*.{0};*.{1}", P800FileClass, P900FileClass)
            };
            if ((bool)dlg.ShowDialog())
            {
                OpenLabel(dlg.FileName);
            }
        }

        #endregion

        #region EditCommand

        public ICommand EditCommand
        {
            get { return new RelayCommand<string>(Edit); }
        }

        /// <summary>
        /// Passes the argument to the editing document; does nothing when no document is being
        /// edited.
        /// </summary>
        public void Edit(string arg)
        {
            var label = EditingDocument;
            if (label != null)
            {
                label.Edit(arg);
            }
        }

        #endregion

        #region ShowLabelCommand

        public static ICommand ShowLabelCommand
        {
            get { return new RelayCommand<DocumentViewModel>(ShowLabel); }
        }

        /// <summary>
        /// Moves the label to the front of the tabs, or just after a home page in front, then
        /// selects it. The label must already be in TabItems, because Move needs a valid old index.
        /// </summary>
        private static void ShowLabel(DocumentViewModel label)
        {
            var oldIndex = Instance.TabItems.IndexOf(label);
            var newIndex = 0;
            if (Instance.TabItems.FirstOrDefault() is HomeViewModel)
            {
                newIndex = 1;
            }
            Instance.TabItems.Move(oldIndex, newIndex);            
            label.IsSelected = true;
        }

        #endregion


        /// <summary>
        /// Computed on first read; a blank value, including one assigned through the setter, is
        /// recomputed on the next read.
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_currentVesion))
                {
                    _currentVesion = GetCurrentVersion();
                }
                return _currentVesion;
            }
            set
            {
                if (_currentVesion != value)
                {
                    _currentVesion = value;
                    OnPropertyChanged(() => CurrentVersion);
                }
            }
        }

        #region CheckUpdateCommand

        public ICommand CheckUpdateCommand
        {
            get { return new RelayCommand(CheckUpdate); }
        }

        /// <summary>
        /// Exceptions from starting the update check are logged and not shown.
        /// </summary>
        private void CheckUpdate()
        {
            try
            {
                UpdateUtil.StartCheckUpdate(true);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
            }
        }

        /// <summary>
        /// Empty when no local app info is available, which sends GetCurrentVersion to the assembly
        /// version.
        /// </summary>
        private string GetCurrentVersionFromLocalVersionInfo()
        {
            var localAppInfo = AppManager.GetLocalAppInfo();
            if (localAppInfo != null)
            {
                return localAppInfo.VersionName;
            }
            return string.Empty;
        }

        private string GetCurrentVersionFromAssembly()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Prefers the version name from the local app info and falls back to the executing
        /// assembly's version when that name is blank.
        /// </summary>
        public string GetCurrentVersion()
        {
            string version = GetCurrentVersionFromLocalVersionInfo();
            if (string.IsNullOrWhiteSpace(version))
            {
                return GetCurrentVersionFromAssembly();
            }
            return version;
        }

        #endregion

        #region SettingsViewModel

        public SettingsViewModel Settings { get; private set; }

        #endregion


        #region UpdateLanguageCommand

        public static ICommand UpdateLanguageCommand
        {
            get { return new RelayCommand<Language>(UpdateLanguage); }
        }

        /// <summary>
        /// Stores the language in Settings, then raises LanguageChanged with the instance as
        /// sender.
        /// </summary>
        public static void UpdateLanguage(Language language)
        {
            Instance.Settings.Language = language;
            if (Instance.LanguageChanged != null)
            {
                Instance.LanguageChanged(Instance, new EventArgs());
            }
        }

        public event EventHandler LanguageChanged;

        #endregion

        /// <summary>
        /// Zip archives go through the extraction path and anything else is read as a document
        /// file; failures in either are logged with the file path.
        /// </summary>
        public void OpenLabel(string filePath)
        {
            try
            {
                if (ZipUtil.IsZipFile(filePath))
                {
                    OpenExtentDocument(filePath);
                }
                else
                {
                    OpenDocument(filePath);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, filePath);
            }
        }

        /// <summary>
        /// Unpacks the archive into a new GUID-named folder under the symbols temp directory. A
        /// file whose name ends in either document extension becomes the document; if several do,
        /// the last one enumerated wins. Every other file is moved into the custom image directory
        /// unless a file of that name is already there, in which case the existing file is kept.
        /// </summary>
        private void OpenExtentDocument(string filePath)
        {
            try
            {
                var tempPath = Path.Combine(SymbolsManager.GetTempDirectory(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(tempPath);
                ZipUtil.UnZipFile(filePath, tempPath);
                DirectoryInfo dirInfo = new DirectoryInfo(tempPath);
                FileInfo[] fileInfos = dirInfo.GetFiles();
                string docFilePath = string.Empty;
                string customImageDir = SymbolsManager.GetCustomImageDirectory();
                if (!Directory.Exists(customImageDir))
                {
                    Directory.CreateDirectory(customImageDir);
                }
                foreach (FileInfo source in fileInfos)
                {
                    if (source.Name.EndsWith(P800FileClass) || source.Name.EndsWith(P900FileClass))
                    {
                        docFilePath = source.FullName;
                        continue;
                    }
                    else
                    {
                        var targetPath = Path.Combine(customImageDir, source.Name);
                        if (!File.Exists(targetPath))
                            File.Move(source.FullName, targetPath);
                    }
                }
                // The unpacked copy is temporary; the recent lists get the archive once it is open.
                var txt = FileManagerViewModel.Instance.ReadFile(docFilePath, false);
                // Empty or blank content stops the open without changing EditingDocument.
                if (string.IsNullOrWhiteSpace(txt))
                    return;
                var doc = JsonUtil.Deserialize<Document>(txt);
                // Documents saved without a series take it from the archive's own extension: ptlx
                // means P900 and anything else P800.
                if (!doc.TubePrinterSeries.HasValue)
                {
                    if (filePath.EndsWith(P900FileClass))
                    {
                        doc.TubePrinterSeries = TubePrinterSeries.P900;
                    }
                    else
                    {
                        doc.TubePrinterSeries = TubePrinterSeries.P800;
                    }

                }
                // FilePath is the archive path, not the extracted file, so later saves target the
                // archive location.
                EditingDocument = new DocumentViewModel(doc)
                {
                    FilePath = filePath
                };
                FileManagerViewModel.Instance.AddLatestFile(filePath);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, filePath);
            }
        }

        /// <summary>
        /// Reads the file directly, falls back to a series from the extension when the document has
        /// none, and makes it the editing document with FilePath set to the given path. Unlike the
        /// archive path, it does not call AddLatestFile here.
        /// </summary>
        private void OpenDocument(string filePath)
        {
            try
            {
                var file = new FileInfo(filePath);
                var txt = FileManagerViewModel.Instance.ReadFile(filePath);
                if (string.IsNullOrWhiteSpace(txt))
                    return;
                var doc = JsonUtil.Deserialize<Document>(txt);
                if (!doc.TubePrinterSeries.HasValue)
                {
                    if (filePath.EndsWith(P900FileClass))
                    {
                        doc.TubePrinterSeries = TubePrinterSeries.P900;
                    }
                    else
                    {
                        doc.TubePrinterSeries = TubePrinterSeries.P800;
                    }

                }
                EditingDocument = new DocumentViewModel(doc)
                {
                    FilePath = filePath
                };
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, filePath);
            }
        }


        /// <summary>
        /// Keeps the formatting of the current editing document but replaces its content with rows
        /// from the table. A non-empty document is offered for saving first, and cancel or a failed
        /// save stops the import. The table must have an "IsSelected" column with a bool in every
        /// row, because the cast fails on DBNull.
        /// </summary>
        public void ImportDataTable(DataTable dataTable, int maxColumn)
        {
            var document = EditingDocument;
            if (document == null)
                return;
            if (!document.IsEmpty())
            {
                if (!TryClose(EditingDocument))
                {
                    return;
                }
            }
            var doc = new Document()
                {
                    CharacterSpacing = document.Model.CharacterSpacing,
                    Density = document.Density,
                    FontFamily = document.FontFamily.Source,
                    FontScale = document.FontScale,
                    HalfCutDepth = document.HalfCutDepth,
                    HalfCutMode = document.HalfCutMode,
                    Margin = document.Margin,
                    Material = document.Material,
                    Name = document.Name,
                    OffsetX = document.OffsetX,
                    OffsetY = document.OffsetY,
                    PageNumber = document.PageNumber,
                    RepeatMode = document.RepeatMode,
                    Show690FlagLine = document.Show690FlagLine,
                    TextAlignment = document.TextAlignment
                };
            // The series comes from PrinterSeries, not from the document being replaced.
            doc.TubePrinterSeries = PrinterSeries;
            foreach (DataRow item in dataTable.Rows)
            {
                if (!(bool)item["IsSelected"])
                    continue;
                var paragraph = new Paragraph();
                // Each selected table row becomes one paragraph with exactly four rows, read from
                // columns 2 to 5. Columns beyond the table's width give empty rows, so a table
                // with 4 columns yields two filled rows and two empty ones.
                for (int i = 2; i < 6; i++)
                {
                    var itemRow = new Row();
                    paragraph.Rows.Add(itemRow);
                    if (dataTable.Columns.Count <= i)
                        continue;
                    var val = item[i];
                    if (val != null)
                    {
                        // Line breaks are removed, so "A\r\nB" becomes "AB". DBNull is not null
                        // and its ToString is empty, so an empty cell gives empty text.
                        itemRow.Text = val.ToString().Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                    }
                }
                doc.Paragraphs.Add(paragraph);
            }
            // Marked as changed so that closing or replacing it prompts to save;
            // CurrentMaxRowCount takes the caller's maxColumn.
            EditingDocument = new DocumentViewModel(doc)
            {
                IsChanged = true,
                CurrentMaxRowCount = maxColumn
            };

        }

        /// <summary>
        /// 根据打印类型进行相应的导入操作。
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="printType"></param>
        /// <param name="maxColumn"></param>
        public void ImportDataTableByCell(DataTable dataTable, PrintType printType, int maxColumn)
        {

            // Copies formatting in the same way as ImportDataTable, but makes one paragraph per
            // non-empty cell from column 2 onward. Each paragraph has the cell text in its first
            // row followed by four empty rows, five rows in all. For PrintType.Normal neither
            // branch runs, so the document has no paragraphs.
            var document = EditingDocument;
            if (document == null)
                return;
            if (!document.IsEmpty())
            {
                if (!TryClose(EditingDocument))
                {
                    return;
                }
            }
            var doc = new Document()
            {
                CharacterSpacing = document.Model.CharacterSpacing,
                Density = document.Density,
                FontFamily = document.FontFamily.Source,
                FontScale = document.FontScale,
                HalfCutDepth = document.HalfCutDepth,
                HalfCutMode = document.HalfCutMode,
                Margin = document.Margin,
                Material = document.Material,
                Name = document.Name,
                OffsetX = document.OffsetX,
                OffsetY = document.OffsetY,
                PageNumber = document.PageNumber,
                RepeatMode = document.RepeatMode,
                Show690FlagLine = document.Show690FlagLine,
                TextAlignment = document.TextAlignment
            };
            doc.TubePrinterSeries = PrinterSeries;
            if (printType == PrintType.SingleLineHorizontalText)
            {


                // Horizontal order reads each selected row left to right. Example: two selected
                // rows with columns 2 to 4 filled give r1c2, r1c3, r1c4, r2c2, r2c3, r2c4.
                foreach (DataRow item in dataTable.Rows)
                {
                    if (!(bool)item["IsSelected"])
                        continue;
                    for (int i = 2; i < dataTable.Columns.Count; i++)
                    {
                        var paragraph = new Paragraph();
                        var paragraphRow = new Row();
                        paragraph.Rows.Add(paragraphRow);
                        var val = item[i];
                        if (val != null)
                        {
                            paragraphRow.Text = val.ToString().Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                        }
                        //跳过空值
                        if (string.IsNullOrEmpty(paragraphRow.Text))
                        {
                            continue;
                        }
                        for (int j = 2; j < 6; j++)
                        {
                            paragraphRow = new Row();
                            paragraphRow.Text = string.Empty;
                            paragraph.Rows.Add(paragraphRow);
                        }
                        doc.Paragraphs.Add(paragraph);
                    }
                }
            }
            else if (printType == PrintType.SingleLineVerticalText)
            {
                // Vertical order reads column by column down the selected rows. The same example
                // gives r1c2, r2c2, r1c3, r2c3, r1c4, r2c4, and "IsSelected" is checked again for
                // each column.
                for (int i = 2; i < dataTable.Columns.Count; i++)
                {
                    foreach (DataRow item in dataTable.Rows)
                    {
                        if (!(bool)item["IsSelected"])
                            continue;
                        var paragraph = new Paragraph();
                        var paragraphRow = new Row();
                        paragraph.Rows.Add(paragraphRow);
                        var val = item[i];
                        if (val != null)
                        {
                            paragraphRow.Text = val.ToString().Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                        }
                        //跳过空值
                        if (string.IsNullOrEmpty(paragraphRow.Text))
                        {
                            continue;
                        }

                        for (int j = 2; j < 6; j++)
                        {
                            paragraphRow = new Row();
                            paragraphRow.Text = string.Empty;
                            paragraph.Rows.Add(paragraphRow);
                        }
                        doc.Paragraphs.Add(paragraph);
                    }
                }
            }
            // IsSingleLinePrint is true for both single-line modes and false only for Normal.
            EditingDocument = new DocumentViewModel(doc)
            {
                IsChanged = true,
                CurrentMaxRowCount = maxColumn,
                IsSingleLinePrint = printType != PrintType.Normal
            };

        }


        /// <summary>
        /// Builds paragraphs from a table, from image paths, or from both, each paragraph starting
        /// with a length of 50. The length is cleared to null when
        /// ImportHelper.CheckSymbolTextLength rejects the paragraph. If there are neither table
        /// rows nor images, no branch runs and the document is empty.
        /// </summary>
        public void ImportExcelWithImage(DataTable dataTable, List<string> imagePaths, int maxColumn)
        {
            var docVM = EditingDocument;
            if (docVM == null)
                return;
            bool needReturn = false;
            // The save prompt runs inside UIAction.Run. needReturn carries a cancel, failed save
            // or exception out of the action and stops the import.
            UIAction.Run(new Action(() =>
            {
                try
                {
                    if (!docVM.IsEmpty())
                    {
                        if (!TryClose(EditingDocument))
                        {
                            needReturn = true;
                            return;
                        }
                    }

                }
                catch (Exception ex)
                {
                    needReturn = true;
                    LogUtil.Log(ex, "");
                }

            }));
            if (needReturn)
                return;

            var doc = new Document()
            {
                CharacterSpacing = docVM.Model.CharacterSpacing,
                Density = docVM.Density,
                FontFamily = docVM.FontFamily.Source,
                FontScale = docVM.FontScale,
                HalfCutDepth = docVM.HalfCutDepth,
                HalfCutMode = docVM.HalfCutMode,
                Margin = docVM.Margin,
                Material = docVM.Material,
                Name = docVM.Name,
                OffsetX = docVM.OffsetX,
                OffsetY = docVM.OffsetY,
                PageNumber = docVM.PageNumber,
                RepeatMode = docVM.RepeatMode,
                Show690FlagLine = docVM.Show690FlagLine,
                TextAlignment = docVM.TextAlignment
            };
            doc.TubePrinterSeries = PrinterSeries;
            double length = 50;
            //只有Excel，无图片的情况
            if (dataTable != null && dataTable.Rows.Count > 0 && (imagePaths == null || imagePaths.Count == 0))
            {
                foreach (DataRow item in dataTable.Rows)
                {
                    if (!(bool)item["IsSelected"])
                        continue;
                    var paragraph = new Paragraph();
                    paragraph.Length = length;
                    for (int i = 2; i < 6; i++)
                    {
                        var itemRow = new Row();
                        paragraph.Rows.Add(itemRow);
                        if (dataTable.Columns.Count <= i)
                            continue;
                        var val = item[i];
                        if (val != null)
                        {
                            itemRow.Text = val.ToString().Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                        }
                    }
                    if (!ImportHelper.CheckSymbolTextLength(doc, paragraph))
                        paragraph.Length = null;
                    doc.Paragraphs.Add(paragraph);
                }
            }
            //只有图片，无excel
            else if ((dataTable == null || dataTable.Rows.Count == 0) && (imagePaths != null && imagePaths.Count > 0))
            {
                // One paragraph per image path with the image's text in the first row and three
                // empty rows; table data is not read here.
                foreach (var imgPath in imagePaths)
                {
                    var paragraph = new Paragraph();
                    paragraph.Length = length;
                    for (int i = 2; i < 6; i++)
                    {
                        var itemRow = new Row();
                        paragraph.Rows.Add(itemRow);
                        if (i > 2)
                            continue;

                        var val = ImportHelper.GetImportImageModelText(imgPath);
                        if (val != null)
                        {
                            itemRow.Text = val.ToString().Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                        }
                    }
                    if (!ImportHelper.CheckSymbolTextLength(doc, paragraph))
                        paragraph.Length = null;
                    doc.Paragraphs.Add(paragraph);
                }
            }
            //Excel和图片都有
            else if (dataTable != null && dataTable.Rows.Count > 0 && imagePaths != null && imagePaths.Count > 0)
            {
                foreach (DataRow item in dataTable.Rows)
                {
                    if (!(bool)item["IsSelected"])
                        continue;
                    // Images are matched to rows by the row's position in the whole table,
                    // unselected rows included. Example: 5 rows and 2 images give images 0, 1, 0,
                    // 1, 0 for rows 0 to 4.
                    var indx = dataTable.Rows.IndexOf(item);
                    var paragraph = new Paragraph();
                    paragraph.Length = length;
                    for (int i = 2; i < 6; i++)
                    {
                        var itemRow = new Row();
                        paragraph.Rows.Add(itemRow);
                        if (dataTable.Columns.Count <= i)
                            continue;
                        string imagePath = null;
                        if (i == 2)
                        {
                            var imgPath = imagePaths[indx % imagePaths.Count];
                            imagePath = ImportHelper.GetImportImageModelText(imgPath);
                        }
                        var orginVal = item[i];
                        string val = orginVal == null ? null : orginVal.ToString();
                        if (!string.IsNullOrEmpty(val))
                            val = val.ToString().Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                        // The first row becomes the image text, a space and the cell text; other
                        // rows hold only the cell text. Columns beyond the table's width are
                        // skipped before the image is read, so the image also needs column 2 to
                        // exist.
                        if (!string.IsNullOrEmpty(imagePath))
                            itemRow.Text = imagePath + " ";
                        if (val != null)
                            itemRow.Text += val;
                    }
                    if (!ImportHelper.CheckSymbolTextLength(doc, paragraph))
                        paragraph.Length = null;
                    doc.Paragraphs.Add(paragraph);
                }
            }

            EditingDocument = new DocumentViewModel(doc)
            {
                IsChanged = true,
                CurrentMaxRowCount = maxColumn
            };

        }

        /// <summary>
        /// Type tests on the current selection; each returns false when no printer is selected.
        /// </summary>
        public bool IsP900()
        {
            var printer = SelectedPrinter;
            return printer != null && printer is P900;
        }

        public bool IsNewP800()
        {
            var printer = SelectedPrinter;
            return printer != null && printer is NewP800;
        }

        public bool IsNewNewP800()
        {
            var printer = SelectedPrinter;
            return printer != null && printer is NewNewP800;
        }


        /// <summary>
        /// Each icon is loaded from the Print assembly's resources on first read and then cached in
        /// a static field for all callers.
        /// </summary>
        static ImageSource _p800Icon;
        public static ImageSource P800Icon
        {
            get
            {
                if (_p800Icon == null)
                    _p800Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Print;component/Images/P800.png", UriKind.RelativeOrAbsolute));
                return _p800Icon;
            }
        }

        static ImageSource _p900Icon;
        public static ImageSource P900Icon
        {
            get
            {
                if (_p900Icon == null)
                    _p900Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Print;component/Images/P900.png", UriKind.RelativeOrAbsolute));
                return _p900Icon;
            }
        }
        static ImageSource _pt1020Icon;
        public static ImageSource PT1020Icon
        {
            get
            {
                if (_pt1020Icon == null)
                    _pt1020Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Print;component/Images/PT1020.png", UriKind.RelativeOrAbsolute));
                return _pt1020Icon;
            }
        }

        private static ImageSource _maxTubeVIcon;
        public static ImageSource MaxTubeVIcon
        {
            get
            {
                if (_maxTubeVIcon == null)
                    _maxTubeVIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Print;component/Images/MaxTubeV.png", UriKind.RelativeOrAbsolute));
                return _maxTubeVIcon;
            }
        }



        /// <summary>
        /// The first matching type test wins, so the P990 test takes effect before the P900 test
        /// for any printer that passes both. The P990 icon is built from the printer's IconPath on
        /// every read and is not cached. With no printer selected, the icon follows PrinterSeries.
        /// </summary>
        public ImageSource PrinterIcon
        {
            get
            {
                if (SelectedPrinter != null)
                {
                    if (SelectedPrinter is PT1020)
                        return PT1020Icon;
                    else if (SelectedPrinter is P990)
                        return new System.Windows.Media.Imaging.BitmapImage(new Uri(SelectedPrinter.IconPath, UriKind.RelativeOrAbsolute));
                    else if (SelectedPrinter is P900)
                        return P900Icon;
                    else if (SelectedPrinter is MaxTubeV)
                        return MaxTubeVIcon;
                    else
                        return P800Icon;
                }
                else if (PrinterSeries == TubePrinterSeries.P900)
                    return P900Icon;
                return P800Icon;
            }
        }


    }
}
