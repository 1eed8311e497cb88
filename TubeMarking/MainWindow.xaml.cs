/*
 * Code-behind of the main window, bound to AppViewModel.Instance. It follows the document being
 * edited: when EditingDocument changes, it moves its subscriptions to the new document. It gives
 * every paragraph, existing or added later, a viewer factory and a preview image built in a queued
 * action. Menu handlers open the dialogs for new documents, paragraph settings, symbols, Excel
 * import, preview and print, and most return early when no document is open. Closing the window or
 * opening a recent file with unsaved changes goes through AppViewModel.TryClose, which can cancel
 * the action.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using TubeMarking.Models;
using TubeMarking.ViewModels;
using TubeMarking.Views;
using Utils;

namespace TubeMarking
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The document this window is subscribed to; JoinDocument compares against it so a
        /// document is not joined twice.
        /// </summary>
        private DocumentViewModel _document;

        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = AppViewModel.Instance;
            AppViewModel.Instance.PropertyChanged += AppViewModel_PropertyChanged;
            JoinDocument(AppViewModel.Instance.EditingDocument);
        }

        private void AppViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes need nothing here; the window's bindings follow them through
            // the DataContext.
            if (e.PropertyName == "EditingDocument")
            {
                // The Excel-with-images import replaces the document on a worker thread.
                UIAction.Run(() =>
                {
                    JoinDocument(AppViewModel.Instance.EditingDocument);
                });
            }
        }

        /// <summary>
        /// Gives the document's paragraphs, present and added later, the viewer their preview images
        /// are built from, and lets the editor follow the selected row.
        /// </summary>
        private void JoinDocument(DocumentViewModel document)
        {
            // Rejoining the same document would subscribe its handlers twice and rebuild every
            // preview.
            if (_document == document)
            {
                return;
            }
            if (_document != null)
            {
                // The old document's handlers are removed so its paragraphs and selection stop
                // driving this window.
                _document.Paragraphs.CollectionChanged -= Paragraphs_CollectionChanged;
                _document.SelectedRowChanged -= Document_SelectedRowChanged;
            }
            _document = document;
            // A null document leaves the window unsubscribed until another document is set.
            if (document != null)
            {
                document.Paragraphs.CollectionChanged += Paragraphs_CollectionChanged;
                document.SelectedRowChanged += Document_SelectedRowChanged;
                // Paragraphs already present raise no CollectionChanged, so they are joined here.
                foreach (ParagraphViewModel paragraph in document.Paragraphs)
                {
                    JoinParagraph(paragraph);
                }
            }
        }

        private void Paragraphs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; NewItems is null for Remove and Reset, and removed
            // paragraphs keep their delegate.
            if (e.NewItems != null)
            {
                foreach (ParagraphViewModel paragraph in e.NewItems)
                {
                    JoinParagraph(paragraph);
                }
            }
        }

        private void JoinParagraph(ParagraphViewModel paragraph)
        {
            // The paragraph builds its viewer through this delegate, given itself and a page
            // index.
            paragraph.GetParagraphViewer = CreateParagraphViewer;
            // The preview is built in a queued action, and the path it returns is stored on the
            // paragraph.
            UIAction.STARun(() =>
            {
                paragraph.PreviewImagePath = paragraph.BuildPreviewImage();
            });
        }

        private static UserControl CreateParagraphViewer(ParagraphViewModel paragraph, int pageIndex)
        {
            // The document's Dpi is read each time a viewer is created, not when the paragraph is
            // joined.
            return new ParagraphViewer(paragraph, paragraph.Parent.Dpi, pageIndex);
        }

        private void Document_SelectedRowChanged(object sender, EventArgs e)
        {
            DocumentViewModel document = (DocumentViewModel)sender;
            // Queued: the event fires inside the SelectedParagraph setter, before the editor has
            // been given the new paragraph.
            UIAction.STARun(() =>
            {
                ParagraphViewModel paragraph = document.SelectedParagraph;
                // While a box in the list is being edited, the editor does not take the focus.
                if (paragraph == null || paragraph.SelectedRow == null || Editor.DataContext != paragraph || ParagraphsList.IsKeyboardFocusWithin)
                {
                    return;
                }
                // The editor is given the row's index within its paragraph; the guard above has
                // already checked that the editor shows this paragraph.
                Editor.Select(paragraph.Rows.IndexOf(paragraph.SelectedRow));
            });
        }

        private void ParagraphsList_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A box in a row takes the click, so the row is not selected by the list itself; the
            // paragraph being edited must be the selected one, which the fill-down settings copy.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                // The focused element's DataContext identifies the paragraph; focus landing on
                // elements with another context selects nothing.
                ParagraphViewModel paragraph = element.DataContext as ParagraphViewModel;
                if (paragraph != null)
                {
                    paragraph.Select();
                }
            }
        }

        private void CheckAllBox_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document != null)
            {
                foreach (ParagraphViewModel paragraph in document.Paragraphs)
                {
                    // Copies the document's IsCheckAll value to every paragraph.
                    paragraph.IsChecked = document.IsCheckAll;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            // A false from TryClose keeps the window open; with no document, closing goes ahead.
            if (document != null && !AppViewModel.Instance.TryClose(document))
            {
                e.Cancel = true;
            }
        }

        private void NewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            CreateDocumentDialog dialog = new CreateDocumentDialog();
            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
            {
                AppViewModel app = AppViewModel.Instance;
                DocumentViewModel oldDocument = app.EditingDocument;
                // Kept so it can be restored if the old document is still the one being edited
                // afterwards.
                TubePrinterSeries? oldSeries = app.Settings.PrinterSeries;
                app.Settings.PrinterSeries = dialog.SelectedSeries;
                app.CreateNewDocument();
                // Cancelling the save prompt keeps the old document, and with it its series.
                if (app.EditingDocument == oldDocument)
                {
                    app.Settings.PrinterSeries = oldSeries;
                }
            }
        }

        private void RecentFilesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = e.OriginalSource as MenuItem;
            // Recent-file items carry their path as DataContext; any other source gives null and
            // the handler returns.
            string filePath = item == null ? null : item.DataContext as string;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            AppViewModel app = AppViewModel.Instance;
            // Only a changed document goes through TryClose; an unchanged one is replaced directly
            // by OpenLabel.
            if (app.EditingDocument != null && app.EditingDocument.IsChanged)
            {
                if (!app.TryClose(app.EditingDocument))
                {
                    return;
                }
            }
            app.OpenLabel(filePath);
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ParagraphsSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            ParagraphsSettingDialog dialog = new ParagraphsSettingDialog();
            dialog.Owner = this;
            // The dialog edits the document through a ParagraphsSettingViewModel wrapped around
            // it.
            dialog.DataContext = new ParagraphsSettingViewModel(document);
            dialog.ShowDialog();
        }

        private void BarcodeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            InsertBarcodeDialog dialog = new InsertBarcodeDialog();
            dialog.Owner = this;
            // Symbols chosen in the dialog are inserted through the document's own command.
            dialog.InsertCommand = document.InsertSymbolCommand;
            dialog.ShowDialog();
        }

        private void ImageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            OpenFileDialog fileDialog = new OpenFileDialog();
            // A localized description followed by the extension list, in the file dialog's
            // description|patterns form.
            fileDialog.Filter = ResourceUtil.GetString("MainWindow.ImageFiles") + "|*.bmp;*.png;*.jpg;*.jpeg;*.gif";
            if (fileDialog.ShowDialog(this) != true)
            {
                return;
            }
            InsertImageDialog dialog = new InsertImageDialog(fileDialog.FileName);
            dialog.Owner = this;
            dialog.InsertCommand = document.InsertSymbolCommand;
            dialog.ShowDialog();
        }

        private void SerialNumberMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            InsertSerialNumberDialog dialog = new InsertSerialNumberDialog();
            dialog.Owner = this;
            dialog.InsertCommand = document.InsertSymbolCommand;
            dialog.ShowDialog();
        }

        private void ImportExcelMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            // Merged print reads a sheet's columns into a paragraph's rows, so no more columns than
            // the material has rows; printing by cell raises the limit inside the dialog.
            ImportExcelDialog dialog = new ImportExcelDialog(document.MaxRowCount);
            dialog.Owner = this;
            // A dialog accepted with no data table imports nothing.
            if (dialog.ShowDialog() != true || dialog.DataTable == null)
            {
                return;
            }
            // Merged import maps columns to rows; by-cell import also passes the print type chosen
            // in the dialog.
            if (dialog.IsMergedPrint)
            {
                AppViewModel.Instance.ImportDataTable(dialog.DataTable, dialog.MaxColumnCount);
            }
            else
            {
                AppViewModel.Instance.ImportDataTableByCell(dialog.DataTable, dialog.PrintType, dialog.MaxColumnCount);
            }
        }

        private void ImportExcelWithImageMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            ImportExcelWithImageDialog dialog = new ImportExcelWithImageDialog(document.MaxRowCount);
            dialog.Owner = this;
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // The dialog's results are copied to locals before the task starts, so the worker
            // never reads the dialog.
            DataTable dataTable = dialog.DataTable;
            List<string> imagePaths = dialog.ImagePaths;
            int maxColumnCount = dialog.MaxColumnCount;
            // The import builds the document off the UI thread and asks about unsaved changes
            // through UIAction.Run.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    AppViewModel.Instance.ImportExcelWithImage(dataTable, imagePaths, maxColumnCount);
                }
                catch (Exception ex)
                {
                    // Caught inside the task and logged.
                    LogUtil.Log(ex, "");
                }
            });
        }

        private void PreviewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            PreviewWindow window = new PreviewWindow(document);
            window.Owner = this;
            window.ShowDialog();
        }

        private void PrintMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DocumentViewModel document = AppViewModel.Instance.EditingDocument;
            if (document == null)
            {
                return;
            }
            // Values before the dialog, compared afterwards so notifications are raised only for
            // what changed.
            int? density = document.Density;
            int halfCutDepth = document.HalfCutDepth;
            TubeMarking.Views.PrintDialog dialog = new TubeMarking.Views.PrintDialog(document);
            dialog.Owner = this;
            dialog.ShowDialog();
            // The print dialog edits the same model through a view model of its own.
            if (document.Density != density)
            {
                document.OnPropertyChanged(() => document.Density);
            }
            if (document.HalfCutDepth != halfCutDepth)
            {
                document.OnPropertyChanged(() => document.HalfCutDepth);
            }
        }
    }
}
