/*
 * Collects a start and end value for a serial number in one of six formats, checks them against
 * the chosen format and hands the result to the owner as a symbol. IsValid reads the format from
 * the view model, which is the layout grid's data context. OKButton_Click reads it from the combo
 * box text. A valid entry has any trailing dot completed, is packed into a SerialNumber symbol and
 * is passed to InsertCommand before the dialog closes. An invalid entry keeps the dialog open.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Norlenex.Symbols;
using Norlenex.Symbols.ViewModels;
using Utils;
using WPF.Windows;

namespace TubeMarking.Views
{
    public partial class InsertSerialNumberDialog : Window
    {
        /// <summary>
        /// Lets the owner supply the command that receives the built symbol; the setter uses
        /// SetCurrentValue, so an existing binding on the property is kept rather than replaced.
        /// </summary>
        public static readonly DependencyProperty InsertCommandProperty =
            DependencyProperty.Register("InsertCommand", typeof(ICommand), typeof(InsertSerialNumberDialog));

        private SerialNumberViewModel _serialNumberVM;

        public InsertSerialNumberDialog()
        {
            InitializeComponent();
            // These exact strings are the case labels matched in IsValid and OKButton_Click, so
            // renaming one here means changing those comparisons too.
            List<string> itemList = new List<string>();
            itemList.Add("0-999");
            itemList.Add("000-999");
            itemList.Add("a-z");
            itemList.Add("A-Z");
            itemList.Add("0.0-99.0");
            itemList.Add("0.00-99.00");
            _serialNumberVM = new SerialNumberViewModel();
            LayoutGrid.DataContext = _serialNumberVM;
            SerialNumberTypesComboBox.ItemsSource = itemList;
            // Index 0 makes "0-999" the initial format.
            SerialNumberTypesComboBox.SelectedIndex = 0;
        }

        public ICommand InsertCommand
        {
            get { return (ICommand) GetValue(InsertCommandProperty); }
            set { SetCurrentValue(InsertCommandProperty, value); }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Owner = null;
            Close();
        }

        private bool IsValid()
        {
            // Blank input fails for every format, and a format matching no case also ends at the
            // final false.
            if (string.IsNullOrWhiteSpace(StartNumberTextBox.Text)
                || string.IsNullOrWhiteSpace(EndNumberTextBox.Text))
                return false;
            switch (_serialNumberVM.Format)
            {
                case "000-999":
                case "0-999":
                {
                    int start = 0;
                    int end = 0;
                    // Both integer formats share the same inclusive range and do not enforce zero
                    // padding, so "5" passes under "000-999" while "1000" parses but fails.
                    if (int.TryParse(StartNumberTextBox.Text, out start) && int.TryParse(EndNumberTextBox.Text, out end))
                    {
                        return start >= 0 && start <= 999 && end >= 0 && end <= 999;
                    }
                }
                    break;
                case "a-z":
                {
                    // Letter formats need exactly one character per box; "ab" skips this block,
                    // breaks and returns false.
                    if (StartNumberTextBox.Text.Length == 1 && EndNumberTextBox.Text.Length == 1)
                    {
                        char start = StartNumberTextBox.Text[0];
                        char end = EndNumberTextBox.Text[0];
                        return 'a' <= start && start <= 'z' && 'a' <= end && end <= 'z';
                    }
                }
                    break;
                case "A-Z":
                {
                    if (StartNumberTextBox.Text.Length == 1 && EndNumberTextBox.Text.Length == 1)
                    {
                        char start = StartNumberTextBox.Text[0];
                        char end = EndNumberTextBox.Text[0];
                        return 'A' <= start && start <= 'Z' && 'A' <= end && end <= 'Z';
                    }
                }
                    break;
                case "0.00-99.00":
                case "0.0-99.0":
                {
                    double start = 0;
                    double end = 0;
                    // Both decimal formats accept any parsed value from 0 up to but excluding 100,
                    // so "99.5" passes and "100" fails.
                    if (double.TryParse(StartNumberTextBox.Text, out start) && double.TryParse(EndNumberTextBox.Text, out end))
                    {
                        return start >= 0 && start < 100 && end >= 0 && end < 100;
                    }
                }
                    break;
            }
            return false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                string start = StartNumberTextBox.Text;
                string end = EndNumberTextBox.Text;
                // After validation only the decimal formats can leave a trailing dot, since "5."
                // parses as a double; it is completed to "5.0" or "5.00" according to the format.
                if (start.EndsWith("."))
                {
                    if (_serialNumberVM.Format == "0.0-99.0")
                        start += "0";
                    else if (_serialNumberVM.Format == "0.00-99.00")
                        start += "00";
                }
                if (end.EndsWith("."))
                {
                    if (_serialNumberVM.Format == "0.0-99.0")
                        end += "0";
                    else if (_serialNumberVM.Format == "0.00-99.00")
                        end += "00";
                }
                // Data joins start, end and the combo box text with '=', for example "1=20=0-999".
                Symbol symbol = new Symbol
                {
                    SymbolType = SymbolType.SerialNumber,
                    Data = string.Format("{0}={1}={2}", start, end, SerialNumberTypesComboBox.Text)
                };
                // With no command set, the symbol is dropped but the dialog still closes.
                if (InsertCommand != null)
                {
                    InsertCommand.Execute(symbol);
                }
                Owner = null;
                Close();
            }
            else
            {
                CustomMessageBox.Show(ResourceUtil.GetString("SerialNumber.Tip.InputValidNumber"), MessageBoxButton.OK);
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The image closes the dialog only on a left-button press.
            if (e.LeftButton == MouseButtonState.Pressed)
                Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
