/*
 * Plain settings window whose OK and Cancel buttons both only close it; neither sets DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using Utils;

namespace TubeMarking.Views
{
    public partial class PrintSettingDialog : Window
    {
        public PrintSettingDialog()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
