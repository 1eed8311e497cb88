/*
 * Collects print settings through a PrintViewModel and shows a live preview through a separate
 * PreviewViewModel. The print model renders paragraphs by calling back into GetParagraphViewer.
 * When the model raises PrintTaskBegined, the dialog disposes it, ends with DialogResult true and
 * opens a modal progress dialog for the task. Cancel disposes the model and ends with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TubeMarking.ViewModels;
using TubeMarking.Models;
using System.Windows.Threading;
using Print;
using WPF.Windows;
using Utils;
using Print.Printers;
using Norlenex.Symbols;

namespace TubeMarking.Views
{
    public partial class PrintDialog : Window
    {
        public PrintDialog(DocumentViewModel document)
        {
            // 打印功能的数据绑定
            PrintViewModel printViewModel = new PrintViewModel(document.Model);
            printViewModel.GetParagraphViewer = this.GetParagraphViewer;
            printViewModel.PrintTaskBegined += this.PrintViewModel_PrintTaskBegined;
            // The print model becomes the window's DataContext before the XAML loads. The preview
            // panels get their own model afterwards, because those named elements exist only after
            // InitializeComponent.
            this.DataContext = printViewModel;

            InitializeComponent();

            // 预览功能的数据绑定
            PreviewViewModel previewViewModel = new PreviewViewModel(document);
            this.PreviewPanel.DataContext = previewViewModel;
            this.PreviewToolsPanel.DataContext = previewViewModel;
        }

        /// <summary>
        /// 当打印任务启动后
        /// </summary>
        private void PrintViewModel_PrintTaskBegined(object sender, PrintTask printTask)
        {
            PrintViewModel printViewModel = sender as PrintViewModel;
            if (printViewModel != null)
                printViewModel.Dispose();
            // Setting DialogResult closes this modal dialog, so the progress dialog is owned by
            // the main window instead.
            this.DialogResult = true;
            PrintProgressDialog dlg = new PrintProgressDialog(printTask);
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            PrintViewModel printViewModel = this.DataContext as PrintViewModel;
            if (printViewModel != null)
                printViewModel.Dispose();
            this.Close();
        }

        /// <summary>
        /// The dialog stays open while StartPrint checks the settings, so after one of its messages
        /// the entries are still there; it closes when the task begins.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintViewModel printViewModel = this.DataContext as PrintViewModel;
            if (printViewModel != null)
            {
                printViewModel.StartPrintCommand.Execute(null);
            }
        }

        /// <summary>
        /// 获取用于打印的按序号索引值打印的段落显示器
        /// </summary>
        /// <param name="paragraph"></param>
        /// <param name="indexInfo"></param>
        /// <returns></returns>
        private UserControl GetParagraphViewer(ParagraphViewModel paragraph, ParagraphIndexInfo indexInfo)
        {
            // Each printed copy uses the document's Dpi and its serial number index as the page
            // index, so the rows show that copy's text.
            return new ParagraphViewer(paragraph, paragraph.Parent.Dpi, indexInfo.SerialNumberIndex);
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press on the image closes the dialog.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.Close();
            }
        }
    }
}
