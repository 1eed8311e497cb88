/*
 * Modal window that asks the user to pick the P800 or P900 tube printer series for a new document
 * and hands the choice back through SelectedSeries, closing with DialogResult true. On load it
 * focuses the button for the series matching the app's current printer, or the stored series when
 * no printer is selected, and makes that button the default.
 */
using System.Windows;
using TubeMarking.ViewModels;
using TubeMarking.Models;

namespace TubeMarking.Views
{
    /// <summary>
    /// CreateDocumentDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CreateDocumentDialog : Window
    {
        public CreateDocumentDialog()
        {
            InitializeComponent();
            Loaded += CreateDocumentDialog_Loaded;
        }

        /// <summary>
        /// Attached to Loaded in the constructor, so focus and the default button are set only once
        /// the window's buttons are loaded.
        /// </summary>
        void CreateDocumentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            var selectedPrinter = AppViewModel.Instance.SelectedPrinter;

            if (selectedPrinter != null)
            {
                // A P900 printer preselects P900; any other printer type preselects P800.
                if (selectedPrinter is Print.Printers.P900)
                {
                    P900SeriesButton.Focus();
                    P900SeriesButton.IsDefault = true;
                }
                else
                {
                    P800SeriesButton.IsDefault = true;
                    P800SeriesButton.Focus();
                }

            }
            else
            {
                // With no printer selected, the stored PrinterSeries decides instead, and any
                // value other than P900 falls to P800.
                if (AppViewModel.Instance.PrinterSeries == TubePrinterSeries.P900)
                {
                    P900SeriesButton.Focus();
                    P900SeriesButton.IsDefault = true;
                }
                else
                {
                    P800SeriesButton.IsDefault = true;
                    P800SeriesButton.Focus();
                }
            }
        }

        /// <summary>
        /// Set only by the two series buttons. If the window is closed any other way it keeps its
        /// default value, so callers should read it only after DialogResult is true.
        /// </summary>
        public TubePrinterSeries SelectedSeries
        {
            get;
            set;
        }

        private void P800SeriesButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedSeries = TubePrinterSeries.P800;
            DialogResult = true;
            this.Close();
        }

        private void P900SeriesButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedSeries = TubePrinterSeries.P900;
            DialogResult = true;
            this.Close();
        }
    }
}
