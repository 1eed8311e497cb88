/*
 * Shows a barcode editor bound to a BarCodeViewModel; on OK it closes and passes the edited
 * BarCode model to InsertCommand when one is set.
 */
namespace TubeMarking.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Norlenex.Symbols;
    using Norlenex.Symbols.ViewModels;
    using WPF.Controls;

    /// <summary>
    /// InsertBarcodeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InsertBarcodeDialog : Window
    {
        private BarCodeViewModel _vm;

        /// <summary>
        /// 构造函数
        /// </summary>
        public InsertBarcodeDialog()
        {
            this.InitializeComponent();

            this._vm = new BarCodeViewModel();
            // The editor opens with this text preset instead of an empty value.
            this._vm.Text = "12345678";

            this.DataContext = this._vm;
        }

        /// <summary>
        /// 插入命令
        /// </summary>
        public ICommand InsertCommand { get; set; }

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 确认按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // The window closes before the command runs, so InsertCommand executes after the
            // dialog is gone; the model is read afterwards from _vm, which still holds it.
            this.Close();
            BarCode d = this._vm.Model;
            // A null InsertCommand means OK only closes with DialogResult true.
            if (this.InsertCommand != null)
            {
                this.InsertCommand.Execute(d);
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A left click on the image closes without setting DialogResult, so ShowDialog
                // reports the dialog as not confirmed.
                this.Close();
            }
        }
    }
}
