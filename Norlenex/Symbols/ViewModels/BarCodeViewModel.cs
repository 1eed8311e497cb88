using Utils.MVVM;

namespace Norlenex.Symbols.ViewModels
{
    /// <summary>
    /// 插入条码对话框的数据：条码文字及其符号
    /// </summary>
    public class BarCodeViewModel : ObservableObject
    {
        private BarCode _model = new BarCode();

        public string Text
        {
            get { return this._model.Data; }
            set
            {
                if (this._model.Data != value)
                {
                    this._model.Data = value;
                    OnPropertyChanged(() => Text);
                    OnPropertyChanged(() => Token);
                }
            }
        }

        public BarCode Model
        {
            get { return this._model; }
        }

        /// <summary>
        /// 条码的标记，供预览的 SymbolsViewer.Text 绑定
        /// </summary>
        public string Token
        {
            get { return SymbolsManager.ToText(this._model); }
        }
    }
}
