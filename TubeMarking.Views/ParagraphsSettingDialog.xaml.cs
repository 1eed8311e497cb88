using System.Windows;
using System.Windows.Controls;
using TubeMarking.ViewModels;

namespace TubeMarking.Views
{
    public partial class ParagraphsSettingDialog : Window
    {
        /// <summary>
        /// Edits the ParagraphsSettingViewModel the caller sets as DataContext. OK applies it, then
        /// closes; Cancel only closes. Neither sets DialogResult, so ShowDialog returns false
        /// either way.
        /// </summary>
        public ParagraphsSettingDialog()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ParagraphsSettingViewModel viewModel = this.DataContext as ParagraphsSettingViewModel;
            if (viewModel != null)
            {
                viewModel.ApplyCommand.Execute(null);
            }
            this.Close();
        }

        /// <summary>
        /// Shows the value editor whose Tag is the chosen property.
        /// </summary>
        private void TargetPropertyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (FrameworkElement editor in this.ValueEditorsGrid.Children)
            {
                editor.Visibility = object.Equals(editor.Tag, this.TargetPropertyComboBox.SelectedItem) ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
