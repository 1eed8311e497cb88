/*
 * Prepares and launches a print job for a document. It wraps the model in a DocumentViewModel and
 * exposes the settings the user can edit: paragraph range, copy count, density and half-cut depth.
 * Those settings are clamped to limits that depend on the printer type. StartPrint validates the
 * choices, expands the chosen paragraphs into a flat PrintItem list and creates a PrintTask on the
 * selected printer. It attaches OnGetPrintImage, which renders each entry on the UI dispatcher
 * into a rotated bitmap. Printer-type checks read the application-wide selected printer, and the
 * constructor's subscription to its change event is removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TubeMarking.Models;

using P900 = Print.Printers.P900;
using Utils;
using Utils.MVVM;
using Print;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using WPF.Windows;

namespace TubeMarking.ViewModels
{
    public class PrintViewModel : ObservableObject, IDisposable
    {
        public PrintViewModel(Document document)
        {
            Document = new DocumentViewModel(document);
            if (AppViewModel.Instance.IsP900())
                Document.SelectedPrinterType = TubePrinterSeries.P900;

            // Preselects the range as the first through last non-empty paragraph, as 1-based
            // numbers; e.g. for paragraphs [empty, A, empty, B, empty] StartNumber becomes 2 and
            // EndNumber 4. If every paragraph is empty, both keep their initial value of 1.
            for (int i = 0; i < Document.Paragraphs.Count; i++)
            {
                if (!Document.Paragraphs[i].IsEmpty())
                {
                    _startNumber = i + 1;
                    break;
                }
            }

            for (int i = Document.Paragraphs.Count - 1; i >= 0; i--)
            {
                if (!Document.Paragraphs[i].IsEmpty())
                {
                    _endNumber = i + 1;
                    break;
                }
            }
            // The singleton holds this handler, and so this instance, until Dispose removes it.
            AppViewModel.Instance.SelectedPrinterChanged += new EventHandler(Instance_SelectedPrinterChanged);
        }

        /// <summary>
        /// The density and half-cut limits and defaults all depend on the printer type, so every
        /// dependent property is re-announced when the selection changes. SelectedPrinterType is
        /// cleared for any printer that is not a P900.
        /// </summary>
        private void Instance_SelectedPrinterChanged(object sender, EventArgs e)
        {
            if (AppViewModel.Instance.IsP900())
                Document.SelectedPrinterType = TubePrinterSeries.P900;
            else
            {
                Document.SelectedPrinterType = null;
            }
            Document.OnPropertyChanged("UseSmallFontSize");
            OnPropertyChanged(() => HalfCutDepth);
            OnPropertyChanged(() => MinHalfCutDepth);
            OnPropertyChanged(() => MaxHalfCutDepth);
            OnPropertyChanged(() => HalfCutDepthTip);
            OnPropertyChanged(() => Density);
            OnPropertyChanged(() => MinDensity);
            OnPropertyChanged(() => MaxDensity);
        }

        public DocumentViewModel Document { get; private set; }

        /// <summary>
        /// StartNumber and EndNumber are 1-based and inclusive. The setters do no range checking;
        /// StartPrint rejects a StartNumber greater than EndNumber.
        /// </summary>
        private int _startNumber = 1;
        public int StartNumber
        {
            get { return _startNumber; }
            set
            {
                if (_startNumber != value)
                {
                    _startNumber = value;
                    OnPropertyChanged(() => StartNumber);
                }
            }
        }

        int _endNumber = 1;
        public int EndNumber
        {
            get { return _endNumber; }
            set
            {
                if (_endNumber != value)
                {
                    _endNumber = value;
                    OnPropertyChanged(() => EndNumber);
                }
            }
        }

        /// <summary>
        /// Number of copies; GetPrintItem repeats each paragraph's full serial-number expansion
        /// this many times.
        /// </summary>
        private int _printCount = 1;
        public int PrintCount
        {
            get { return _printCount; }
            set
            {
                if (_printCount != value)
                {
                    _printCount = value;
                    OnPropertyChanged(() => PrintCount);
                }
            }
        }

        /// <summary>
        /// Upper bound for the 1-based StartNumber and EndNumber.
        /// </summary>
        public int MaxNumber
        {
            get { return Document.Paragraphs.Count; }
        }

        public int MinDensity
        {
            get { return 1; }
        }

        /// <summary>
        /// A P900 allows levels 1 to 7 with default 4; other printers allow 1 to 5 with default 3.
        /// </summary>
        public int MaxDensity
        {
            get { return IsP900() ? 7 : 5; }
        }

        public int DefaultDensity
        {
            get { return IsP900() ? 4 : 3; }
        }

        public int Density
        {
            // An unset document density falls back to the printer's default. A stored value is
            // clamped when read but not rewritten, e.g. a stored 6 reads as 5 on a non-P900
            // printer but stays 6 on a P900.
            get
            {
                if (Document.Density == null)
                    return DefaultDensity;
                else
                {
                    if (Document.Density > MaxDensity)
                        return MaxDensity;

                    if (Document.Density < MinDensity)
                        return MinDensity;

                    return Document.Density.Value;
                }
            }
            set
            {
                // Compares against the stored nullable value, so assigning the default to a
                // document that has no density still stores it and notifies.
                if (Document.Density != value)
                {
                    Document.Density = value;
                    OnPropertyChanged(() => Density);
                }
            }
        }

        public int HalfCutDepth
        {
            // A P900 uses the model's nullable TempHalfCutDepth with default 0, while other
            // printers use the document's HalfCutDepth. Both are clamped to
            // MinHalfCutDepth..MaxHalfCutDepth when read, e.g. a stored 0 reads as 1 on a printer
            // whose minimum is 1.
            get
            {
                if (IsP900())
                {
                    if (Document.Model.TempHalfCutDepth == null) return DefaultHalfCutDepth;
                    if (Document.Model.TempHalfCutDepth > MaxHalfCutDepth) return MaxHalfCutDepth;
                    if (Document.Model.TempHalfCutDepth < MinHalfCutDepth) return MinHalfCutDepth;
                    return Document.Model.TempHalfCutDepth.Value;
                }
                else
                {
                    if (Document.HalfCutDepth > MaxHalfCutDepth)
                        return MaxHalfCutDepth;

                    if (Document.HalfCutDepth < MinHalfCutDepth)
                        return MinHalfCutDepth;

                    return Document.HalfCutDepth;
                }
            }
            set
            {
                // On a P900 the value goes to the model's TempHalfCutDepth and notifies without an
                // equality check; on other printers the document is updated only when the value
                // differs.
                if (IsP900())
                {
                    Document.Model.TempHalfCutDepth = value;
                    OnPropertyChanged(() => HalfCutDepth);
                }
                else
                {
                    if (Document.HalfCutDepth != value)
                    {
                        Document.HalfCutDepth = value;
                        OnPropertyChanged(() => HalfCutDepth);
                    }
                }
            }
        }

        /// <summary>
        /// Depth is editable only in automatic half-cut mode.
        /// </summary>
        public bool HalfCutDepthEnabled
        {
            get { return Document.HalfCutMode == HalfCutMode.Auto; }
        }

        public int MinHalfCutDepth
        {
            // The double negation reduces to this: P900, NewP800, HalfNewP800 and NewNewP800 allow
            // -10, and any other case has a minimum of 1. That includes no printer selected,
            // unless the document series is P900.
            get { return IsP900() || !(!IsNewP800() && !IsHallfNewP800()) || IsNewNewP800() ? -10 : 1; }
        }

        public int MaxHalfCutDepth
        {
            get { return 10; }
        }

        public string HalfCutDepthTip
        {
            // Gives e.g. "-10 - +10" or "1 - +10".
            get { return MinHalfCutDepth.ToString() + " - +" + MaxHalfCutDepth.ToString(); }
        }

        public int DefaultHalfCutDepth
        {
            // The printer types that allow negative depths default to 0; all others default to 3.
            get { return IsP900() || IsNewP800() || IsHallfNewP800() || IsNewNewP800() ? 0 : 3; }
        }

        private bool IsP900()
        {
            // With no printer selected, the document's series decides; otherwise the selected
            // printer's type does.
            IPrinter printer = AppViewModel.Instance.SelectedPrinter;
            if (printer == null)
            {
                return Document.DocumentSeries == TubePrinterSeries.P900;
            }
            else
            {
                return printer is P900;
            }
        }

        /// <summary>
        /// This and the two checks below return false when no printer is selected, unlike IsP900,
        /// which falls back to the document series.
        /// </summary>
        private bool IsNewP800()
        {
            IPrinter printer = AppViewModel.Instance.SelectedPrinter;
            if (printer == null)
            {
                return false;
            }
            else
            {
                return printer is Print.Printers.NewP800;
            }
        }

        private bool IsHallfNewP800()
        {
            IPrinter printer = AppViewModel.Instance.SelectedPrinter;
            if (printer == null)
            {
                return false;
            }
            else
            {
                return printer is Print.Printers.HalfNewP800;
            }
        }

        private bool IsNewNewP800()
        {
            IPrinter printer = AppViewModel.Instance.SelectedPrinter;
            if (printer == null)
            {
                return false;
            }
            else
            {
                return printer is Print.Printers.NewNewP800;
            }
        }

        /// <summary>
        /// Expands one paragraph into print entries, one per serial number and repeat, each
        /// carrying the paragraph's list index. A non-negative range counts serial indices up from
        /// 0 to range-1, and a negative range counts down from 0 to range+1 (e.g. -3 gives 0, -1,
        /// -2). A range of 0 gives no entries. Sequential mode prints each serial number
        /// RepeatCount times in a row: range 2 with RepeatCount 2 gives 0,0,1,1. The other mode
        /// repeats the whole run, giving 0,1,0,1.
        /// </summary>
        private List<ParagraphIndexInfo> GetParagraphIndices(ParagraphViewModel paragraphViewModel, RepeatMode repeatMode)
        {
            List<ParagraphIndexInfo> paragraphIndeices = new List<ParagraphIndexInfo>();

            int serialNumberRange = paragraphViewModel.GetSerialNumberRange();

            int index = Document.Paragraphs.IndexOf(paragraphViewModel);
            if (serialNumberRange >= 0)
            {
                if (repeatMode == RepeatMode.Sequential)
                {
                    for (int seq = 0; seq < serialNumberRange; seq++)
                    {
                        for (int repeated = 0; repeated < paragraphViewModel.RepeatCount; repeated++)
                        {
                            ParagraphIndexInfo paragraphIndexInfo = new ParagraphIndexInfo();
                            paragraphIndexInfo.Index = index;
                            paragraphIndexInfo.SerialNumberIndex = seq;
                            paragraphIndeices.Add(paragraphIndexInfo);
                        }
                    }
                }
                else
                {
                    for (int repeated = 0; repeated < paragraphViewModel.RepeatCount; repeated++)
                    {
                        for (int seq = 0; seq < serialNumberRange; seq++)
                        {
                            ParagraphIndexInfo paragraphIndexInfo = new ParagraphIndexInfo();
                            paragraphIndexInfo.Index = index;
                            paragraphIndexInfo.SerialNumberIndex = seq;
                            paragraphIndeices.Add(paragraphIndexInfo);
                        }
                    }
                }
            }
            else
            {
                if (repeatMode == RepeatMode.Sequential)
                {
                    for (int seq = 0; seq > serialNumberRange; seq--)
                    {
                        for (int repeated = 0; repeated < paragraphViewModel.RepeatCount; repeated++)
                        {
                            ParagraphIndexInfo paragraphIndexInfo = new ParagraphIndexInfo();
                            paragraphIndexInfo.Index = index;
                            paragraphIndexInfo.SerialNumberIndex = seq;
                            paragraphIndeices.Add(paragraphIndexInfo);
                        }
                    }
                }
                else
                {
                    for (int repeated = 0; repeated < paragraphViewModel.RepeatCount; repeated++)
                    {
                        for (int seq = 0; seq > serialNumberRange; seq--)
                        {
                            ParagraphIndexInfo paragraphIndexInfo = new ParagraphIndexInfo();
                            paragraphIndexInfo.Index = index;
                            paragraphIndexInfo.SerialNumberIndex = seq;
                            paragraphIndeices.Add(paragraphIndexInfo);
                        }
                    }
                }
            }

            return paragraphIndeices;
        }

        /// <summary>
        /// Builds the flat job list from StartNumber through EndNumber, along with density,
        /// material, half-cut settings and offsets. MarginLeft takes OffsetY and MarginTop takes
        /// OffsetX.
        /// </summary>
        public virtual PrintItem GetPrintItem()
        {
            PrintItem printItem = new PrintItem();
            printItem.Density = Density;
            printItem.Material = Document.Material;
            printItem.HalfCutDepth = HalfCutDepth;
            printItem.HalfCutMode = Document.HalfCutMode;
            printItem.Paragraphs = new List<ParagraphIndexInfo>();
            printItem.MarginLeft = Document.OffsetY;
            printItem.MarginTop = Document.OffsetX;
            // Sequential mode keeps the copies of a paragraph together; otherwise the whole range
            // is printed once per copy. With StartNumber 1, EndNumber 2 and PrintCount 2, the
            // order is P1,P1,P2,P2 versus P1,P2,P1,P2, where each P is that paragraph's own
            // expansion.
            if (Document.RepeatMode == RepeatMode.Sequential)
            {
                for (int number = StartNumber; number <= EndNumber; number++)
                {
                    // Numbers are 1-based and list indices 0-based.
                    int index = number - 1;
                    ParagraphViewModel paragraph = Document.Paragraphs[index];


                    for (int count = 0; count < PrintCount; count++)
                    {
                        List<ParagraphIndexInfo> paragraphIndices = GetParagraphIndices(paragraph, Document.RepeatMode);
                        printItem.Paragraphs.AddRange(paragraphIndices);
                    }
                }
            }
            else
            {
                for (int count = 0; count < PrintCount; count++)
                {
                    for (int number = StartNumber; number <= EndNumber; number++)
                    {
                        int index = number - 1;
                        ParagraphViewModel paragraph = Document.Paragraphs[index];
                        List<ParagraphIndexInfo> paragraphIndices = GetParagraphIndices(paragraph, Document.RepeatMode);
                        printItem.Paragraphs.AddRange(paragraphIndices);
                    }
                }
            }

            return printItem;
        }

        /// <summary>
        /// Fixed heights for the three narrow materials and 12 for any other. OnGetPrintImage calls
        /// this only for those three materials on non-P900 printers, scaling the result by the same
        /// factor as the other sizes.
        /// </summary>
        private double GetHeight(ParagraphViewModel paragraph)
        {
            double height = 12;

            switch (paragraph.Parent.Material)
            {
                case Material.Normal3_8:
                    height = 8.5;
                    break;
                case Material.Half3_8:
                    height = 9;
                    break;
                case Material.Normal1_4:
                    height = 10.5;
                    break;
            }

            return height;
        }

        /// <summary>
        /// Supplied by the view to build the control that draws one entry; OnGetPrintImage calls it
        /// on the UI thread and needs it to be set.
        /// </summary>
        public Func<ParagraphViewModel, ParagraphIndexInfo, UserControl> GetParagraphViewer { get; set; }


        /// <summary>
        /// Called by the print task to render one entry into a bitmap. The work runs through
        /// Dispatcher.Invoke because WPF controls must be created and rendered on the UI thread.
        /// Invoke blocks until the delegate finishes, so img is set before it is returned. Any
        /// exception is logged, and the method then returns null.
        /// </summary>
        private Bitmap OnGetPrintImage(ParagraphIndexInfo paragraphIndexInfo)
        {
            Bitmap img = null;

            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        IPrinter selectedPrinter = AppViewModel.Instance.SelectedPrinter;

                        ParagraphViewModel paragraph = Document.Paragraphs[paragraphIndexInfo.Index];
                        UserControl paragraphViewer = GetParagraphViewer(paragraph, paragraphIndexInfo);

                        // Document.Dpi divided by 25.4 is the factor that converts the paragraph's
                        // MinWidth and MinHeight and the parent's Margin into pixels; e.g. Dpi 254
                        // gives 10 pixels per unit.
                        double pixelsPerInch = Document.Dpi / 25.4;
                        double minWidth = pixelsPerInch * paragraph.MinWidth;
                        double minHeight = pixelsPerInch * paragraph.MinHeight;
                        double paragraphViewerWidth = paragraphViewer.Width;
                        double pixelMargin = pixelsPerInch * paragraph.Parent.Margin;

                        Grid grid = new Grid()
                        {
                            Background = System.Windows.Media.Brushes.White
                        };

                        paragraphViewer.HorizontalAlignment = HorizontalAlignment.Center;

                        // Width is the viewer plus one margin on each side, raised to the minimum
                        // width; e.g. viewer 300, margin 20 and minimum 400 gives 340, which is
                        // raised to 400.
                        paragraphViewerWidth += 2 * pixelMargin;
                        if (paragraphViewerWidth < minWidth)
                        {
                            paragraphViewerWidth = minWidth;
                        }
                        grid.Width = paragraphViewerWidth;

                        // Starts from the viewer's height plus its current vertical margins, with
                        // the minimum height as a floor.
                        double gridHeight = paragraphViewer.Height + paragraphViewer.Margin.Top + paragraphViewer.Margin.Bottom;
                        if (gridHeight < minHeight)
                        {
                            gridHeight = minHeight;
                        }

                        // Narrow materials are centred vertically. On a P900 they get a fixed top
                        // offset per material and keep the computed height. Other printers replace
                        // the height with GetHeight scaled to pixels and use only side margins.
                        if (paragraph.Parent.Material == Material.Normal3_8 || paragraph.Parent.Material == Material.Half3_8 || paragraph.Parent.Material == Material.Normal1_4)
                        {
                            paragraphViewer.VerticalAlignment = VerticalAlignment.Center;
                            if (IsP900())
                            {
                                if (paragraph.Parent.Material == Material.Half3_8) paragraphViewer.Margin = new Thickness(0, 28, 0, 0);
                                if (paragraph.Parent.Material == Material.Normal1_4) paragraphViewer.Margin = new Thickness(0, 16, 0, 5);
                                if (paragraph.Parent.Material == Material.Normal3_8) paragraphViewer.Margin = new Thickness(0, 64, 0, 0);
                            }
                            else
                            {
                                gridHeight = GetHeight(paragraph) * pixelsPerInch;
                                paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, 0);
                            }
                            grid.Height = gridHeight;
                        }
                        else
                        {
                            // All other materials: on a P900 the WT materials are centred, while
                            // label materials sit at the bottom with a material-specific bottom
                            // margin that is also added to the grid height. Other printers
                            // bottom-align with a bottom margin of 1, added to the height in the
                            // same way.
                            if (IsP900())
                            {
                                int height = 0;
                                if (paragraph.Parent.Material == Material.WT3_8 || paragraph.Parent.Material == Material.WT1_2 || paragraph.Parent.Material == Material.WTP900)
                                {
                                    paragraphViewer.VerticalAlignment = VerticalAlignment.Center;
                                    paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, 0);
                                }
                                else if (paragraph.Parent.Material == Material.Label120B || paragraph.Parent.Material == Material.Label120H || paragraph.Parent.Material == Material.Label120)
                                {
                                    height = 8;
                                    paragraphViewer.VerticalAlignment = VerticalAlignment.Bottom;
                                    paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, height);
                                }
                                else if (paragraph.Parent.Material == Material.LabelMag)
                                {
                                    height = 16;
                                    paragraphViewer.VerticalAlignment = VerticalAlignment.Bottom;
                                    paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, height);
                                }
                                else if (paragraph.Parent.Material == Material.LabelRecyle)
                                {
                                    height = 5;
                                    paragraphViewer.VerticalAlignment = VerticalAlignment.Bottom;
                                    paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, height);
                                }
                                else
                                {
                                    height = 1;
                                    paragraphViewer.VerticalAlignment = VerticalAlignment.Bottom;
                                    paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, height);
                                }
                                grid.Height = gridHeight + height;
                            }
                            else
                            {
                                paragraphViewer.VerticalAlignment = VerticalAlignment.Bottom;
                                paragraphViewer.Margin = new Thickness(pixelMargin, 0, pixelMargin, 1);
                                grid.Height = gridHeight + 1;
                            }
                        }
                        grid.Children.Add(paragraphViewer);
                        img = ImageUtil.GetImage(grid);
                        // Split-line length is the viewer's height in whole pixels, and its offset
                        // is the viewer's top edge within the grid. Both are measured in the
                        // unrotated layout, before the bitmap is turned 90 degrees.
                        paragraphIndexInfo.SplitLineLength = (int)Math.Floor(paragraphViewer.Height);
                        System.Windows.Point point = paragraphViewer.TranslatePoint(new System.Windows.Point(), grid);
                        paragraphIndexInfo.SplitLineOffset = (int)Math.Floor(point.Y);
                        img.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Log(ex, "");
                    }
                }));

            return img;
        }

        /// <summary>
        /// Validates in order: a printer must be selected and online, a P900 document can only go
        /// to a P900 printer, and the range must not be reversed. Each failure shows a message and
        /// returns. Paragraphs that are out of length only ask for confirmation. The wait cursor
        /// covers the slow steps and is restored in finally; any exception is logged and rethrown.
        /// </summary>
        public void StartPrint()
        {
            try
            {
                IPrinter selectedPrinter = AppViewModel.Instance.SelectedPrinter;
                if (selectedPrinter == null)
                {
                    CustomMessageBox.Show(ResourceUtil.GetString("PrintTaskError.Tip.PleaseSelectThePrinter"), MessageBoxButton.OK);
                    return;
                }

                if (!selectedPrinter.IsOnline)
                {
                    CustomMessageBox.Show(ResourceUtil.GetString("PrintTaskError.Tip.ThePrinterOfflined"), MessageBoxButton.OK);
                    return;
                }

                // A document whose series is P900 is rejected when a non-P900 printer is selected;
                // other documents are accepted on any printer.
                if (!IsP900() && Document.Model.TubePrinterSeries == TubePrinterSeries.P900)
                {
                    CustomMessageBox.Show(ResourceUtil.GetString("Print.Tip.InvalidDocument"), MessageBoxButton.OK);
                    return;
                }

                if (StartNumber > EndNumber)
                {
                    CustomMessageBox.Show(ResourceUtil.GetString("Print.Tip.InputValidNumber"), MessageBoxButton.OK);
                    return;
                }

                SetAppCursor(true);
                int? outOfLengthIndex = GetOutOfLengthParagraph();
                SetAppCursor(false);

                if (outOfLengthIndex != null)
                {
                    var result = CustomMessageBox.Show(ResourceUtil.GetString("Print.Tip.OutOfLength"), MessageBoxButton.OKCancel);
                    if (result != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                LogUtil.Info(string.Format("DocPrtSe:{0}, SelPrt:{1}", Document.Model.TubePrinterSeries, selectedPrinter.GetType().Name));
                SetAppCursor(true);
                PrintItem printItem = GetPrintItem();
                PrintTask task = selectedPrinter.CreatePrintTask(printItem);
                // The image handler is attached before the task is handed to the printer with Do,
                // so it is in place when images are requested.
                task.GetPrintImageHandler = new GetPrintImageHandler(OnGetPrintImage);
                SetAppCursor(false);
                selectedPrinter.Do(task);
                // Subscribers learn of the task only after it has been handed to the printer.
                if (PrintTaskBegined != null) PrintTaskBegined(this, task);
            }
            catch (Exception ex)
            {
                LogUtil.Log(ex, "");
                throw ex;
            }
            finally
            {
                SetAppCursor(false);
            }
        }

        public event PrintTaskBeginedHandler PrintTaskBegined;

        /// <summary>
        /// Returns the 0-based index of the first paragraph in the range that reports being out of
        /// length, or null if none does; StartPrint only checks for null.
        /// </summary>
        private int? GetOutOfLengthParagraph()
        {
            for (int number = StartNumber; number <= EndNumber; number++)
            {
                int index = number - 1;
                ParagraphViewModel paragraph = Document.Paragraphs[index];
                if (paragraph.IsOutOfLength())
                {
                    return index;
                }
            }
            return null;
        }

        /// <summary>
        /// Unhooks from the application-wide singleton, which would otherwise keep this instance
        /// reachable and keep calling its handler.
        /// </summary>
        public void Dispose()
        {
            AppViewModel.Instance.SelectedPrinterChanged -= Instance_SelectedPrinterChanged;
        }

        public ICommand StartPrintCommand
        {
            // A new RelayCommand is created on every read.
            get { return new RelayCommand(StartPrint); }
        }

        /// <summary>
        /// Cursor errors are logged and swallowed so they never interrupt printing.
        /// </summary>
        private void SetAppCursor(bool isWait)
        {
            UIAction.Run(() =>
            {
                try
                {
                    Mouse.SetCursor(isWait ? Cursors.Wait : Cursors.Arrow);
                }
                catch (Exception ex)
                {
                    LogUtil.Log(ex, "");
                }
            });
        }
    }
}
