/*
 * Previews an image through an ImageViewModel built from the given file path. On OK it wraps the
 * formatted image in an image Symbol and passes it to InsertCommand, then closes. Neither button
 * sets DialogResult, so the caller learns of an insert only through the command.
 */
namespace TubeMarking.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Microsoft.Win32;
    using Norlenex.Symbols;
    using TubeMarking.ViewModels;
    using TubeMarking.Models;
    using WPF.Controls;
    using WPF.Windows;

    /// <summary>
    /// InsertImageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InsertImageDialog : Window
    {
        private ImageViewModel _imageViewModel;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="imageFilePath">图片路径</param>
        public InsertImageDialog(string imageFilePath)
        {
            this.InitializeComponent();

            // The path goes straight to ImageViewModel; the dialog itself does nothing else with
            // it.
            this._imageViewModel = new ImageViewModel(imageFilePath);

            this.DataContext = this._imageViewModel;
        }

        /// <summary>
        /// 插入命令
        /// </summary>
        public ICommand InsertCommand 
        {
            get
            {
                return (ICommand)this.GetValue(InsertCommandProperty);
            }

            set
            {
                // SetCurrentValue changes the value without replacing a binding on the property,
                // so a command bound from XAML keeps its binding.
                this.SetCurrentValue(InsertCommandProperty, value);
            }
        }

        /// <summary>
        /// 插入命令依赖属性
        /// </summary>
        public static readonly DependencyProperty InsertCommandProperty = DependencyProperty.Register("InsertCommand", typeof(ICommand), typeof(InsertImageDialog));

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 确定按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a command, nothing is built or passed on, and OK just closes.
            if (this.InsertCommand != null)
            {
                // Data comes from GetFormatedImage and SymbolType is set to Image, which marks
                // what kind of content the receiver gets.
                Symbol symbolItem = new Symbol(){Data= this._imageViewModel.GetFormatedImage() ,SymbolType=SymbolType.Image };
                this.InsertCommand.Execute(symbolItem);
            }
            this.Close();
        }
    }
}
